/*
 * Read-through cache for keyed lookup tables. A subclass supplies the rows through GetData. On a
 * cache miss, Select builds a dictionary keyed by each entity's PersistentKey and stores it with
 * the cache provider under _cacheKey for one hour. Get and ClearCache both work through that
 * cached dictionary, so the first call after a purge or expiry pays for GetData.
 */
using Kit.Helpers.Cache;
using Kit.Helpers.Log;
using Kit.Helpers.Repository.Xml;
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Kit.Helpers.Repository
{
    /// <summary>
    /// Промежуточный слойдля выбора данных
    /// Он не будет обновляться каждую секунду
    /// Но будет обновляться (пере читываться данные из файла) если нажать кнопку F5 в браузере
    /// Таким образом можно задавать различные уровни кеширования
    /// </summary>
    public interface IDictionaryRepository<TKey, TEntity> where TEntity : IPersistentKey<TKey>
    {
        IDictionary<TKey, TEntity> Select();
        TEntity Get(TKey key);
        void ClearCache();
    }

    public abstract class DictionaryRepository<TKey, TEntity> : IDictionaryRepository<TKey, TEntity>
        where TEntity : IPersistentKey<TKey>
    {
        #region Data
        /// <summary>
        /// Repositories built with the same key share one cache entry and therefore see each
        /// other's data.
        /// </summary>
        private string _cacheKey;
        private ICacheProvider _cacheProvider;
        #endregion

        #region Constructors
        public DictionaryRepository(ICacheProvider cacheProvider, string cacheKey)
        {
            _cacheProvider = cacheProvider;
            _cacheKey = cacheKey;
        }
        #endregion

        #region Support Methods
        protected abstract IEnumerable<TEntity> GetData();
        #endregion

        #region IDictionaryRepository
        public IDictionary<TKey, TEntity> Select()
        {
            // Checked on every call rather than in the constructor, so a repository built with an
            // empty key fails only when it is first queried.
            if (_cacheKey.IsNullOrEmpty())
            {
                throw new ArgumentNullException($"Не задан ключ кеширования для репозитория: {GetType().ToString()}");
            }

            IDictionary<TKey, TEntity> lookup;
            if (_cacheProvider.Contains(_cacheKey))
            {
                lookup = _cacheProvider.GetCacheData<IDictionary<TKey, TEntity>>(_cacheKey);
            }
            else
            {
                IEnumerable<TEntity> data = GetData();
                lookup = new Dictionary<TKey, TEntity>();
                foreach (TEntity entity in data)
                {
                    TKey key = entity.PersistentKey;
                    // Duplicate keys throw instead of overwriting. For example, two rows with key
                    // 5 abort the build, nothing is cached, and the next call runs GetData again.
                    if (lookup.ContainsKey(key))
                    {
                        throw new Exception($"Элемент с ключом {key} уже добавлен в коллекцию");
                    }
                    lookup.Add(entity.PersistentKey, entity);
                }
                // The expiry is absolute: the dictionary is rebuilt one hour after it was stored,
                // however often it is read in between.
                _cacheProvider.SetCacheData(_cacheKey, lookup, new MemoryCacheEntryOptions()
                {
                    AbsoluteExpirationRelativeToNow = TimeSpan.FromHours(1),
                    Priority = CacheItemPriority.Normal
                }, null);
            }
            return lookup;
        }

        public TEntity Get(TKey key)
        {
            var lookup = Select();
            // A key that is not present yields default(TEntity): null for reference types, 0 for
            // numeric types.
            if (lookup.ContainsKey(key)) return lookup[key];
            return default;
        }

        public void ClearCache()
        {
            // Removing the entry makes the next Select or Get reload everything from GetData.
            _cacheProvider.PurgeCacheItems(_cacheKey);
        }
        #endregion
    }
}
