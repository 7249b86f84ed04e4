/*
 * Public mutable fields holding rate-limit, blacklist and secret settings, with defaults callers
 * may overwrite.
 */
namespace Jalsanex.Core.Halide
{
	public class RestSecurityConfig
	{
		public int RateLimitSeconds = 10;
		public int RateLimitCount = 1000;
		public int BlacklistMaxFailureCount = 25;
		public int BlacklistMaxFailureSeconds = 300;
		public int BlacklistSeconds = 3600;
		public string Base64Secret = string.Empty;
	}
}
