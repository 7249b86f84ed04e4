/*
 * Holds the size, media id and UDI, file name, URL and key that describe one uploaded file.
 */
namespace Jalsanex.Controllers;

public sealed class UploadedFileInfo
{
    public long Size { get; set; }

    public int MediaId { get; set; }

    public string? MediaUdi { get; set; }

    public string Filename { get; set; } = string.Empty;

    public string Url { get; set; } = string.Empty;

    public string Key { get; set; } = string.Empty;
}
