/*
 * Base entity and filter types for XML records. The entity has Id, ParentId and a row version, and
 * exposes Id as its persistent key and ParentId as its root key. The filters' GetKey turns a
 * missing Id into an empty or default key.
 */
using System;

namespace Kit.Helpers.Repository.Xml
{
    public abstract class XmlSimpleClass<TKey> : IPersistentKey<TKey>, IPersistentXmlKey<TKey>
    {
        public TKey Id { get; set; }
        public TKey ParentId { get; set; }
        public string ElementNameParent { get; set; }

        public string ElementName { get; set; }
        public int RowVersion { get; set; }

        /// <summary>
        /// PersistentKey and PersistentXmlRootKey read Id and ParentId directly; they have no
        /// storage of their own.
        /// </summary>
        public TKey PersistentKey => Id;

        public TKey PersistentXmlRootKey => ParentId;
    }

    public abstract class XmlSimpleClass : XmlSimpleClass<Guid> { }

    public abstract class XmlFilterSimpleDb : IXmlSimpleFilter<int, Guid>
    {
        public int RootXml { get; set; }
        public Guid? Id { get; set; }
        public ISelectContext SelectContext { get; set; }

        public virtual int GetXmlContentKey() { return RootXml; }
        /// <summary>
        /// A null Id yields Guid.Empty.
        /// </summary>
        public Guid GetKey() { return Id ?? Guid.Empty; }
    }

    /// <summary>
    /// The struct constraint allows TKey? for Id; a null Id yields default(TKey), for example 0 for
    /// int.
    /// </summary>
    public abstract class XmlFilterSimple<TKey, TContentKey> : IXmlSimpleFilter<TContentKey, TKey> where
        TKey : struct
    {
        public TContentKey RootXml { get; set; }
        public TKey? Id { get; set; }
        public ISelectContext SelectContext { get; set; }
        public virtual TContentKey GetXmlContentKey() { return RootXml; }
        public TKey GetKey() { return Id ?? default; }
    }
    /// <summary>
    /// Adds RootKey, which RootKeyId returns unchanged.
    /// </summary>
    public abstract class XmlFilterComplex<TKey, TRootKey, TContentKey> : XmlFilterSimple<TKey, TContentKey>, IXmlComplexFilter<TContentKey, TRootKey, TKey> where TKey : struct where TRootKey : struct
    {
        public TRootKey RootKey { get; set; }
        public virtual TRootKey RootKeyId() { return RootKey; }
    }
}
