/*
 * Reads and writes the schema version of each named type in a SQLite document's file_version
 * table, which is created on demand before every command. SQLiteFileVersionInfo is one row of that
 * table: a type name and its version, starting as empty and 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Kit.Helpers.Repository
{
    public class SQLiteFileVersionInfo
    {
        public SQLiteFileVersionInfo()
        {
            Type = string.Empty;
            Version = 0;
        }

        public string Type { get; set; }

        public long Version { get; set; }
    }

    public class SQLiteVersionRepository : ISQLiteVersionRepository
    {
        private const string _createIfNotExists =
            "create table if not exists file_version (type text not null primary key, version integer not null); " +
            "";
        private const string _select =
            "select type, version from file_version; " +
            "";
        /// <summary>
        /// The type is the primary key, so the delete followed by an insert acts as an upsert. For
        /// example, setting "sqlite_all" to 3 leaves exactly one row for that type.
        /// </summary>
        private const string _setByType =
            "delete from file_version where type = :type; " +
            "insert into file_version (type, version) values (:type, :version); " +
            "";


        public SQLiteVersionRepository()
        {
        }

        /// <summary>
        /// Because the create statement runs first, reading a document that has no version table
        /// adds an empty one to the file and returns an empty sequence.
        /// </summary>
        public IEnumerable<SQLiteFileVersionInfo> Select(FileContentSqlite fileContentSqlite)
        {
            return fileContentSqlite.ConnectionString
                .PrepareExecute<SQLiteFileVersionInfo> (_createIfNotExists + _select)
                .AsSqlText()
                .WithStrictSyntax()
                .AddConverter((record, lst) => lst.Add(new SQLiteFileVersionInfo
                {
                    Type = record.Get<string>("type"),
                    Version = record.Get<long>("version")
                }))
                .ExecuteSelectMany();
        }

        public void Set(FileContentSqlite fileContentSqlite, SQLiteFileVersionInfo info)
        {
            fileContentSqlite.ConnectionString
                .PrepareExecute(_createIfNotExists + _setByType)
                .AsSqlText()
                .WithStrictSyntax()
                .AddParameter("type", info.Type)
                .AddParameter("version", info.Version)
                .ExecuteNonQuery();
        }
    }
}
