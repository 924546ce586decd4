/*
 * Base for cache providers. Subclasses supply the storage, and the base adds name normalization,
 * cache-name building and a get-or-load path. A value already in the cache is returned without
 * locking. On a miss, a per-name lock object serializes the check, load and store steps, so
 * concurrent requests for the same name wait for one load instead of each running the loader.
 */
using Microsoft.Extensions.Caching.Memory;
using System.Linq;

namespace Kit.Helpers.Cache;
public abstract class BaseCacheProvider : ICacheProvider
{
    /// <summary>
    /// One lock object per normalized cache name, created on first use. Access is guarded by
    /// _keysLock because Dictionary is not thread-safe.
    /// </summary>
    private readonly Dictionary<string, object> _lockObjects = new Dictionary<string, object>(1000);
    private readonly object _keysLock = new object();

    public abstract bool Contains(string cacheName);

    public abstract void PurgeCacheItems(string cacheName, bool isPrefix = false);

    public abstract void SetCacheData<TObject>(string cacheName, TObject data, MemoryCacheEntryOptions? setProperties = null, PostEvictionDelegate? callback = null);

    public abstract TResult ? GetCacheData<TResult>(string cacheName);

    #region helpers

    /// <summary>
    /// Lowercasing makes names case-insensitive, e.g. "Users_1" and "users_1" share one entry. Null
    /// becomes an empty name, which the loader methods treat as no caching.
    /// </summary>
    protected string CacheNameNormalize(string cacheName)
    {
        if (cacheName == null) return string.Empty;
        return cacheName.ToLower();
    }

    protected object GetLockObject(string cacheName)
    {
        lock (_keysLock)
        {
            if (!_lockObjects.ContainsKey(cacheName))
                _lockObjects.Add(cacheName, new object());

            return _lockObjects[cacheName];
        }
    }
    public virtual string ?CreateCacheName(object ?prefix, params object?[] args)
    {
        // Example: args 5, null and "ru" give the postfix "5_ru", with nulls skipped. A non-null
        // prefix is placed in front through AddSufixIsNotEmpty.
        prefix = prefix != null ? prefix.ToString().AddSufixIsNotEmpty("_") : string.Empty;
        string postfix = string.Empty;
        if (!args.IsNullOrEmpty())
        {
            postfix = args.Where(x => x != null).Select(x => x.ToString()).Join("_");
        }

        return $"{prefix}{postfix}";
    }

    /// <summary>
    /// Сначала пытается получить данные, если в кеше нет - выполняет метод записывая данные в кеш
    /// </summary>
    public virtual TResult GetCacheData<TResult>(string cacheName, Func<TResult> getMethod, MemoryCacheEntryOptions setProperties = null)
    {
        cacheName = CacheNameNormalize(cacheName);
        Check.ArgumentIsNotNull(getMethod, "getMethod");

        // An empty name disables caching: the loader runs on every call and nothing is stored.
        if (cacheName.IsNullOrEmpty()) return getMethod();

        // A null result counts as a miss, so a loader that returns null runs again on each call.
        var result = GetCacheData<TResult>(cacheName);
        //выходим, если пришли сразу
        if (result != null) return result;

        lock (GetLockObject(cacheName))
        {
            // Second check, because another thread may have stored the value while this one waited
            // for the lock.
            result = GetCacheData<TResult>(cacheName);
            if (result != null) return result;

            result = getMethod();
            SetCacheData(cacheName, result, setProperties);
        }

        return result;
    }

    /// <summary>
    /// Same flow as the method above, but also passes an eviction callback to SetCacheData.
    /// </summary>
    public TResult ?GetCacheData<TResult>(string cacheName, Func<TResult> getMethod, MemoryCacheEntryOptions ?setProperties = null, PostEvictionDelegate ?callback = null)
    {
        cacheName = CacheNameNormalize(cacheName);
        Check.ArgumentIsNotNull(getMethod, "getMethod");

        if (cacheName.IsNullOrEmpty()) return getMethod();

        var result = GetCacheData<TResult>(cacheName);
        //выходим, если пришли сразу
        if (result != null) return result;

        lock (GetLockObject(cacheName))
        {
            result = GetCacheData<TResult>(cacheName);
            if (result != null) return result;

            result = getMethod();
            SetCacheData(cacheName, result, setProperties, callback);
        }

        return result;
    }
    #endregion
}
