/*
 * Holds a settable connection string and command text, both empty by default.
 */
namespace Jalsanex.Extensions;

public sealed class SqlReaderConfiguration
{
    public string ConnectionString { get; set; } = string.Empty;
    public string CommandText { get; set; } = string.Empty;
}
