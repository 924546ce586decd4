/*
 * Filter contracts that supply a content key plus a root or item key, row version read, write and
 * increment on XML nodes, and the outcome codes of an update.
 */
using System.Xml;

namespace Kit.Helpers.Repository.Xml;

public interface IXmlFilter<out TContentKey, out TKey>
{
    TKey GetRootKey();
    TContentKey GetXmlContentKey();
}
public interface IXmlSimpleFilter<out TContentKey, out TKey>
{
    TKey GetKey();
    TContentKey GetXmlContentKey();
}


/// <summary>
/// Extends the simple filter with a root key, so a single filter addresses both an item and its
/// root.
/// </summary>
public interface IXmlComplexFilter<out TContentKey, out TRootKey, out TKey> : IXmlSimpleFilter<TContentKey, TKey>
{
    TRootKey RootKeyId();
}

public interface IRowVersionRepository
{
    int GetRowVersion(XmlNode xmlNode);
    void SetRowVersion(XmlNode xmlNode, int newVersionId);
    int IncreaseRowVersion(XmlNode xmlNode);
}

public enum UpdateStatuses
{
    Ok = 1,
    DocumentRowVersionNotChecked = 2,
    RowVersionNotChecked = 3,
    Cancel = 4
}
