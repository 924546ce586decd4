/*
 * Holds a connection string value and an engine type, and can open and keep a live connection for
 * that engine. The connection is stored as object, so callers cast it to the engine's connection
 * class. Dispose, or opening a new connection, closes the one held before.
 */
namespace Kit.Helpers
{
    public class ConnectionString : IConnectionString, IDisposable
    {
        private string _value = string.Empty;

        public string Value
        {
            get => _value;
            // Stores the result of ServerMapPath on the given string, not the raw text.
            set => _value = value.ServerMapPath();
        }

        public ConnectionStringType Type { get; set; } = ConnectionStringType.Undefined;

        /// <summary>
        /// JsonIgnore keeps the live connection out of JSON output.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public object? DatabaseConnection { get; set; } = null;

        public void CreateAndOpenConnection()
        {
            // Undefined or any other type throws NotImplementedException, so Type must be set
            // before this is called.
            (this.DatabaseConnection as IDisposable)?.Dispose();
            switch (this.Type)
            {
                case ConnectionStringType.Postgres:
                    DatabaseConnection = new Npgsql.NpgsqlConnection(Value);
                    (DatabaseConnection as Npgsql.NpgsqlConnection)!.Open();
                    break;
                case ConnectionStringType.SQLite:
                    DatabaseConnection = new Microsoft.Data.Sqlite.SqliteConnection(Value.CreateSQLiteConnectionString("ReadWrite"));
                    (DatabaseConnection as Microsoft.Data.Sqlite.SqliteConnection)!.Open();
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public void Dispose()
        {
            (this.DatabaseConnection as IDisposable)?.Dispose();
            this.DatabaseConnection = null;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// When this object is collected, the finalizer disposes the held connection if it is
        /// IDisposable.
        /// </summary>
        ~ConnectionString()
        {
            (this.DatabaseConnection as IDisposable)?.Dispose();
            this.DatabaseConnection = null;
        }
    }
}
