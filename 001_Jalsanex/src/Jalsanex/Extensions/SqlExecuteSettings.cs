/*
 * Carries the inputs for Sql.Execute and ExecuteAsync; adding any parameter makes the command a
 * stored procedure.
 */
namespace Jalsanex.Extensions;

public sealed class SqlExecuteSettings
{
    public int CommandTimeoutSeconds { get; init; }
    public string CommandText { get; init; } = string.Empty;
    public string ConnectionString { get; init; } = string.Empty;
    public Dictionary<string, object> ParametersDictionary { get; } = [];
}
