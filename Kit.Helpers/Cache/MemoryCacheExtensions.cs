/*
 * Lists the keys of a MemoryCache through its public Keys property.
 */
using Microsoft.Extensions.Caching.Memory;
using System.Collections;

namespace Kit.Helpers.Cache;
public static class MemoryCacheExtensions
{
    /// <summary>
    /// The cache must be a MemoryCache instance, otherwise the cast throws.
    /// </summary>
    public static IEnumerable GetKeys(this IMemoryCache memoryCache) => ((MemoryCache)memoryCache).Keys;
    public static IEnumerable<T> GetKeys<T>(this IMemoryCache memoryCache) => GetKeys(memoryCache).OfType<T>();
}
