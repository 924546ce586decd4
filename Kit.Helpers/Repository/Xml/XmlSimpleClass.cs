/*
 * Base for repository entities: Id is the persistent key, ContentId is the content key passed
 * along with change logs, and RowVersion is the counter that Update writes incremented into the
 * rowVersion attribute.
 */
using System;

namespace Kit.Helpers.Repository.Xml
{
    public abstract class XmlSimpleClass<TKey, TContentKey> : IPersistentKey<TKey>, IContentXmlKey<TContentKey>
    {
        public TKey Id { get; set; }
        public TContentKey ContentId { get; set; }
        public TKey PersistentKey => Id;
        public TContentKey GetContentKey => ContentId;
        public int RowVersion { get; set; }
    }

    public abstract class XmlSimpleClassDb : XmlSimpleClass<Guid, int>
    {
        
    }

   
}
