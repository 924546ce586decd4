/*
 * Applies paging to a LINQ query and returns the resulting query.
 */
using System.Linq;

namespace Kit.Helpers.Repository.Paging;

public interface IPageFilter
{
    IQueryable<TEntity> ChangePage<TEntity>(IQueryable<TEntity> query);
}
