/*
 * Serves the site stylesheet at jalsanex/AssetProcessor/application.css, with its media-query
 * breakpoints rewritten to the values set in the theme. Get reads the CSS from disk and makes two
 * passes: it swaps each default pixel breakpoint for a placeholder token, then swaps each token
 * for the theme's breakpoint. When metadata caching is on, the finished ContentResult is kept with
 * no expiry in the "head{home key}" cache bucket and served from there on later requests.
 * ContentPublishedHandler and UtilityController.ClearCaches empty that bucket.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.StaticFiles;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Jalsanex.Core.Extensions;
using Jalsanex.Core.Halide;
using Jalsanex.Core.Helpers;
using Jalsanex.Core.Services;
using Umbraco.Extensions;

namespace Jalsanex.Controllers
{
    [Route( "jalsanex/[controller]" )]
    public class AssetProcessorController : Controller
    {
        private IStateService StateService { get; }

        private IWebHostEnvironment WebHostEnvironment { get; }

        private FileExtensionContentTypeProvider FileProvider { get; set; }

        public AssetProcessorController( IStateService stateService, IWebHostEnvironment env )
        {
            StateService = stateService;
            WebHostEnvironment = env;
            FileProvider = new FileExtensionContentTypeProvider();
        }

        [HttpGet( "application.css" )]
        public async Task<IActionResult> Get()
        {
            var home = StateService.Home;
            // Caching needs a metaDataCacheSeconds setting above 0, where a missing value counts
            // as 0. It also needs a Production or Staging host or the CacheDevelopment flag. The
            // number of seconds only acts as a switch here, because the entry is stored with
            // AddPermanent.
            var useMetadataCache = PublishedContentHelpers.SafeValue<int>( StateService.Settings, "metaDataCacheSeconds", 0, null, null, default ) > 0 && ( Microsoft.Extensions.Hosting.HostEnvironmentEnvExtensions.IsProduction( WebHostEnvironment ) || Microsoft.Extensions.Hosting.HostEnvironmentEnvExtensions.IsStaging( WebHostEnvironment ) || StateService.CacheDevelopment );

            if ( useMetadataCache )
            {
                // With no home node the key interpolates to just "head", so every request without
                // a home shares one bucket.
                if ( StateService.CacheService[$"head{home?.Key}"].Exists( "application.css" ) )
                {
                    return StateService.CacheService[$"head{home?.Key}"].Value<ContentResult>( "application.css" );
                }
            }

            var filePath = Storage.MapPath( "/assets/stylesheets/application.css", StateService.HttpContextAccessor.HttpContext, false );
            var content = new StringBuilder( await System.IO.File.ReadAllTextAsync( filePath ?? "" ) );

            // First pass. For a default breakpoint of 992, "(min-width: 992px)" becomes
            // "(min-width: {code})" and "(max-width: 991px)" becomes "(max-width: {code}-1)", in
            // both the spaced and unspaced forms. All codes are turned into tokens before any
            // token is turned back into pixels. Otherwise a value written for one code could match
            // another code's default and be replaced a second time.
            foreach ( var item in ScssHelpers.BreakpointMenuCodes )
            {
                if ( StateService.Theme.HasValue( $"{item.Value}BreakPoint" ) )
                {
                    var menuBreakpoint = StateService.Theme.Value<int>( $"{item.Value}BreakPoint" );
                    // GetCssBreakpoint yields a px string. int.Parse throws if what remains after
                    // trimming "px" is not a whole number.
                    var breakpoint = int.Parse( ScssHelpers.GetCssBreakpoint( StateService, item.Value ).Trim( "px" ) );

                    content.Replace( $"(min-width: {breakpoint}px)", $"(min-width: {item.Value})" );
                    content.Replace( $"(max-width: {breakpoint - 1}px)", $"(max-width: {item.Value}-1)" );
                    content.Replace( $"(min-width:{breakpoint}px)", $"(min-width:{item.Value})" );
                    content.Replace( $"(max-width:{breakpoint - 1}px)", $"(max-width:{item.Value}-1)" );
                }
            }

            // Second pass. A theme value of 1200 turns the tokens into "(min-width: 1200px)" and
            // "(max-width: 1199px)". Codes with no theme value were skipped in both passes, so
            // their pixel queries are left unchanged.
            foreach ( var item in ScssHelpers.BreakpointMenuCodes )
            {
                if ( StateService.Theme.HasValue( $"{item.Value}BreakPoint" ) )
                {
                    var menuBreakpoint = StateService.Theme.Value<int>( $"{item.Value}BreakPoint" );

                    content.Replace( $"(min-width: {item.Value})", $"(min-width: {menuBreakpoint}px)" );
                    content.Replace( $"(max-width: {item.Value}-1)", $"(max-width: {menuBreakpoint - 1}px)" );
                    content.Replace( $"(min-width:{item.Value})", $"(min-width:{menuBreakpoint}px)" );
                    content.Replace( $"(max-width:{item.Value}-1)", $"(max-width:{menuBreakpoint - 1}px)" );
                }
            }

            var actionResult = this.Content( content.ToString(), GetContentType( ( filePath ?? string.Empty ).GetFilename() ) );

            if ( useMetadataCache )
            {
                // The stored result is returned as-is on every later hit until the bucket is
                // cleared.
                StateService.CacheService[$"head{home?.Key}"].AddPermanent( "application.css", actionResult );
            }

            return actionResult;
        }

        /// <summary>
        /// Builds a name the provider can parse; only the final extension is used in the lookup.
        /// For example, "application.css" becomes "sampleapplication.css", which gives text/css,
        /// and ".css" stays as it is. Unlike the download version, an extension the provider
        /// doesn't know throws ArgumentOutOfRangeException instead of falling back.
        /// </summary>
        private string GetContentType( string filename )
        {
            if ( filename.IsEmpty() )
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

            if ( !FileProvider.TryGetContentType( filename, out string contentType ) )
            {
                throw new ArgumentOutOfRangeException( $"No matching content type found for file {filename}." );
            }

            if ( contentType.IsEmpty() )
            {
                contentType = "application/octet-stream";
            }

            return contentType;
        }
    }
}
