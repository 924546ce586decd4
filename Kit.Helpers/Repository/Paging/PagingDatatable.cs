/*
 * Holds search text, start offset and length, filtered and total row counts, and sort column and
 * direction for a data table.
 */
namespace Kit.Helpers.Repository.Paging;

public class PagingDatatable
{
    public string? SearchValue { get; set; }
    public int? Start { get; set; }
    public int? Length { get; set; }
    public int FilterRow { get; set; }
    public int TotalRow { get; set; }
    public string? SortColumnName { get; set; }
    public string? SortDirection { get; set; }
}
