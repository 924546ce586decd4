/*
 * Reads and writes file version information for an XML document.
 */
using System.Xml;

namespace Kit.Helpers.Repository.Xml;

public interface IXmlFileVersionRepository
{
    XmlFileVersionInfo Get(XmlDocument document);
    void Set(XmlDocument document, XmlFileVersionInfo info);
}
