/*
 * Supplies helpers for rendering Umbraco pages and REST replies: JSON error results, request body
 * reading, breakpoint values read from a generated SCSS file, {{...}} shortcode expansion, and a
 * base Razor view for block list items. Breakpoints and shortcodes share the runtime cache,
 * settings and StringBuilder pool of IStateService, which the view page resolves per request.
 * Block views call BlockBegin before their markup and BlockEnd after it.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using NUglify;
using Jalsanex.Core.Halide;
using Jalsanex.Core.Models;
using Jalsanex.Core.Services;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Models.Blocks;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.Models.Trees;
using Umbraco.Cms.Core.Security;
using Umbraco.Cms.Core.Web;
using Umbraco.Cms.Web.Common.PublishedModels;
using Umbraco.Cms.Web.Common.Views;
using Umbraco.Extensions;


namespace Jalsanex.Core.Helpers;

/*===== WEB HELPERS =====*/

public static class RestHelpers
{
	/// <summary>
	/// The status code goes into both the camel-case JSON body and the HTTP status, so NotFound
	/// gives a 404 response whose body also carries 404.
	/// </summary>
	public static ContentResult BadRequestContentResult(string message, HttpStatusCode statusCode  = HttpStatusCode.BadRequest)
	{
		var response = new RestResponseBase { StatusCode = statusCode, Details = message };
		var jsonString = System.Text.Json.JsonSerializer.Serialize(response, response.GetType(), RestResponseBaseJsonSerializerContext.Default);
		return new ContentResult
		{
			Content = jsonString,
			ContentType = "application/json",
			StatusCode = (int)response.StatusCode
		};
	}
	
	public static string ReadRequestBodyAsString(this HttpRequest request)
	{
		try
		{
			string body;
			// Disposing the reader also disposes request.Body, so the body is consumed here; any
			// read failure returns an empty string.
			using (var reader = new StreamReader(request.Body, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}
			return body;
		}
		catch
		{
			return string.Empty;
		}
	}
}

public static class ScssHelpers
{
	public static readonly Dictionary<string, string> BreakpointMenuCodes = new Dictionary<string, string>
	{
		{ "mobile phone", "zero" },
		{ "large mobile phone", "phab" },
		{ "tablet (portrait)", "tabp" },
		{ "tablet (landscape)", "tabl" },
		{ "notebook display", "note" },
		{ "desktop display", "desk" },
		{ "large desktop display", "elas" }
	};
	
	public static string GetCssBreakpoint(IStateService stateService, string shortBreakpointName)
	{
	  string result = "false";
  	int cacheSeconds = stateService.Settings?.MetaDataCacheSeconds ?? 0;
  	string cacheKey = CacheHelpers.MakePlatformCacheKey(shortBreakpointName + "-breakpoint");
  	shortBreakpointName = shortBreakpointName.ToLower();
  	if (CacheHelpers.ItemExists(stateService.RuntimeCache, cacheKey))
  	{
  		result = CacheHelpers.SafeGetCacheItem(stateService.RuntimeCache, cacheKey, string.Empty);
  	}
  	else
  	{
  		string cssData = File.ReadAllText(Storage.MapPath("/assets/scss-cache/_config-media-breakpoints.scss", stateService.WebHostEnvironment) ?? string.Empty);
  		// Reading starts just past "name:" and the loop stops at the first "px", keeping that span
  		// trimmed: a line "tabp: 768px;" with name "tabp" gives "768px". With no "px" after it the
  		// result stays "false".
  		int returnValueStart = cssData.IndexOf(shortBreakpointName + ":", StringComparison.Ordinal) + shortBreakpointName.Length + 1;
  		for (int x = returnValueStart; x < cssData.Length - 1; x++)
  		{
  			if (cssData.Substring(x, 2) == "px")
  			{
  				result = cssData.Substring(returnValueStart, x - returnValueStart + 2).Trim();
  				x = cssData.Length - 1;
  			}
  		}
  		stateService.RuntimeCache.InsertCacheItem(cacheKey, () => result, TimeSpan.FromSeconds(cacheSeconds));
  	}
  	return result;
	}
}

public static class ShortCodeHelpers
{
	/// <summary>
	/// Each thread gets its own set, which works because nested expansion recurses synchronously on
	/// the calling thread.
	/// </summary>
	[ThreadStatic]
	private static HashSet<string>? _activeShortCodes;
	
	/// <summary>
	/// Built-in names are "year" and "assembly-version". Any other name is matched
	/// case-insensitively against the children of the ShortCodes node, whose "value" is expanded
	/// recursively before it is substituted. Unknown names stay as written.
	/// </summary>
	public static string ProcessShortCodes(this string value, IStateService stateService, bool htmlEncodeAmpersands = true)
	{
		var pooledSb = stateService.StringBuilderPool.Get();
		pooledSb.Append(value);
		if (pooledSb.HasValue())
		{
			if (pooledSb.SubstringCount("{{") > 0)
			{
				var shortCodes = stateService.ShortCodes;
				// Tokens may hold letters, digits, hyphens, underscores, pipes, parentheses,
				// brackets and whitespace; matches are taken from the original value while
				// replacements act on the builder.
				var codeRegex = new Regex(@"\{\{[a-zA-Z0-9\-_\|\(\)\s\[\]]{0,}\}\}");
				foreach (Match parsedShortCode in codeRegex.Matches(value))
				{
					var shortCodeText = parsedShortCode.Value.Replace("{{", string.Empty).Replace("}}", string.Empty).ToLower();
					if (shortCodeText == "year")
					{
						// Replace swaps every occurrence of the token text, so a token repeated in
						// the input is handled by its first match and later matches find nothing
						// left.
						pooledSb.Replace(parsedShortCode.Value, DateTime.Now.Year.ToString());
					}
					else if (shortCodeText == "assembly-version")
					{
						pooledSb.Replace(parsedShortCode.Value, Assembly.GetExecutingAssembly().GetName().Version?.ToString());
					}
					else
					{
						var shortCodeContentNode = shortCodes?.Children?.FirstOrDefault(s => s.Name.ToLower() == shortCodeText);
						if (shortCodeContentNode != null && (_activeShortCodes ??= new HashSet<string>()).Add(shortCodeText))
						{
							// A shortcode already being expanded on this thread is left as written,
							// so self or mutual references stop.
							string expanded;
							try
							{
								expanded = PublishedContentHelpers.SafeValue(shortCodeContentNode, "value", string.Empty, null, null, default).ProcessShortCodes(stateService, htmlEncodeAmpersands);
							}
							finally
							{
								_activeShortCodes.Remove(shortCodeText);
							}
							// The paragraph clean-up below runs over the whole builder, and only
							// after a stored shortcode is substituted, not after the built-in
							// ones.
							pooledSb.Replace(parsedShortCode.Value, expanded);
							// Automatically Clean Up Unneeded WYSIWYG Paragraph Breaks
							pooledSb.Replace("<p><p>", "<p>");
							pooledSb.Replace("<p><div>", "<div>");
							pooledSb.Replace("<p><h1>", "<h1>");
							pooledSb.Replace("<p><h2>", "<h2>");
							pooledSb.Replace("<p><h3>", "<h3>");
							pooledSb.Replace("<p><h4>", "<h4>");
							pooledSb.Replace("<p><h5>", "<h5>");
							pooledSb.Replace("<p><h6>", "<h6>");
							pooledSb.Replace("</p></p>", "</p>");
							pooledSb.Replace("</div></p>", "</div>");
							pooledSb.Replace("</h1></p>", "</h1>");
							pooledSb.Replace("</h2></p>", "</h2>");
							pooledSb.Replace("</h3></p>", "</h3>");
							pooledSb.Replace("</h4></p>", "</h4>");
							pooledSb.Replace("</h5></p>", "</h5>");
							pooledSb.Replace("</h6></p>", "</h6>");
						}
					}
				}
			}
			if (htmlEncodeAmpersands)
			{
				// Only an ampersand with a space on each side is encoded; " &amp; " contains no "
				// & ", so nested expansions that already encoded are not encoded twice.
				pooledSb.Replace(" & ", " &amp; ");
			}
		}
		else
		{
			pooledSb.Clear();
		}
		var result = pooledSb.ToString();
		stateService.StringBuilderPool.Return(pooledSb);
		return result;
	}
}

public abstract class JalsanexViewPage<TModel> : UmbracoViewPage<TModel>
{
	/// <summary>
	/// Each service property asks the request's service provider on every access instead of storing
	/// an instance.
	/// </summary>
	protected IStateService StateService => Context.RequestServices.GetRequiredService<IStateService>();
	
	protected IWebHostEnvironment WebHostEnvironment => Context.RequestServices.GetRequiredService<IWebHostEnvironment>();
	
	protected IConfiguration Configuration => Context.RequestServices.GetRequiredService<IConfiguration>();
  
	protected IMemberManager MemberManager => Context.RequestServices.GetRequiredService<IMemberManager>();
	
	protected IPublishedElement? BlockContent => ((Model as BlockListItem)?.Content);
	
	protected BlockSettings? BlockSettings => ((Model as BlockListItem)?.Settings as BlockSettings);
	
	protected IPublishedContent? ParentNode => ViewData["ParentNode"] as IPublishedContent;
	
	protected IPublishedContent? ParentPage => ViewData["ParentPage"] as IPublishedContent;
	
	/// <summary>
	/// Each Parent* facade falls back to a new instance built from nulls, so views can read it
	/// without null checks when there is no parent page or it lacks that type.
	/// </summary>
	protected IPageProperties ParentPageProperties => (ParentPage as IPageProperties) ?? new PageProperties(null, null);
	
	protected IPageAdvancedSettings ParentPageAdvancedSettings => (ParentPage as IPageAdvancedSettings) ?? new PageAdvancedSettings(null, null);
	
	protected IPageMetadata ParentPageMetadata => (ParentPage as IPageMetadata) ?? new PageMetadata(null, null);
	
	protected IPageSocialSharing ParentPageSocialSharing => (ParentPage as IPageSocialSharing) ?? new PageSocialSharing(null, null);
	
	private string? _jsSelector;
	protected string JsSelector
	{
		get
		{
			// Computed once per view instance: GuidToId of the block key, replaced by the slug of
			// StaticID when set, or an empty string outside a block. The empty string is stored
			// too, so null alone means not yet computed.
			if (_jsSelector != null)
			{
				return _jsSelector;
			}
			_jsSelector = string.Empty;
			if (BlockContent != null)
			{
				_jsSelector = BlockContent.Key.GuidToId();
				if (BlockSettings?.StaticID?.HasValue() == true)
				{
					_jsSelector = BlockSettings.StaticID.MakeSlug();
				}
			}
			return _jsSelector;
		}
	}
	
	protected string InjectedStyles { get; set; } = string.Empty;
	
	protected HtmlString BlockBegin(bool includeBlockLayout = true, string injectMarkup = "")
	{
		// The IsRootBlock flag is read and then removed from ViewData, so later reads of the same
		// ViewData see it unset.
		var isRootBlock = ViewData["IsRootBlock"] as bool? == true;
		if (ViewData.ContainsKey("IsRootBlock"))
		{
			ViewData.Remove("IsRootBlock");
		}
		var result = BlockHelpers.GetBlockMarkupOpen(StateService, Model as BlockListItem, JsSelector, InjectedStyles.Trim(), isRootBlock, includeBlockLayout, injectMarkup);
		return new HtmlString(result);
	}
	
	protected HtmlString BlockEnd()
	{
		var result = BlockHelpers.GetBlockMarkupClose(StateService);
		return new HtmlString(result);
	}
}
