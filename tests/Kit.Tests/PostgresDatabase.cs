using Npgsql;

namespace Kit.Tests;

/// <summary>
/// The PostgreSQL server that tests/run.sh starts; each test class works in a schema of its own.
/// </summary>
public static class PostgresDatabase
{
    public static string ConnectionString => Environment.GetEnvironmentVariable("KIT_TEST_POSTGRES")
        ?? throw new InvalidOperationException("KIT_TEST_POSTGRES is not set: run the tests through tests/run.sh");

    /// <summary>
    /// Drops and recreates the schema, runs the setup SQL in it and returns a connection string
    /// whose search path is that schema.
    /// </summary>
    public static string CreateSchema(string schema, string setupSql = "")
    {
        var connectionString = ConnectionString + ";Search Path=" + schema;
        using (var connection = new NpgsqlConnection(ConnectionString))
        {
            connection.Open();
            using var command = new NpgsqlCommand($"drop schema if exists {schema} cascade; create schema {schema}; set search_path to {schema}; {setupSql}", connection);
            command.ExecuteNonQuery();
            // Npgsql keeps one type catalogue per server, loaded before these types existed.
            connection.ReloadTypes();
        }
        return connectionString;
    }

    public static object? Scalar(string connectionString, string sql)
    {
        using var connection = new NpgsqlConnection(connectionString);
        connection.Open();
        using var command = new NpgsqlCommand(sql, connection);
        return command.ExecuteScalar();
    }
}
