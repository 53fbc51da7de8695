using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;

namespace VELTETOR.BaseDiff.MetadataExplorer.Utils
{
    /// <summary>
    /// Cache manager using <see cref="IMemoryCache"/>.
    /// </summary>
    public class CacheManager
    {
        /// <summary>
        /// Options are kept so every cache instance is built with the same settings.
        /// </summary>
        private MemoryCacheOptions CacheOptions { get; }
        private MemoryCache Cache { get; }
        private MemoryCacheEntryOptions CacheEntryOptions { get; }

        /// <summary>
        /// Gets the count.
        /// </summary>
        public int Count
        {
            get
            {
                lock (LockObject)
                {
                    // Count is read under the same lock as the writes, so it reflects a completed
                    // Set or Clear.
                    return Cache.Count;
                }
            }
        }

        /// <summary>
        /// Object to lock on
        /// </summary>
        private object LockObject { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CacheManager"/> class.
        /// </summary>
        public CacheManager()
        {
            // With no size limit, entries need no Size value and the cache can grow without bound.
            CacheOptions = new MemoryCacheOptions()
            {
                SizeLimit = null
            };

            Cache = new MemoryCache(CacheOptions);
            // NeverRemove together with no expiration keeps entries until Clear is called.
            CacheEntryOptions = new MemoryCacheEntryOptions()
            {
                Priority = CacheItemPriority.NeverRemove
            };

            // One lock object per instance serialises Get, Set, Clear and Count on this cache.
            LockObject = new object();
        }

        /// <summary>
        /// Clears all values in the cache.
        /// </summary>
        public void Clear()
        {
            lock (LockObject)
            {
                Cache.Clear();
            }
        }

        /// <summary>
        /// Gets a value with the specified key.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key">The key.</param>
        /// <returns>Returns value</returns>
        public T Get<T>(string key)
        {
            T value;

            lock (LockObject)
            {
                // A missing key, or a stored value that is not a T, leaves value at default(T), so
                // callers cannot tell a miss from a stored default.
                Cache.TryGetValue(key, out value);
            }

            return value;
        }

        /// <summary>
        /// Sets the specified value in the cache.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <returns>Returns specified value</returns>
        public T Set<T>(string key, T value)
        {
            lock (LockObject)
            {
                // Overwrites any existing entry under the same key.
                Cache.Set(key, value, CacheEntryOptions);
            }

            // The same value is returned so a caller can store and use it in one expression.
            return value;
        }
    }
}
