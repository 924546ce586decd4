/*
 * Adds key-based insert, update, delete and get to storage-agnostic selection; insert returns a
 * key of type TKey.
 */
namespace Kit.Helpers.Repository.Xml;

public interface IPersistentRepository<TEntity, TKey, in TFilter> : ISelectRepository<TEntity, TFilter>
{
    TKey Insert(TEntity entity);
    void Update(TKey key, TEntity entity);
    void Delete(TKey key);
    TEntity Get(TKey key);
}
