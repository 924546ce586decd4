/*
 * Stores, finds and changes entities kept as elements under a single parent node of an
 * XmlDocument. Lookups build an XPath from _path, the intermediate _rootElementName when set, and
 * _elementName that matches the guid attribute,
 * and retry with the key upper-cased. Insert fills a new element through the abstract
 * SetPersistentFromEntity, gates it with OnInserting and places it after the last node matched by
 * _elementsAfterPostion or else first. Update fills the existing element, writes an incremented
 * rowVersion attribute and returns the change logs. Unlike the complex repository, OnUpdated here
 * receives no logs and raises no event.
 */
using Kit.Helpers.Repository.Converter;
using Kit.Helpers.Repository.Xml.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Xml;

namespace Kit.Helpers.Repository.Xml;

public abstract class EntityXmlPersistentSimpleRepository<TEntity, TKey, TFilter, TContextKey> : EntityXmlSelectSimpleRepository<TEntity, TFilter, TKey, TContextKey>, IPersistentXml2Repository<TEntity, TKey, TFilter, TContextKey>, ISelectPageXmlRepository<TEntity, TFilter, TContextKey>
    where TEntity : XmlSimpleClass<TKey, TContextKey>
    where TFilter : IXmlSimpleFilter<TContextKey, TKey>
{
    #region fields, ctor, reload
    /// <summary>
    /// XPath evaluated against the parent node to find the insert anchor; null or empty means a new
    /// element becomes the first child.
    /// </summary>
    protected string _elementsAfterPostion;

    /// <summary>
    /// Fills the element from the entity and returns change logs, which only Update passes back to
    /// its caller.
    /// </summary>
    protected abstract IEnumerable<ItemLog> SetPersistentFromEntity(XmlDocument db, XmlNode persistent, TEntity entity);

    public EntityXmlPersistentSimpleRepository(string elementName) : base(elementName) { }

    public EntityXmlPersistentSimpleRepository(string elementName, IConverter<XmlNode, TEntity> converter) : base(elementName, converter) { }

    public EntityXmlPersistentSimpleRepository(string rootElementName, string path, string elementName) : base(rootElementName, path, elementName) { }

    public EntityXmlPersistentSimpleRepository(string path, string elementName) : base(path, elementName) { }

    public EntityXmlPersistentSimpleRepository(string path, string elementName, IConverter<XmlNode, TEntity> converter) : base(path, elementName, converter) { }


    public EntityXmlPersistentSimpleRepository(string rootElementName, string path, string elementName, IConverter<XmlNode, TEntity> converter) : base(rootElementName, path, elementName, converter) { }

    public EntityXmlPersistentSimpleRepository(string elementsAfterPostion, string rootElementName, string path, string elementName, IConverter<XmlNode, TEntity> converter) : base(rootElementName, path, elementName, converter)
    {
        _elementsAfterPostion = elementsAfterPostion;
    }

    #endregion fields, ctor, reload

    #region events

    /// <summary>
    /// Returns the last node matched under root, so children
    /// &lt;header/&gt;&lt;header/&gt;&lt;item/&gt; with XPath "header" put a new element after the
    /// second header. Returns null when no XPath is set or nothing matches.
    /// </summary>
    protected virtual XmlNode GetElementAfterInsert(XmlNode root, XmlNode persistent = null)
    {
        if (!string.IsNullOrEmpty(_elementsAfterPostion))
        {
            var xmlElementsAfter = root.SelectNodes(_elementsAfterPostion);
            return xmlElementsAfter.Cast<XmlNode>().LastOrDefault();
        }
        return null;
    }

    /// <summary>
    /// Hooks default to true; if OnInserting returns false, the element is built but never
    /// attached, and the key is still returned.
    /// </summary>
    protected virtual bool OnInserting(XmlDocument db, XmlNode persistent, TEntity entity) { return true; }
    protected virtual bool OnInserted(XmlDocument db, XmlNode persistent, TEntity entity) { return true; }

    /// <summary>
    /// The parent comes from GetParentNode on the document itself; no root key is involved.
    /// </summary>
    public TKey Insert(XmlDocument db, TEntity entity)
    {
        var parentElement = GetParentNode(db);
        var persistent = parentElement.OwnerDocument.CreateNode(XmlNodeType.Element, this._elementName, "");
        SetPersistentFromEntity(parentElement.OwnerDocument, persistent, entity);
        if (OnInserting(db, persistent, entity))

        {
            var elementAfterInsert = GetElementAfterInsert(parentElement, persistent);
            // With no anchor, an empty parent gets the element appended and a non-empty one gets
            // it before the first child, so either way it becomes the first element.
            if (elementAfterInsert == null)
                if (parentElement.FirstChild == null)
                {
                    parentElement.AppendChild(persistent);
                }
                else
                {
                    parentElement.InsertBefore(persistent, parentElement.FirstChild);
                }

            else
            {
                parentElement.InsertAfter(persistent, elementAfterInsert);
            }
            OnInserted(db, persistent, entity);
        }
        return entity.PersistentKey;
    }
    /// <summary>
    /// Same placement as Insert without the hooks, starting from the given node; InsertBefore with
    /// a null reference node appends when the parent is empty.
    /// </summary>
    public virtual TKey InsertToNode(XmlNode db, TEntity entity)
    {
        var parentElement = GetParentNode(db);
        var persistent = parentElement.OwnerDocument.CreateNode(XmlNodeType.Element, this._elementName, "");
        SetPersistentFromEntity(parentElement.OwnerDocument, persistent, entity);
        var elementAfterInsert = GetElementAfterInsert(parentElement, persistent);
        if (elementAfterInsert == null)
            parentElement.InsertBefore(persistent, parentElement.FirstChild);
        else
        {
            parentElement.InsertAfter(persistent, elementAfterInsert);
        }
        return entity.PersistentKey;
    }

    /// <summary>
    /// OnUpdated gets no logs here, so nothing is raised by default.
    /// </summary>
    protected virtual bool OnUpdating(XmlDocument db, XmlNode persistent, TEntity entity) { return true; }
    protected virtual bool OnUpdated(XmlDocument db, XmlNode persistent, TEntity entity) { return true; }
    #endregion events

    #region delete, get, insert,existst

    private XmlNodeList SelectNodesByKey(XmlDocument db, TKey key)
    {
        var path = _path + "/" + (string.IsNullOrEmpty(_rootElementName) ? "" : _rootElementName + "/") + _elementName;
        if (!path.StartsWith("/"))
        {
            path = "//" + path;
        }
        var items = db.SelectNodes($"{path}[@guid=\"{key}\"]");
        if (items.Count == 0)
        {
            items = db.SelectNodes(path + "[@guid=\"" + key.ToString().ToUpper() + "\"]");
        }
        return items;
    }

    /// <summary>
    /// Removes the first matching element; if none matches, item is null and the RemoveChild call
    /// throws.
    /// </summary>
    public virtual void Delete(XmlDocument db, TKey key)
    {
        var item = SelectNodesByKey(db, key).Cast<XmlNode>().AsQueryable().FirstOrDefault();
        item.ParentNode.RemoveChild(item);
    }

    public virtual TEntity Get(XmlDocument db, TKey key)
    {
        return Get(db, key, default);
    }

    /// <summary>
    /// Converts and completes every match with the filter, then SingleOrDefault gives default for
    /// no match and throws for two or more.
    /// </summary>
    public virtual TEntity Get(XmlDocument db, TKey key, TFilter filter)
    {
        var items = SelectNodesByKey(db, key);
        return FillResult(db, items.Cast<XmlNode>().AsQueryable().ToList().Select(x => FillXmlClass(ConvertToEntity(x, filter), x, filter)), filter).SingleOrDefault();
    }



    /// <summary>
    /// True when the lookup, including its upper-case retry, finds any element.
    /// </summary>
    public virtual bool Exists(XmlDocument db, TKey key)
    {
        var items = SelectNodesByKey(db, key);
        return items.Count > 0;
    }

    /// <summary>
    /// Builds x =&gt; x.Attributes["guid"].InnerText == key.ToString() for in-memory filtering; a
    /// node without a guid attribute makes the InnerText access throw.
    /// </summary>
    protected virtual Expression<Func<XmlNode, bool>> GetByKeyExpression(TKey key)
    {
        var x = Expression.Parameter(typeof(XmlNode), "x");
        var equalExpr = Expression.Equal(
            Expression.Property(Expression.Call(Expression.Property(x, typeof(XmlNode).GetMethod("get_Attributes")), typeof(XmlAttributeCollection).GetMethod("get_ItemOf", new[] { typeof(string) }), Expression.Constant("guid", typeof(string))), typeof(XmlNode).GetMethod("get_InnerText")),
            Expression.Call(Expression.Constant(key, typeof(TKey)), typeof(object).GetMethod("ToString"))
            );

        return Expression.Lambda<Func<XmlNode, bool>>(equalExpr, x);
    }

    #endregion delete, get, insert,existst

    #region persistent

    /// <summary>
    /// Precondition: an element with entity.PersistentKey exists, because the first match is edited
    /// in place.
    /// </summary>
    public IEnumerable<ItemLog> Update(XmlDocument db, TEntity entity)
    {
        var root = SelectNodesByKey(db, entity.PersistentKey).Cast<XmlNode>().AsQueryable().FirstOrDefault();
        IEnumerable<ItemLog> logs = null;
        if (OnUpdating(db,root,entity))
        {
            var version = root.GetValueAttributeInt32("rowVersion");
            if (version != entity.RowVersion)
                throw new RowVersionException("Данные были изменены версии записи не совпадают");

            logs =  SetPersistentFromEntity(db, root, entity);

            // Written after SetPersistentFromEntity from the stored value, which the entity's
            // RowVersion has matched: stored rowVersion "3" becomes "4".
            root.SetAttributeValue("rowVersion", (++version).ToString());

            OnUpdated(db, root, entity);
        }
        // Empty, never null, when OnUpdating refuses or the setter returns no logs.
        return logs ?? Array.Empty<ItemLog>();
    }



    #endregion persistent

 
}
