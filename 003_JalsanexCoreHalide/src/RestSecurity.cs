/*
 * Reads a bearer token from the Authorization header, takes the GUID "key" claim from its JWT
 * payload, and uses that key to enforce per-key rate limiting and temporary blacklisting. All of
 * that state lives in the supplied IAppPolicyCache, under entries prefixed "REQUESTS.",
 * "STARTTIME.", "FAILURES." and "BLACKLISTED." followed by the key. TrackRequest classifies an
 * incoming request and counts it against the rate window. TrackHttpRequestResult counts failed
 * responses afterwards into the same failure counter. Both must be given the same cache instance,
 * or the counters and blacklist entries they share fall apart.
 */
using System.Net;
using System.Text.Json;
using Microsoft.AspNetCore.Http;
using Umbraco.Cms.Core.Cache;
using Umbraco.Extensions;
using Jalsanex.Extensions;

namespace Jalsanex.Core.Halide;

public static class RestSecurity
{
    /// <summary>
    /// Returns the key claim without checking the token's signature or expiry. It returns null when
    /// the header is missing, the scheme is not bearer, the payload is empty, or the key is not a
    /// GUID.
    /// </summary>
    public static Guid? GetKeyFromToken(this HttpRequest httpRequest)
    {
        Guid? key = null;
            
        if (httpRequest.Headers.ContainsKey("Authorization"))
        {
            var authHeader = httpRequest.Headers["Authorization"].ToString() ?? string.Empty;
            // Only "Bearer " and "bearer " are accepted, so "BEARER x" yields no token. One pass
            // of the double-space replace turns "Bearer  abc" into "bearer abc". Three spaces only
            // shrink to two, which leaves a leading space on the token.
            authHeader = authHeader.Replace("Bearer ", "bearer ");
            authHeader = authHeader.Replace("  ", " ");

            if (authHeader.StartsWith("bearer "))
            {
                // The offset 7 is the length of "bearer ", so the token is everything after the
                // scheme and its single space.
                var token = authHeader[(authHeader.IndexOf("bearer ", StringComparison.OrdinalIgnoreCase) + 7)..];
                var rawPayload = Secrets.ExtractJwtPayload(token);
                if (rawPayload.HasValue())
                {
                    using var jsonDoc = JsonDocument.Parse(rawPayload);
                        
                    var keyElement = jsonDoc.RootElement.GetProperty("key");
                    var keyStr = keyElement.GetString() ?? string.Empty;
                    if (keyStr.IsGuid())
                        key = Guid.Parse(keyStr);
                }
            }
        }

        return key;
    }
        
    /// <summary>
    /// Returns the raw token text with no validation, using the same header normalization as
    /// GetKeyFromToken. It returns an empty string when there is no usable bearer header.
    /// </summary>
    public static string GetAuthorizationBearer(this HttpRequest httpRequest)
    {
        var result = string.Empty;
            
        if (httpRequest.Headers.ContainsKey("Authorization"))
        {
            var authHeader = httpRequest.Headers["Authorization"].ToString() ?? string.Empty;
            authHeader = authHeader.Replace("Bearer ", "bearer ");
            authHeader = authHeader.Replace("  ", " ");

            if (authHeader.StartsWith("bearer "))
            {
                var token = authHeader[(authHeader.IndexOf("bearer ", StringComparison.OrdinalIgnoreCase) + 7)..];
                result = token;
            }
        }

        return result;
    }

    /// <summary>
    /// The result starts at BadRequest (null request), moves to NoToken (no header), then BadToken
    /// (header present). It can then end as Blacklisted, OK or RateLimited. A signature status
    /// other than Valid that is not one of the three invalid ones can only produce Blacklisted or
    /// stay BadToken.
    /// </summary>
    public static TrackResult TrackRequest(this HttpRequest httpRequest, RestSecurityConfig config, IAppPolicyCache cacheService)
    {
        var result = TrackResult.BadRequest;

        if (httpRequest is not null)
        {
            result = TrackResult.NoToken;
            
            if (httpRequest.Headers.ContainsKey("Authorization"))
            {
                var authHeader = httpRequest.Headers["Authorization"].ToString() ?? string.Empty;
                authHeader = authHeader.Replace("Bearer ", "bearer ");
                authHeader = authHeader.Replace("  ", " ");

                // Set before any inspection, so every path that fails later (no bearer prefix,
                // failed verification, empty payload, non-GUID key) returns BadToken.
                result = TrackResult.BadToken;
                
                if (authHeader.StartsWith("bearer "))
                {
                    var token = authHeader[(authHeader.IndexOf("bearer ", StringComparison.OrdinalIgnoreCase) + 7)..];
                    var verifyResult = token.VerifyJwt(config.Base64Secret);
                    
                    // Statuses outside these three invalid ones get past this check, but only
                    // JwtStatus.Valid later reaches the rate-limit code.
                    if (verifyResult is not (Secrets.JwtStatus.Invalid or Secrets.JwtStatus.InvalidMissingExpiration or Secrets.JwtStatus.InvalidMissingPayload))
                    {
                        var rawPayload = Secrets.ExtractJwtPayload(token);
                        if (rawPayload.HasValue())
                        {
                            using var jsonDoc = JsonDocument.Parse(rawPayload);
                            
                            var keyElement = jsonDoc.RootElement.GetProperty("key");
                            var keyStr = keyElement.GetString() ?? string.Empty;
                            if (keyStr.IsGuid())
                            {
                                // Get blacklisting value
                                var blackListed = cacheService.ItemExists("BLACKLISTED." + keyStr);

                                // The blacklist is checked first, so a blacklisted key neither
                                // advances the request counter nor adds failures while the entry
                                // lives.
                                if (blackListed)
                                {
                                    result = TrackResult.Blacklisted;
                                }
                                else if (verifyResult is Secrets.JwtStatus.Valid)
                                {
                                    result = TrackResult.OK;
                                    
                                    // Get rate-limiting values
                                    var requests = 0;
                                    var currentTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                                    var startTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                                    // The stored values are read with the limit and the current
                                    // time passed as the second argument. With no stored entries,
                                    // the count starts at 0 and the window starts now.
                                    if (cacheService.ItemExists("REQUESTS." + keyStr)) requests = cacheService.SafeGetCacheItem("REQUESTS." + keyStr, config.RateLimitCount);
                                    if (cacheService.ItemExists("STARTTIME." + keyStr)) startTime = cacheService.SafeGetCacheItem("STARTTIME." + keyStr, startTime);

                                    // Update rate-limiting if we're still in the same window, otherwise start new window
                                    requests++;
                                    // Example with RateLimitCount 10 and RateLimitSeconds 60: the
                                    // 11th request within 60 seconds of the window start makes
                                    // requests 11, which is over 10, so it returns RateLimited. A
                                    // request 61 seconds after the start opens a new window
                                    // instead.
                                    if (currentTime - startTime <= config.RateLimitSeconds)
                                    {
                                        if (requests > config.RateLimitCount)
                                        {
                                            result = TrackResult.RateLimited;
                                        }
                                    }
                                    else
                                    {
                                        // A new window counts the current request as its first.
                                        startTime = currentTime;
                                        requests = 1;
                                    }

                                    // Save rate-limiting values
                                    cacheService.InsertCacheItem("REQUESTS." + keyStr, () => requests, TimeSpan.FromSeconds(config.RateLimitSeconds));
                                    // Both entries are rewritten on every tracked request, each
                                    // with a lifetime of RateLimitSeconds, even when the request
                                    // was rate limited.
                                    cacheService.InsertCacheItem("STARTTIME." + keyStr, () => startTime, TimeSpan.FromSeconds(config.RateLimitSeconds));

                                    // Auto blacklist if the hard-limit is exceeded
                                    if (result != TrackResult.OK)
                                    {
                                        // Inside this branch the result can only be RateLimited,
                                        // so every limited request adds one failure.
                                        var failures = 0;
                                        if (cacheService.ItemExists("FAILURES." + keyStr)) failures = cacheService.SafeGetCacheItem("FAILURES." + keyStr, config.BlacklistMaxFailureCount);

                                        failures++;
                                        // Example with BlacklistMaxFailureCount 3: failures one to
                                        // three are stored, and the fourth writes the blacklist
                                        // entry for BlacklistSeconds.
                                        if (failures > config.BlacklistMaxFailureCount)
                                        {
                                            cacheService.InsertCacheItem("BLACKLISTED." + keyStr, () => true, TimeSpan.FromSeconds(config.BlacklistSeconds));
                                            // Removing the counters means the key starts from zero
                                            // requests and zero failures once the blacklist entry
                                            // expires.
                                            cacheService.ClearByKey("FAILURES." + keyStr);
                                            cacheService.ClearByKey("REQUESTS." + keyStr);
                                            cacheService.ClearByKey("STARTTIME." + keyStr);
                                        }
                                        else
                                        {
                                            // The failure count has its own lifetime,
                                            // BlacklistMaxFailureSeconds, separate from the rate
                                            // window.
                                            cacheService.InsertCacheItem("FAILURES." + keyStr, () => failures, TimeSpan.FromSeconds(config.BlacklistMaxFailureSeconds));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        
        return result;
    }

    /// <summary>
    /// Counts any status outside 2xx as a failure toward the key's blacklist threshold when the
    /// token's signature verifies. A null status counts as no failure.
    /// </summary>
    public static void TrackHttpRequestResult(this HttpRequest httpRequest, HttpStatusCode? statusCode, RestSecurityConfig config, IAppPolicyCache cacheService)
    {
        if (httpRequest is not null)
        {
            // For example, 404 or 500 count as a failure, while 200 and 204 are ignored.
            if (statusCode.HasValue && ((int)statusCode.Value < 200 || (int)statusCode.Value > 299))
            {
                var key = httpRequest.GetKeyFromToken();
                // The key is read without verification first. The raw bearer token is then checked
                // against the same three invalid statuses used in TrackRequest before anything is
                // counted.
                if (key is not null && httpRequest.GetAuthorizationBearer().VerifyJwt(config.Base64Secret) is not (Secrets.JwtStatus.Invalid or Secrets.JwtStatus.InvalidMissingExpiration or Secrets.JwtStatus.InvalidMissingPayload))
                {
                    var failures = 0;
                    if (cacheService.ItemExists("FAILURES." + key)) failures = cacheService.SafeGetCacheItem("FAILURES." + key, config.BlacklistMaxFailureCount);

                    failures++;
                    // This uses the same threshold and clearing rules as the failure branch of
                    // TrackRequest, so failures from both methods add up toward one blacklist.
                    if (failures > config.BlacklistMaxFailureCount)
                    {
                        cacheService.InsertCacheItem("BLACKLISTED." + key, () => true, TimeSpan.FromSeconds(config.BlacklistSeconds));
                        cacheService.ClearByKey("FAILURES." + key);
                        cacheService.ClearByKey("REQUESTS." + key);
                        cacheService.ClearByKey("STARTTIME." + key);
                    }
                    else
                    {
                        cacheService.InsertCacheItem("FAILURES." + key, () => failures, TimeSpan.FromSeconds(config.BlacklistMaxFailureSeconds));
                    }
                }
            }
        }
    }
}
