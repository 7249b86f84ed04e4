/*
 * Maps one row of the umbracoDataType table for NPoco, keyed by nodeId; Config holds the data
 * type's configuration as one raw string.
 */
using NPoco;

namespace Jalsanex.Helpers.Schema
{
    [TableName("umbracoDataType")]
    [PrimaryKey("nodeId")]
    public sealed class UmbracoDataTypeBlockList
    {
        public int NodeId { get; set; }

        public string PropertyEditorAlias { get; set; } = string.Empty;

        public string DbType { get; set; } = string.Empty;

        public string Config { get; set; } = string.Empty;

        public string PropertyEditorUiAlias { get; set; } = string.Empty;
    }
}
