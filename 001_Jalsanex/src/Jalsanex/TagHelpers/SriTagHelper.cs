/*
 * Adds Subresource Integrity attributes to local script tags and stylesheet links. Each path is
 * resolved under the web root and hashed with SHA-256. The hash is cached for 15 minutes under the
 * src or href value, and it is written out together with crossorigin="anonymous".
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Razor.TagHelpers;
using Microsoft.Extensions.Caching.Memory;
using System;
using System.IO;
using System.Security.Cryptography;

namespace Jalsanex.TagHelpers
{
	[HtmlTargetElement("script", Attributes = "src")]
	[HtmlTargetElement("link", Attributes = "href")]
	public class SriTagHelper : TagHelper
	{
		private readonly IMemoryCache _memoryCache;
		private readonly IWebHostEnvironment _environment;

		public SriTagHelper(IWebHostEnvironment env, IMemoryCache memoryCache)
		{
			_environment = env;
			_memoryCache = memoryCache;
		}

		public override void Process(TagHelperContext context, TagHelperOutput output)
		{
			// Lower-casing makes the script/link checks independent of how the tag was written.
			var tag = output.TagName.ToLowerInvariant();
			string src = null;

			if (tag == "script")
			{
				src = output.Attributes["src"]?.Value?.ToString();
			}
			else if (tag == "link")
			{
				// sadece stylesheet linklerine SRI ekle
				if (!string.Equals(output.Attributes["rel"]?.Value?.ToString(), "stylesheet", StringComparison.OrdinalIgnoreCase))
					return;

				src = output.Attributes["href"]?.Value?.ToString();
			}

			if (string.IsNullOrWhiteSpace(src))
				return;

			// Harici veya relative olmayan durumlarda çık
			if (src.StartsWith("http://") || src.StartsWith("https://") || src.StartsWith("//"))
				return;

			// The cache key is the raw attribute value, so "/css/a.css" and "css/a.css" get
			// separate entries, and a changed file keeps its old hash until the entry expires.
			if (!_memoryCache.TryGetValue(src, out var hashValue))
			{
				// Trimming leading slashes stops Path.Combine from treating src as rooted and
				// dropping WebRootPath. A query string such as "?v=1" stays in the path, so
				// File.Exists fails and no attribute is added.
				var file = Path.Combine(_environment.WebRootPath, src.TrimStart('/'));
				if (!File.Exists(file))
					return;

				hashValue = ComputeHash(file);
				_memoryCache.Set(src, hashValue.ToString(), TimeSpan.FromMinutes(15));
			}

			output.Attributes.SetAttribute("integrity", hashValue?.ToString());
			output.Attributes.SetAttribute("crossorigin", "anonymous");
		}

		/// <summary>
		/// Streams the file through SHA-256 and formats the result as "sha256-" plus Base64, the
		/// form the integrity attribute expects.
		/// </summary>
		private static string ComputeHash(string path)
		{
			using var fs = File.OpenRead(path);
			var sha = SHA256.HashData(fs);
			return $"sha256-{Convert.ToBase64String(sha)}";
		}
	}
}
