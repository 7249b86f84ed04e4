/*
 * Base Razor page for Umbraco views that, once InitializeJalsanexPageAsync is called, fills a
 * per-page PageState from the current request and the site and platform settings nodes. The method
 * then works in a fixed order: an optional no-store cache header, at most one redirect (HTTPS
 * upgrade, otherwise a domain redirect, otherwise a path redirect), security headers taken from
 * settings, and finally the site access key gate backed by a cookie. Outcomes are reported through
 * PageState.Redirecting, PageState.Forbidden and the response itself rather than by exceptions.
 * GlobalStateService supplies the HTTP context, environment, caching switch and cache reload used
 * along the way.
 */
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Jalsanex.Extensions;
using Jalsanex.Helpers;
using Jalsanex.Services;
using Umbraco.Cms.Web.Common.Views;
using Umbraco.Extensions;

namespace Jalsanex.Models;

public abstract class JalsanexViewPage : UmbracoViewPage
{
    /// <summary>
    /// Resolved from the current request's services on each read rather than stored on the page.
    /// </summary>
    protected GlobalStateService GlobalStateService => Context.RequestServices.GetRequiredService<GlobalStateService>();

    /// <summary>
    /// Created once per page instance and filled only by InitializeJalsanexPageAsync.
    /// </summary>
    protected PageState PageState { get; } = new();

    /// <summary>
    /// Backing field for JsSelector; null until the first read.
    /// </summary>
    private string? _jsSelector;
    protected string JsSelector
    {
        get
        {
            // The id is generated on first read and then reused, so every use within this page
            // instance gets the same selector.
            if (_jsSelector is not null) return _jsSelector;

            _jsSelector = Strings.CreateUniqueId();

            return _jsSelector;
        }
    }

    /// <summary>
    /// Leaves PageState untouched unless both an HTTP context and an UmbracoContext exist and a
    /// settings node is found, even after one cache reload.
    /// </summary>
    protected async ValueTask InitializeJalsanexPageAsync()
    {
        if (GlobalStateService.HttpContextAccessor.HttpContext is not null
            && UmbracoContext != null)
        { 
            var settingsNode = WebAppHelper.GetSettingsNode(UmbracoContext, GlobalStateService);
            // A missing settings node, or one without children, is taken as an incomplete cache:
            // the memory cache is reloaded once and the node is looked up again below.
            if (settingsNode?.Children().Any() != true)
            {
                await GlobalStateService.ReloadUmbracoMemoryCache();
            }

            settingsNode = WebAppHelper.GetSettingsNode(UmbracoContext, GlobalStateService);
            if (settingsNode is not null)
            {
                var platformSettingsNode = WebAppHelper.GetPlatformSettingsNode(UmbracoContext, GlobalStateService);

                PageState.Request = GlobalStateService.HttpContextAccessor.HttpContext.Request;
                PageState.Response = GlobalStateService.HttpContextAccessor.HttpContext.Response;

                PageState.Redirecting = false;
                PageState.Forbidden = false;
                // Each cache flag needs both a positive seconds setting and caching enabled for
                // the environment, so a setting of 0 disables it everywhere.
                PageState.UsePlatformCache = WebAppHelper.GetPlatformCacheSeconds(UmbracoContext, GlobalStateService) > 0 && GlobalStateService.EnvironmentUsesCaching;
                PageState.UseContentCache = WebAppHelper.GetContentCacheSeconds(UmbracoContext, GlobalStateService) > 0 && GlobalStateService.EnvironmentUsesCaching;

                PageState.Scheme = PageState.Request.Scheme;
                PageState.Host = PageState.Request.Host.Host;
                // A Host header without a port counts as port 80, which the redirects below then
                // leave out of the URL.
                PageState.Port = PageState.Request.Host.Port ?? 80;
                PageState.Path = PageState.Request.Path.ToString();
                PageState.QueryString = PageState.Request.QueryString.ToString();

                //
                // Settings
                //

                if (Model.IsFalse("allowBrowserCache", false))
                {
                    // Content with sensitive data
                    GlobalStateService.HttpContextAccessor.HttpContext.Response.Headers.CacheControl = "no-cache, max-age=0, must-revalidate, no-store";
                }

                // The HTTPS upgrade needs production, redirectToHttps reading true (true is the
                // fallback passed in) and a plain http request; when it fires, domain and path
                // redirects are skipped.
                if (GlobalStateService.WebHostEnvironment.IsProduction()
                    && settingsNode.SafeValue("redirectToHttps", true)
                    && PageState.Scheme == "http")
                {
                    var response = PageState.Response;
                    if (response is not null)
                    {
                        var host = PageState.Host;
                        var port = PageState.Port;
                        var isDefaultPort = port is 80 or 443;

                        response.Redirect("https://" + host + (isDefaultPort ? "" : ":" + PageState.Port) + PageState.Path + PageState.QueryString, true);
                    }

                    PageState.Redirecting = true;
                }
                else
                {
                    if (platformSettingsNode?.PropValueAvailable("domainRedirects") == true)
                    {
                        // The break means only the first entry whose source is a case-insensitive
                        // prefix of the host is used; the redirect keeps scheme and path but not
                        // the query string, and is permanent only when code is exactly "301".
                        foreach (var redirect in platformSettingsNode.SafeBlocklistValue("domainRedirects"))
                        {
                            var redirectContent = redirect.Content;

                            if (redirectContent.PropValueAvailable("source")
                            && redirectContent.PropValueAvailable("destination")
                            && PageState.Host.InvariantStartsWith(redirectContent.SafeValue("source", "")))
                            {
                                PageState.Redirecting = true;
                                var response = PageState.Response;

                                if (response is not null)
                                {
                                    var scheme = PageState.Scheme;
                                    var domain = redirectContent.SafeValue("destination", "");
                                    var port = PageState.Port;
                                    var isDefaultPort = port is 80 or 443;

                                    response.Redirect(scheme + "://" + domain + (isDefaultPort ? "" : ":" + PageState.Port) + PageState.Path, redirectContent.SafeValue("code", "") == "301");
                                }

                                break;
                            }
                        }
                    }

                    // Path redirects run only when no domain redirect matched.
                    if (!PageState.Redirecting && settingsNode.PropValueAvailable("pathRedirects"))
                    {
                        foreach (var redirect in settingsNode.SafeBlocklistValue("pathRedirects"))
                        {
                            var redirectContent = redirect.Content;

                            if (redirectContent.PropValueAvailable("source")
                            && redirectContent.PropValueAvailable("destination"))
                            {
                                // When the destination already has a query, the kept query is
                                // joined with & instead of ?; destination "shop?a=1" with request
                                // query "?b=2" gives "/shop?a=1&b=2".
                                if (redirectContent.IsTrue("keepQueryString", false)
                                    && redirectContent.SafeValue("destination", "").Contains('?'))
                                {
                                    PageState.QueryString = $"&{PageState.QueryString.TrimStart('?')}";
                                }
                                // Both sides are reduced to one leading slash with no trailing
                                // slash or query, so path "/Old/" and source "old/?x=1" become
                                // "/Old" and "/old"; the normalized path stays in PageState.Path
                                // afterwards.
                                PageState.Path = $"/{(PageState.Path.Contains('?') ? PageState.Path[..PageState.Path.IndexOf('?')] : PageState.Path).Trim('/')}";
                                var source = $"/{ (redirectContent.SafeValue("source", "").Contains('?') ? redirectContent.SafeValue("source", "")[..redirectContent.SafeValue("source", "").IndexOf('?')] : redirectContent.SafeValue("source", "")).Trim('/') }";
                                // Absolute destinations keep their scheme, and relative ones get a
                                // leading slash. A trailing slash is added before the optional
                                // query unless the destination already has a query. For example,
                                // "shop" with "?a=1" gives "/shop/?a=1".
                                var destination = $"{ (redirectContent.SafeValue("destination", "").StartsWith("http:", StringComparison.Ordinal) || redirectContent.SafeValue("destination", "").StartsWith("https:", StringComparison.Ordinal) ? string.Empty : "/") }{ redirectContent.SafeValue("destination", "").Trim('/') }{ (redirectContent.SafeValue("destination", "").Contains('?') ? string.Empty : "/") }{ (redirectContent.IsTrue("keepQueryString", false) ? PageState.QueryString : string.Empty) }";

                                // The comparison ignores case, so "/Old" matches "/old"; the first
                                // matching entry wins, and code "301" makes the redirect
                                // permanent, anything else temporary.
                                if (!PageState.Path.InvariantNotEquals(source))
                                {
                                    PageState.Redirecting = true;
                                    var response = PageState.Response;
                                    if (response is not null)
                                        response.Redirect(destination, redirectContent.SafeValue("code", "") == "301");

                                    break;
                                }
                            }
                        }
                    }
                }

                // Maps each response header name to the settings property alias that supplies its
                // value.
                var siteHeaders = new Dictionary<string, string>()
                {
                    { "X-Frame-Options", "xFrameOptions" },
                    { "X-Content-Type-Options", "xContentTypeOptions" },
                    { "X-Xss-Protection", "xXSSProtection" },
                    { "Strict-Transport-Security", "strictTransportSecurity" },
                    { "Content-Security-Policy", "contentSecurityPolicy" },
                };
                // Each listed header is first removed, matched ignoring case, so the settings
                // value replaces any earlier one; with an empty setting the header stays removed.
                foreach (var prop in siteHeaders)
                {
                    var hash = PageState.Response?.Headers?.SingleOrDefault(h => String.Equals(h.Key, prop.Key, StringComparison.CurrentCultureIgnoreCase));
                    if (!String.IsNullOrEmpty(hash?.Value.ToString()))
                    {
                        PageState.Response?.Headers?.Remove(hash.Value);
                    }

                    if (!string.IsNullOrEmpty(settingsNode.SafeValue(prop.Value, "")))
                    {
                        // Line breaks become spaces and double spaces are collapsed once, so a
                        // multi-line setting fits on one header line before short codes are
                        // expanded.
                        PageState.Response?.Headers?.TryAdd(prop.Key, settingsNode.SafeValue(prop.Value, "").Replace("\r", " ").Replace("\n", " ").Replace("  ", " ").WithShortCodes(UmbracoContext, GlobalStateService, true)!);
                    }
                }

                // The gate runs only when siteAccessKeys has entries; a key is valid when
                // accessKey matches and expirationDate is unset or later than the local current
                // time.
                if (PageState.Request is not null && settingsNode.SafeBlocklistValue("siteAccessKeys").Any())
                {
                    var accessKey = PageState.Request.Cookies.TryGetValue("site-access-key", out var cookieValue) ? cookieValue : string.Empty;

                    var pathSegment = string.Empty;

                    // Validate avilable access key cookie
                    if (!string.IsNullOrEmpty(accessKey))
                    {
                        // Remove cookie if the cookie key is unknown
                        if (settingsNode.SafeBlocklistValue("siteAccessKeys").FirstOrDefault(c => (c.Content.SafeValue("expirationDate", default(DateTime)) == default || c.Content.SafeValue("expirationDate", default(DateTime)) > DateTime.Now) && c.Content.SafeValue("accessKey", "") == accessKey)?.Content is null)
                        {
                            // Clearing accessKey sends this same request into the key-from-path
                            // branch below.
                            accessKey = string.Empty;
                            PageState.Response?.Cookies.Delete("site-access-key");
                        }

                        // If the cookie is available, prevent access to the situation page
                        pathSegment = PageState.Path.TrimEnd('/').Right("/");
                        if (!string.IsNullOrEmpty(pathSegment))
                        {
                            // A valid cookie plus a path ending in a valid key sends the visitor
                            // to the site root; the cookie is left as it is.
                            if (settingsNode.SafeBlocklistValue("siteAccessKeys").FirstOrDefault(c => (c.Content.SafeValue("expirationDate", default(DateTime)) == default || c.Content.SafeValue("expirationDate", default(DateTime)) > DateTime.Now) && c.Content.SafeValue("accessKey", "") == pathSegment)?.Content is not null)
                            {
                                PageState.Redirecting = true;
                                PageState.Response?.Redirect("/");
                            }
                        }
                    }

                    // Access code should be in situatiion page, to work with previewing the situation
                    if (string.IsNullOrEmpty(accessKey))
                    {
                        // The segment taken by Right from the trimmed path is checked against the
                        // keys; a match is stored in the cookie for sessionHours, or 1 hour when
                        // sessionHours is 0 or less.
                        pathSegment = PageState.Path.TrimEnd('/').Right("/");
                        if (!string.IsNullOrEmpty(pathSegment))
                        {
                            // Complete hash is the same as one content key in the container, set cookie
                            var content = settingsNode.SafeBlocklistValue("siteAccessKeys").FirstOrDefault(c => (c.Content.SafeValue("expirationDate", default(DateTime)) == default || c.Content.SafeValue("expirationDate", default(DateTime)) > DateTime.Now) && c.Content.SafeValue("accessKey", "") == pathSegment)?.Content;
                            if (content is not null)
                            {
                                var sessionHours = content.SafeValue("sessionHours", 0);
                                var cookieOptions = new CookieOptions
                                {
                                    Path = "/",
                                    Domain = null,
                                    Expires = DateTimeOffset.UtcNow.AddHours(sessionHours > 0 ? sessionHours : 1)
                                };
                                accessKey = pathSegment;
                                if (PageState.Request.Cookies.TryGetValue("site-access-key", out var value))
                                {
                                    PageState.Response?.Cookies.Delete("site-access-key");
                                }
                                PageState.Response?.Cookies.Append("site-access-key", pathSegment, cookieOptions);
                            }
                        }

                        // Redirecting is set whether or not a key matched: a match redirects to
                        // "/" so the next request carries the new cookie, otherwise the status
                        // becomes 403 and Forbidden is set.
                        PageState.Redirecting = true;

                        if (!string.IsNullOrEmpty(accessKey))
                        {
                            PageState.Response?.Redirect("/");
                        }
                        else
                        {
                            PageState.Forbidden = true;
                            if (PageState.Response is not null)
                                PageState.Response.StatusCode = 403;
                        }
                    }

                }
            }
        }
        // The only real await is the cache reload above; this line just ends the method.
        await ValueTask.CompletedTask;
    }
}
