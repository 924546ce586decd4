/*
 * Constant string keys of the kind passed as fileTypeKey to the version services and path factory.
 */
namespace Kit.Helpers.Service;

public static class FileTypeKeys
{
    public const string SQLiteAll = "sqlite_all";
    public const string SQLiteFileService = "sqlite_fileservice";
    public const string XmlAll = "xml_all";
}
