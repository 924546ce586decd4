/*
 * Holds the element name, the optional root element name and the path that derived XML
 * repositories use to build their queries. Also defines two filter classes that return their
 * stored values as the XML content key and the root key.
 */
using Kit.Helpers.Repository.Converter;
using System;
using System.Xml;

namespace Kit.Helpers.Repository.Xml;

public abstract class EntityXmlRepository<TKey>
{
    #region fields, ctor

    protected string _elementName;
    protected string _rootElementName;
    /// <summary>
    /// Kept as the path when a constructor does not receive one.
    /// </summary>
    protected string _path = "{0}";

    public EntityXmlRepository(string elementName)
    {
        this._elementName = elementName;
    }

    public EntityXmlRepository(string path, string elementName)
    {
        this._elementName = elementName;
        this._path = path;
    }


    public EntityXmlRepository(string rootElementName, string path, string elementName)
    {
        this._elementName = elementName;
        this._rootElementName = rootElementName;
        this._path = path;
    }


    #endregion fields, ctor
}

/// <summary>
/// Id is not used by either accessor method; GetXmlContentKey returns RootXml and GetRootKey
/// returns RootKey.
/// </summary>
public class XmlFilter : IXmlFilter<int, Guid>
{
    public int RootXml { get; set; }

    public Guid RootKey { get; set; }

    public Guid? Id { get; set; }

    public int GetXmlContentKey() { return RootXml; }

    public Guid GetRootKey() { return RootKey; }
}

public class XmlFilterInt : IXmlFilter<int, int>
{
    public int RootXml { get; set; }

    public int RootKey { get; set; }

    public int? Id { get; set; }

    public int GetXmlContentKey() { return RootXml; }

    public int GetRootKey() { return RootKey; }
}
