/*
 * Holds label data type settings; the value type is "Long String" unless it is set.
 */
using Umbraco.Cms.Core.PropertyEditors;
using Umbraco.Cms.Core.Serialization;
using Umbraco.Cms.Core.Services;

namespace Jalsanex.Helpers.Schema.Configurations;

public sealed class LabelDataTypeConfig : DataTypeConfigBase
{
    public string ValueType { get; set; } = "Long String";
}
