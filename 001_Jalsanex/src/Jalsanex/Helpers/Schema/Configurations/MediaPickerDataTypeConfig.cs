/*
 * Holds media picker data type settings: no crops, no filter or start node, at most one item,
 * local focal points on, and user start nodes respected.
 */
using Umbraco.Cms.Core.PropertyEditors;
using Umbraco.Cms.Core.Serialization;
using Umbraco.Cms.Core.Services;
using static Umbraco.Cms.Core.PropertyEditors.MediaPicker3Configuration;

namespace Jalsanex.Helpers.Schema.Configurations;

public sealed class MediaPickerDataTypeConfig : DataTypeConfigBase
{
    public CropConfiguration[] Crops { get; set; } = Array.Empty<CropConfiguration>();
    public string? Filter { get; set; }
    /// <summary>
    /// Min 0 and Max 1 allow either an empty picker or a single item.
    /// </summary>
    public NumberRange ValidationLimit { get; set; } = new NumberRange
    {
        Min = 0,
        Max = 1
    };
    public Guid? StartNodeId { get; set; }
    public bool Multiple { get; set; } = false;
    public bool EnableLocalFocalPoint { get; set; } = true;
    public bool IgnoreUserStartNodes { get; set; } = false;
}
