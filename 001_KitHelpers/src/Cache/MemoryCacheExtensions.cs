/*
 * Lists the keys of a MemoryCache by reading its non-public EntriesCollection property through a
 * delegate built once by reflection.
 */
using Microsoft.Extensions.Caching.Memory;
using System.Collections;
using System.Reflection;

namespace Kit.Helpers.Cache;
public static class MemoryCacheExtensions
{
    private static readonly Func<MemoryCache, object> GetEntriesCollection = typeof(MemoryCache)
        .GetProperty("EntriesCollection", BindingFlags.NonPublic | BindingFlags.Instance)
        .GetGetMethod(nonPublic: true)
        .CreateDelegate(typeof(Func<MemoryCache, object>))
    as Func<MemoryCache, object>;

    /// <summary>
    /// The cache must be a MemoryCache instance and the collection must be an IDictionary,
    /// otherwise the casts throw.
    /// </summary>
    public static IEnumerable GetKeys(this IMemoryCache memoryCache) => ((IDictionary)GetEntriesCollection((MemoryCache)memoryCache)).Keys;
    public static IEnumerable<T> GetKeys<T>(this IMemoryCache memoryCache) => GetKeys(memoryCache).OfType<T>();
}
