/*
 * Describes a database connection by engine type and text; the live connection object is excluded
 * from JSON serialization.
 */
using System.Text.Json.Serialization;

namespace Kit.Helpers;

public enum ConnectionStringType
{
    Undefined = 0,
    Postgres = 1,
    SQLite = 2
}

public interface IConnectionString
{
    ConnectionStringType Type { get; }
    string Value { get; }
    [JsonIgnore]
    object DatabaseConnection { get; }
}
