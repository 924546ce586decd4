/*
 * A List that also carries paging metadata. The properties are plain values set by the caller, so
 * nothing keeps TotalRows or PageSize consistent with Count.
 */
using System.Collections.Generic;

namespace Kit.Helpers
{
    public class ListWithPage<TEntity> : List<TEntity>, IEnumerableWithPage<TEntity>
    {
        public int TotalRows { get; set; }
        public int FilteredRows { get; set; }
        public int PageNo { get; set; }
        public int PageSize { get; set; }
        public string Sort { get; set; }
        public string Dir { get; set; }

        public ListWithPage()
        {
        }
    }
}
