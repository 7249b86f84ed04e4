/*
 * Extension methods that build URLs and paths. GetAbsoluteUrl asks Umbraco for a content item's
 * absolute URL and passes it through ProcessUrlScheme, which switches it to https when the global
 * settings require HTTPS. GetRelativeUrl turns that absolute URL into a path, optionally
 * lowercased and without its query string, and drops trailing slashes. GetDomain reads the host of
 * the current request and works on its own.
 */
using Microsoft.AspNetCore.Http;
using Jalsanex.Extensions;
using Jalsanex.Services;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Extensions;

namespace Jalsanex.Helpers;

public static class UrlHelpers
{
    /// <summary>
    /// Processes the URL scheme based on global HTTPS settings.
    /// </summary>
    /// <param name="url">The URL to process.</param>
    /// <param name="globalStateService">The global state service.</param>
    /// <returns>The processed URL with the correct scheme.</returns>
    public static string ProcessUrlScheme(this string url, GlobalStateService globalStateService)
    {
        if (string.IsNullOrEmpty(url))
        {
            return string.Empty;
        }

        if (globalStateService.GlobalSettings.CurrentValue.UseHttps && url.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
        {
            return url.Replace("http://", "https://");
        }

        return url;
    }

    /// <summary>
    /// Gets the domain from the current HTTP context request, including the port if specified.
    /// </summary>
    /// <param name="httpContextAccessor">The HTTP context accessor.</param>
    /// <returns>Returns the host name with the port if specified.</returns>
    public static string GetDomain(
        this IHttpContextAccessor httpContextAccessor)
    {
        string name = string.Empty;
        if (httpContextAccessor.HttpContext == null)
        {
            return name;
        }

        name = httpContextAccessor.HttpContext.Request.Host.Host.ToLower();
        // Default ports are left off, so a request to localhost on port 5001 gives
        // "localhost:5001", while one on port 443 gives just the host.
        if (httpContextAccessor.HttpContext.Request.Host.Port.HasValue &&
            httpContextAccessor.HttpContext.Request.Host.Port != 80 &&
            httpContextAccessor.HttpContext.Request.Host.Port != 443)
        {
            name += ":" + httpContextAccessor.HttpContext.Request.Host.Port.ToString();
        }

        return name;
    }

    public static string GetAbsoluteUrl(this IPublishedContent content, GlobalStateService globalStateService)
    {
        if (content == null)
        {
            // Returns "//" here and when URL resolution throws, so callers get a string in place
            // of an exception.
            return "//";
        }

        try
        {
            var url = content.Url(mode: UrlMode.Absolute);
            var processedUrl = url.ProcessUrlScheme(globalStateService);
            return processedUrl;
        }
        catch
        {
            return "//";
        }
    }

    public static string GetUrlPath(this string url)
    {
        try
        {
            Uri uri = new(url);
            return uri.AbsolutePath;
        }
        catch
        {
            return url;
        }
    }

    public static string GetRelativeUrl(this string url, bool useLowerCase = true, bool stripQueryString = true)
    {
        string relativeUrlPath = string.Empty;
        if (string.IsNullOrEmpty(url))
        {
            return relativeUrlPath;
        }

        relativeUrlPath = url.GetUrlPath();
        if (useLowerCase)
        {
            relativeUrlPath = relativeUrlPath.ToLower();
        }

        if (stripQueryString)
        {
            relativeUrlPath = relativeUrlPath.RemoveQueryString();
        }

        // Turns "/news/" into "/news" and the root "/" into an empty string.
        relativeUrlPath = relativeUrlPath.TrimEnd('/');
        return relativeUrlPath;
    }

    public static string GetRelativeUrl(this IPublishedContent content, GlobalStateService globalStateService, bool useLowerCase = true, bool stripQueryString = true)
    {
        string relativeUrlPath = string.Empty;

        // A null content item gives an empty string.
        if (content != null)
        {
            relativeUrlPath = content.GetAbsoluteUrl(globalStateService).GetRelativeUrl(useLowerCase, stripQueryString);
        }

        return relativeUrlPath;
    }
}
