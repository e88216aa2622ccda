using System.Collections.Generic;

namespace SDK
{
    /// <summary>
    /// Reads and writes of the SDK caches that never throw for a missing key.
    /// </summary>
    public static class DictionaryExtensions
    {
        /// <summary>
        /// The value under key, or default when the key is missing.
        /// </summary>
        public static TValue TryGetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            return dictionary.TryGetValue(key, out var value) ? value : default;
        }

        /// <summary>
        /// Stores value under key, adding the key when it is missing.
        /// </summary>
        public static void SetOrCreate<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            dictionary[key] = value;
        }

        /// <summary>
        /// Stores value under key and returns what was there before, default when the key was missing.
        /// </summary>
        public static TValue TryGetOrSet<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            var previous = dictionary.TryGetOrDefault(key);
            dictionary[key] = value;
            return previous;
        }
    }
}
