/*
 * Derives host names and relative paths from the request, published content and URL strings.
 * Builds static .js and .css URLs that can point at a minified copy written next to the source. A
 * fingerprint of the source kept in the runtime cache decides whether that copy is rebuilt, and an
 * optional _tcb value from Storage.MakeCacheBuster is appended last.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using NUglify;
using Jalsanex.Core.Halide;
using Jalsanex.Core.Services;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Extensions;


namespace Jalsanex.Core.Helpers;

public static class UrlHelpers
{
	public static string GetDomain(this IHttpContextAccessor httpContextAccessor)
	{
		var domain = string.Empty;
		if (httpContextAccessor.HttpContext != null)
		{
			domain = httpContextAccessor.HttpContext.Request.Host.Host.ToLower();
			// A request without an explicit port has a null Port, which also passes this test and
			// leaves "host:"; the final Trim removes that colon. localhost:5000 stays
			// "localhost:5000".
			if (httpContextAccessor.HttpContext.Request.Host.Port is not 80 and not 443)
			{
				domain += ":" + httpContextAccessor.HttpContext.Request.Host.Port.ToString();
			}
		}
		return domain.Trim(":");
	}
	
	public static string GetAbsoluteUrl(this IPublishedContent? content)
	{
		if (content != null)
		{
			try
			{
				return content.Url(mode: UrlMode.Absolute);
			}
			catch
			{
				// Returns "//" when there is no content or URL resolution throws.
				return "//";
			}
		}
		return "//";
	}
	
	public static string GetUrlPath(this string url)
	{
		try
		{
			// Only absolute URLs parse, and AbsolutePath drops scheme, host and query; a relative
			// path throws and comes back unchanged.
			var uri = new Uri(url);
			return uri.AbsolutePath;
		}
		catch
		{
			return url;
		}
	}
	
	public static string GetRelativeUrl(this string url, bool useLowerCase = true, bool stripQueryString = true)
	{
		var result = string.Empty;
		if (url.HasValue())
		{
			result = url.GetUrlPath();
			if (useLowerCase)
			{
				result = result.ToLower();
			}
			if (stripQueryString)
			{
				result = result.RemoveQueryString();
			}
			result = result.TrimEnd('/');
		}
		return result;
	}
	
	public static string GetRelativeUrl(this IPublishedContent? content, bool useLowerCase = true, bool stripQueryString = true)
	{
		string result = string.Empty;
		if (content != null)
		{
			result = content.GetAbsoluteUrl().GetRelativeUrl(useLowerCase, stripQueryString);
		}
		return result;
	}
	
	/// <summary>
	/// Returns a content URL that can point at a minified "_jalsanex.generated." copy and carry a
	/// _tcb cache-buster; the original query string is kept.
	/// </summary>
	public static string IncludeWebContent(this IUrlHelper url, IStateService stateService, string contentPath, bool addCacheBuster = false, bool minify = false, string fallback = "")
	{
		if (url != null)
		{
			// The query string is split off and reattached at the end, so the file checks see only
			// the path.
			var queryString = contentPath.QueryString(true);
			var output = contentPath.RemoveQueryString();
			if (minify)
			{
				if (!output.StartsWith("_jalsanex.generated."))
				{
					var cacheKey = CacheHelpers.MakePlatformCacheKey(Storage.ConvertFilePathToKey(output));
					if (output.EndsWith(".js") || output.EndsWith(".css"))
					{
						var isGenerationRequired = true;
						string generatedFile;
						if (output.Contains("/"))
						{
							var pathAction = output.Substring(0, output.LastIndexOf("/", StringComparison.Ordinal) + 1);
							var pathFile = output.Substring(output.LastIndexOf("/", StringComparison.Ordinal) + 1);
							// Example: "/css/site.css" maps to "/css/_jalsanex.generated.site.css"
							// in the same folder.
							generatedFile = pathAction + "_jalsanex.generated." + pathFile;
						}
						else
						{
							generatedFile = "_jalsanex.generated." + output;
						}
						if (Storage.WebFileExists(stateService.WebHostEnvironment, output))
						{
							var fileInfo = new FileInfo(Storage.MapPath(output, stateService.WebHostEnvironment) ?? string.Empty);
							var lastModified = fileInfo.LastWriteTime;
							// Fingerprint: source byte length and last write time in UTC format,
							// joined by "|".
							var cacheValue = fileInfo.Length + "|" + lastModified.DateFormat(DateFormats.Utc);
							if (CacheHelpers.ItemExists(stateService.RuntimeCache, cacheKey))
							{
								var lastCachedValue = CacheHelpers.SafeGetCacheItem(stateService.RuntimeCache, cacheKey, string.Empty);
								if (lastCachedValue == cacheValue)
								{
									// Generation is skipped only when the cached fingerprint
									// matches and the generated copy exists; every other path
									// through these checks leaves isGenerationRequired true.
									if (Storage.WebFileExists(stateService.WebHostEnvironment, generatedFile))
									{
										output = generatedFile;
										isGenerationRequired = false;
									}
								}
								else
								{
									if (!Storage.WebFileExists(stateService.WebHostEnvironment, output))
									{
										output = generatedFile;
										isGenerationRequired = false;
									}
								}
							}
							else
							{
								if (!Storage.WebFileExists(stateService.WebHostEnvironment, output))
								{
									isGenerationRequired = false;
								}
							}
							if (isGenerationRequired)
							{
								if (Storage.WebFileExists(stateService.WebHostEnvironment, generatedFile))
								{
									Storage.DeleteWebFiles(stateService.WebHostEnvironment, generatedFile);
								}
								var generatedFileData = string.Empty;
								if (output.EndsWith(".js"))
								{
									var jsData = File.ReadAllText(Storage.MapPath(output, stateService.WebHostEnvironment) ?? string.Empty);
									var result = Uglify.Js(jsData, new NUglify.JavaScript.CodeSettings { OutputMode = OutputMode.SingleLine });
									generatedFileData = result.Code;
								}
								if (output.EndsWith(".css"))
								{
									var cssData = File.ReadAllText(Storage.MapPath(output, stateService.WebHostEnvironment) ?? string.Empty);
									var result = Uglify.Css(cssData, new NUglify.Css.CssSettings { OutputMode = OutputMode.SingleLine });
									generatedFileData = result.Code;
								}
								try
								{
									File.WriteAllText(Storage.MapPath(generatedFile, stateService.WebHostEnvironment) ?? string.Empty, generatedFileData);
									// Output still names the source here, so the fingerprint
									// stored is the source's. If the write throws, output stays on
									// the source and the cache is untouched.
									fileInfo = new FileInfo(Storage.MapPath(output, stateService.WebHostEnvironment) ?? string.Empty);
									lastModified = fileInfo.LastWriteTime;
									cacheValue = fileInfo.Length + "|" + lastModified.DateFormat(DateFormats.Utc);
									stateService.RuntimeCache.InsertCacheItem(cacheKey, () => cacheValue);
									output = generatedFile;
								}
								catch
								{
									//fail silently
								}
							}
						}
					}
				}
			}
			if (addCacheBuster)
			{
				// The buster is made for the final path, so it follows the generated copy when one
				// is used, and joins with "&" when a query is already present.
				queryString += (queryString.Contains('?') ? "&" : "?") + "_tcb=" + Storage.MakeCacheBuster(stateService.WebHostEnvironment, output, fallback);
			}
			return url.Content(output + queryString);
		}
		return string.Empty;
	}
}
