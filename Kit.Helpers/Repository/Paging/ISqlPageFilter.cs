/*
 * Paging state for SQL selects; page number and size may be null, and the total row count is
 * settable.
 */
namespace Kit.Helpers.Repository.Paging;
/// <summary>
/// Для организации выборки для больших списков (например «Загрузить по 50»).
/// </summary>
public interface ISqlPageFilter
{
    int TotalRows { get; set; }
    int? PageNo { get; set; }
    int? PageSize { get; set; }
    string Sort { get; set; }
}
