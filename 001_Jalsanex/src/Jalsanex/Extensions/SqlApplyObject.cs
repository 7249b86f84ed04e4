namespace Jalsanex.Extensions;

/// <summary>
/// One generated "outer apply openjson(...)" level: the JSON path it opens, the SQL column it
/// exposes, the statement itself and the columns of its "with (...)" clause.
/// </summary>
public sealed class SqlApplyObject
{
    public string JsonPath { get; set; } = string.Empty;

    public string SqlColumn { get; set; } = string.Empty;

    public string Statement { get; set; } = string.Empty;

    public List<string> WithStatements { get; } = [];
}
