/*
 * Reads the bearer token from a request's Authorization header, takes the "key" claim from its JWT
 * payload, and uses the application cache to rate-limit and blacklist requests per key.
 * TrackRequest checks the token, looks for a BLACKLISTED entry, and then counts requests in a time
 * window kept in REQUESTS and STARTTIME entries. A rate-limited request adds to a FAILURES count.
 * TrackHttpRequestResult takes a response status code and, for a non-2xx status on a verified
 * token, adds to the same FAILURES count. When that count passes the configured maximum, the key
 * is blacklisted for BlacklistSeconds and its counters are cleared.
 */
using System.Net;
using Microsoft.AspNetCore.Http;
using Umbraco.Cms.Core.Cache;
using Umbraco.Extensions;

// ReSharper disable InvertIf

namespace Jalsanex.Core.Halide;

/// <summary>
/// Rest APi helper functions.
/// </summary>
public static class RestSecurity
{
    /// <summary>
    /// Gets the user's key from the JWT.
    /// </summary>
    /// <param name="httpRequest">The Http Request instance.</param>
    /// <returns>The user's key from the token or null if the request fails some security checks.</returns>
    public static Guid? GetKeyFromToken(
        this HttpRequest httpRequest)
    {
        // Stays null when any check fails: no Authorization header, no bearer prefix, an empty
        // payload, or a key that is not a GUID.
        Guid? key = null;
        // ReSharper disable once InvertIf

        if (httpRequest.Headers.ContainsKey("Authorization"))
        {
            var token = httpRequest.Headers["Authorization"].ToString() ?? string.Empty;

            // Only "Bearer " and "bearer " are folded to one form, so a header starting "BEARER "
            // fails the prefix test. The double-space replace is a single pass: "Bearer  abc"
            // becomes "bearer abc", but three spaces still leave two.
            token = token.Replace("Bearer ", "bearer ");
            token = token.Replace("  ", " ");

            if (token.StartsWith("bearer "))
            {
                // The prefix test guarantees that IndexOf returns 0, and 7 is the length of
                // "bearer ", so the JWT is everything after the prefix.
                var jwt = token[(token.IndexOf("bearer ", StringComparison.OrdinalIgnoreCase) + 7)..];

                var payload = Secrets.ExtractJwtPayload(jwt);
                if (Strings.HasValue(payload))
                {
                    // JsonDocument.Parse throws on a payload that is not valid JSON, and nothing
                    // here catches it, so the exception reaches the caller.
                    var document = System.Text.Json.JsonDocument.Parse(payload);
                    // A payload with no "key" claim yields an empty key, so null is returned.
                    var tokenKey = document.RootElement.TryGetProperty("key", out var keyProperty)
                        ? keyProperty.GetString() ?? string.Empty
                        : string.Empty;

                    // Guid.Parse runs only after the IsGuid check, so a key that is not a GUID
                    // returns null instead of throwing.
                    if (Identify.IsGuid(tokenKey))
                    {
                        key = Guid.Parse(tokenKey);
                    }
                }
            }
        }

        return key;
    }

    /// <summary>
    /// Gets the Base64-encoded bearer token from the Authorization header of a request.
    /// </summary>
    /// <param name="httpRequest">The Http Request instance.</param>
    /// <returns>The Bearer token, or string.Empty if not found.</returns>
    public static string GetAuthorizationBearer(
        this HttpRequest httpRequest)
    {
        // Uses the same prefix handling as GetKeyFromToken but returns the raw token text without
        // decoding it. TrackHttpRequestResult passes it to signature verification.
        var bearer = string.Empty;
        // ReSharper disable once InvertIf

        if (httpRequest.Headers.ContainsKey("Authorization"))
        {
            var token = httpRequest.Headers["Authorization"].ToString() ?? string.Empty;

            token = token.Replace("Bearer ", "bearer ");
            token = token.Replace("  ", " ");

            if (token.StartsWith("bearer "))
            {
                bearer = token[(token.IndexOf("bearer ", StringComparison.OrdinalIgnoreCase) + 7)..];
            }
        }

        return bearer;
    }

    /// <summary>
    /// Track the request and see if it was OK to continue.
    /// </summary>
    /// <param name="httpRequest">The Http Request instance.</param>
    /// <param name="config">The configuration settings.</param>
    /// <param name="cacheService">The application cache.</param>
    /// <returns>The track result.</returns>
    public static TrackResult TrackRequest(
        this HttpRequest httpRequest,
        RestSecurityConfig config,
        IAppPolicyCache cacheService)
    {
        // BadRequest survives only for a null request. Each passed check moves the result on,
        // through NoToken and BadToken, to Blacklisted, OK or RateLimited.
        var result = TrackResult.BadRequest;
        // ReSharper disable once InvertIf

        if (httpRequest != null)
        {
            result = TrackResult.NoToken;
            // ReSharper disable once InvertIf

            if (httpRequest.Headers.ContainsKey("Authorization"))
            {
                var token = httpRequest.Headers["Authorization"].ToString() ?? string.Empty;

                token = token.Replace("Bearer ", "bearer ");
                token = token.Replace("  ", " ");
                // Set before the prefix test, so a header that is present but not a bearer token
                // reports BadToken. A token whose status is neither excluded nor Valid also ends
                // as BadToken unless its key is blacklisted.
                result = TrackResult.BadToken;
                // ReSharper disable once InvertIf

                if (token.StartsWith("bearer "))
                {
                    var jwt = token[(token.IndexOf("bearer ", StringComparison.OrdinalIgnoreCase) + 7)..];
                    // Only the three statuses below stop processing. Any other non-Valid status
                    // still reaches the blacklist check, but only Valid reaches request counting.
                    var status = Secrets.VerifyJwt(jwt, config.Base64Secret);
                    // ReSharper disable once InvertIf

                    if (status != Secrets.JwtStatus.NoKey &&
                        status != Secrets.JwtStatus.InvalidMissingExpiration &&
                        status != Secrets.JwtStatus.InvalidMissingPayload)
                    {
                        var payload = Secrets.ExtractJwtPayload(jwt);
                        // ReSharper disable once InvertIf

                        if (Strings.HasValue(payload))
                        {
                            var document = System.Text.Json.JsonDocument.Parse(payload);
                            // GetProperty throws when the payload has no "key" claim, unlike the
                            // TryGetProperty lookup in GetKeyFromToken.
                            var keyProperty = document.RootElement.GetProperty("key");
                            var tokenKey = keyProperty.GetString() ?? string.Empty;
                            // ReSharper disable once InvertIf

                            if (Identify.IsGuid(tokenKey))
                            {
                                // The blacklist is checked before validity, so a blacklisted key
                                // reports Blacklisted whatever its token status.
                                if (CacheHelpers.ItemExists(cacheService, $"BLACKLISTED.{tokenKey}"))
                                {
                                    result = TrackResult.Blacklisted;
                                }
                                else
                                {
                                    if (status == Secrets.JwtStatus.Valid)
                                    {
                                        result = TrackResult.OK;

                                        // When no cached window exists, the request count starts
                                        // at 0 and the window starts now.
                                        var requests = 0;
                                        var utcNowCot = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                                        var startTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

                                        if (CacheHelpers.ItemExists(cacheService, $"REQUESTS.{tokenKey}"))
                                        {
                                            requests = CacheHelpers.SafeGetCacheItem(cacheService, $"REQUESTS.{tokenKey}",
                                                config.RateLimitCount);
                                        }

                                        if (CacheHelpers.ItemExists(cacheService, $"STARTTIME.{tokenKey}"))
                                        {
                                            startTime = CacheHelpers.SafeGetCacheItem(cacheService, $"STARTTIME.{tokenKey}",
                                                startTime);
                                        }

                                        // The count goes up before the limit test, so the request
                                        // being tracked is counted too.
                                        requests++;

                                        // Example with RateLimitCount 10 and RateLimitSeconds 60,
                                        // in a window started at t=100. At t=130 a cached count of
                                        // 10 becomes 11, which is over 10, so the result is
                                        // RateLimited. At t=161, 61 > 60, so the window restarts
                                        // with a count of 1 and the result is OK.
                                        if (utcNowCot - startTime > config.RateLimitSeconds)
                                        {
                                            startTime = utcNowCot;
                                            requests = 1;
                                        }
                                        else if (requests > config.RateLimitCount)
                                        {
                                            result = TrackResult.RateLimited;
                                        }

                                        // Both entries are rewritten on every valid request,
                                        // rate-limited ones included, so a client that keeps
                                        // sending keeps its count rising.
                                        cacheService.InsertCacheItem($"REQUESTS.{tokenKey}",
                                            () => requests,
                                            TimeSpan.FromSeconds(config.RateLimitSeconds));
                                        cacheService.InsertCacheItem($"STARTTIME.{tokenKey}",
                                            () => startTime,
                                            TimeSpan.FromSeconds(config.RateLimitSeconds));

                                        // ReSharper disable once InvertIf

                                        if (result != TrackResult.OK)
                                        {
                                            // Only RateLimited can reach this branch, because the
                                            // result here is either OK or RateLimited.
                                            var failures = 0;
                                            if (CacheHelpers.ItemExists(cacheService, $"FAILURES.{tokenKey}"))
                                            {
                                                failures = CacheHelpers.SafeGetCacheItem(cacheService,
                                                    $"FAILURES.{tokenKey}", config.BlacklistMaxFailureCount);
                                            }

                                            failures++;

                                            // With BlacklistMaxFailureCount 5, the sixth failure
                                            // blacklists the key.
                                            if (failures > config.BlacklistMaxFailureCount)
                                            {
                                                cacheService.InsertCacheItem($"BLACKLISTED.{tokenKey}",
                                                    () => true, TimeSpan.FromSeconds(config.BlacklistSeconds));
                                                // Clearing the counters means a key whose blacklist
                                                // entry has expired starts with no failures and a
                                                // new rate window.
                                                cacheService.ClearByKey($"FAILURES.{tokenKey}");
                                                cacheService.ClearByKey($"REQUESTS.{tokenKey}");
                                                cacheService.ClearByKey($"STARTTIME.{tokenKey}");
                                            }
                                            else
                                            {
                                                // Failures are counted only within the
                                                // BlacklistMaxFailureSeconds lifetime of this entry.
                                                cacheService.InsertCacheItem($"FAILURES.{tokenKey}",
                                                    () => failures, TimeSpan.FromSeconds(
                                                        config.BlacklistMaxFailureSeconds));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // Only a result of OK means the request may continue under these checks.
        return result;
    }

    /// <summary>
    /// Track the request.
    /// </summary>
    /// <param name="httpRequest">The Http Request instance.</param>
    /// <param name="statusCode">The status code indicating the state of the request.</param>
    /// <param name="config">The configuration settings.</param>
    /// <param name="cacheService">The application cache.</param>
    public static void TrackHttpRequestResult(
        this HttpRequest httpRequest,
        HttpStatusCode? statusCode,
        RestSecurityConfig config,
        IAppPolicyCache cacheService)
    {
        // ReSharper disable once InvertIf

        if (httpRequest != null && statusCode != null)
        {
            // ReSharper disable once InvertIf

            if ((int)statusCode.Value < 200 || (int)statusCode.Value > 299)
            {
                // The key comes from the payload, and its failure count is only increased when
                // the token's signature verifies.
                var key = GetKeyFromToken(httpRequest);
                // ReSharper disable once InvertIf

                if (key != null &&
                    Secrets.VerifyJwt(httpRequest.GetAuthorizationBearer(), config.Base64Secret) == Secrets.JwtStatus.Valid)
                {
                    // Reached for any status outside 200–299, so redirects and server errors count
                    // as failures along with client errors.
                    var failures = 0;
                    // ReSharper disable once InvertIf

                    if (CacheHelpers.ItemExists(cacheService, $"FAILURES.{key}"))
                    {
                        failures = CacheHelpers.SafeGetCacheItem(cacheService, $"FAILURES.{key}",
                            config.BlacklistMaxFailureCount);
                    }

                    failures++;

                    // This uses the same threshold and FAILURES entry as TrackRequest, so
                    // rate-limited requests and failed responses add to one count for the key.
                    if (failures > config.BlacklistMaxFailureCount)
                    {
                        // The key is the Guid's default string form, so its cache names match
                        // TrackRequest's only when the token's key claim is written in that same
                        // form.
                        cacheService.InsertCacheItem($"BLACKLISTED.{key}",
                            () => true, TimeSpan.FromSeconds(config.BlacklistSeconds));
                        cacheService.ClearByKey($"FAILURES.{key}");
                        cacheService.ClearByKey($"REQUESTS.{key}");
                        cacheService.ClearByKey($"STARTTIME.{key}");

                        // Returning here skips the FAILURES insert, because the counter was just
                        // cleared along with the key's other counters.
                        return;
                    }
                    else
                    {
                        // Below the threshold, the increased count is stored with the same
                        // BlacklistMaxFailureSeconds lifetime that TrackRequest uses.
                        cacheService.InsertCacheItem($"FAILURES.{key}",
                            () => failures, TimeSpan.FromSeconds(
                                config.BlacklistMaxFailureSeconds));
                    }
                }
            }
        }
    }
}
