/*
 * Keyed lookup over all entities, with an explicit cache reset.
 */
using System.Text.Json;

namespace Kit.Helpers.Repository;

public interface IDictionaryRepository<TKey, TEntity>
{
    IDictionary<TKey, TEntity> Select();
    TEntity Get(TKey key);
    void ClearCache();
}
