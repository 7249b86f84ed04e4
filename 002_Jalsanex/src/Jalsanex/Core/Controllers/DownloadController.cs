/*
 * Streams a media item's file as a download, looked up by its Guid key. A key that is not a Guid
 * gives 400, and an unknown media item or an empty file path gives 404. Image media keep the path
 * inside the JSON image-cropper value in umbracoFile, while other media store the path string
 * directly. The path is mapped to disk, the bytes are read, and they are returned with a content
 * type derived from the file's extension.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Jalsanex.Core.Halide;
using Jalsanex.Core.Services;
using Umbraco.Cms.Core.PropertyEditors.ValueConverters;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Web.Common.Controllers;

namespace Jalsanex.Core.Controllers
{
	public class DownloadController : UmbracoApiController
	{
		private IStateService StateService { get; }
		private IConfiguration Configuration { get; }
		private IMediaService MediaService { get; }
		private Microsoft.AspNetCore.StaticFiles.FileExtensionContentTypeProvider FileProvider { get; set; }

		public DownloadController(IStateService stateService, IConfiguration configuration, IMediaService mediaService)
		{
			StateService = stateService;
			Configuration = configuration;
			MediaService = mediaService;
			FileProvider = new Microsoft.AspNetCore.StaticFiles.FileExtensionContentTypeProvider();
		}

		/* Retrieve a file, and return it as a FileContentResult */
		[HttpGet]
		public async Task<ActionResult> File(string key = "")
		{
			// Get the path to the physical file
			string filePath = "";

			// First valiate everything
			if (!key.IsGuid())
			{
				return BadRequest();
			}
			var media = MediaService.GetById(System.Guid.Parse(key));
			if (media == null)
			{
				return NotFound();
			}
			// The alias is lower-cased before comparing, so "Image" and "image" both take the
			// cropper branch.
			if (media.ContentType.Alias.ToLower() == "image")
			{
				// Image media store JSON in umbracoFile, and its Src holds the media path. A null
				// deserialisation result leaves filePath empty, which leads to a 404.
				ImageCropperValue jsonData = Newtonsoft.Json.JsonConvert.DeserializeObject<ImageCropperValue>(media.GetValue<string>("umbracoFile"));
				if (jsonData != null)
				{
					filePath = jsonData.Src;
				}
			}
			else
			{
				filePath = media.GetValue<string>("umbracoFile");
			}
			if (!filePath.HasValue())
			{
				return NotFound();
			}

			// Retrieve the file
			var fileContent = await System.IO.File.ReadAllBytesAsync(Storage.MapPath(filePath, HttpContext, false) ?? string.Empty);

			// Passing a download name makes ASP.NET Core send the file as an attachment with that
			// filename.
			return File(fileContent, GetContentType(filePath.GetFilename()), filePath.GetFilename());
		}

		/// <summary>
		/// Uses the same filename normalisation as AssetProcessorController, but an unknown
		/// extension falls back to application/octet-stream instead of throwing.
		/// </summary>
		private string GetContentType(string filename)
		{
			if (!filename.HasValue())
			{
				return "application/octet-stream";
			}
			if (!filename.Contains("."))
			{
				filename = "sample." + filename;
			}
			if (!filename.StartsWith("."))
			{
				filename = "sample" + filename;
			}
			if (!FileProvider.TryGetContentType(filename, out string contentType))
			{
				contentType = "application/octet-stream";
			}
			if (contentType.IsEmpty())
			{
				contentType = "application/octet-stream";
			}
			return contentType;
		}
	}
}
