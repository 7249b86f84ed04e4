/*
 * Holds URL picker data type settings: zero to one link by default, a "small" overlay, the anchor
 * kept visible, and user start nodes respected.
 */
using Umbraco.Cms.Core.PropertyEditors;
using Umbraco.Cms.Core.Serialization;
using Umbraco.Cms.Core.Services;

namespace Jalsanex.Helpers.Schema.Configurations;

public sealed class MultiUrlPickerDataTypeConfig : DataTypeConfigBase
{
    public int MaxNumber { get; set; } = 1;
    public bool IgnoreUserStartNodes { get; set; } = false;
    public string OverlaySize { get; set; } = "small";
    public bool HideAnchor { get; set; } = false;
    public int MinNumber { get; set; } = 0;
}
