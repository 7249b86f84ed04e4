/*
 * Serves a stored media item as a file download by its GUID key, with no sign-in required. The
 * action checks the key, looks the item up through the media service, opens its file through the
 * state service's file manager, and returns the stream. The content type is guessed from the file
 * name's extension. A small form request model sits alongside.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.Configuration;
using Jalsanex.Core.Services;
using Jalsanex.Core.Halide;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Web.Common.Controllers;

namespace Jalsanex.Core.Controllers
{
    public class DownloadController : UmbracoApiController
    {
        #region "Properties"
        IStateService StateService { get; }
        IConfiguration Configuration { get; }
        IMediaService MediaService { get; }
        FileExtensionContentTypeProvider FileProvider { get; }
        #endregion

        #region "Constructors"
        public DownloadController(IStateService stateService, IConfiguration configuration, IMediaService mediaService)
        {
            StateService = stateService;
            Configuration = configuration;
            MediaService = mediaService;
            FileProvider = new FileExtensionContentTypeProvider();
        }
        #endregion

        #region "Public methods"
        [AllowAnonymous]
        [HttpGet]
        public async Task<ActionResult> File(string key = "")
        {
            // A key that fails the GUID check gets 400 before Guid.Parse is reached, so parsing
            // cannot throw here.
            if (!Identify.IsGuid(key)) { return BadRequest(); }

            IMedia media = MediaService.GetById(Guid.Parse(key));
            if (media == null) { return NotFound(); }

            string? physicalPath;
            Stream? physical = StateService.MediaFileManager.GetFile(media, out physicalPath);
            // A missing stream or an empty path both give 404, since the download name and content
            // type come from the path.
            if ((physical == null) || !physicalPath.HasValue()) { return NotFound(); }

            return await Task.FromResult(File(physical, GetContentType(Strings.GetFilename(physicalPath ?? String.Empty)), Strings.GetFilename(physicalPath ?? String.Empty)));
        }
        #endregion

        #region "Private methods"
        private string GetContentType(string filename)
        {
            if (!filename.HasValue()) { return "application/octet-stream"; }
            // Prefixing only changes the part before the extension: "pdf" becomes "sample.pdf" and
            // then "samplesample.pdf", ".pdf" becomes "sample.pdf", and "report.pdf" becomes
            // "samplereport.pdf". The provider matches on the extension, so each still resolves as
            // ".pdf".
            if (!filename.Contains('.')) { filename = "sample." + filename; }
            if (!filename.StartsWith(".")) { filename = "sample" + filename; }

            // An extension the provider does not know falls back to a generic type.
            if (!FileProvider.TryGetContentType(filename, out var contentType))
            {
                contentType = "application/octet-stream";
            }

            if (contentType.IsEmpty()) { contentType = "application/octet-stream"; }

            return contentType;
        }
        #endregion
    }
    #region "Supporting classes"
    public class FormRequestModel
    {
        public Guid FormId { get; set; } = Guid.Empty;
        public FormRequestModel()
        {
            // Fields starts as an empty list, so callers can add to it without a null check.
            Fields = new List<FormRequestItemModel>();
        }
        public List<FormRequestItemModel> Fields { get; set; }
    }
    #endregion
}
