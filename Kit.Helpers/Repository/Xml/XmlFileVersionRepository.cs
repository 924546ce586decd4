/*
 * Stores and reads a file's type and version as attributes of a FileVersion element directly under
 * the document's root element. Get returns null when the document has no root element or no such
 * child. Set checks its inputs and then writes both attributes as text.
 */
using System.Xml;

namespace Kit.Helpers.Repository.Xml;

/// <summary>
/// Репозиторий версии файла
/// </summary>
public class XmlFileVersionRepository : IXmlFileVersionRepository
{
    public XmlFileVersionInfo? Get(XmlDocument document)
    {
        XmlNode? node = document.DocumentElement?.SelectSingleNode("FileVersion");

        if (node is null)
            return null;

        return new XmlFileVersionInfo
        {
            Type = node.GetValueAttribute("type"),
            Version = node.GetValueAttributeInt64("version")
        };
    }

    public void Set(XmlDocument document, XmlFileVersionInfo info)
    {
        Check.IsNotNull(info, "info is not set");
        Check.IsNotNull(document.DocumentElement, "DocumentElement is not set");

        XmlNode node = document.DocumentElement!.SetElementValue("FileVersion", string.Empty);
        node.SetAttributeValue("type", info.Type);
        // The long version is written as its decimal text, which Get reads back as a 64-bit
        // integer.
        node.SetAttributeValue("version", info.Version.ToString());
    }

}
