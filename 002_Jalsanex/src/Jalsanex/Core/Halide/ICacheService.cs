/*
 * Defines a grouped cache. Indexing by group name returns a CacheServiceCache, and groups are
 * created with optional CacheServiceOptions such as MaxItemCount. Entries can expire after
 * seconds, at an epoch second or after a TimeSpan, or be permanent. Callers in this code check
 * Exists before calling Value, and delete entries by key, by key prefix or with Clear.
 */
using System;
using System.Collections.Concurrent;

namespace Jalsanex.Core.Halide
{
	public interface ICacheService
    {
        ConcurrentDictionary<string, CacheServiceCache> Cache { get; }

        CacheServiceCache BaseCache { get; }

        long Count { get; }

        int MaxItemCount { get; }

        CacheServiceCache this[string key] { get; }

        bool AddCacheGroup(string group);

        bool AddCacheGroup(string group, CacheServiceOptions cacheServiceOptions);

        bool DeleteCacheGroup(string group);

        void Add<T>(string key, T value, int expirationSeconds);
        void Add<T>(string key, T value, long expirationEpochSeconds);
        void Add<T>(string key, T value, TimeSpan timespan);

        void AddPermanent<T>(string key, T value);

        void Delete(string key);

        void DeleteByKeyPrefix(string keyPrefix);

        void Clear();

        bool Exists(string key);

        T Value<T>(string key);

        long ExpirationEpoch(string key);
    }
}
