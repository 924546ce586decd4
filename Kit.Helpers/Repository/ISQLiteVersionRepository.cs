/*
 * Lists and writes version records for SQLite file content.
 */
namespace Kit.Helpers.Repository;

public interface ISQLiteVersionRepository
{
    IEnumerable<SQLiteFileVersionInfo> Select(FileContentSqlite fileContentSqlite);
    void Set(FileContentSqlite fileContentSqlite, SQLiteFileVersionInfo info);
}
