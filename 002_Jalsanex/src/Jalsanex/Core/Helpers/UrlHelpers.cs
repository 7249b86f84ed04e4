/*
 * Provides URL helpers for the current request and for Umbraco content: a host string, absolute
 * and relative content URLs, and URLs for static .js and .css files. Relative URLs are built by
 * taking the path of the absolute content URL, lowercasing it, stripping the query and trimming
 * trailing slashes. IncludeWebContent can minify a file with NUglify into a "_jalsanex.generated."
 * sibling. It stores the source file's size and UTC write time in the cache service under a key
 * derived from the path, so the minified copy is rebuilt only when the source changes. It can also
 * append a cache-buster query parameter.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using NUglify;
using NUglify.Css;
using NUglify.JavaScript;
using System;
using System.IO;
using Jalsanex.Core.Halide;
using Jalsanex.Core.Services;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Extensions;

namespace Jalsanex.Core.Helpers
{
    public static class UrlHelpers
    {
        /// <summary>
        /// Returns an empty string when there is no HttpContext. Otherwise the host is lowercased
        /// and a port other than 80 or 443 is appended, so "Example.org:8080" becomes
        /// "example.org:8080" and "example.org:443" becomes "example.org".
        /// </summary>
        public static string GetDomain(this IHttpContextAccessor httpContextAccessor)
        {
            string result = string.Empty;

            if (httpContextAccessor.HttpContext != null)
            {
                result = httpContextAccessor.HttpContext.Request.Host.Host.ToLower();

                if (httpContextAccessor.HttpContext.Request.Host.Port != 80 &&
                    httpContextAccessor.HttpContext.Request.Host.Port != 443)
                {
                    result += ":" + httpContextAccessor.HttpContext.Request.Host.Port;
                }
            }

            // When the request has no explicit port, Port is null, which is neither 80 nor 443, so
            // a bare ":" is appended; this Trim removes it.
            return result.Trim(':');
        }

        /// <summary>
        /// Returns "//" both for null content and when the absolute URL lookup throws, so callers
        /// always receive a non-null string.
        /// </summary>
        public static string GetAbsoluteUrl(this IPublishedContent content)
        {
            string result;

            if (content == null)
            {
                return "//";
            }

            try
            {
                result = content.Url(null, Umbraco.Cms.Core.Models.PublishedContent.UrlMode.Absolute);
            }
            catch
            {
                result = "//";
            }

            return result;
        }

        public static string GetUrlPath(this string url)
        {
            try
            {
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

        /// <summary>
        /// Returns an empty string for null content; otherwise the result depends on
        /// GetAbsoluteUrl, including its "//" fallback.
        /// </summary>
        public static string GetRelativeUrl(this IPublishedContent content, bool useLowerCase = true, bool stripQueryString = true)
        {
            var result = string.Empty;

            if (content != null)
            {
                result = content.GetAbsoluteUrl().GetRelativeUrl(useLowerCase, stripQueryString);
            }

            return result;
        }

        /// <summary>
        /// Returns the URL of a .js or .css file, pointing at a "_jalsanex.generated." minified copy
        /// in the same folder when minify is set.
        /// </summary>
        public static string IncludeWebContent(this IUrlHelper url, IStateService stateService, string contentPath, bool addCacheBuster = false, bool minify = false, string fallback = "")
        {
            if (url != null)
            {
                // The query string is split off first, so file checks and minification use the
                // bare path; the query is re-attached when the URL is built at the end.
                var qs = contentPath.QueryString(true);
                var path = contentPath.RemoveQueryString();
                HttpContext httpContext = stateService.HttpContextAccessor.HttpContext;

                // A path that already starts with the generated prefix is not minified again, and
                // only .js and .css paths are handled.
                if (minify && !path.StartsWith("_jalsanex.generated."))
                {
                    if (path.EndsWith(".js") || path.EndsWith(".css"))
                    {
                        bool genAndSave = true;
                        // For example "/css/site.css" maps to "/css/_jalsanex.generated.site.css".
                        string minPath = path.Contains("/")
                            ? $"{path.Substring(0, path.LastIndexOf("/", StringComparison.Ordinal) + 1)}_jalsanex.generated.{path.Substring(path.LastIndexOf("/", StringComparison.Ordinal) + 1)}"
                            : $"_jalsanex.generated.{path}";

                        // The minified copy is reused only when the cached entry for the source
                        // path equals the current "length|UTC write time" of the source and the
                        // minified file exists. In every other case where the source exists,
                        // genAndSave stays true and the copy is rebuilt.
                        if (httpContext.WebFileExists(path))
                        {
                            var fi = new FileInfo(path.MapPath(httpContext, false) ?? string.Empty);
                            var fiDate = fi.LastWriteTime;
                            // The key combines the file length and its UTC write time, so a change
                            // to either one forces regeneration.
                            var fiKey = $"{fi.Length}|{fiDate.DateFormat(DateFormats.Utc)}";

                            if (stateService.CacheService.Exists(path.ConvertFilePathToKey()))
                            {
                                if (stateService.CacheService.Value<string>(path.ConvertFilePathToKey()) == fiKey)
                                {
                                    if (httpContext.WebFileExists(minPath))
                                    {
                                        path = minPath;
                                        genAndSave = false;
                                    }
                                }
                                else
                                {
                                    // The source existence check above already passed, so this
                                    // branch changes path only if the source file is gone at this
                                    // point. In that case it serves the minified path without
                                    // rebuilding.
                                    if (!httpContext.WebFileExists(path))
                                    {
                                        path = minPath;
                                        genAndSave = false;
                                    }
                                }
                            }
                            else
                            {
                                // This branch leaves generation off only when the source file has
                                // disappeared since the existence check above.
                                if (!httpContext.WebFileExists(path))
                                {
                                    genAndSave = false;
                                }
                            }

                            // Any stale minified file is deleted, the source is minified into
                            // single-line output, the result is written next to the source, and
                            // the source key is stored permanently so later calls can reuse the
                            // copy.
                            if (genAndSave)
                            {
                                if (httpContext.WebFileExists(minPath))
                                {
                                    httpContext.DeleteWebFiles(minPath);
                                }

                                var outputCode = string.Empty;

                                if (path.EndsWith(".js"))
                                {
                                    string inputCode = File.ReadAllText(path.MapPath(httpContext, false) ?? string.Empty);

                                    var settings = new CodeSettings
                                    {
                                        OutputMode = OutputMode.SingleLine
                                    };

                                    outputCode = Uglify.Js(inputCode, settings).Code;
                                }

                                if (path.EndsWith(".css"))
                                {
                                    string inputCode = File.ReadAllText(path.MapPath(httpContext, false) ?? string.Empty);

                                    var settings = new CssSettings
                                    {
                                        OutputMode = OutputMode.SingleLine
                                    };

                                    outputCode = Uglify.Css(inputCode, settings).Code;
                                }

                                // Only the write and the cache update are inside the try. When
                                // writing fails, no key is stored and path stays on the full
                                // source, so the next call tries to generate the file again.
                                try
                                {
                                    File.WriteAllText(minPath.MapPath(httpContext, false) ?? string.Empty, outputCode);

                                    // The key is read from the source file, not from the minified
                                    // one, because the freshness check above compares against the
                                    // source's size and write time.
                                    var fi2 = new FileInfo(path.MapPath(httpContext, false) ?? string.Empty);
                                    fiDate = fi2.LastWriteTime;
                                    fiKey = $"{fi2.Length}|{fiDate.DateFormat(DateFormats.Utc)}";

                                    stateService.CacheService.AddPermanent<string>(path.ConvertFilePathToKey(), fiKey);

                                    path = minPath;
                                }
                                catch
                                {
                                    // For whatever reason we couldn't generate a minified version of the JS or CSS. 
                                    // Permissions may not be there, for example. Fall through to the full source instead, 
                                    // so the site design doesn't fall apart or JS doesn't break entirely
                                }
                            }
                        }
                    }
                }

                if (addCacheBuster)
                {
                    // "_tcb" is joined with "&" when the query already contains "?", and with "?"
                    // otherwise. It is built from the final path, so it belongs to the minified
                    // file whenever that file is served.
                    qs += (qs.Contains("?") ? "&" : "?") + "_tcb=" + httpContext.MakeCacheBuster(path, fallback);
                }

                // IUrlHelper.Content resolves a leading "~" to the application base path; other
                // paths pass through.
                return url.Content(path + qs) ?? string.Empty;
            }

            // Returns an empty string when no IUrlHelper is given.
            return string.Empty;
        }
    }
}
