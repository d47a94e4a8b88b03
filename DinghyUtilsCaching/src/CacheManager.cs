using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Dinghy.Utils.Caching
{
    /// <summary>
    ///     A simple, static in memory cache.
    /// </summary>
    public static class CacheManager
    {
        /// <summary>
        ///     Gets a specific type from the cache, can be cast to the desired type.
        /// </summary>
        /// <typeparam name="T">Type to get.</typeparam>
        /// <param name="key">Key to use for the object.</param>
        /// <returns>The resulting cache object from the key else the default for T.</returns>
        public static T Get<T>(string key)
        {
            // A stored null fails the pattern test, so it reads back as default(T); so does a
            // value of another type, and Get gives no way to tell these from a missing key. A null
            // key throws from the dictionary.
            if (Cache.TryGetValue(key, out var o) && o is T value)
            {
                return value;
            }

            return default(T);
        }

        /// <summary>
        ///     Inserts an object into the cache, replaces the existing if found.
        /// </summary>
        /// <param name="key">Key to use for the object in the cache.</param>
        /// <param name="val">Value to store in the cache.</param>
        public static void Insert(string key, object val)
        {
            // The indexer adds or overwrites in one call, so a second Insert under the same key
            // replaces the value rather than throwing.
            Cache[key] = val;
        }

        /// <summary>
        ///     The singleton instance of the in memory cache.
        /// </summary>
        private static readonly IDictionary<string, object> Cache = new ConcurrentDictionary<string, object>();
    }
}
