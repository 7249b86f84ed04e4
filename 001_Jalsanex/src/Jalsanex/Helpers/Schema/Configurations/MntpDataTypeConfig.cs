/*
 * Holds picker data type settings: zero to one item by default, start nodes respected, and
 * ShowOpen off. The filter and tree source stay null unless they are set.
 */
using Umbraco.Cms.Core.PropertyEditors;
using Umbraco.Cms.Core.Serialization;
using Umbraco.Cms.Core.Services;

namespace Jalsanex.Helpers.Schema.Configurations;

public sealed class MntpDataTypeConfig : DataTypeConfigBase
{
    public int MaxNumber { get; set; } = 1;
    public bool IgnoreUserStartNodes { get; set; } = false;
    public bool ShowOpen { get; set; } = false;
    public int MinNumber { get; set; } = 0;
    public string Filter { get; set; }
    public MultiNodePickerConfigurationTreeSource TreeSource { get; set; }
}
