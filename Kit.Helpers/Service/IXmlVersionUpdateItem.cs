/*
 * One upgrade step for an XML document of a file type, from OldVersion to NewVersion.
 */
using System.Xml;

namespace Kit.Helpers.Service;
public interface IXmlVersionUpdateItem
{
    void Execute(XmlDocument document);
    string FileTypeKey { get; }
    int OldVersion { get; }
    int NewVersion { get; }
}
