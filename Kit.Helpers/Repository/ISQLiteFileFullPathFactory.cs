/*
 * Creates a SQLite path repository for a given file type key.
 */
namespace Kit.Helpers.Repository;

public interface ISQLiteFileFullPathFactory
{
    SQLiteFileFullPathRepository Create(string fileTypeKey);
}
