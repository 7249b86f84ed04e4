namespace Jalsanex.Models;

/// <summary>
/// One item of a stored media picker value (v13+ JSON array), as read by ContentHelpers.GetMediaPickerItem.
/// </summary>
public sealed class MediaPickerItemDto
{
    public Guid? MediaKey { get; set; }
}
