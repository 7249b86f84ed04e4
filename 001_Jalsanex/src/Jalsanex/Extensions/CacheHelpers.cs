/*
 * Builds string cache keys, and reads and clears entries in an Umbraco IAppPolicyCache. Platform
 * keys start with "p|" and page keys start with "c|". The partial builders return those prefixes,
 * optionally with a page, so that ClearByKey can drop a whole group at once, because it removes
 * entries whose key starts with the given value. Reads go through SafeGetCacheItem, which falls
 * back to a default instead of throwing.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Umbraco.Cms.Core.Cache;
using Umbraco.Extensions;

namespace Jalsanex.Extensions;

public static class CacheHelpers
{
    public static string MakePlatformCacheKey(string key)
    {
        return "p|" + key.MakeSlug();
    }

    public static string MakePartialPlatformCacheKey(string key = "")
    {
        return "p|" + (key == string.Empty ? string.Empty : key.MakeSlug());
    }

    public static string MakeAppCacheKey(Guid pageNodeKey, string key = "", HttpContext context = null)
    {
        string contextKey = string.Empty;

        if (context is not null)
        {
            // Parameters are sorted by name so that the same query in a different order gives one
            // key. For example, ?b=2&a=1 and ?a=1&b=2 both become "a=1&b=2" before hashing.
            foreach (KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> qsItem in context.Request.Query.OrderBy(q => q.Key))
            {
                if (contextKey.Length > 1)
                {
                    contextKey += "&";
                }

                contextKey += $"{qsItem.Key}={qsItem.Value}";
            }

            contextKey = Secrets.Crc32(contextKey).ToString();
        }

        // The current thread culture is part of the key, so each culture caches separately. A full
        // key looks like c|{page}|en-US|{slug}|{hash}, and the slug and hash parts are left out
        // when they are empty.
        return $"c|{pageNodeKey.ShrinkGuid()}|{Thread.CurrentThread.CurrentCulture.Name}{(key == string.Empty ? string.Empty : "|" + key.MakeSlug())}{(contextKey == string.Empty ? string.Empty : "|" + contextKey)}";
    }

    public static string MakeAppCacheKey(Guid pageNodeKey, Guid blockKey, HttpContext context = null)
    {
        return MakeAppCacheKey(pageNodeKey, blockKey.ShrinkGuid(), context);
    }

    public static string MakePartialAppCacheKey(Guid? pageNodeKey = null)
    {
        return "c|" + (pageNodeKey == null ? string.Empty : pageNodeKey.Value.ShrinkGuid());
    }

    public static bool ItemExists(this IAppPolicyCache cache, string key)
    {
        return cache != null && cache.Get(key) != null;
    }

    public static T SafeGetCacheItem<T>(this IAppPolicyCache cache, string key, T defaultValue)
    {
        if (cache is not null && cache.ItemExists(key))
        {
            try
            {
                object item = cache.GetCacheItem<object>(key);
                Type itemType = item ==null? null : item.GetType();
                Type defType = typeof(T);

                // An exact type match is read back as T. Otherwise GetCacheItem<T> is tried, and
                // only if it throws or returns null is the item's string form converted to T with
                // Convert.ChangeType. Any exception outside that inner attempt yields
                // defaultValue.
                if (itemType ==defType)
                {
                    return cache.GetCacheItem<T>(key);
                }
                else
                {
                    try
                    {
                        T obj = cache.GetCacheItem<T>(key);

                        if (obj is not null)
                        {
                            return obj;
                        }
                    }
                    catch
                    {
                    }

                    return (T)Convert.ChangeType(item?.ToString() ?? string.Empty, typeof(T));
                }
            }
            catch
            {
                return defaultValue;
            }
        }

        return defaultValue;
    }

    public static void ClearPlatformCache(this IAppPolicyCache cache, ILogger logger)
    {
        if (cache is not null)
        {
            cache.ClearByKey(MakePartialPlatformCacheKey());
        }

        logger.LogInformation("Cache => cleared platform cache");
    }

    public static void ClearWebAppContentCache(this IAppPolicyCache cache, ILogger logger)
    {
        if (cache is not null)
        {
            cache.ClearByKey(MakePartialAppCacheKey());
        }

        logger.LogInformation("Cache => cleared web app content cache");
    }
}
