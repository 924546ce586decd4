/*
 * Tests a repository that keeps document content as SQLite files with versioned schemas. The
 * constructor builds a version service from two update items, the shared UpdateSQLiteAllToVersion1
 * and CreateNotes, and the factory makes the repository for the file-service type from that
 * service and the global-variable repository. The tests check that Init creates and versions a
 * file, that content and row versions survive a write and a reread, how CreateContentData treats
 * an existing file or non-SQLite content, and that an older file is upgraded when it is loaded.
 */
using Kit.Helpers;
using Kit.Helpers.Repository;
using Kit.Helpers.Service;

namespace Kit.Tests;

public class SQLiteDocumentStoreTests : IDisposable
{
    private readonly TempFolder _folder = new();
    private readonly SQLiteVersionService _versionService;
    private readonly SQLiteFileFullPathRepository _repository;

    /// <summary>
    /// Moves the file-service type from version 0 to 1 by creating the note table. Tests query that
    /// table to show that the step ran.
    /// </summary>
    private class CreateNotes : SQLiteVersionUpdateItem
    {
        public override string FileTypeKey => FileTypeKeys.SQLiteFileService;
        public override int OldVersion => 0;
        public override int NewVersion => 1;
        public override void Execute(FileContentSqlite file) =>
            file.ConnectionString.PrepareExecute("create table note (text text)").AsSqlText().WithStrictSyntax().ExecuteNonQuery();
    }

    public SQLiteDocumentStoreTests()
    {
        var globalVars = new SQLiteGlobalVarRepository();
        _versionService = new SQLiteVersionService(new SQLiteVersionRepository(), globalVars, new ISQLiteVersionUpdateItem[] { new UpdateSQLiteAllToVersion1(), new CreateNotes() });
        _repository = new SQLiteFileFullPathFactory(_versionService, globalVars).Create(FileTypeKeys.SQLiteFileService);
    }

    public void Dispose() => _folder.Dispose();

    /// <summary>
    /// Works only for SQLite content, because it casts to FileContentSqlite.
    /// </summary>
    private static IConnectionString Db(IFileContent content) => ((FileContentSqlite)content).ConnectionString;

    private static long Count(IFileContent content, string sql) => Db(content).PrepareExecute(sql).AsSqlText().WithStrictSyntax().ExecuteScalar<long>();

    [Fact]
    public void InitCreatesTheFileThenContentIsReadWrittenAndVersioned()
    {
        var path = _folder.File("doc.sqlite");
        // After Init, the version table lists both types at version 1, the procedures table exists
        // but is empty, and the row version is 0.
        _repository.Init(path);

        Assert.True(File.Exists(path));
        var content = _repository.GetContentData(path);
        var versions = new SQLiteVersionRepository().Select((FileContentSqlite)content).ToDictionary(x => x.Type, x => x.Version);
        Assert.Equal(new Dictionary<string, long> { ["sqlite_all"] = 1, ["sqlite_fileservice"] = 1 }, versions);
        Assert.Equal(0, Count(content, "select count(*) from procedures"));
        Assert.Equal(0, _repository.GetRowVersion(content));

        Db(content).PrepareExecute("insert into note (text) values ('first')").AsSqlText().WithStrictSyntax().ExecuteNonQuery();
        // The row version set here and the inserted note are both expected after UpdateContentData
        // and a fresh GetContentData.
        _versionService.SetRowVersion((FileContentSqlite)content, 7);
        _repository.UpdateContentData(path, content);

        var reread = _repository.GetContentData(path);
        Assert.Equal(1, Count(reread, "select count(*) from note"));
        Assert.Equal(7, _repository.GetRowVersion(reread));
    }

    [Fact]
    public void CreateContentDataSkipsOrRefusesAnExistingFile()
    {
        var path = _folder.File("existing.sqlite");
        // Returns true when it writes a new file.
        Assert.True(_repository.CreateContentData(path, _repository.GetContentDataDefault()));

        var other = _repository.GetContentDataDefault();
        Db(other).PrepareExecute("insert into note (text) values ('other')").AsSqlText().WithStrictSyntax().ExecuteNonQuery();
        // With skipIfExists, an existing file is left alone and false is returned. Without it, the
        // call throws. The next assertion shows that the file still has no note rows either way.
        Assert.False(_repository.CreateContentData(path, other, skipIfExists: true));
        Assert.ThrowsAny<Exception>(() => _repository.CreateContentData(path, other, skipIfExists: false));
        Assert.Equal(0, Count(_repository.GetContentData(path), "select count(*) from note"));
        // XML content is refused by this SQLite repository.
        Assert.ThrowsAny<Exception>(() => _repository.CreateContentData(path, new FileContentXml(new System.Xml.XmlDocument())));
    }

    [Fact]
    public void AnOlderFileIsUpgradedOnLoadAndWrittenBack()
    {
        var path = _folder.File("old.sqlite");
        // Records the file-service type on a new file without running its updates.
        var old = new FileContentSqlite(new ConnectionString { Type = ConnectionStringType.SQLite, Value = path });
        _versionService.AppendType(old, FileTypeKeys.SQLiteFileService);

        // Loading runs the pending update, so the note table exists, and the single stored version
        // row now reads 1.
        Assert.Equal(0, Count(_repository.GetContentData(path), "select count(*) from note"));
        var stored = new SQLiteVersionRepository().Select(old).Single();
        Assert.Equal(1, stored.Version);
        // UpdateByTypes on a file with no recorded types throws.
        Assert.ThrowsAny<Exception>(() => _versionService.UpdateByTypes(new FileContentSqlite(new ConnectionString { Type = ConnectionStringType.SQLite, Value = _folder.File("empty.sqlite") })));
    }
}
