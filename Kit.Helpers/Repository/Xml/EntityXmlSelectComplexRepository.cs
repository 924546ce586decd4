/*
 * Selects XML entity nodes in three narrowing steps: find the element whose guid attribute matches
 * the filter's root key, descend to the parent container, optionally step into a named
 * intermediate child, and list the entity elements under it. It extends the simple select repository
 * and overrides only how the query is built. Filtering, conversion, paging and counting are
 * inherited from the base and run unchanged on the narrowed node set. Both guid lookups try the
 * key text as given and then in upper case.
 */
using Kit.Helpers.Repository.Converter;
using System.Xml;

namespace Kit.Helpers.Repository.Xml;

public abstract class EntityXmlSelectComplexRepository<TEntity, TFilter, TKey, TRootKey, TContextKey>
    : EntityXmlSelectSimpleRepository<TEntity, TFilter, TKey, TContextKey>
    where TEntity : XmlComplexClass<TKey, TRootKey, TContextKey>
    where TFilter : IXmlComplexFilter<TContextKey, TRootKey, TKey>
{
    /// <summary>
    /// Создает экземпляр класса EntityXmlSelectComplexRepository
    /// </summary>
    /// <param name="parentElementName">Наименование родительского элемента</param>
    /// <param name="path">Путь к документу. Может содержать идентификатор шаблона (заполняется в зависимости от типа Xml)</param>
    /// <param name="element">Xml элемент (например Library)</param>
    /// <param name="converter">Конвертер для элемента Xml</param>
    public EntityXmlSelectComplexRepository(string parentElementName, string path, string element, IConverter<XmlNode, TEntity> converter)
        : base(parentElementName, path, element)
    {
        // The converter stored here is what the base ConvertToEntity uses to turn each selected
        // node into an entity; the constructors without a converter leave it unset, so conversion
        // then depends on a subclass override.
        _converter = converter;
    }

    /// <summary>
    /// Создает экземпляр класса EntityXmlSelectComplexRepository
    /// </summary>
    /// <param name="path">Путь к документу. Может содержать идентификатор шаблона (заполняется в зависимости от типа Xml)</param>
    /// <param name="element">Xml элемент (например Library)</param>
    /// <param name="converter">Конвертер для элемента Xml</param>
    public EntityXmlSelectComplexRepository(string path, string element, IConverter<XmlNode, TEntity> converter)
        : base(path, element)
    {
        _converter = converter;
    }

    /// <summary>
    /// Создает экземпляр класса EntityXmlSelectComplexRepository
    /// </summary>
    /// <param name="element">Xml элемент (например Library)</param>
    /// <param name="converter">Конвертер для элемента Xml</param>
    public EntityXmlSelectComplexRepository(string element, IConverter<XmlNode, TEntity> converter)
        : base(element)
    {
        _converter = converter;
    }

    /// <summary>
    /// Создает экземпляр класса EntityXmlSelectComplexRepository
    /// </summary>
    /// <param name="element">Xml элемент (например Library)</param>
    public EntityXmlSelectComplexRepository(string element)
        : base(element)
    {}

    /// <summary>
    /// Создает экземпляр класса EntityXmlSelectComplexRepository
    /// </summary>
    /// <param name="path">Путь к документу. Может содержать идентификатор шаблона (заполняется в зависимости от типа Xml)</param>
    /// <param name="element">Xml элемент (например Library)</param>
    public EntityXmlSelectComplexRepository(string path, string element)
        : base(path, element)
    { }

    /// <summary>
    /// Создает экземпляр класса EntityXmlSelectComplexRepository
    /// </summary>
    /// <param name="rootElementName">Наименование промежуточного элемента: является полу родительским для первого родителя</param>
    /// <param name="path">Путь к документу. Может содержать идентификатор шаблона (заполняется в зависимости от типа Xml)</param>
    /// <param name="element">Xml элемент (например Library)</param>
    public EntityXmlSelectComplexRepository(string rootElementName, string path, string element) : base(rootElementName, path, element)
    {}

    /// <summary>
    /// Выбрать ноды по ключу
    /// </summary>
    /// <param name="db">Xml-Документ</param>
    /// <param name="key">Ключ</param>
    /// <returns>Список нод</returns>
    protected virtual XmlNodeList SelectNodesByKey(XmlDocument db, TKey key)
    {
        // Builds the XPath from the element name, prefixing the intermediate element and the path
        // when they are set; for example, path "Libraries" and element "Library" give
        // "Libraries/Library".
        string xpath = _elementName ?? "";
        if (!string.IsNullOrEmpty(_rootElementName))
        {
            xpath = _rootElementName + "/" + xpath;
        }
        if (!string.IsNullOrWhiteSpace(_path))
        {
            xpath = _path + "/" + xpath;
        }

        // A relative expression is made document-wide with "//", so the example becomes
        // "//Libraries/Library"; an expression already starting with "/" is kept as is.
        if (!xpath.StartsWith("/"))
        {
            xpath = "//" + xpath;
        }

        // Matches elements whose guid attribute equals the key's text form exactly.
        XmlNodeList xmlNodes = db.SelectNodes($@"{xpath}[@guid=""{key}""]")!;

        // The upper-cased retry runs only when the exact text found nothing, so a guid stored in
        // upper case still matches a key whose text is lower case, as Guid.ToString produces.
        if (xmlNodes.Count == 0)
        {
            xmlNodes = db.SelectNodes(xpath + @"[@guid=""" + key.ToString()!.ToUpper() + @"""]")!;
        }
        return xmlNodes;
    }

    #region "CreateQuery"

    /// <summary>
    /// Получить корневой элемент (<see cref="IXmlRootKeyFilter{TRootKey}.RootKeyId"/>)
    /// </summary>
    /// <param name="document">Документ</param>
    /// <param name="key">Ключ корневого элемента</param>
    /// <returns>Корневой элемент или <see langword="null"/></returns>
    public virtual XmlNode? GetRootNode(XmlDocument document, TRootKey key)
    {
        #region "+ RootKeyId"
        // Searches every element in the document for a guid attribute equal to the root key, with
        // the key text filling the {0} placeholder; the upper-cased key is tried only when the
        // first search returns null.
        XmlNode? root = document.SelectSingleNode("//*[@guid=\"{0}\"]".ApplyFormat(key!.ToString())) 
            ?? document.SelectSingleNode("//*[@guid=\"{0}\"]".ApplyFormat(key.ToString()!.ToUpper()));
        #endregion

        return root;
    }

    /// <summary>
    /// Создает Query по заданному фильтру
    /// </summary>
    /// <param name="db">Xml-Документ</param>
    /// <param name="filter">Фильтр</param>
    /// <returns>Query со значениями</returns>
    public override IQueryable<XmlNode> CreateQuery(XmlDocument db, TFilter filter)
    {
        #region "+ RootKeyId"
        // A missing root is replaced by a detached, childless element named Empty, so the
        // following steps need no null checks and end in an empty sequence.
        XmlNode? root = GetRootNode(db, filter.RootKeyId()) ?? db.CreateElement("Empty")!;
        #endregion
        #region "+ ParentKeyId"

        // The inherited GetParentNode resolves the configured path under the root and, when an
        // intermediate name is set, steps into that child as well; a null result is again replaced
        // by a childless Empty element.
        XmlNode? parent = GetParentNode(root) ?? db.CreateElement("Empty")!;

        #endregion
        #region "Query"
        // The element name is evaluated as a relative XPath, so only direct children of the parent
        // with that name are listed. AsQueryable wraps this in-memory sequence, so later LINQ
        // operators run in memory.
        return parent.SelectNodes(_elementName!)!.Cast<XmlNode>().AsQueryable();
        #endregion
    }
    #endregion
}
