/*
 * Provides helpers for YouTube links: one extracts a video id, one builds an embed URL and one
 * builds an iframe tag. Each first trims surrounding double quotes and backslashes, as found in
 * JSON-quoted stored values. The iframe builder uses the embed URL builder, while id extraction
 * works on its own.
 */
using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Web;
using Jalsanex.Core.Halide;

namespace Jalsanex.Core.Helpers
{
    public static class YouTubeHelpers
    {
        public static string GetYouTubeVideoId(this string url)
        {
            url = url?.Trim('"', '\\');

            var result = url;

            if (url.HasValue())
            {
                // Input that is not an absolute URL, such as a bare id, gets an empty collection,
                // so the regex path is taken.
                var queryString = Uri.TryCreate(url, UriKind.Absolute, out var uri) ? HttpUtility.ParseQueryString(uri.Query) : new NameValueCollection();

                if (queryString["v"].HasValue())
                {
                    result = queryString["v"];
                }
                else
                {
                    var regex = new Regex(@"(?:.+?)?(?:\/v\/|watch\/|embed\/|\?v=|\&v=|youtu\.be\/|\/v=|^youtu\.be\/)([a-zA-Z0-9_-]{11})+", RegexOptions.Compiled);
                    var regRes = regex.Match(url);
                    if (regRes.Success)
                    {
                        result = regRes.Groups[1].Value;
                    }
                }
            }

            return result;
        }

        public static string GetYoutubeUrl(this string youtubeUrlOrCode, string protocol = "//")
        {
            string result = string.Empty;

            //.. possible values...
            //https://www.youtube.com/watch?v=e7YdHXSpmw8
            //https://www.youtube.com/embed/e7YdHXSpmw8
            //https://youtu.be/e7YdHXSpmw8
            //e7YdHXSpmw8

            string[] keys = { "?v=", "/embed/", "youtu.be/" };

            youtubeUrlOrCode = youtubeUrlOrCode?.Trim('"', '\\');

            if (youtubeUrlOrCode.HasValue())
            {
                string outputUrl = protocol + "www.youtube.com/embed/";

                if (youtubeUrlOrCode.ToLower().StartsWith("http://") || youtubeUrlOrCode.ToLower().StartsWith("https://") || youtubeUrlOrCode.ToLower().StartsWith("//"))
                {
                    foreach (var key in keys)
                    {
                        if (youtubeUrlOrCode.ToLower().Contains(key))
                        {
                            // The key must have at least one character after it; a URL that ends
                            // right at the key moves on to the next key.
                            if (youtubeUrlOrCode.IndexOf(key, StringComparison.Ordinal) + key.Length < youtubeUrlOrCode.Length)
                            {
                                result = outputUrl + youtubeUrlOrCode.Substring(youtubeUrlOrCode.IndexOf(key, StringComparison.Ordinal) + key.Length);

                                // This step applies only to the "?v=" form, where further query
                                // parameters such as "&t=10" can follow the id.
                                if (key.StartsWith("?"))
                                {
                                    result = result.Left("&");
                                }

                                break;
                            }
                        }
                    }

                    if (result == string.Empty)
                    {
                        result = youtubeUrlOrCode;
                    }
                }
                else
                {
                    result = outputUrl + youtubeUrlOrCode;
                }
            }

            return result;
        }

        public static string GetYoutubeEmbedCode(this string youtubeUrlOrCode, string protocol = "//")
        {
            string result = string.Empty;

            //.. possible values...
            //https://www.youtube.com/watch?v=e7YdHXSpmw8
            //https://www.youtube.com/embed/e7YdHXSpmw8
            //https://youtu.be/e7YdHXSpmw8
            //e7YdHXSpmw8

            youtubeUrlOrCode = youtubeUrlOrCode?.Trim('"', '\\');

            if (youtubeUrlOrCode.HasValue())
            {
                // The result is GetYoutubeUrl's output followed by a fixed set of player
                // parameters after "?"; empty input gives an empty string and no iframe.
                result = "<iframe src=\"" + GetYoutubeUrl(youtubeUrlOrCode, protocol) + "?rel=0&autohide=2&modestbranding=1&theme=light&color=white\" frameborder=\"0\" allowfullscreen></iframe>";
            }

            return result;
        }
    }
}
