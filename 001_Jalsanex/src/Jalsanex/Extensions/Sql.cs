/*
 * Runs one SQL command against a database from a SqlExecuteSettings, in a blocking or an async
 * form, and returns nothing to the caller. Each call builds its own connection and command, copies
 * the settings' timeout and parameters onto the command, opens the connection and executes through
 * a reader that is closed at once. Any failure is caught, the connection is closed if still open,
 * and a new Exception carrying the original message is thrown.
 */
using System.Data;
using Microsoft.Data.SqlClient;

namespace Jalsanex.Extensions;

public sealed class Sql
{
    public static void Execute(SqlExecuteSettings sqlExecuteSettings)
    {
        using SqlConnection conn = new(sqlExecuteSettings.ConnectionString);
        using SqlCommand comm = new();
        comm.CommandText = sqlExecuteSettings.CommandText;
        comm.Connection = conn;
        // A timeout of zero or less leaves the command's default timeout in place.
        if (sqlExecuteSettings.CommandTimeoutSeconds > 0) comm.CommandTimeout = sqlExecuteSettings.CommandTimeoutSeconds;

        if (sqlExecuteSettings.ParametersDictionary.Any())
        {
            foreach ((string parameterName, object parameterValue) in sqlExecuteSettings.ParametersDictionary)
            {
                _ = comm.Parameters.AddWithValue(parameterName, parameterValue);
            }

            // Supplying any parameter switches the command to stored procedure mode, so
            // CommandText must then name a procedure; with no parameters it runs as plain text.
            comm.CommandType = CommandType.StoredProcedure;
        }

        try
        {
            conn.Open();
            // The reader serves only to execute the command; any returned rows are discarded
            // unread.
            using var rdr = comm.ExecuteReader();
            rdr.Close();
        }
        catch (Exception exception)
        {
            if (conn.State != ConnectionState.Closed)
            {
                conn.Close();
            }

            // The new exception keeps only the prefixed message; the caught exception is not
            // attached as its inner exception.
            throw new Exception("SqlExecute() => " + exception.Message);
        }

        conn.Close();
    }

    public static async ValueTask ExecuteAsync(SqlExecuteSettings sqlExecuteSettings)
    {
        await using SqlConnection conn = new(sqlExecuteSettings.ConnectionString);
        await using SqlCommand comm = new();
        comm.CommandText = sqlExecuteSettings.CommandText;
        comm.Connection = conn;
        if (sqlExecuteSettings.CommandTimeoutSeconds > 0) comm.CommandTimeout = sqlExecuteSettings.CommandTimeoutSeconds;

        if (sqlExecuteSettings.ParametersDictionary.Any())
        {
            foreach ((string parameterName, object parameterValue) in sqlExecuteSettings.ParametersDictionary)
            {
                _ = comm.Parameters.AddWithValue(parameterName, parameterValue);
            }

            comm.CommandType = CommandType.StoredProcedure;
        }

        try
        {
            await conn.OpenAsync();
            await using var rdr = await comm.ExecuteReaderAsync();
            await rdr.CloseAsync();
        }
        catch (Exception exception)
        {
            if (conn.State != ConnectionState.Closed)
            {
                await conn.CloseAsync();
            }

            throw new Exception("SqlExecute() => " + exception.Message);
        }

        await conn.CloseAsync();
    }
}
