/*
 * Reads a bearer token from the Authorization header, takes the "key" GUID from its JWT payload,
 * and uses a cache service to rate-limit and blacklist requests per key. TrackRequest verifies the
 * token, checks for a BLACKLISTED entry, and counts requests in a time window kept under the
 * REQUESTS and STARTTIME cache keys. TrackHttpRequestResult counts non-2xx status codes under the
 * FAILURES key. Both methods use the same failure counter and threshold, so the two sources of
 * failures add up before a key is blacklisted for BlacklistSeconds and its counters are deleted.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using System;
using System.Net;

namespace Jalsanex.Core.Halide
{
	public static class RestSecurity
	{
		/// <summary>
		/// Returns null when the header is missing, is not a bearer header, has an empty payload,
		/// or has a "key" value that is not a GUID.
		/// </summary>
		public static Guid? GetKeyFromToken(this HttpRequest httpRequest)
		{
			Guid? retval = null;

			if (httpRequest.Headers.ContainsKey("Authorization"))
			{
				string authHeaders = httpRequest.Headers["Authorization"].ToString() ?? string.Empty;
				
				// Only "Bearer " and "bearer " pass the prefix check below, so other casings such
				// as "BEARER " are treated as having no bearer token; double spaces are collapsed,
				// so "Bearer  abc" becomes "bearer abc".
				authHeaders = authHeaders.Replace("Bearer ", "bearer ");
				authHeaders = authHeaders.Replace("  ", " ");
				if (authHeaders.StartsWith("bearer "))
				{
					// StartsWith has already placed the prefix at index 0, so the token is
					// everything after the first seven characters.
					string token = authHeaders[(authHeaders.IndexOf("bearer ", StringComparison.OrdinalIgnoreCase) + "bearer ".Length)..];
					string jsonPayload = Secrets.ExtractJwtPayload(token);

					if (jsonPayload.HasValue())
					{
						string key = Newtonsoft.Json.Linq.JObject.Parse(jsonPayload)["key"]?.ToString() ?? string.Empty;
						if (Identify.IsGuid(key))
						{
							retval = Guid.Parse(key);
						}
					}
				}
			}

			return retval;
		}


		/// <summary>
		/// Returns an empty string rather than null when no bearer token is present.
		/// </summary>
		public static string GetAuthorizationBearer(this HttpRequest httpRequest)
		{
			string retval = string.Empty;

			if (httpRequest.Headers.ContainsKey("Authorization"))
			{
				string authHeaders = httpRequest.Headers["Authorization"].ToString() ?? string.Empty;
				
				authHeaders = authHeaders.Replace("Bearer ", "bearer ");
				authHeaders = authHeaders.Replace("  ", " ");
				if (authHeaders.StartsWith("bearer "))
				{
					retval = authHeaders[(authHeaders.IndexOf("bearer ", StringComparison.OrdinalIgnoreCase) + "bearer ".Length)..];
				}
			}

			return retval;
		}



		public static TrackResult TrackRequest(this HttpRequest httpRequest, RestSecurityConfig config, ICacheService cacheService)
		{
			// BadRequest is kept only for a null request; the result then narrows to NoToken, then
			// BadToken, until a check fails.
			TrackResult retval = TrackResult.BadRequest;

			if (httpRequest != null)
			{
				retval = TrackResult.NoToken;
				if (httpRequest.Headers.ContainsKey("Authorization"))
				{
					string authHeaders = httpRequest.Headers["Authorization"].ToString() ?? string.Empty;
					
					authHeaders = authHeaders.Replace("Bearer ", "bearer ");
					authHeaders = authHeaders.Replace("  ", " ");
					retval = TrackResult.BadToken;
					if (authHeaders.StartsWith("bearer "))
					{
						string token = authHeaders[(authHeaders.IndexOf("bearer ", StringComparison.OrdinalIgnoreCase) + "bearer ".Length)..];
						Secrets.JwtStatus verifyJwtStatus = Secrets.VerifyJwt(token, config.Base64Secret);

						// Other statuses, such as an expired token, pass this check so a
						// blacklisted key is still reported, but only a Valid token reaches the
						// counting below; the rest stay BadToken.
						if (verifyJwtStatus != Secrets.JwtStatus.Invalid && verifyJwtStatus != Secrets.JwtStatus.InvalidMissingExpiration && verifyJwtStatus != Secrets.JwtStatus.InvalidMissingPayload)
						{
							string jsonPayload = Secrets.ExtractJwtPayload(token);

							if (jsonPayload.HasValue())
							{
								string key = Newtonsoft.Json.Linq.JObject.Parse(jsonPayload)["key"]?.ToString() ?? string.Empty;
								if (Identify.IsGuid(key))
								{
									if (cacheService.Exists($"BLACKLISTED.{key}"))
									{
										retval = TrackResult.Blacklisted;
									}
									else if (verifyJwtStatus == Secrets.JwtStatus.Valid)
									{
										retval = TrackResult.OK;

										// With no cache entries, the window starts now and the
										// count starts at zero.
										int requestCount = 0;
										long currentUnixTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
										long requestCountStartUnixTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

										if (cacheService.Exists($"REQUESTS.{key}"))
										{
											requestCount = cacheService.Value<int>($"REQUESTS.{key}");
										}
										if (cacheService.Exists($"STARTTIME.{key}"))
										{
											requestCountStartUnixTime = cacheService.Value<long>($"STARTTIME.{key}");
										}

										// ADD request to counter
										requestCount += 1;
										// For example, with RateLimitSeconds 60 and RateLimitCount
										// 10, the 11th request inside 60 seconds is RateLimited.
										// Once the window has passed, the count restarts at 1 from
										// the current time.
										if (currentUnixTime - requestCountStartUnixTime <= config.RateLimitSeconds)
										{
											// Check if key is allowed to request again
											if (requestCount > config.RateLimitCount)
											{
												retval = TrackResult.RateLimited;
											}
										}
										else
										{
											// Reset request counter time and value
											requestCountStartUnixTime = currentUnixTime;
											requestCount = 1;
										}

										// Update requests in cache
										_ = cacheService.Add($"REQUESTS.{key}", requestCount, config.RateLimitSeconds);
										_ = cacheService.Add($"STARTTIME.{key}", requestCountStartUnixTime, config.RateLimitSeconds);

										// Only RateLimited reaches this branch, so each
										// rate-limited request also counts as a failure.
										if (retval != TrackResult.OK)
										{
											// TRACK failure
											int failureCount = 0;
											if (cacheService.Exists($"FAILURES.{key}"))
											{
												failureCount = cacheService.Value<int>($"FAILURES.{key}");
											}
											failureCount += 1;
											// With BlacklistMaxFailureCount 3, the fourth failure
											// blacklists the key and clears its counters.
											if (failureCount > config.BlacklistMaxFailureCount)
											{
												// BLACKLIST USER
												_ = cacheService.Add($"BLACKLISTED.{key}", true, config.BlacklistSeconds);
												_ = cacheService.Delete($"FAILURES.{key}");
												_ = cacheService.Delete($"REQUESTS.{key}");
												_ = cacheService.Delete($"STARTTIME.{key}");
											}
											else
											{
												// INCREMENT
												_ = cacheService.Add($"FAILURES.{key}", failureCount, config.BlacklistMaxFailureSeconds);
											}

										}
									}
								}
							}
						}
					}
				}
			}

			return retval;
		}


		public static void TrackHttpRequestResult(this HttpRequest httpRequest, HttpStatusCode? statusCode, RestSecurityConfig config, ICacheService cacheService)
		{
			// A null status or any 2xx status is ignored; only other codes count as failures.
			if (httpRequest != null && statusCode.HasValue && ((int)statusCode.Value < 200 || (int)statusCode.Value > 299))
			{
				Guid? key = httpRequest.GetKeyFromToken();
				// The token is verified only when a GUID key was found; otherwise the status is
				// treated as Invalid and nothing is tracked.
				Secrets.JwtStatus verifyJwtStatus = key.HasValue ? Secrets.VerifyJwt(httpRequest.GetAuthorizationBearer(), config.Base64Secret) : Secrets.JwtStatus.Invalid;
				if (key.HasValue && verifyJwtStatus != Secrets.JwtStatus.Invalid && verifyJwtStatus != Secrets.JwtStatus.InvalidMissingExpiration && verifyJwtStatus != Secrets.JwtStatus.InvalidMissingPayload)
				{
					// TRACK failure
					int failureCount = 0;
					if (cacheService.Exists($"FAILURES.{key}"))
					{
						failureCount = cacheService.Value<int>($"FAILURES.{key}");
					}
					failureCount += 1;
					if (failureCount > config.BlacklistMaxFailureCount)
					{
						// BLACKLIST USER
						_ = cacheService.Add($"BLACKLISTED.{key}", true, config.BlacklistSeconds);
						_ = cacheService.Delete($"FAILURES.{key}");
						_ = cacheService.Delete($"REQUESTS.{key}");
						_ = cacheService.Delete($"STARTTIME.{key}");
					}
					else
					{
						// INCREMENT
						_ = cacheService.Add($"FAILURES.{key}", failureCount, config.BlacklistMaxFailureSeconds);
					}
				}
			}
		}
	}
}
