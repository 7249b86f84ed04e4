using Jalsanex.Services;
using Umbraco.Extensions;

namespace Jalsanex.Helpers;

/// <summary>
/// Applies the site's domain redirects (platform settings) and path redirects (settings node) to
/// every request before Umbraco routes it, so a moved or old path redirects even when no page
/// answers it. The rules are those of the page view: the first matching block wins, and only code
/// "301" gives a permanent redirect.
/// </summary>
public sealed class RoutingMiddleware
{
    private readonly RequestDelegate _next;
    private readonly GlobalStateService _globalStateService;

    public RoutingMiddleware(RequestDelegate next, GlobalStateService globalStateService)
    {
        _next = next;
        _globalStateService = globalStateService;
    }

    public async Task InvokeAsync(HttpContext context)
    {
        var destination = GetRedirect(context.Request, out var permanent);

        if (destination is null)
        {
            await _next(context);
            return;
        }

        context.Response.Redirect(destination, permanent);
    }

    private string? GetRedirect(HttpRequest request, out bool permanent)
    {
        permanent = false;

        using var contextReference = _globalStateService.UmbracoContextFactory.EnsureUmbracoContext();
        var umbracoContext = contextReference.UmbracoContext;
        var settingsNode = umbracoContext.GetSettingsNode(_globalStateService);

        // Without the settings tree (e.g. before the schema is installed) nothing is redirected.
        if (settingsNode is null)
        {
            return null;
        }

        var host = request.Host.Host;
        var port = request.Host.Port ?? 80;
        var portSuffix = port is 80 or 443 ? string.Empty : ":" + port;
        var path = request.Path.ToString();

        var platformSettingsNode = umbracoContext.GetPlatformSettingsNode(_globalStateService);

        foreach (var redirect in platformSettingsNode?.SafeBlocklistValue("domainRedirects") ?? [])
        {
            var redirectContent = redirect.Content;
            var source = redirectContent.SafeValue("source", "") ?? string.Empty;

            if (redirectContent.PropValueAvailable("source")
                && redirectContent.PropValueAvailable("destination")
                && host.InvariantStartsWith(source))
            {
                // The scheme and path are kept and the query string is dropped.
                permanent = redirectContent.SafeValue("code", "") == "301";
                return request.Scheme + "://" + redirectContent.SafeValue("destination", "") + portSuffix + path;
            }
        }

        // The path is compared with one leading slash and no trailing slash, so "/news/" and
        // "news" both compare as "/news".
        var requestPath = $"/{path.Trim('/')}";

        foreach (var redirect in settingsNode.SafeBlocklistValue("pathRedirects"))
        {
            var redirectContent = redirect.Content;

            if (!redirectContent.PropValueAvailable("source") || !redirectContent.PropValueAvailable("destination"))
            {
                continue;
            }

            var source = redirectContent.SafeValue("source", "") ?? string.Empty;
            source = $"/{(source.Contains('?') ? source[..source.IndexOf('?')] : source).Trim('/')}";

            if (!requestPath.InvariantEquals(source))
            {
                continue;
            }

            var destination = redirectContent.SafeValue("destination", "") ?? string.Empty;
            var keepQueryString = redirectContent.IsTrue("keepQueryString", false);
            var queryString = request.QueryString.ToString();

            // A destination that already has '?' gets the kept query appended with '&'.
            if (keepQueryString && destination.Contains('?'))
            {
                queryString = $"&{queryString.TrimStart('?')}";
            }

            // Absolute destinations keep their scheme, relative ones get a leading slash; a
            // trailing slash is added before the optional query unless the destination has one.
            var isAbsolute = destination.StartsWith("http:", StringComparison.Ordinal) || destination.StartsWith("https:", StringComparison.Ordinal);

            permanent = redirectContent.SafeValue("code", "") == "301";
            return $"{(isAbsolute ? string.Empty : "/")}{destination.Trim('/')}{(destination.Contains('?') ? string.Empty : "/")}{(keepQueryString ? queryString : string.Empty)}";
        }

        return null;
    }
}
