/*
 * Holds paging, sorting, tab and form settings for a page and trims an IQueryable to the requested
 * page. ChangePage returns the query unchanged unless both page number and page size are set.
 */
using System.Linq;

namespace Kit.Helpers.Repository.Paging;

public class PagingByPage : IPageFilter
{    
    private string _formId = "";

    public int? Start { get; set; }
    public int? Lenght { get; set; }
    public string? SortColumnName { get; set; }
    public string? SortDirection { get; set; }
    public string? Tabs { get; set; }
    public string? pageParameterId { get; set; }

    public int? PageNo { get; set; }
    public int? PageSize { get; set; }
    public int? TotalRows { get; set; }
    public int? CountPages { get; set; }

    /// <summary>
    /// True only when both page number and page size are set and greater than zero.
    /// </summary>
    public bool HasSize { get => PageNo.HasValue && PageNo > 0 && PageSize.HasValue && PageSize > 0; }
    /// <summary>
    /// Наименование формы
    /// </summary>
    public string FormId
    {
        get { return _formId; }
        set { _formId = value; }
    }
    public IQueryable<TEntity> ChangePage<TEntity>(IQueryable<TEntity> query)
    {
        if (query == null)            
            return null!;
        if (!PageNo.HasValue || !PageSize.HasValue)
            return query;
        // Pages start at 1: PageNo 2 with PageSize 25 skips 25 items and takes the next 25.
        return query.Skip((PageNo.Value - 1) * PageSize.Value).Take(PageSize.Value);
    }
}
