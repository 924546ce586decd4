/*
 * Entity repository working on an already loaded XML document: get, existence check, insert,
 * delete, and an update that returns change log entries. InsertToNode accepts any node, not only a
 * whole document.
 */
using System.Xml;
using Kit.Helpers.Log;

namespace Kit.Helpers.Repository.Xml;

public interface IPersistentXml2Repository<TEntity, TKey, in TFilter, TContextKey> : ISelectPageXmlRepository<TEntity, TFilter, TContextKey>
{
    TEntity Get(XmlDocument db, TKey key);
    TEntity Get(XmlDocument db, TKey key, TFilter filter);
    bool Exists(XmlDocument db, TKey key);
    IEnumerable<ItemLog> Update(XmlDocument db, TEntity entity);
    TKey InsertToNode(XmlNode db, TEntity entity);
    TKey Insert(XmlDocument db, TEntity entity);
    void Delete(XmlDocument db, TKey key);
}
