/*
 * Upgrade step for "sqlite_all" files from version 0 to version 1 that creates the procedures
 * table, keyed by procedure name.
 */
using Kit.Helpers.Repository;
using Microsoft.Extensions.FileProviders.Physical;

namespace Kit.Helpers.Service
{
    /// <summary>
    /// Обновление файла до версии 1
    /// </summary>
    public class UpdateSQLiteAllToVersion1 : SQLiteVersionUpdateItem
    {
        private const string _createTableProcedures = @"
create table procedures (
    procedure_name text not null primary key,
    params text not null,
    text text not null
);
";
        public override string FileTypeKey => FileTypeKeys.SQLiteAll;
        public override int OldVersion => 0;

        
        public override int NewVersion => 1;

        public override void Execute(FileContentSqlite file)
        {
            // SQLiteVersionService stores version 1 only after this call returns, so an exception
            // here leaves the file recorded at version 0.
            file.ConnectionString
                .PrepareExecute(_createTableProcedures)
                .AsSqlText()
                .WithStrictSyntax()
                .ExecuteNonQuery();
        }
    }
}
