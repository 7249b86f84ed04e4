/*
 * Streams an Umbraco media file, looked up by its GUID key, back as a download. File rejects a key
 * that is not a GUID with 400 and returns 404 when the media item or its stored path is missing.
 * Otherwise it reads the whole file into memory and returns it with a MIME type from
 * GetContentType and its file name as the download name.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Threading.Tasks;
using Jalsanex.Core.Services;
using Umbraco.Cms.Core.PropertyEditors.ValueConverters;
using Umbraco.Cms.Web.Common.Controllers;
using Jalsanex.Core.Halide;
using Umbraco.Cms.Core.Services;
using Jalsanex.Core.Constants;
using Umbraco.Extensions;

namespace Jalsanex.Controllers
{
    public class DownloadController : UmbracoApiController
    {
        private IStateService StateService { get; }

        private IConfiguration Configuration { get; }

        private IMediaService MediaService { get; }

        private FileExtensionContentTypeProvider FileProvider { get; set; }

        public DownloadController( IStateService stateService, IConfiguration configuration, IMediaService mediaService )
        {
            StateService = stateService;
            Configuration = configuration;
            MediaService = mediaService;
            FileProvider = new FileExtensionContentTypeProvider();
        }

        [HttpGet]
        public async Task<ActionResult> File( string key = "" )
        {
            var filePath = "";

            if ( !key.IsGuid() )
            {
                return BadRequest();
            }

            var mediaItem = MediaService.GetById( Guid.Parse( key ) );

            if ( mediaItem == null )
            {
                return NotFound();
            }

            // The alias is lowercased before comparing, so "Image" and "image" both take the
            // cropper branch.
            if
            (
                mediaItem.ContentType.Alias.ToLower() == "image"
            )
            {
                // Image media store umbracoFile as image-cropper JSON, and the file path is its
                // Src. Any other media type stores the path directly as a string.
                var mediaImageSrc = mediaItem.GetValue<string>( "umbracoFile" );
                var imageCropperValue = JsonConvert.DeserializeObject<ImageCropperValue>( mediaImageSrc );

                if ( imageCropperValue != null )
                {
                    filePath = imageCropperValue.Src;
                }
            }
            else
            {
                filePath = mediaItem.GetValue<string>( "umbracoFile" );
            }

            // If the JSON deserialises to null, the path stays "" and the request ends here with
            // 404.
            if ( !filePath.HasValue() )
            {
                return NotFound();
            }

            var fileAsByteArray = await System.IO.File.ReadAllBytesAsync( Storage.MapPath( filePath, HttpContext, false ) );
            return File( fileAsByteArray, GetContentType( filePath.GetFilename() ), filePath.GetFilename() );
        }

        /// <summary>
        /// Normalises the name so the provider sees an extension. For example, "report.pdf" is
        /// looked up as "samplereport.pdf" and gives application/pdf.
        /// </summary>
        private string GetContentType( string filename )
        {
            if ( !filename.HasValue() )
            {
                return "application/octet-stream";
            }

            if ( !filename.Contains( "." ) )
            {
                filename = $"sample.{filename}";
            }

            if ( !filename.StartsWith( "." ) )
            {
                filename = $"sample{filename}";
            }

            // An unrecognised extension falls back to a generic type.
            if ( !FileProvider.TryGetContentType( filename, out string contentType ) )
            {
                contentType = "application/octet-stream";
            }

            if ( contentType.IsEmpty() )
            {
                contentType = "application/octet-stream";
            }

            return contentType;
        }
    }
}
