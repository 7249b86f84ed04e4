/*
 * Returns fixed HTML meta tag strings, each ending in CRLF, that tell robots not to index or
 * follow and browsers not to cache.
 */
namespace Jalsanex.Core.Halide
{
    // Class - Metadata
    public static class Metadata
    {
        // Helpful stuff
        public static string DoNotIndex
        {
            get
            {
                return $"<meta name=\"robots\" content=\"noindex,nofollow\">{'\r'}{'\n'}";
            }
        }
        public static string DoNotCache
        {
            get
            {
                return $"<meta http-equiv=\"CACHE-CONTROL\" content=\"NO-CACHE\">{'\r'}{'\n'}<meta http-equiv=\"PRAGMA\" content=\"NO-CACHE\">{'\r'}{'\n'}";
            }
        }
    }
}
