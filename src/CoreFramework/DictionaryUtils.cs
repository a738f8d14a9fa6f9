/*
 * Two Dictionary extensions: a lookup that falls back to a given default, and an insert-or-replace
 * that never throws on an existing key.
 */
using System.Collections.Generic;

namespace CoreFramework
{
    public static class DictionaryUtils
    {
        public static TValue GetValueOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default(TValue))
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void AddOrUpdate<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            dictionary[key] = value;
        }
    }
}
