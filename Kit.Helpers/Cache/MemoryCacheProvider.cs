/*
 * Implements the cache provider over IMemoryCache. Every name is lowercased before it is read,
 * written or removed, and prefix removal uses the cache's key list.
 */
using Microsoft.Extensions.Caching.Memory;
using System.Collections;

namespace Kit.Helpers.Cache;
public class MemoryCacheProvider : BaseCacheProvider, IHttpCacheProvider
{
    private IMemoryCache _memoryCache;

    public MemoryCacheProvider(IMemoryCache memoryCache)
    {
        _memoryCache = memoryCache;
    }

    public override bool Contains(string cacheName)
    {
        cacheName = CacheNameNormalize(cacheName);

        return _memoryCache.TryGetValue(cacheName, out _);
    }

    public override TResult ?GetCacheData<TResult>(string cacheName) where TResult : default
    {
        cacheName = CacheNameNormalize(cacheName);

        object data = _memoryCache.Get(cacheName);
        if (data == null) return default(TResult);

        // A stored value of another type fails this check instead of being converted, e.g. an int
        // entry read as long.
        Check.IsTrue(data is TResult, "Cache value has type:" + data.GetType().FullName + ". ArgumentType:" + typeof(TResult).FullName);

        return (TResult)data;
    }

    public override void PurgeCacheItems(string cacheName, bool isPrefix = false)
    {
        cacheName = CacheNameNormalize(cacheName);
        if (isPrefix)
        {
            List<string> remove = new List<string>();
            // Matching keys are collected first and removed afterwards, so the cache is not
            // changed while its keys are being enumerated.
            foreach (var key in _memoryCache.GetKeys())
            {
                var keyString = key.ToString();
                if (keyString.StartsWith(cacheName))
                {
                    remove.Add(keyString);
                }
            }

            remove.ForEach(x => _memoryCache.Remove(x));
        }
        else
        {
            _memoryCache.Remove(cacheName);
        }
    }

    public override void SetCacheData<TObject>(string cacheName, TObject data, MemoryCacheEntryOptions setProperties = null, PostEvictionDelegate? callback = null)
    {
        // Null data is never stored, which fits the loader path treating null as a miss.
        if (data == null) return;
        cacheName = CacheNameNormalize(cacheName);

        if (setProperties == null)
        {
            setProperties = new MemoryCacheEntryOptions();
            // Defaults: the entry expires one day after being set and has normal priority. The
            // callback is attached only to these default options, not to options passed in.
            setProperties.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(1);
            setProperties.Priority = CacheItemPriority.Normal;

            if (callback != null)
            {
                setProperties.RegisterPostEvictionCallback(callback);
            }
        }

        _memoryCache.Set(cacheName, data, setProperties);
    }
}
