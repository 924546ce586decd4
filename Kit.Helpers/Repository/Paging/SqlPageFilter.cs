/*
 * Carries paging settings as plain settable properties with no validation: a total row count, an
 * optional page number and page size, and an optional sort expression.
 */
namespace Kit.Helpers.Repository.Paging;

public class SqlPageFilter : ISqlPageFilter
{
    /// <summary>
    /// Общее количество элементов
    /// </summary>
    public int TotalRows { get; set; }

    /// <summary>
    /// Номер страницы
    /// </summary>
    public int? PageNo { get; set; }

    /// <summary>
    /// Колиество элементов на странице
    /// </summary>
    public int? PageSize { get; set; }

    /// <summary>
    /// Сортировка
    /// </summary>
    public string? Sort { get; set; }
}
