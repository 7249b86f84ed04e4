using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.StaticFiles;
using Jalsanex.Extensions;
using Jalsanex.Services;
using Umbraco.Cms.Api.Management.Controllers;
using Umbraco.Cms.Core.Services;
using Umbraco.Extensions;

namespace Jalsanex.Controllers;

[Route("umbraco/api/[controller]/[action]")]
public sealed class DownloadController : ManagementApiControllerBase
{
    private readonly GlobalStateService _globalStateService;

    private readonly IMediaService _mediaService;

    public DownloadController(
        GlobalStateService globalStateService,
        IMediaService mediaService)
    {
        _globalStateService = globalStateService;
        _mediaService = mediaService;
        // https://stackoverflow.com/questions/32837768/how-does-static-fileextensioncontenttypeprovider-work
        FileProvider = new FileExtensionContentTypeProvider();
    }

    private FileExtensionContentTypeProvider FileProvider { get; }

    [AllowAnonymous]
    [HttpGet]
    public async ValueTask<IActionResult> File(string key = "")
    {
        if (!key.IsGuid())
        {
            return BadRequest();
        }

        var media = _mediaService.GetById(Guid.Parse(key));
        if (media == null)
        {
            return NotFound();
        }

        string? physicalPath;

        // The path comes from the umbracoFile property. If the stream or the path is missing, the
        // result is a 404.
        var fileStream = _globalStateService.MediaFileManager.GetFile(media, out physicalPath, "umbracoFile");

        if (fileStream == null || string.IsNullOrEmpty(physicalPath))
        {
            return NotFound();
        }

        return File(fileStream, GetContentType(physicalPath.GetFilename()), physicalPath.GetFilename());
    }

    /// <summary>
    /// Unknown or empty names fall back to application/octet-stream.
    /// </summary>
    private string GetContentType(string filename)
    {
        var contentType = "application/octet-stream";
        if (string.IsNullOrEmpty(filename))
        {
            return contentType;
        }

        // We need this extra logic to handle the file extensions that are not defined in .NET
        // The reason is that the FileProvider.TryGetContentType only checks the schema
        // So if you have File.DX (meaning only the extension is defined) it will not return it back
        // So we need to spoof it by adding Sample.php for instance
        if (!filename.Contains('.'))
        {
            // For example, "pdf" becomes "sample.pdf".
            filename = "sample." + filename;
        }
        else if (filename.Contains('.') && !filename.StartsWith('.') && !filename.EndsWith('.'))
        {
            // Only the last extension counts, so "report.v2.pdf" becomes "sample.pdf".
            filename = "sample" + filename[filename.LastIndexOf('.')..];
        }
        else
        {
            // Let's be extra sure that no weird characters make it here through the '.' block
            filename = "sample." + filename.Trim('.');
        }

        if (FileProvider.TryGetContentType(filename, out var type))
        {
            contentType = type;
        }

        return contentType;
    }
}
