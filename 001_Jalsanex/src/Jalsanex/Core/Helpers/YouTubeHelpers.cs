/*
 * Turns YouTube links or bare video ids into an id, an embed URL or an iframe snippet. Each first
 * strips surrounding quotes and backslashes, and the snippet is built on the embed URL.
 */
using System.Text.RegularExpressions;
using System.Web;
using Jalsanex.Core.Halide;
using Jalsanex.Extensions;


namespace Jalsanex.Core.Helpers;

public static class YouTubeHelpers
{
	public static string GetYouTubeVideoId(this string url)
	{
		url = url?.Trim('\"', '\\');
		var result = url;
		// Input not starting with "http" is returned trimmed.
		if (url.HasValue() && url.StartsWith("http"))
		{
			var parsedUrl = new Uri(url);
			var parsedQueryString = HttpUtility.ParseQueryString(parsedUrl.Query);
			if (parsedQueryString["v"].HasValue())
			{
				result = parsedQueryString["v"];
			}
			else 
			{
				Regex regex = new Regex(@"(?:.+?)?(?:\/v\/|watch\/|embed\/|\?v=|\&v=|youtu\.be\/|\/v=|^youtu\.be\/)([a-zA-Z0-9_-]{11})+", RegexOptions.Compiled);
				Match match = regex.Match(url);
				if (match.Success)
				{
					result = match.Groups[1].Value;
				}
			}
		}
		return result;
	}	

	public static string GetYoutubeUrl(this string youtubeUrlOrCode, string protocol = "//")
	{
		var result = string.Empty;
		var parsedPrefixes = new [] { "?v=", "/embed/", "youtu.be/" };
		youtubeUrlOrCode = youtubeUrlOrCode?.Trim('\"', '\\');
		if (youtubeUrlOrCode.HasValue())
		{
			var baseUrl = protocol + "www.youtube.com/embed/";
			if (youtubeUrlOrCode.ToLower().StartsWith("http://") || youtubeUrlOrCode.ToLower().StartsWith("https://") || youtubeUrlOrCode.ToLower().StartsWith("//"))
			{
				foreach (string parsedPrefix in parsedPrefixes)
				{
					// Prefixes are tried in order and count only when text follows them; the rest
					// of the URL becomes the id, cut further with Left("&") for ?v=. With no match
					// the URL is returned unchanged.
					if (youtubeUrlOrCode.ToLower().Contains(parsedPrefix) && youtubeUrlOrCode.IndexOf(parsedPrefix, StringComparison.Ordinal) + parsedPrefix.Length < youtubeUrlOrCode.Length)
					{
						result = baseUrl + youtubeUrlOrCode.Substring(youtubeUrlOrCode.IndexOf(parsedPrefix, StringComparison.Ordinal) + parsedPrefix.Length);
						if (parsedPrefix.StartsWith("?"))
						{
							result = result.Left("&");
							break;
						}
						break;
					}
				}
				if (result == string.Empty)
				{
					result = youtubeUrlOrCode;
				}
			}
			else
			{
				result = baseUrl + youtubeUrlOrCode;
			}
		}
		return result;
	}
	
	public static string GetYoutubeEmbedCode(this string youtubeUrlOrCode, string protocol = "//")
	{
		var result = string.Empty;
		youtubeUrlOrCode = youtubeUrlOrCode?.Trim('\"', '\\');
		if (youtubeUrlOrCode.HasValue())
		{
			result = "<iframe src=\"" + youtubeUrlOrCode.GetYoutubeUrl(protocol) + "?rel=0&autohide=2&modestbranding=1&theme=light&color=white\" frameborder=\"0\" allowfullscreen></iframe>";
		}
		return result;
	}
}
