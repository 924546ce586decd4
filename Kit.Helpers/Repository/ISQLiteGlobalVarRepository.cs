/*
 * Reads and writes string key-value variables for a SQLite file.
 */
namespace Kit.Helpers.Repository;

public interface ISQLiteGlobalVarRepository
{
    string Get(FileContentSqlite fileContentSqlite, string key);
    void Set(FileContentSqlite fileContentSqlite, string key, string value);
}
