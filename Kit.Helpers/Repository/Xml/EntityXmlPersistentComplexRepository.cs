/*
 * Stores, finds and changes entities kept as elements inside an XmlDocument, under a root node
 * chosen for each entity. Insert builds a new element and lets the abstract
 * SetPersistentFromEntity fill it. OnInserting then decides whether it is placed, either after the
 * last node matched by _elementsAfterPostion or as the first child. Update fills the existing
 * element, writes an incremented rowVersion attribute and passes the returned change logs to
 * OnUpdated, which raises the log event. Get, Exists, Delete and Update all find elements through
 * the sealed SelectNodesByKey, so they share one lookup rule.
 */
using Kit.Helpers.Repository.Converter;
using Kit.Helpers.Repository.Xml.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Xml;

namespace Kit.Helpers.Repository.Xml;

public abstract class EntityXmlPersistentComplexRepository<TEntity, TKey, TRootKey, TFilter, TContextKey> : EntityXmlSelectComplexRepository<TEntity, TFilter, TKey, TRootKey, TContextKey>, IPersistentXml2Repository<TEntity, TKey, TFilter, TContextKey>, ISelectPageXmlRepository<TEntity, TFilter, TContextKey>
    where TEntity : XmlComplexClass<TKey, TRootKey, TContextKey>
    where TFilter : IXmlComplexFilter<TContextKey, TRootKey, TKey>
{
    #region fields, ctor, reload
    /// <summary>
    /// XPath evaluated against the parent node to find where new elements go; null or empty means a
    /// new element becomes the first child. Only the five-argument constructor sets it.
    /// </summary>
    protected string _elementsAfterPostion;

    /// <summary>
    /// Copies entity values onto the element and returns change logs; Insert ignores the logs,
    /// while Update returns them and forwards them to OnUpdated.
    /// </summary>
    protected abstract IEnumerable<ItemLog> SetPersistentFromEntity(XmlDocument db, XmlNode persistent, TEntity entity);

    public EntityXmlPersistentComplexRepository(string elementName) : base(elementName) { }

    public EntityXmlPersistentComplexRepository(string elementName, IConverter<XmlNode, TEntity> converter) : base(elementName, converter) { }

    public EntityXmlPersistentComplexRepository(string rootElementName, string path, string elementName) : base(rootElementName, path, elementName) { }

    public EntityXmlPersistentComplexRepository(string path, string elementName) : base(path, elementName) { }

    public EntityXmlPersistentComplexRepository(string path, string elementName, IConverter<XmlNode, TEntity> converter) : base(path, elementName, converter) { }

    public EntityXmlPersistentComplexRepository(string rootElementName, string path, string elementName, IConverter<XmlNode, TEntity> converter) : base(rootElementName, path, elementName, converter) { }

    public EntityXmlPersistentComplexRepository(string elementsAfterPostion, string rootElementName, string path, string elementName, IConverter<XmlNode, TEntity> converter) : base(rootElementName, path, elementName, converter)
    {
        _elementsAfterPostion = elementsAfterPostion;
    }

    #endregion fields, ctor, reload

    #region events

    /// <summary>
    /// Returns the last node matched by _elementsAfterPostion under root, so a new element lands
    /// after the whole matched group. For example, children
    /// &lt;header/&gt;&lt;header/&gt;&lt;item/&gt; with XPath "header" yield the second header.
    /// Returns null when no XPath is set or nothing matches; the persistent argument is not read
    /// here.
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
    /// Hooks default to true; if OnInserting returns false, the filled element stays detached while
    /// Insert still returns the key.
    /// </summary>
    protected virtual bool OnInserting(XmlDocument db, XmlNode persistent, TEntity entity) { return true; }
    protected virtual bool OnInserted(XmlDocument db, XmlNode persistent, TEntity entity) { return true; }

    protected virtual bool OnUpdating(XmlDocument db, XmlNode persistent, TEntity entity) { return true; }
    /// <summary>
    /// Raises ItemLogEventManager with the entity's ContentId only when there is at least one log;
    /// an override that skips the base call also skips the event.
    /// </summary>
    protected virtual bool OnUpdated(XmlDocument db, XmlNode persistent, TEntity entity, IEnumerable<ItemLog> itemLogs)
    {
        if (itemLogs.IsNullOrEmpty() == false)
        {
            ItemLogEventManager.Invoke(entity.ContentId, itemLogs);
        }

        return true;
    }
    #endregion events

    #region delete, get, insert,existst

    /// <summary>
    /// Removes the first element matching key; if no element matches, item is null and the
    /// RemoveChild call throws.
    /// </summary>
    public virtual void Delete(XmlDocument db, TKey key)
    {
        var item = SelectNodesByKey(db, key).Cast<XmlNode>().AsQueryable().FirstOrDefault();
        item.ParentNode.RemoveChild(item);
    }

    /// <summary>
    /// Sealed so every lookup in this class and its subclasses keeps the base rule.
    /// </summary>
    protected override sealed XmlNodeList SelectNodesByKey(XmlDocument db, TKey key)
    {
        return base.SelectNodesByKey(db, key);
    }

    public virtual TEntity Get(XmlDocument db, TKey key)
    {
        return Get(db, key, default);
    }

    /// <summary>
    /// Converts each matched node with the filter, completes it through FillXmlClass and
    /// FillResult, then expects at most one result: no match gives default, and two matches make
    /// SingleOrDefault throw.
    /// </summary>
    public virtual TEntity Get(XmlDocument db, TKey key, TFilter filter)
    {
        var items = SelectNodesByKey(db, key);
        return FillResult(db, items.Cast<XmlNode>().AsQueryable().ToList().Select(x => FillXmlClass(ConvertToEntity(x, filter), x, filter)), filter).SingleOrDefault();
    }



    /// <summary>
    /// True when at least one element carries the key, using the same lookup as Get.
    /// </summary>
    public virtual bool Exists(XmlDocument db, TKey key)
    {
        var items = SelectNodesByKey(db, key);
        return items.Count > 0;
    }

    /// <summary>
    /// Builds x =&gt; x.Attributes["guid"].InnerText == key.ToString() for filtering nodes in
    /// memory; a node without a guid attribute makes the InnerText access throw.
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
        if (OnUpdating(db, root, entity))
        {
            var version = root.GetValueAttributeInt32("rowVersion");
            if (version != entity.RowVersion)
                throw new RowVersionException("Данные были изменены версии записи не совпадают");

            logs = SetPersistentFromEntity(db, root, entity);

            // Written after SetPersistentFromEntity from the stored value, which the entity's
            // RowVersion has matched: stored rowVersion "3" becomes "4".
            root.SetAttributeValue("rowVersion", (++version).ToString());

            OnUpdated(db, root, entity, logs);
        }
        // Empty, never null, when OnUpdating refuses or the setter returns no logs.
        return logs ?? Array.Empty<ItemLog>();
    }
    /// <summary>
    /// Places the new element under the parent node that GetParentNode returns for the root found
    /// by the entity's RootId.
    /// </summary>
    public TKey Insert(XmlDocument db, TEntity entity)
    {
        var rootElement = GetRootNode(db, entity.RootId);
        var parentElement = GetParentNode(rootElement);
        var persistent = parentElement.OwnerDocument.CreateNode(XmlNodeType.Element, this._elementName, "");
        // Filled before OnInserting so the hook sees the populated element.
        SetPersistentFromEntity(parentElement.OwnerDocument, persistent, entity);
        if (OnInserting(db, persistent, entity))
        {
            var elementAfterInsert = GetElementAfterInsert(parentElement, persistent);
            // XmlNode.InsertBefore with a null reference node appends, so an empty parent simply
            // receives the element as its only child.
            if (elementAfterInsert == null)
                parentElement.InsertBefore(persistent, parentElement.FirstChild);
            else
            {
                parentElement.InsertAfter(persistent, elementAfterInsert);
            }
            OnInserted(db, persistent, entity);
        }
        return entity.PersistentKey;
    }
    /// <summary>
    /// Same placement as Insert, but starts from a given node and runs no OnInserting or OnInserted
    /// hooks.
    /// </summary>
    public TKey InsertToNode(XmlNode db, TEntity entity)
    {
        var rootElement = GetParentNode(db);
        var persistent = rootElement.OwnerDocument.CreateNode(XmlNodeType.Element, this._elementName, "");
        SetPersistentFromEntity(rootElement.OwnerDocument, persistent, entity);
        var elementAfterInsert = GetElementAfterInsert(rootElement, persistent);
        if (elementAfterInsert == null)
            rootElement.InsertBefore(persistent, rootElement.FirstChild);
        else
        {
            rootElement.InsertAfter(persistent, elementAfterInsert);
        }
        return entity.PersistentKey;
    }

    #endregion persistent
}
