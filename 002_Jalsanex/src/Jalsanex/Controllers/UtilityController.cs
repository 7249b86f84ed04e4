/*
 * Exposes key-guarded utility endpoints for reading progress messages, setting abort flags and
 * clearing site caches. All three share the "utility" cache bucket. ClearCaches writes "Clearing
 * caches..." under utility/clearcaches while it runs and deletes it at the end, so Status with
 * endpoint=clearcaches shows that text during a clear and "Done" after. Each action copies its
 * RestResponse status onto the HTTP response when a context is present.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System.Net;
using System.Threading.Tasks;
using Jalsanex.Core.Models;
using Jalsanex.Core.Services;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Web.Common.Controllers;
using Umbraco.Extensions;

namespace Jalsanex.Controllers
{
    public class UtilityController : UmbracoApiController
    {
        private IStateService StateService { get; }

        private IConfiguration Configuration { get; }

        private IContentService ContentService { get; }

        private static string apikey = "API_KEY_PLACEHOLDER";

        public UtilityController( IStateService stateService, IConfiguration configuration, IContentService contentService )
        {
            StateService = stateService;
            Configuration = configuration;
            ContentService = contentService;
        }

        [HttpGet]
        public async Task<RestResponse> Status( string key = "", string endpoint = "" )
        {
            var jsonData = new RestResponse
            {
                StatusCode = HttpStatusCode.OK
            };

            if ( key == apikey )
            {
                try
                {
                    if ( StateService.CacheService["utility"].Exists( $"utility/{endpoint.ToLower()}" ) )
                    {
                        jsonData.Details = StateService.CacheService["utility"].Value<string>( $"utility/{endpoint.ToLower()}" );
                    }
                    else
                    {
                        jsonData.Details = "Done";
                    }
                }
                catch
                {
                    jsonData.StatusCode = HttpStatusCode.Forbidden;
                    jsonData.Details = "Invalid key";
                }
            }
            else
            {
                jsonData.Details = "Invalid key";
            }

            if (StateService.HttpContextAccessor.HttpContext != null)
            {
                StateService.HttpContextAccessor.HttpContext.Response.StatusCode = (int)jsonData.StatusCode;
            }

            return await Task.FromResult( jsonData );
        }

        [HttpGet]
        public async Task<RestResponse> Abort( string key = "", string abortcode = "" )
        {
            var jsonData = new RestResponse
            {
                StatusCode = HttpStatusCode.OK
            };

            if ( key == apikey )
            {
                try
                {
                    StateService.CacheService["utility"].AddPermanent( abortcode, true );
                }
                catch
                {
                    jsonData.StatusCode = HttpStatusCode.Forbidden;
                    jsonData.Details = "Invalid key";
                }
            }
            else
            {
                jsonData.Details = "Invalid key";
            }

            if ( StateService.HttpContextAccessor.HttpContext != null )
            {
                StateService.HttpContextAccessor.HttpContext.Response.StatusCode = (int)jsonData.StatusCode;
            }

            return await Task.FromResult( jsonData );
        }

        [HttpGet]
        public async Task<RestResponse> ClearCaches( string key = "" )
        {
            var jsonData = new RestResponse
            {
                StatusCode = HttpStatusCode.OK
            };

            // This write happens before the key check, so a request with a wrong key still leaves
            // the entry holding an empty string.
            StateService.CacheService["utility"].AddPermanent( "utility/clearcaches", "" );

            if ( key == apikey )
            {
                try
                {
                    StateService.Logger.LogInformation( $"Utility => ClearCaches => Started" );

                    // The message is set, then the action waits one second before clearing. A
                    // Status poll during that second reports the message.
                    StateService.CacheService["utility"].AddPermanent( "utility/clearcaches", "Clearing caches..." );
                    await Task.Delay( 1000 );

                    // The service-wide clear runs first. Then each site's head and content buckets
                    // are cleared, keyed by the home node's Key as in AssetProcessorController and
                    // ContentPublishedHandler.
                    StateService.CacheService.Clear();

                    foreach ( var item in StateService.GetAllHomeContentNodes() )
                    {
                        StateService.CacheService[$"head{item.Key}"].Clear();
                        StateService.CacheService[$"content{item.Key}"].Clear();
                    }

                    // Removing the progress entry makes Status fall back to "Done".
                    StateService.CacheService["utility"].Delete( "utility/clearcaches" );
                }
                catch
                {
                    jsonData.StatusCode = HttpStatusCode.Forbidden;
                    jsonData.Details = "Invalid key";
                }
            }
            else
            {
                jsonData.Details = "Invalid key";
            }

            if ( StateService.HttpContextAccessor.HttpContext != null )
            {
                StateService.HttpContextAccessor.HttpContext.Response.StatusCode = (int)jsonData.StatusCode;
            }

            // This line logs "Done" on every call, including calls with a wrong key.
            StateService.Logger.LogInformation( $"Utility => ClearCaches => Done" );
            return await Task.FromResult( jsonData );
        }
    }
}
