/*
 * Serves the compiled site stylesheet at jalsanex/AssetProcessor/application.css, with media-query
 * widths rewritten to the breakpoints configured on the theme. Each request reads the file from
 * disk and runs a two-pass text replacement per breakpoint code. The result is returned as a
 * ContentResult. When caching applies, that result is stored in the current home node's "head"
 * cache group, and later requests are answered from it until that group is cleared.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Hosting;
using Jalsanex.Core.Halide;
using Jalsanex.Core.Helpers;
using Jalsanex.Core.Services;
using Umbraco.Extensions;

namespace Jalsanex.Core.Controllers
{
	[Route("jalsanex/[controller]")]
	public class AssetProcessorController : Controller
	{
		private IStateService StateService { get; }
		private IWebHostEnvironment WebHostEnvironment { get; }
		private Microsoft.AspNetCore.StaticFiles.FileExtensionContentTypeProvider FileProvider { get; set; }

		public AssetProcessorController(IStateService stateService, IWebHostEnvironment env)
		{
			StateService = stateService;
			WebHostEnvironment = env;
			FileProvider = new Microsoft.AspNetCore.StaticFiles.FileExtensionContentTypeProvider();
		}

		[HttpGet("application.css")]
		public async Task<IActionResult> Get()
		{
			var home = StateService.Home;

			//  Only cache if we're in Production or Staging (or caching in development), and caching is enabled
			var metaDataCacheSeconds = StateService.Settings.SafeValue<int>("metaDataCacheSeconds");
			// metaDataCacheSeconds only decides whether caching happens at all. Outside Production
			// and Staging, caching also needs CacheDevelopment.
			if (metaDataCacheSeconds > 0
				&& (WebHostEnvironment.IsProduction() || WebHostEnvironment.IsStaging() || StateService.CacheDevelopment)
				)
			{
				// The group name must match the "head" + Key groups created per home node at
				// startup. A null home gives just "head".
				if (StateService.CacheService["head" + home?.Key].Exists("application.css"))
				{
					//  Pull it from the cache instead
					return StateService.CacheService["head" + home?.Key]?.Value<ContentResult>("application.css");
				}
			}

			// A null mapped path becomes an empty string, for which File.ReadAllTextAsync throws
			// ArgumentException.
			string filePath = Storage.MapPath("/assets/stylesheets/application.css", StateService.HttpContextAccessor.HttpContext, false);

			StringBuilder content = new StringBuilder(await System.IO.File.ReadAllTextAsync(filePath ?? ""));

			// Each pair's Value is a breakpoint code. It forms the theme property name (code +
			// "BreakPoint") and also serves as a placeholder token in the stylesheet text.
			foreach (var pair in ScssHelpers.BreakpointMenuCodes)
			{
				//  Only update the content if we want this breakpoint exposed
				if (StateService.Theme.HasValue((string)pair.Value + "BreakPoint"))
				{
					int breakpoint = StateService.Theme.Value<int>((string)pair.Value + "BreakPoint");

					//  Update the breakpoints
					int scssValue = int.Parse(ScssHelpers.GetCssBreakpoint(StateService, (string)pair.Value).Trim("px"));
					// First pass: compiled widths become code placeholders, written both with and
					// without a space after the colon. Max-width queries sit one pixel below the
					// breakpoint. For example, with a compiled 768 and a theme value of 1024,
					// "(min-width: 768px)" becomes "(min-width: code)" and then "(min-width:
					// 1024px)", while "(max-width: 767px)" becomes "(max-width: code-1)" and then
					// "(max-width: 1023px)".
					content.Replace(string.Format("(min-width: {0}px)", scssValue), "(min-width: " + pair.Value + ")");
					content.Replace(string.Format("(max-width: {0}px)", scssValue - 1), "(max-width: " + pair.Value + "-1)");
					content.Replace(string.Format("(min-width:{0}px)", scssValue), "(min-width:" + pair.Value + ")");
					content.Replace(string.Format("(max-width:{0}px)", scssValue - 1), "(max-width:" + pair.Value + "-1)");

					// Second pass: placeholders are swapped for the theme's pixel value, again
					// subtracting one for max-width.
					content.Replace("(min-width: " + pair.Value + ")", string.Format("(min-width: {0}px)", breakpoint));
					content.Replace("(max-width: " + pair.Value + "-1)", string.Format("(max-width: {0}px)", breakpoint - 1));
					content.Replace("(min-width:" + pair.Value + ")", string.Format("(min-width:{0}px)", breakpoint));
					content.Replace("(max-width:" + pair.Value + "-1)", string.Format("(max-width:{0}px)", breakpoint - 1));
				}
			}

			//  Provide the response
			var result = Content(content.ToString(), GetContentType(Strings.GetFilename(filePath ?? string.Empty)));

			//  Add it to the cache
			if (metaDataCacheSeconds > 0
				&& (WebHostEnvironment.IsProduction() || WebHostEnvironment.IsStaging() || StateService.CacheDevelopment)
				)
			{
				// Stored without expiry, so the same ContentResult is returned until the "head"
				// group is cleared, for example by UtilityController.ClearCaches.
				StateService.CacheService["head" + home?.Key].AddPermanent("application.css", result);
			}

			return result;
		}

		/// <summary>
		/// Builds a filename the provider can resolve. The prefixes change only the part before the
		/// last dot, so the extension looked up stays the same: "application.css" becomes
		/// "sampleapplication.css" and resolves to text/css. An empty name gives
		/// application/octet-stream, and an unknown extension throws.
		/// </summary>
		private string GetContentType(string filename)
		{
			if (filename.IsEmpty())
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
				throw new ArgumentOutOfRangeException("No matching content type found for file " + filename + ".");
			}
			if (contentType.IsEmpty())
			{
				contentType = "application/octet-stream";
			}
			return contentType;
		}
	}
}
