/*
 * Cache provider used for data kept between HTTP requests; it adds nothing to ICacheProvider.
 */
namespace Kit.Helpers.Cache;

public interface IHttpCacheProvider : ICacheProvider
{
}
