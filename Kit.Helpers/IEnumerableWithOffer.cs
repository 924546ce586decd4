/*
 * The same contract as the paged sequence, but addressed by offset: Start and Lenght take the
 * place of page number and size.
 */
using System.Collections.Generic;

namespace Kit.Helpers
{
    public interface IEnumerableWithOffer<TEntity> : IEnumerable<TEntity>
    {
        int TotalRows { get; set; }

        int FilteredRows { get; set; }

        int Start { get; set; }

        int Lenght { get; set; }

        string Sort { get; set; }

        string Dir { get; set; }
    }
}
