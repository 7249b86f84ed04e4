/*
 * Holds radio list data type settings, starting with an empty value list.
 */
using Umbraco.Cms.Core.PropertyEditors;
using Umbraco.Cms.Core.Serialization;
using Umbraco.Cms.Core.Services;

namespace Jalsanex.Helpers.Schema.Configurations;

public sealed class RadioListDataTypeConfig : DataTypeConfigBase
{
    public List<string> ValueList { get; set; } = [];
}
