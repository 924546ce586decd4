/*
 * Puts a cache lookup in front of Get by key, keyed by the owning document's guid attribute and
 * the entity key. When no cache dictionary is available, the entity is loaded straight from the
 * document.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Xml;

namespace Kit.Helpers.Repository.Xml
{
    public abstract class EntityXmlPersistentComplexRepositoryWithCache<TEntity, TKey, TRootKey, TFilter,TContextKey> : EntityXmlPersistentComplexRepository<TEntity, TKey, TRootKey, TFilter,TContextKey>
        where TEntity : XmlComplexClass<TKey,TRootKey,TContextKey>
        where TFilter : IXmlComplexFilter<TContextKey, TRootKey, TKey>
    {
        private string _cacheKey;
        protected bool _cacheOn;

        private void CacheInit()
        {
            _cacheKey = GetType().FullName;
            _cacheOn = true;
        }
        public EntityXmlPersistentComplexRepositoryWithCache(string elementName) : base(elementName) { CacheInit(); }

        public EntityXmlPersistentComplexRepositoryWithCache(string path, string elementName) : base(path, elementName) { CacheInit(); }

        #region cache

        private Dictionary<string, TEntity> GetCacheDictionary()
        {
            return null;
        }

        /// <summary>
        /// Returns a cached entity or loads and stores one. When caching is off, no dictionary
        /// exists or the value is null, getAction supplies the result directly.
        /// </summary>
        private TEntity GetFromCache(string key, Func<TEntity> getAction)
        {
            var entity = default(TEntity);
            if (_cacheOn)
            {
                var dictPersistent = GetCacheDictionary();
                if (dictPersistent != null)
                {
                    entity = dictPersistent.GetByKey(key);
                    if (entity == null)
                    {
                        entity = getAction();
                        dictPersistent.SetByKey(key, entity);
                    }
                }
            }
            return entity ?? getAction();
        }

        #endregion cache

        #region get

        /// <summary>
        /// The cache key joins the document guid and the key, so guid "d1" and key 7 give "d1_7",
        /// and equal keys in different documents do not collide. A document without a guid uses an
        /// empty prefix.
        /// </summary>
        public override TEntity Get(XmlDocument db, TKey key)
        {
            var guid = db.DocumentElement.GetValueAttribute("guid", string.Empty);
            string cacheKey = "{0}_{1}".ApplyFormat(guid, key);
            return GetFromCache(
                cacheKey,
                () => base.Get(db, key)
                );
        }
        /// <summary>
        /// Converts the given node with no filter, cache or key check; key is not read.
        /// </summary>
        public TEntity Get1(XmlNode xmlNode, TKey key)
        {
            return ConvertToEntity(xmlNode);
        }
        #endregion get
    }
}
