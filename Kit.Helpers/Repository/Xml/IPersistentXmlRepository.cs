/*
 * Key contracts for XML-persisted entities, and a repository that reads entities from a loaded
 * document and inserts them under a node.
 */
using System.Xml;

namespace Kit.Helpers.Repository.Xml;
public interface IPersistentXmlKey<out TKey>
{
    string ElementName { get; set; }
    TKey PersistentXmlRootKey { get; }
}

public interface IPersistentKey<out TKey>
{
    TKey PersistentKey { get; }
}

/// <summary>
/// Репозиторий, хранящий документы т. типов в XML.
/// </summary>
/// <typeparam name="TKey">Тип ключа.</typeparam>
/// <typeparam name="TEntity">Тип сущности.</typeparam>
/// <typeparam name="TFilter"></typeparam>
/// <typeparam name="TContextKey"></typeparam>
public interface IPersistentXmlRepository<TEntity, TKey, in TFilter, in TContextKey> : ISelectXmlRepository<TEntity, TFilter>
{
    TEntity Get(XmlDocument db, TKey key);
    /// <summary>
    /// Takes XmlNode, so entities can be inserted under any element; an XmlDocument is itself an
    /// XmlNode.
    /// </summary>
    TKey Insert(XmlNode db, TEntity entity);
}
