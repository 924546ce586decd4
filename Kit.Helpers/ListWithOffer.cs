/*
 * A List holding one offset-addressed slice of results. Start, Lenght and the row totals are plain
 * settable values, not derived from the items.
 */
using System.Collections.Generic;

namespace Kit.Helpers
{
    public class ListWithOffer<TEntity> : List<TEntity>, IEnumerableWithOffer<TEntity>
    {
        public int TotalRows { get; set; }
        public int FilteredRows { get; set; }
        public int Start { get; set; }
        public int Lenght { get; set; }
        public string Sort { get; set; }
        public string Dir { get; set; }

        public ListWithOffer()
        {
        }
    }
}
