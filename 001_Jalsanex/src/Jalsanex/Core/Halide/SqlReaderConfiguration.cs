/*
 * Holds a connection string and command text, both defaulting to empty.
 */
using System.Linq.Expressions;

namespace Jalsanex.Core.Halide;

public sealed class SqlReaderConfiguration
{
    public string ConnectionString { get; set; } = string.Empty;
    public string CommandText { get; set; } = string.Empty;
}
