/*
 * Reads entities from an XML document through a fixed pipeline. CreateQuery locates the parent
 * container and lists its entity elements, ApplyFilter narrows that sequence, and ConvertToEntity
 * maps each node through the stored converter. FillXmlClass then adds non-XML values to each
 * entity, and FillResult post-processes the whole list. Every step is virtual and passes data
 * through unchanged here, so subclasses change behaviour by overriding single steps. The document
 * or node is supplied on each call, so the repository keeps only its configuration and converter
 * between calls.
 */
using Kit.Helpers.Repository.Converter;
using System.Xml;

namespace Kit.Helpers.Repository.Xml;

public abstract class EntityXmlSelectSimpleRepository<TEntity, TFilter, TKey, TContextKey>
    : EntityXmlRepository<TContextKey>, ISelectPageXmlRepository<TEntity, TFilter, TContextKey>
    where TEntity : IPersistentKey<TKey>
    where TFilter : IXmlSimpleFilter<TContextKey, TKey>
{
    /// <summary>
    /// Конвертер для элемента Xml
    /// </summary>
    protected IConverter<XmlNode, TEntity> _converter = null!;


    #region "ctor"
    /// <summary>
    /// Создает экземпляр класса EntityXmlSelectSimpleRepository
    /// </summary>
    /// <param name="parentElementName">Наименование родительского элемента</param>
    /// <param name="path">Путь к документу. Может содержать идентификатор шаблона (заполняется в зависимости от типа Xml)</param>
    /// <param name="element">Xml элемент (например Library)</param>
    /// <param name="converter">Конвертер для элемента Xml</param>
    public EntityXmlSelectSimpleRepository(string parentElementName, string path, string element, IConverter<XmlNode, TEntity> converter)
        : base(parentElementName, path, element)
    {
        _converter = converter;
    }

    /// <summary>
    /// Создает экземпляр класса EntityXmlSelectSimpleRepository
    /// </summary>
    /// <param name="path">Путь к документу. Может содержать идентификатор шаблона (заполняется в зависимости от типа Xml)</param>
    /// <param name="element">Xml элемент (например Library)</param>
    /// <param name="converter">Конвертер для элемента Xml</param>
    public EntityXmlSelectSimpleRepository(string path, string element, IConverter<XmlNode, TEntity> converter)
        : base(path, element)
    {
        _converter = converter;
    }

    /// <summary>
    /// Создает экземпляр класса EntityXmlSelectSimpleRepository
    /// </summary>
    /// <param name="element">Xml элемент (например Library)</param>
    /// <param name="converter">Конвертер для элемента Xml</param>
    public EntityXmlSelectSimpleRepository(string element, IConverter<XmlNode, TEntity> converter)
        : base(element)
    {
        _converter = converter;
    }

    /// <summary>
    /// Создает экземпляр класса EntityXmlSelectSimpleRepository
    /// </summary>
    /// <param name="element">Xml элемент (например Library)</param>
    public EntityXmlSelectSimpleRepository(string element)
        : base(element)
    {
    }

    /// <summary>
    /// Создает экземпляр класса EntityXmlSelectSimpleRepository
    /// </summary>
    /// <param name="path">Путь к документу. Может содержать идентификатор шаблона (заполняется в зависимости от типа Xml)</param>
    /// <param name="element">Xml элемент (например Library)</param>
    public EntityXmlSelectSimpleRepository(string path, string element) : base(path, element)
    {
    }

    /// <summary>
    /// Создает экземпляр класса EntityXmlSelectSimpleRepository
    /// </summary>
    /// <param name="rootElementName">Наименование промежуточного элемента: является полу родительским для первого родителя</param>
    /// <param name="path">Путь к документу. Может содержать идентификатор шаблона (заполняется в зависимости от типа Xml)</param>
    /// <param name="element">Xml элемент (например Library)</param>
    public EntityXmlSelectSimpleRepository(string rootElementName, string path, string element) : base(rootElementName, path, element)
    {
    }


    #endregion

    #region "Convert"

    /// <summary>
    /// Создать сущность
    /// </summary>
    /// <param name="persistent">Объект xml</param>
    /// <returns>Сущность</returns>
    protected virtual TEntity ConvertToEntity(XmlNode persistent)
    {
        // Default conversion hands the node to the converter and returns its result unchanged.
        return _converter.Convert(persistent);
    }

    /// <summary>
    /// Создать сущность
    /// </summary>
    /// <param name="persistent">Объект xml</param>
    /// <param name="filter">Фильтр</param>
    /// <returns>Сущность</returns>
    protected virtual TEntity ConvertToEntity(XmlNode persistent, TFilter filter)
    {
        // The filter-aware overload ignores the filter here. The select methods call this
        // overload, so overriding it lets a subclass use filter values during conversion.
        return ConvertToEntity(persistent);
    }
    #endregion

    #region "CreateQuery"

    /// <summary>
    /// Получить родительский элемент (<see cref="IXmlParentKeyFilter{TParentKey}.ParentKeyId"/>)
    /// </summary>
    /// <param name="root">Корневой элемент</param>
    /// <returns>Родительский элемент или <see langword="null"/></returns>
    public virtual XmlNode? GetParentNode(XmlNode root)
    {
        #region "+ ParentKeyId"
        // Resolves the configured path relative to the given node; for example, with path
        // "Libraries" under a document it returns the first Libraries element.
        XmlNode? parent = root.SelectSingleNode(_path!)!;

        // With an intermediate element name configured, the parent becomes its child of that name,
        // created and appended when missing, so even a read can add an element to the document.
        // Without the path there is no parent, and null is returned.
        if (parent != null && !string.IsNullOrEmpty(_rootElementName))
        {
            XmlNode? subParent = parent.SelectSingleNode(_rootElementName!);
            if (subParent == null)
            {
                subParent = parent.OwnerDocument!.CreateElement(_rootElementName!);
                parent.AppendChild(subParent);
            }

            parent = subParent;
        }
        #endregion

        return parent;
    }

    /// <summary>
    /// Создает Query по заданному фильтру
    /// </summary>
    /// <param name="db">Xml-Документ</param>
    /// <param name="filter">Фильтр</param>
    /// <returns>Query со значениями</returns>
    public virtual IQueryable<XmlNode> CreateQuery(XmlDocument db, TFilter filter)
    {
        #region "+ ParentKeyId"
        // The whole document is the starting node, so the path resolves from the document node. A
        // null result becomes a detached, childless Empty element, and the query returns no rows.
        XmlNode? node = GetParentNode(db) ?? db.CreateElement("Empty")!;
        #endregion
        #region "Query"
        return node.SelectNodes(_elementName!)!.Cast<XmlNode>().AsQueryable();
        #endregion
    }

    /// <summary>
    /// Создает Query по заданному фильтру
    /// </summary>
    /// <param name="node">Доп. нода</param>
    /// <param name="filter">Фильтр</param>
    /// <returns>Query со значениями</returns>
    public virtual IQueryable<XmlNode> CreateQuery(XmlNode node, TFilter filter)
    {
        #region "+ ParentKeyId"
        // Same as the document overload, but the path is resolved under a caller-supplied node,
        // and the Empty element comes from that node's owner document.
        XmlNode? subNode = GetParentNode(node) ?? node.OwnerDocument!.CreateElement("Empty")!;
        #endregion
        #region "Query"
        return subNode.SelectNodes(_elementName!)!.Cast<XmlNode>().AsQueryable();
        #endregion
    }

    #endregion

    #region "Filter"

    /// <summary>
    /// Применяет фильтр к Query при выборке
    /// </summary>
    /// <param name="query">Неотфильтрованный query-источник</param>
    /// <param name="filter">Фильтр</param>
    /// <returns>Отфильтрованный query-источник или тот же что и подали (если метод не переопределен)</returns>
    protected virtual IQueryable<XmlNode> ApplyFilter(IQueryable<XmlNode> query, TFilter filter)
    {
        // Returns every node unfiltered; subclasses narrow the sequence here using filter fields.
        return query;
    }
    #endregion

    #region "FillXmlClass"
    
    /// <summary>
    /// Заполняет необходимыми значениями не класс (только не Xml)
    /// </summary>
    /// <param name="entity">Класс</param>
    /// <param name="persistent">Объект xml</param>
    /// <param name="filter">Фильтр</param>
    /// <returns>Класс</returns>
    protected virtual TEntity FillXmlClass(TEntity entity, XmlNode persistent, TFilter filter)
    {
        // Hook for per-entity values that are not read from XML; by default the entity is returned
        // as converted.
        return entity;
    }
    #endregion

    /// <summary>
    /// Combines query creation and filtering so that Count sees the same node set that Select
    /// starts from.
    /// </summary>
    protected IQueryable<XmlNode> SelectNodesByFilter(XmlDocument db, TFilter filter)
    {
        IQueryable<XmlNode> query = CreateQuery(db, filter);
        query = ApplyFilter(query, filter);
        return query;
    }

    public virtual IEnumerable<TEntity> Select(XmlDocument db, TFilter filter)
    {
        IQueryable<XmlNode> query = SelectNodesByFilter(db, filter);
        #region "+ Select"

        // ToList materializes the nodes first, so conversion and FillXmlClass run as ordinary
        // delegates over an in-memory list. Each node is converted, then enriched together with
        // its own node and the filter.
        List<TEntity> results = query.ToList().Select(x => FillXmlClass(ConvertToEntity(x, filter), x, filter)).ToList();


        #endregion

        // FillResult receives the document, so list-level additions can read other parts of it.
        return FillResult(db, results, filter);
    }

    public virtual IEnumerable<TEntity> Select(XmlNode node, TFilter filter)
    {
        IQueryable<XmlNode> query = CreateQuery(node, filter);
        query = ApplyFilter(query, filter);
        #region "+ Select"

        List<TEntity> results = query.ToList().Select(x => FillXmlClass(ConvertToEntity(x, filter), x, filter)).ToList();
        #endregion

        // When the node is itself an XmlDocument its OwnerDocument is null, and the cast passes
        // the node itself; for other nodes the owning document is used.
        return FillResult(node.OwnerDocument ?? (XmlDocument)node, results, filter);
    }

    public virtual IEnumerableWithPage<TEntity> SelectPage(XmlDocument db, TFilter filter, int pageNo, int pageSize)
    {
        IQueryable<XmlNode> query = CreateQuery(db, filter);
        query = ApplyFilter(query, filter);
        // TotalRows counts all filtered nodes before paging, so the result carries the overall
        // total alongside one page.
        ListWithPage<TEntity> result = new ListWithPage<TEntity> { TotalRows = query.Count(), PageNo = pageNo, PageSize = pageSize };

        // Page numbers start at 1: pageNo 3 with pageSize 10 skips 20 nodes and takes up to 10,
        // giving nodes 21 to 30.
        IQueryable<XmlNode> queryByPage = query.Skip((pageNo - 1) * pageSize).Take(pageSize);

        // Only the nodes of the requested page are converted and enriched, and FillResult receives
        // only these entities.
        List<TEntity> results = queryByPage
            .Select(x => FillXmlClass(ConvertToEntity(x, filter), x, filter))
                .ToList();
        // The page's entities are added to the list that already holds the total, page number and
        // page size.
        result.AddRange(FillResult(db, results, filter));
        return result;
    }

    /// <summary>
    /// Дозаполняет список сущностей любыми данными (не Xml)
    /// </summary>
    /// <param name="db">Документ</param>
    /// <param name="entities">Сущности</param>
    /// <param name="filter">Фильтр</param>
    /// <returns>Сущности</returns>
    public virtual IEnumerable<TEntity> FillResult(XmlDocument db, IEnumerable<TEntity> entities, TFilter filter)
    {
        // Hook for filling a whole list with non-XML data; by default the entities pass through
        // unchanged.
        return entities;
    }

    /// <summary>
    /// Counts the created and filtered nodes without converting them to entities.
    /// </summary>
    public int Count(XmlDocument db, TFilter filter)
    {
        IQueryable<XmlNode> query = SelectNodesByFilter(db, filter);

        return query.Count();
    }
}
