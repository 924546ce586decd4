/*
 * Caches Get by key results in a dictionary that lives for one HTTP request or one select context.
 * GetCacheDictionary finds or creates a dictionary for this repository type in that context's
 * Items. GetFromCache looks up or loads an entity under a lock, and the Get override builds the
 * key from the document's guid attribute and the entity key.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Xml;

namespace Kit.Helpers.Repository.Xml
{
    public abstract class EntityXmlPersistentSimpleRepositoryWithCache<TEntity, TKey, TFilter, TContextKey> : EntityXmlPersistentSimpleRepository<TEntity, TKey, TFilter,TContextKey>
        where TEntity : XmlSimpleClass<TKey, TContextKey>
        where TFilter : IXmlSimpleFilter<TContextKey, TKey>
    {
        private string _cacheKey;
        protected bool _cacheOn;

        private void CacheInit()
        {
            // The full type name is the Items key, so each concrete repository type gets its own
            // dictionary.
            _cacheKey = GetType().FullName;
            _cacheOn = true;
        }
        public EntityXmlPersistentSimpleRepositoryWithCache(string elementName) : base(elementName) { CacheInit(); }

        public EntityXmlPersistentSimpleRepositoryWithCache(string path, string elementName) : base(path, elementName) { CacheInit(); }

        #region cache

        /// <summary>
        /// Prefers selectContext.Items over the current HTTP context, and returns null when neither
        /// exists, which turns caching off for that call. The lock on Items makes find-or-create
        /// atomic, so concurrent callers share one dictionary.
        /// </summary>
        private Dictionary<string, TEntity> GetCacheDictionary(ISelectContext selectContext)
        {
            var context = HttpContextCore.Current;
            if (context == null && selectContext == null) return null;
            lock (selectContext != null ? selectContext.Items : context.Items)
            {
                var dictPersistent = (Dictionary<string, TEntity>)((selectContext != null ? selectContext.Items : context.Items))[_cacheKey];
                if (dictPersistent == null)
                {
                    dictPersistent = new Dictionary<string, TEntity>();
                    (selectContext != null ? selectContext.Items : context.Items)[_cacheKey] = dictPersistent;
                }
                return dictPersistent;
            }
        }

        /// <summary>
        /// Holds the dictionary lock while loading, so concurrent callers in the same context wait
        /// instead of loading in parallel. A null result is stored but still reads as a miss, and
        /// the final fallback calls getAction again, so a null entity is loaded on every call.
        /// </summary>
        private TEntity GetFromCache(string key, Func<TEntity> getAction, ISelectContext selectContext = null)
        {
            var entity = default(TEntity);
            if (_cacheOn)
            {
                var dictPersistent = GetCacheDictionary(selectContext);
                if (dictPersistent != null)
                {
                    lock (dictPersistent)
                    {
                        entity = dictPersistent.GetByKey(key);
                        if (entity == null)
                        {
                            entity = getAction();
                            dictPersistent.SetByKey(key, entity);
                        }
                    }
                }
            }
            return entity ?? getAction();
        }

        #endregion cache

        #region get

        /// <summary>
        /// The key is the document guid plus the entity key, for example "d1_7". No select context
        /// is passed, so the cache lives in HttpContextCore.Current.Items, and outside a request
        /// every call loads from the document.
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
        public override TEntity Get(XmlDocument db, TKey key, TFilter filter) 
        {
            var guid = db.DocumentElement.GetValueAttribute("guid", string.Empty);
            string cacheKey = "{0}_{1}".ApplyFormat(guid, key);
            return GetFromCache(
                cacheKey,
                () => base.Get(db, key, filter)
                );
        }

        #endregion get
    }
}
