/*
 * Sequences that also carry paging metadata, one by page number and size and the other by start
 * offset and length. Both hold total and filtered row counts plus the sort column and direction.
 */
namespace Kit.Helpers;

public interface IEnumerableWithPage<TEntity> : IEnumerable<TEntity>
{
    int TotalRows { get; set; }
    int FilteredRows { get; set; }
    int PageNo { get; set; }
    int PageSize { get; set; }
    string Sort { get; set; }
    string Dir { get; set; }
}

public interface IEnumerableWithOffer<TEntity> : IEnumerable<TEntity>
{
    int TotalRows { get; set; }
    int FilteredRows { get; set; }
    int Start { get; set; }
    int Lenght { get; set; }
    string Sort { get; set; }
    string Dir { get; set; }
}
