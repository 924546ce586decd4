/*
 * Tags a SQLite file with a file type, runs updates for its types and returns a bool, and reads or
 * writes its row version.
 */
using Kit.Helpers.Repository;

namespace Kit.Helpers.Service;

public interface ISQLiteVersionService
{
    void AppendType(FileContentSqlite fileContentSqlite, string fileTypeKey);
    bool UpdateByTypes(FileContentSqlite fileContentSqlite);
    int GetRowVersion(FileContentSqlite fileContentSqlite);
    void SetRowVersion(FileContentSqlite fileContentSqlite, int rowVersion);
}
