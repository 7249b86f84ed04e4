/*
 * Replaces {{name}} placeholders in a string. Built-in names such as year, protocol, domain,
 * current-url and the timestamps are computed from the clock and the current request, and any
 * other name is looked up in a dictionary of configured values. Both WithShortCodes overloads
 * return early when there is no "{{" or no regex match. Otherwise they copy the value into a
 * pooled StringBuilder, let ProcessShortCodes rewrite it, read the result and return the builder
 * to the pool. The context overload fetches the configured dictionary only once a match is known
 * to exist, and configured values are expanded recursively through the dictionary overload.
 */
using System.Text.RegularExpressions;
using Jalsanex.Services;
using Umbraco.Cms.Core.Web;

namespace Jalsanex.Helpers;

public static class ShortCodeHelpers
{
    /// <summary>
    /// Each thread gets its own set, so concurrent requests never share this recursion guard. It
    /// starts as null on every thread, which is why it is created lazily before use.
    /// </summary>
    [ThreadStatic]
    private static HashSet<string>? _expandingShortCodes;

    /// <summary>
    /// Processes the short codes for the value
    /// </summary>
    public static string WithShortCodes(this string value, IUmbracoContext context, GlobalStateService globalStateService, bool htmlEncodeAmpersands = true)
    {
        if (string.IsNullOrEmpty(value))
        {
            return value;
        }
        
        // Early exit if no short code is present
        if (globalStateService == null || context == null || value.IndexOf("{{", StringComparison.Ordinal) < 0)
        {
            return value;
        }

        // The regex from the global state decides what counts as a placeholder; the "{{" test
        // above is only a cheap pre-filter.
        var shortCodesInValue = globalStateService.ShortCodeRegex.Matches(value);

        if (shortCodesInValue.Count < 1)
        {
            return value;
        }

        // only get short codes after we know there is at least one in the value
        var shortCodes = WebAppHelper.GetShortCodes(context, globalStateService);

        // The builder comes from a shared pool and goes back to it only after its text has been
        // copied out into returnValue.
        var sb = globalStateService.StringBuilderPool.Get();
        sb.Append(value);

        ProcessShortCodes(shortCodes, sb, shortCodesInValue, globalStateService, htmlEncodeAmpersands: htmlEncodeAmpersands);

        var returnValue = sb.ToString();

        globalStateService.StringBuilderPool.Return(sb);

        return returnValue;
    }

    public static string WithShortCodes(this string value, Dictionary<string, string> shortCodes, GlobalStateService globalStateService, bool htmlEncodeAmpersands = true)
    {
        if (string.IsNullOrEmpty(value))
        {
            return value;
        }
        
        // Early exit if no short code is present
        if (globalStateService == null || value.IndexOf("{{", StringComparison.Ordinal) < 0)
        {
            return value;
        }

        var shortCodesInValue = globalStateService.ShortCodeRegex.Matches(value);

        if (shortCodesInValue.Count < 1)
        {
            return value;
        }

        var sb = globalStateService.StringBuilderPool.Get();
        sb.Append(value);

        ProcessShortCodes(shortCodes, sb, shortCodesInValue, globalStateService, htmlEncodeAmpersands: htmlEncodeAmpersands);

        var returnValue = sb.ToString();

        globalStateService.StringBuilderPool.Return(sb);

        return returnValue;
    }

    private static void ProcessShortCodes(Dictionary<string, string> shortCodes, System.Text.StringBuilder sb, MatchCollection matches, GlobalStateService globalStateService, bool htmlEncodeAmpersands = true)
    {
        // Host and path are read once for all matches. Outside a request they fall back to an
        // empty host and "/".
        var host = globalStateService.HttpContextAccessor.HttpContext?.Request.Host.Value?.Trim('/') ?? string.Empty;
        var path = globalStateService.HttpContextAccessor.HttpContext?.Request.Path.Value ?? "/";

        foreach (Match match in matches)
        {
            // Braces are stripped and the name is lowercased, so {{Year}} and {{year}} behave the
            // same, and configured values are looked up by this lowercased key. Because sb.Replace
            // swaps every occurrence, in "{{year}} {{year}}" the first match replaces both copies
            // and the second match finds nothing left to change.
            var shortCode = match.Value.Replace("{{", string.Empty).Replace("}}", string.Empty).ToLower();

            if (shortCode == "year")
            {
                // {{year}} uses the year of the current date/time. Always.
                sb.Replace(match.Value, DateTime.Now.Year.ToString());
            }
            else if (shortCode is "protocol" or "scheme")
            {
                // Use the scheme inferred from the current request.
                // Falls back to http when running outside of a request (background jobs, tests, etc.).
                var url = UrlHelpers.ProcessUrlScheme(
                    (globalStateService.HttpContextAccessor.HttpContext?.Request.Scheme ?? "http") + "://" + host + path,
                    globalStateService);

                // ProcessUrlScheme can turn an http request URL into an https one, so either
                // condition yields "https".
                if (globalStateService.HttpContextAccessor.HttpContext?.Request.IsHttps == true ||
                    url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    sb.Replace(match.Value, "https");
                }
                else
                {
                    sb.Replace(match.Value, "http");
                }
            }
            else if (shortCode == "domain")
            {
                sb.Replace(match.Value, UrlHelpers.GetDomain(globalStateService.HttpContextAccessor));
            }
            else if (shortCode == "assembly-version")
            {
                var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                sb.Replace(match.Value, version?.ToString());
            }
            else if (shortCode == "current-url")
            {
                // Use the request host
                if (string.IsNullOrEmpty(host))
                {
                    // With no host only the path is emitted, for example "/about" rather than a
                    // full URL.
                    sb.Replace(match.Value, path ?? "");
                }
                else if (globalStateService.HttpContextAccessor.HttpContext?.Request.IsHttps == true)
                {
                    sb.Replace(match.Value, UrlHelpers.ProcessUrlScheme("https://" + host + path, globalStateService));
                }
                else
                {
                    sb.Replace(match.Value, UrlHelpers.ProcessUrlScheme("http://" + host + path, globalStateService));
                }
            }
            else if (shortCode == "yesterday-timestamp")
            {
                // The "s" format has no offset, so "+00:00" is appended to mark the UTC time.
                sb.Replace(match.Value, DateTime.UtcNow.AddDays(-1).ToString("s") + "+00:00");
            }
            else if (shortCode == "today-timestamp")
            {
                sb.Replace(match.Value, DateTime.UtcNow.ToString("s") + "+00:00");
            }
            else if (shortCodes.ContainsKey(shortCode))
            {
                // Configured values are expanded recursively, so they may contain placeholders of
                // their own. A placeholder already being expanded is left as it is.
                _expandingShortCodes ??= new HashSet<string>();
                // Add returns false while this name is already being expanded higher up the stack.
                // The placeholder is then left as text, so a value "{{x}}" stored under x ends up
                // as a literal "{{x}}".
                if (_expandingShortCodes.Add(shortCode))
                {
                    try
                    {
                        sb.Replace(match.Value,
                            WithShortCodes(shortCodes[shortCode], shortCodes, globalStateService, htmlEncodeAmpersands));
                    }
                    finally
                    {
                        // Removing the name in finally lets the same placeholder expand again
                        // elsewhere, even if the nested expansion threw.
                        _expandingShortCodes.Remove(shortCode);
                    }
                }
            }
        }

        if (htmlEncodeAmpersands)
        {
            // Only an ampersand with a space on each side is encoded, so "a&b" stays unchanged.
            // Nested expansions have already encoded their own values.
            sb.Replace(" & ", " &amp; ");
        }
    }
}
