/*
 * Reads and sets an XML document's file type, with version defaulting to 0, initializes documents
 * for a type, and runs updates, returning a bool.
 */
using System.Xml;
using Kit.Helpers.Repository.Xml;

namespace Kit.Helpers.Service;
public interface IXmlVersionService
{
    string GetFileType(XmlDocument document);
    void SetFileType(XmlDocument document, string fileTypeKey, int version = 0, bool rewriteIfExist = false);
    void Init(XmlDocument document, string fileTypeKey);
    bool Update(XmlDocument document);
}
