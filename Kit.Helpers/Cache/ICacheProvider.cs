/*
 * Named in-memory cache access using Microsoft.Extensions.Caching.Memory entry options and
 * eviction callbacks. It builds cache names from a prefix and arguments, checks presence, purges
 * by exact name or prefix, and sets and gets values.
 */
using Microsoft.Extensions.Caching.Memory;

namespace Kit.Helpers.Cache;
public interface ICacheProvider
{
    string CreateCacheName(object prefix, params object[] args);
    
    bool Contains(string cacheName);

    void PurgeCacheItems(string cacheName, bool isPrefix = false);


    
    void SetCacheData<TObject>(string cacheName, TObject data, MemoryCacheEntryOptions setProperties = null, PostEvictionDelegate callback = null);
    TResult GetCacheData<TResult>(string cacheName);
    
    /// <summary>
    /// Overload taking getMethod to produce the value, with the same optional entry options and
    /// eviction callback as SetCacheData.
    /// </summary>
    TResult GetCacheData<TResult>(string cacheName, Func<TResult> getMethod, MemoryCacheEntryOptions setProperties = null, PostEvictionDelegate callback = null);
}
