/*
 * Adds RootId, which the complex repository's Insert uses to pick the root node for a new element.
 */
namespace Kit.Helpers.Repository.Xml
{
    public abstract class XmlComplexClass<TKey, TRootKey, TContentKey> : XmlSimpleClass<TKey, TContentKey>, IRootXmlKey<TRootKey>
    {
        public TRootKey RootId { get; set; }
    }
}
