/*
 * Holds a file's type text and numeric version, which start as an empty string and zero.
 */
namespace Kit.Helpers.Repository.Xml;

public class XmlFileVersionInfo
{
    public XmlFileVersionInfo()
    {
        Type = string.Empty;
        Version = 0;
    }

    public string Type { get; set; }

    public long Version { get; set; }
}
