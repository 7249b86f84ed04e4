/*
 * Holds dropdown data type settings, with single selection and an empty value list unless they are
 * set.
 */
using Umbraco.Cms.Core.PropertyEditors;
using Umbraco.Cms.Core.Serialization;
using Umbraco.Cms.Core.Services;

namespace Jalsanex.Helpers.Schema.Configurations;

public sealed class DropdownDataTypeConfig : DataTypeConfigBase
{
    public bool Multiple { get; set; } = false;
    public List<string> ValueList { get; set; } = [];
}
