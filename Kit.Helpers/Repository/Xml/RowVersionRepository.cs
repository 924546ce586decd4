/*
 * Reads, writes and increments an integer RowVersion attribute on XML nodes. IncreaseRowVersion
 * reads the current value, adds one, writes the new value back as text and returns it.
 */
using System.Xml;

namespace Kit.Helpers.Repository.Xml;

/// <summary>
/// Репозиторий версий
/// </summary>
public class RowVersionRepository : IRowVersionRepository
{
    /// <summary>
    /// Наименование атрибута версии
    /// </summary>
    private readonly string _attrNameRowVersion = "RowVersion";

    /// <inheritdoc/>
    public int GetRowVersion(XmlNode xmlNode) => xmlNode!.GetValueAttributeInt32(_attrNameRowVersion);

    /// <inheritdoc/>
    public void SetRowVersion(XmlNode xmlNode, int newVersionId) => xmlNode.SetAttributeValue(_attrNameRowVersion, newVersionId.ToString());

    /// <inheritdoc/>
    public int IncreaseRowVersion(XmlNode xmlNode)
    {
        int oldRowVersionId = GetRowVersion(xmlNode);
        // For example, a node with RowVersion "4" is set to "5", and 5 is returned.
        int newRowVersionId = oldRowVersionId + 1;

        SetRowVersion(xmlNode, newRowVersionId);

        return newRowVersionId;
    }

}
