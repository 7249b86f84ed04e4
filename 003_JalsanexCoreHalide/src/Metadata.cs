using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Html;
using Serilog;

namespace Jalsanex.Core.Halide {
	public static class Metadata {
		/// <summary>
		/// Easily add an HTML5 robot instruction for search engines to NOT index the page.
		/// </summary>
		public static string DoNotIndex {
			// Each tag ends with CRLF so these strings can be concatenated into head markup one
			// line at a time.
			get =>
				$@"<meta name=""robots"" content=""noindex,nofollow"">{"\r\n"}";
		}

        /// <summary>
        /// Easily add an HTML5 robot instruction for browsers to NOT cache the page.
        /// </summary>
        public static string DoNotCache {
            get => $@"<meta http-equiv=""CACHE-CONTROL"" content=""NO-CACHE"">{"\r\n"}<meta http-equiv=""PRAGMA"" content=""NO-CACHE"">{"\r\n"}";
        }
	}
}
