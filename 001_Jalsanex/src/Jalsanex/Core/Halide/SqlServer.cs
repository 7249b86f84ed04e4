/*
 * Runs one SQL statement or stored procedure described by SqlExecuteSettings against SQL Server,
 * with blocking and asynchronous methods that take the same steps. Each call builds its own
 * connection and command, copies the text, timeout and parameters across, opens the connection,
 * executes a reader and closes it unread. On an error the connection is closed and a new Exception
 * carrying only the original message is thrown.
 */
using System.Data;
using Microsoft.Data.SqlClient;

namespace Jalsanex.Core.Halide;

public sealed class SqlServer
{
    public static void Execute(SqlExecuteSettings sqlExecuteSettings)
    {
        // Parsing through the builder makes a malformed connection string throw here, before any
        // connection exists.
        SqlConnectionStringBuilder sqlConnectionStringBuilder = new(sqlExecuteSettings.ConnectionString);

        using SqlConnection sqlConnection = new(sqlConnectionStringBuilder.ToString());
        using SqlCommand sqlCommand = new();

        sqlCommand.CommandText = sqlExecuteSettings.CommandText;
        sqlCommand.Connection = sqlConnection;
        // Only positive values override the default timeout, so a setting of 0 keeps the default
        // instead of meaning no limit.
        if (sqlExecuteSettings.CommandTimeoutSeconds > 0) sqlCommand.CommandTimeout = sqlExecuteSettings.CommandTimeoutSeconds;

        // Any parameter switches the command to stored-procedure mode, so CommandText must then be
        // a procedure name; an empty dictionary leaves it as text.
        if (sqlExecuteSettings.ParametersDictionary.Any())
        {
            foreach ((string name, object value) in sqlExecuteSettings.ParametersDictionary)
            {
                sqlCommand.Parameters.AddWithValue(name, value);
            }

            sqlCommand.CommandType = CommandType.StoredProcedure;
        }

        try
        {
            sqlConnection.Open();

            using SqlDataReader sqlReader = sqlCommand.ExecuteReader();

            // Closed without reading, so any returned rows are discarded.
            sqlReader.Close();
        }
        catch (Exception ex)
        {
            if (sqlConnection.State != ConnectionState.Closed)
            {
                sqlConnection.Close();
            }

            throw new Exception($"SqlExecute() => {ex.Message}");
        }

        sqlConnection.Close();
    }

    public static async Task ExecuteAsync(SqlExecuteSettings sqlExecuteSettings)
    {
        SqlConnectionStringBuilder sqlConnectionStringBuilder = new(sqlExecuteSettings.ConnectionString);

        await using (SqlConnection sqlConnection = new(sqlConnectionStringBuilder.ToString()))
        {
            await using (SqlCommand sqlCommand = new())
            {
                sqlCommand.CommandText = sqlExecuteSettings.CommandText;
                sqlCommand.Connection = sqlConnection;
                if (sqlExecuteSettings.CommandTimeoutSeconds > 0) sqlCommand.CommandTimeout = sqlExecuteSettings.CommandTimeoutSeconds;

                if (sqlExecuteSettings.ParametersDictionary.Any())
                {
                    foreach ((string name, object value) in sqlExecuteSettings.ParametersDictionary)
                    {
                        sqlCommand.Parameters.AddWithValue(name, value);
                    }

                    sqlCommand.CommandType = CommandType.StoredProcedure;
                }

                try
                {
                    await sqlConnection.OpenAsync();
                    await using SqlDataReader sqlReader = await sqlCommand.ExecuteReaderAsync();
                    await sqlReader.CloseAsync();
                }
                catch (Exception ex)
                {
                    if (sqlConnection.State != ConnectionState.Closed)
                    {
                        await sqlConnection.CloseAsync();
                    }

                    throw new Exception($"SqlExecute() => {ex.Message}");
                }
            }

            // Reached only when no exception escaped; closes the connection before the using block
            // disposes it.
            await sqlConnection.CloseAsync();
        }
    }
}
