/*
 * Data carriers that SqlHelperFluent fills and hands to the engine-specific helpers. They hold the
 * command text, the command kind, the connection, named parameters and custom types, plus per-row
 * converters for select calls.
 */
using System.Text.Json.Serialization;
using Npgsql;
using NpgsqlTypes;

namespace Kit.Helpers
{
    /// <summary>
    /// Wraps a parameter value to mark it as an output parameter; AddOutputParameter stores
    /// DBNull.Value here when given null.
    /// </summary>
    public class OutputValue
    {
        public object Value;
    }

    public class CustomType
    {
        public string Name { get; set; }

        public Type Type { get; set; }

        public CustomType(string name, Type type)
        {
            Name = name;
            Type = type;
        }
    }

    public class RequestParams
    {
        public string CommandText { get; set; } = string.Empty;

        /// <summary>
        /// Defaults to plain text here, while a new SqlHelperFluent starts as a stored procedure.
        /// </summary>
        public bool IsStoredProcedure { get; set; } = false;

        public bool WithStrictSyntax { get; set; } = false;

        public IConnectionString ConnectionString { get; set; } = new ConnectionString();

        public IEnumerable<KeyValuePair<string, object>>? Parameters { get; set; }

        public IEnumerable<CustomType>? CustomTypes { get; set; }
    }

    public class RequestParamsSelect<TEntity> : RequestParams
    {
        /// <summary>
        /// Starts as an empty array, never null.
        /// </summary>
        public IEnumerable<Action<IDataRecordSpecified, IList<TEntity>>> Converters { get; set; } = Array.Empty<Action<IDataRecordSpecified, IList<TEntity>>>();
    }
}
