/*
 * One upgrade step for a file type, taking a SQLite file from OldVersion to NewVersion.
 */
using Kit.Helpers.Repository;

namespace Kit.Helpers.Service;

public interface ISQLiteVersionUpdateItem
{
    void Execute(FileContentSqlite file);
    string FileTypeKey { get; }
    int OldVersion { get; }
    int NewVersion { get; }
}
