/*
 * Builds string keys for runtime cache entries at content, site and platform scope. Reads cached
 * values through type fallbacks that end in a default rather than an exception. Adds a Razor
 * helper that writes attribute-escaped markup without further encoding.
 */
using System.Drawing;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.StaticFiles;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using OtpNet;
using Jalsanex.Core.Services;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Cache;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Core.Web;
using Umbraco.Cms.Web.Common.PublishedModels;
using Umbraco.Extensions;
using Environment = System.Environment;


namespace Jalsanex.Core.Halide;


/*===== CACHE HELPERS =====*/

public static class CacheHelpers
{
	/// <summary>
	/// Each supplied key follows a hyphen in the order root, page, block, then the slug of the
	/// category. With no arguments the key is just "content"; with only a root key it is "content-"
	/// plus that Guid.
	/// </summary>
	public static string MakeContentCacheKey(Guid? rootNodeKey = null, Guid? pageKey = null, Guid? blockKey = null, string category = "")
	{
		return "content" + (rootNodeKey == null ? string.Empty : "-" + rootNodeKey) + (pageKey == null ? string.Empty : "-" + pageKey) + (blockKey == null ? string.Empty : "-" + blockKey) + (category == string.Empty ? string.Empty : "-" + category.MakeSlug());
	}
	
	public static string MakeSiteCacheKey(Guid rootNodeKey, string category = "")
	{
		// An empty category adds nothing, giving "site-" plus the lowercased Guid.
		return "site-" + rootNodeKey.ToString().ToLower() + (category == string.Empty ? string.Empty : "-" + category.MakeSlug());
	}
	
	public static string MakePlatformCacheKey(string category = "")
	{
		return "platform" + (category == string.Empty ? string.Empty : "-" + category.MakeSlug());
	}
	
	public static bool ItemExists(this IAppPolicyCache? cache, string key)
	{
		return cache?.Get(key) != null;
	}
	
	public static T SafeGetCacheItem<T>(this IAppPolicyCache? cache, string key, T defaultValue)
	{
		// A null cache or a missing key returns defaultValue.
		if (cache != null && cache.ItemExists(key))
		{
			try
			{
				var inferredType = cache.GetCacheItem<object>(key);
				var inferredTypeName = inferredType?.GetType();
				var defaultValueName = typeof(T);
				// An exact runtime type match is returned directly. Otherwise a typed read is
				// tried, then the cached object's ToString text goes through Convert.ChangeType,
				// and any exception along the way returns defaultValue.
				if (inferredTypeName == defaultValueName)
				{
					return cache.GetCacheItem<T>(key);
				}
				try
				{
					var safeGetValue = cache.GetCacheItem<T>(key);
					if (safeGetValue != null)
					{
						return safeGetValue;
					}
				}
				catch
				{
					//fail silently
				}
				var tempValueToString = (inferredType != null ? inferredType.ToString() : null) ?? string.Empty;
				var returnResult = (T) Convert.ChangeType(tempValueToString, typeof(T));
				return returnResult;
			}
			catch
			{
				return defaultValue;
			}
		}
		return defaultValue;
	}
}


/*===== HTML HELPERS =====*/

public static class HtmlHelpers
{
	public static HtmlString RawAttribute(this IHtmlHelper html, string markup, string quoteChar = "\"", string escapedChar = "&quot;")
	{
		// HtmlString keeps Razor from encoding the ForAttribute result again.
		return new HtmlString(markup.ForAttribute(quoteChar, escapedChar));
	}
}
