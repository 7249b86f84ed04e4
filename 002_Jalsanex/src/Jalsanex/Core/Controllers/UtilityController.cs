/*
 * Exposes key-guarded maintenance endpoints backed by the "utility" cache group. ClearCaches
 * clears every cache group and tracks its progress under "utility/clearcaches". While that entry
 * exists, Status with endpoint "clearcaches" returns its text, and "Done" once it has been
 * deleted. Abort stores a permanent true flag under the caller's abort code. Every endpoint
 * compares the key with the configured value, copies the outcome's status code onto the live
 * response and returns a RestResponse. A wrong key yields "Invalid key" with status OK, and an
 * exception inside the guarded block yields 403.
 */
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Jalsanex.Core.Models;
using Jalsanex.Core.Services;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Web.Common.Controllers;

namespace Jalsanex.Core.Controllers
{
	public class UtilityController : UmbracoApiController
	{
		private IStateService StateService { get; }
		private IConfiguration Configuration { get; }
		private IContentService ContentService { get; }

		/// <summary>
		/// This field is static, so every controller instance shares it. Each construction
		/// overwrites it from "Jalsanex:UtilityApiKey", falling back to the literal when that
		/// setting is absent.
		/// </summary>
		private static string apikey = "YOUR_API_KEY";

		public UtilityController(IStateService stateService, IConfiguration configuration, IContentService contentService)
		{
			StateService = stateService;
			Configuration = configuration;
			ContentService = contentService;
			apikey = configuration["Jalsanex:UtilityApiKey"] ?? "YOUR_API_KEY";
		}

		[HttpGet]
		public async Task<RestResponse> Status(string key = "", string endpoint = "")
		{
			RestResponse json = new RestResponse()
			{
				StatusCode = HttpStatusCode.OK
			};

			//  Determine if it's a known key
			if (!string.IsNullOrEmpty(apikey) && key == apikey)
			{
				// Any exception while reading the cache is reported as 403 with "Invalid key".
				try
				{
					// The endpoint is lower-cased, so "ClearCaches" looks up
					// "utility/clearcaches", the same key ClearCaches writes. A missing entry
					// reads as "Done".
					if (StateService.CacheService["utility"].Exists("utility/" + endpoint.ToLower()))
					{
						json.Details = StateService.CacheService["utility"].Value<string>("utility/" + endpoint.ToLower());
					}
					else
					{
						json.Details = "Done";
					}
				}
				catch
				{
					json.StatusCode = HttpStatusCode.Forbidden;
					json.Details = "Invalid key";
				}
			}
			else
			{
				json.Details = "Invalid key";
			}

			if (StateService.HttpContextAccessor.HttpContext != null)
			{
				// This sets the HTTP status as well as the StatusCode field in the JSON body.
				StateService.HttpContextAccessor.HttpContext.Response.StatusCode = (int)json.StatusCode;
			}

			return await Task.FromResult(json);
		}

		[HttpGet]
		public async Task<RestResponse> Abort(string key = "", string abortcode = "")
		{
			RestResponse json = new RestResponse()
			{
				StatusCode = HttpStatusCode.OK
			};

			//  Determine if it's a known key
			if (!string.IsNullOrEmpty(apikey) && key == apikey)
			{
				try
				{
					// The abort code is stored as given, without the "utility/" prefix or
					// lower-casing, and never expires.
					StateService.CacheService["utility"].AddPermanent(abortcode, true);
				}
				catch
				{
					json.StatusCode = HttpStatusCode.Forbidden;
					json.Details = "Invalid key";
				}
			}
			else
			{
				json.Details = "Invalid key";
			}

			if (StateService.HttpContextAccessor.HttpContext != null)
			{
				StateService.HttpContextAccessor.HttpContext.Response.StatusCode = (int)json.StatusCode;
			}

			return await Task.FromResult(json);
		}

		[HttpGet]
		public async Task<RestResponse> ClearCaches(string key = "")
		{
			RestResponse jsonData = new RestResponse()
			{
				StatusCode = HttpStatusCode.OK
			};

			//  Track that we're running this task
			StateService.CacheService["utility"].AddPermanent("utility/clearcaches", "");

			//  Determine if it's a known key
			if (!string.IsNullOrEmpty(apikey) && key == apikey)
			{
				try
				{
					// Order matters: the "Clearing caches..." entry is written before the
					// one-second delay, so Status calls made in that window see it. It is then
					// deleted at the end so Status reports "Done".
					StateService.Logger.LogInformation("Utility => ClearCaches => Started");

					//  Track that we're currently clearing the caches
					StateService.CacheService["utility"].AddPermanent("utility/clearcaches", "Clearing caches...");

					//  Delay it so we can see the status being set
					await Task.Delay(1000);

					//  Clear the caches
					StateService.CacheService.Clear();

					//  Now recreate them
					var homeNodes = StateService.GetAllHomeContentNodes();
					// Each home node's "head" and "content" groups, named as at startup, are
					// cleared explicitly. This drops the cached application.css and any stored
					// page content.
					foreach (var homeNode in homeNodes)
					{
						StateService.CacheService["head" + homeNode.Key.ToString()].Clear();
						StateService.CacheService["content" + homeNode.Key.ToString()].Clear();
					}

					//  Clear the fact that it's clearing
					StateService.CacheService["utility"].Delete("utility/clearcaches");
				}
				catch
				{
					// On an exception the final Delete is skipped, so "utility/clearcaches" keeps
					// its last text and Status keeps returning it.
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

			// This is logged on every call, including calls rejected for a wrong key.
			StateService.Logger.LogInformation("Utility => ClearCaches => Done");
			return await Task.FromResult(jsonData);
		}
	}
}
