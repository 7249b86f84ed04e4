/*
 * Three anonymous GET actions, each of which compares its key query parameter with the configured
 * key. ClearCaches clears the platform and content caches, purges the disk image cache and
 * recalculates form submission counts. At each step it writes progress text into the runtime cache
 * entry "utility~utility/clearcaches". Status reads the entry for the endpoint it is given, so a
 * client can poll that progress. Abort stores a true flag under "utility~" plus the given code.
 * Every action copies the RestResponse status code onto the HTTP response.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.Logging;
using System.Net;
using System.Xml.XPath;
using Jalsanex.Extensions;
using Jalsanex.Helpers;
using Jalsanex.Models;
using Jalsanex.Services;
using Umbraco.Cms.Api.Management.Controllers;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Web.Common.UmbracoContext;
using Umbraco.Extensions;

namespace Jalsanex.Controllers
{
    /// <summary>
    /// Utility Controller which handles Jalsanex Utility Actions.
    /// </summary>
    [Route("umbraco/api/[controller]/[action]")]
    public sealed class UtilityController : ManagementApiControllerBase
    {
        private readonly GlobalStateService _globalStateService;
        /// <summary>
        /// Every action compares its key query parameter with this value, from ConfiguredApikey. A
        /// mismatch still returns 200, with the details set to "Invalid key".
        /// </summary>
        private readonly string Apikey;

        /// <summary>
        /// The setting Jalsanex:UtilityApiKey, or "YOUR_UTILITY_API_KEY" when it is not set; the
        /// schema writes the same key into the Clear Caches button's URLs.
        /// </summary>
        internal static string ConfiguredApikey(Microsoft.Extensions.Configuration.IConfiguration configuration) =>
            configuration["Jalsanex:UtilityApiKey"] ?? "YOUR_UTILITY_API_KEY";

        /// <summary>
        /// Initializes a new instance of the <see cref="UtilityController"/> class.
        /// </summary>
        public UtilityController(GlobalStateService globalStateService)
        {
            _globalStateService = globalStateService;
            // The key is read once, when the controller is created.
            Apikey = ConfiguredApikey(globalStateService.Configuration);
        }

        /// <summary>
        /// Jalsanex Status.
        /// </summary>
        /// <returns>Status Message.</returns>
        [AllowAnonymous]
        [HttpGet]
        public async ValueTask<RestResponse> Status(string key = "", string endpoint = "")
        {
            // Responses start as 200; only a caught exception changes the code.
            RestResponse jsonData = new RestResponse() { StatusCode = HttpStatusCode.OK };
            if (key == Apikey)
            {
                try
                {
                    // The endpoint is lowercased into the cache key, so
                    // Status?endpoint=ClearCaches reads "utility~utility/clearcaches", the entry
                    // that ClearCaches writes.
                    if (_globalStateService.RuntimeCache.ItemExists($"utility~utility/{endpoint.ToLower()}"))
                    {
                        // The entry is read with an empty string as the fallback value.
                        jsonData.Details = _globalStateService.RuntimeCache.SafeGetCacheItem<string>($"utility~utility/{endpoint.ToLower()}", string.Empty);
                    }
                    else
                    {
                        // When there is no entry for the endpoint, whether its work finished or
                        // never started, the reply is "Done".
                        jsonData.Details = "Done";
                    }
                }
                catch
                {
                    // A cache error is reported as 403 with "Invalid key", the same text a wrong
                    // key gets.
                    jsonData.StatusCode = HttpStatusCode.Forbidden;
                    jsonData.Details = "Invalid key";
                }
            }
            else
            {
                jsonData.Details = "Invalid key";
            }

            // With no current HttpContext, only the body carries the status code.
            if (_globalStateService.HttpContextAccessor.HttpContext != null)
            {
                _globalStateService.HttpContextAccessor.HttpContext.Response.StatusCode = (int)jsonData.StatusCode;
            }

            return await ValueTask.FromResult(jsonData);
        }

        /// <summary>
        /// Jalsanex Abort RenderBlocking Requests.
        /// </summary>
        /// <returns>Json AbortRenderBlocking Message.</returns>
        [AllowAnonymous]
        [HttpGet]
        public async ValueTask<RestResponse> Abort(string key = "", string abortcode = "")
        {
            RestResponse jsonData = new RestResponse() { StatusCode = HttpStatusCode.OK };
            if (key == Apikey)
            {
                try
                {
                    // The flag is stored under "utility~" plus the code; for example, abortcode
                    // "job1" gives "utility~job1".
                    _globalStateService.RuntimeCache.InsertCacheItem($"utility~{abortcode}", delegate
                    {
                        return true;
                    });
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

            if (_globalStateService.HttpContextAccessor.HttpContext != null)
            {
                _globalStateService.HttpContextAccessor.HttpContext.Response.StatusCode = (int)jsonData.StatusCode;
            }

            return await ValueTask.FromResult(jsonData);
        }

        /// <summary>
        /// Clear Caches.
        /// </summary>
        /// <returns>Clear Caches Message.</returns>
        [AllowAnonymous]
        [HttpGet]
        public async ValueTask<RestResponse> ClearCaches(string key = "")
        {
            RestResponse jsonData = new RestResponse() { StatusCode = HttpStatusCode.OK };
            // This runs before the key check, so even a call with a wrong key leaves an empty
            // entry. Status for clearcaches then returns an empty string rather than "Done" until
            // the entry is removed.
            _globalStateService.RuntimeCache.InsertCacheItem("utility~utility/clearcaches", () => string.Empty);
            if (key == Apikey)
            {
                try
                {
                    _globalStateService.Logger.LogInformation("Utility => ClearCaches => Started");
                    // Each step overwrites this same entry, and Status returns whatever it holds
                    // as the current progress text.
                    _globalStateService.RuntimeCache.InsertCacheItem("utility~utility/clearcaches", () => "Clearing caches...");
                    // The pauses keep each message in place for at least that long before the next
                    // step starts.
                    await Task.Delay(500);
                    _globalStateService.RuntimeCache.ClearPlatformCache(_globalStateService.Logger);
                    _globalStateService.RuntimeCache.ClearWebAppContentCache(_globalStateService.Logger);
                    _globalStateService.RuntimeCache.InsertCacheItem("utility~utility/clearcaches", () => "Clearing image caches...");
                    await Task.Delay(500);
                    // Deletes the on-disk image cache under umbraco/Data/TEMP/MediaCache, mapped
                    // under the content root.
                    Storage.DirectoryPurge(Storage.MapPath("umbraco/Data/TEMP/MediaCache", _globalStateService.WebHostEnvironment, true) ?? string.Empty);

                    // This message is set before the pause and before the Umbraco context is
                    // opened, so Status shows it for the whole counting step.
                    _globalStateService.RuntimeCache.InsertCacheItem("utility~utility/clearcaches", () => "Calculating form submission counts...");
                    await Task.Delay(1000);
                    // The Umbraco context is needed to read the forms node from the published
                    // content.
                    using (UmbracoContextReference ctx = _globalStateService.UmbracoContextFactory.EnsureUmbracoContext())
                    {
                        List<Guid> formNodes = [];
                        // When GetFormsNode returns null, the loop runs over an empty array and no
                        // counts are updated.
                        foreach (IPublishedContent child in WebAppHelper.GetFormsNode(ctx.UmbracoContext, _globalStateService)?.Children() ?? Array.Empty<IPublishedContent>())
                        {
                            // Only direct children with the jalsanexForm alias are counted, and the
                            // alias comparison ignores case.
                            if (child.ContentType.Alias.InvariantEquals("jalsanexForm"))
                            {
                                formNodes.Add(child.Key);
                            }
                        }

                        // UpdateFormSubmissionCounts is called once with the keys of all matching
                        // forms, and not at all when there are none.
                        if (formNodes.Count > 0)
                        {
                            // Update the counts for all forms
                            NotificationHelpers.UpdateFormSubmissionCounts(_globalStateService, formNodes);
                        }
                    }

                    // Removing the entry makes Status answer "Done" for clearcaches.
                    _globalStateService.RuntimeCache.Clear("utility~utility/clearcaches");

                }
                catch (Exception ex)
                {
                    _globalStateService.Logger.LogError(ex, "Utility => ClearCaches => Failed");
                    // The entry is removed on failure too. A poller therefore sees "Done" from
                    // Status, and only this response carries the 500 and "Error".
                    _globalStateService.RuntimeCache.Clear("utility~utility/clearcaches");
                    jsonData.StatusCode = HttpStatusCode.InternalServerError;
                    jsonData.Details = "Error";
                }
            }
            else
            {
                jsonData.Details = "Invalid key";
            }

            if (_globalStateService.HttpContextAccessor.HttpContext != null)
            {
                _globalStateService.HttpContextAccessor.HttpContext.Response.StatusCode = (int)jsonData.StatusCode;
            }

            // The done message is logged only for a keyed call that finished without an exception.
            if (key == Apikey && jsonData.StatusCode == HttpStatusCode.OK)
            {
                _globalStateService.Logger.LogInformation("Utility => ClearCaches => Done");
            }
            return await ValueTask.FromResult(jsonData);
        }
    }
}
