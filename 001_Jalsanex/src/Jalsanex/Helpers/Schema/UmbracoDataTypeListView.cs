using System;
using NPoco;

namespace Jalsanex.Helpers.Schema;

/// <summary>
///     Flat data type row read from <c>umbracoDataType</c>. <see cref="Config" /> is the raw
///     value stored in the column.
/// </summary>
[TableName("umbracoDataType")]
[PrimaryKey("nodeId")]
public sealed class UmbracoDataTypeListView
{
    /// <summary>
    /// Key column named by the PrimaryKey attribute, so NPoco maps rows on nodeId.
    /// </summary>
    public int NodeId { get; set; }
    public Guid UniqueId { get; set; }
    public string PropertyEditorAlias { get; set; } = string.Empty;
    public string DbType { get; set; } = string.Empty;
    /// <summary>
    /// Starts empty, so a row read with no stored value reads as an empty string.
    /// </summary>
    public string Config { get; set; } = string.Empty;
    public string PropertyEditorUiAlias { get; set; } = string.Empty;
}
