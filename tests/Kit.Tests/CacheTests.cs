/*
 * Tests the cache provider and the cached dictionary repository, each on its own in-memory cache
 * because xUnit creates a new class instance per test. They check that names ignore case, that
 * null results are not stored, purging by name and by prefix, how cache names are joined, and that
 * the repository loads once until its cache is cleared.
 */
using Kit.Helpers.Cache;
using Kit.Helpers.Repository;
using Kit.Helpers.Repository.Xml;
using Microsoft.Extensions.Caching.Memory;

namespace Kit.Tests;

public class CacheTests
{
    private readonly ICacheProvider _cache = new MemoryCacheProvider(new MemoryCache(new MemoryCacheOptions()));

    public record Entity(int PersistentKey, string Title) : IPersistentKey<int>;

    private class Entities(ICacheProvider cache, string cacheKey, params Entity[] rows) : DictionaryRepository<int, Entity>(cache, cacheKey)
    {
        public int Loads { get; private set; }
        protected override IEnumerable<Entity> GetData() { Loads++; return rows; }
    }

    [Fact]
    public void GetOrLoadRunsTheLoaderOncePerNameIgnoringCase()
    {
        var loads = 0;
        Assert.Equal("v", _cache.GetCacheData("Users_1", () => { loads++; return "v"; }));
        Assert.Equal("v", _cache.GetCacheData("USERS_1", () => { loads++; return "other"; }));
        Assert.Equal(1, loads);
        Assert.True(_cache.Contains("users_1"));

        // A loader that returns null leaves nothing cached, so the second call runs it again and
        // loads reaches 3.
        _cache.GetCacheData<string>("nothing", () => { loads++; return null!; });
        _cache.GetCacheData<string>("nothing", () => { loads++; return null!; });
        Assert.Equal(3, loads);
        Assert.False(_cache.Contains("nothing"));

        _cache.SetCacheData("number", 5);
        // Reading a stored int as string throws, and the test accepts any exception type.
        Assert.ThrowsAny<Exception>(() => _cache.GetCacheData<string>("number"));
    }

    [Fact]
    public void PurgeByNameAndByPrefix()
    {
        foreach (var name in new[] { "order_1", "order_2", "orders", "user_1" }) _cache.SetCacheData(name, name);

        _cache.PurgeCacheItems("ORDER_1");
        Assert.False(_cache.Contains("order_1"));
        Assert.True(_cache.Contains("order_2"));

        // Prefix purge ignores case and also removes "orders", because it matches the raw prefix
        // without looking for an underscore.
        _cache.PurgeCacheItems("Order", isPrefix: true);
        Assert.False(_cache.Contains("order_2"));
        Assert.False(_cache.Contains("orders"));
        Assert.True(_cache.Contains("user_1"));
    }

    [Fact]
    public void CacheNamesJoinPrefixAndNonNullArguments()
    {
        Assert.Equal("users_5_ru", _cache.CreateCacheName("users", 5, null!, "ru"));
        // Null arguments are dropped, and a null prefix adds no leading underscore.
        Assert.Equal("5", _cache.CreateCacheName(null!, 5));
        // With no arguments the prefix still ends in an underscore.
        Assert.Equal("users_", _cache.CreateCacheName("users"));
    }

    [Fact]
    public void DictionaryRepositoryBuildsCachesAndReloadsAfterClear()
    {
        var repository = new Entities(_cache, "entities", new Entity(1, "a"), new Entity(2, "b"));
        Assert.Equal("b", repository.Get(2).Title);
        Assert.Equal(2, repository.Select().Count);
        Assert.Null(repository.Get(3));
        Assert.Equal(1, repository.Loads);

        repository.ClearCache();
        repository.Select();
        Assert.Equal(2, repository.Loads);

        // Two rows with key 1 make Select throw, and the half-built dictionary is not cached.
        var duplicates = new Entities(_cache, "duplicates", new Entity(1, "a"), new Entity(1, "b"));
        Assert.Throws<Exception>(() => duplicates.Select());
        Assert.False(_cache.Contains("duplicates"));
        // An empty cache key throws ArgumentNullException on the first Select.
        Assert.Throws<ArgumentNullException>(() => new Entities(_cache, "").Select());
    }
}
