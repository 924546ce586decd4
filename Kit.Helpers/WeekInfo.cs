/*
 * Week number of the year with its start and end dates, filled by GetInfoWeek.
 */
namespace Kit.Helpers;

public class WeekInfo
{
    public int NumberOfYear { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
}
