/*
 * A result sequence carrying page-number paging metadata: row totals, page number and size, and
 * sort column and direction.
 */
using System.Collections.Generic;

namespace Kit.Helpers
{
    public interface IEnumerableWithPage<TEntity> : IEnumerable<TEntity>
    {
        int TotalRows { get; set; }

        int FilteredRows { get; set; }

        int PageNo { get; set; }

        int PageSize { get; set; }

        string Sort { get; set; }

        string Dir { get; set; }
    }
}
