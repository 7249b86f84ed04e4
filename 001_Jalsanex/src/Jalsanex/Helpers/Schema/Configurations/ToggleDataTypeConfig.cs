/*
 * Holds toggle data type settings: off by default, with labels shown that read "Enabled" and
 * "Disabled" unless they are changed.
 */
using Umbraco.Cms.Core.PropertyEditors;
using Umbraco.Cms.Core.Serialization;
using Umbraco.Cms.Core.Services;

namespace Jalsanex.Helpers.Schema.Configurations;

public sealed class ToggleDataTypeConfig : DataTypeConfigBase
{
    public bool Default { get; set; } = false;
    public bool ShowLabels { get; set; } = true;
    public string LabelOn { get; set; } = "Enabled";
    public string LabelOff { get; set; } = "Disabled";
}
