/*
 * Carries the inputs for one SQL execution: connection string, command text, a timeout where 0
 * means default, and named parameters that start as an empty dictionary.
 */
namespace Jalsanex.Core.Halide;

public sealed class SqlExecuteSettings
{
    private readonly Dictionary<string, object> _parametersDictionary;
    public Dictionary<string, object> ParametersDictionary
    {
        get => _parametersDictionary;
        init => _parametersDictionary = value;
    }

    public string CommandText { get; init; } = string.Empty;

    public string ConnectionString { get; init; } = string.Empty;

    public int CommandTimeoutSeconds { get; init; }

    public SqlExecuteSettings()
    {
        _parametersDictionary = new();
    }
}
