/*
 * Key-value store inside a SQLite document's global_var table, which is created on demand by
 * prefixing every command with its create-if-not-exists statement. Get reads one value by key. Set
 * always deletes the key first and inserts the new value only when it is not blank.
 */
using System.Linq;

namespace Kit.Helpers.Repository
{
    public class SQLiteGlobalVarRepository : ISQLiteGlobalVarRepository
    {
        private const string _createIfNotExists =
            "create table if not exists global_var (key text not null primary key, value text not null); " +
            "";
        private const string _getByKey =
            "select main.value from global_var main where main.key = :key; " +
            "";
        private const string _deleteByKey =
            "delete from global_var where key = :key; " +
            "";
        /// <summary>
        /// A plain insert fails on the primary key if the key already exists, which is why Set
        /// always runs the delete before it.
        /// </summary>
        private const string _setByKey =
            "insert into global_var (key, value) values (:key, :value); " +
            "";

        public SQLiteGlobalVarRepository()
        {
        }

        public string Get(FileContentSqlite fileContentSqlite, string key)
        {
            return fileContentSqlite.ConnectionString
                .PrepareExecute(_createIfNotExists + _getByKey)
                .AsSqlText()
                .WithStrictSyntax()
                .AddParameter("key", key)
                .ExecuteScalar<string>();
        }

        public void Set(FileContentSqlite fileContentSqlite, string key, string value)
        {
            // A blank value deletes the key without storing anything. For example, Set(f, "a", "
            // ") leaves no row for "a". Turning the value into null keeps AddParameterIfNotNull
            // from adding a :value parameter that the delete-only command does not use.
            string commandText = _createIfNotExists + _deleteByKey;
            if (!string.IsNullOrWhiteSpace(value))
                commandText += _setByKey;
            else
                value = null;

            fileContentSqlite.ConnectionString
                .PrepareExecute(commandText)
                .AsSqlText()
                .WithStrictSyntax()
                .AddParameter("key", key)
                .AddParameterIfNotNull("value", value)
                .ExecuteNonQuery();
        }
    }
}
