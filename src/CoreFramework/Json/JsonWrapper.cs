/*
 * Turns JSON text into nested Dictionary<string, object> and List<object> values through
 * System.Text.Json, and writes such values back with JsonSerializer. Types implementing
 * ISerializable read their fields with the Get* and As* extensions and build their output with the
 * SerializeListOf* helpers. One parsed tree can therefore pass straight into Deserialize methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using UnityEngine;

namespace CoreFramework.Json
{
    /// <summary>
    /// Parses JSON text into Dictionary&lt;string, object&gt;, List&lt;object&gt;, long or double,
    /// string, bool and null, writes such values back as JSON text, and converts them to typed
    /// values. Numbers are converted with the invariant culture, so a value may arrive as int,
    /// long, double or a numeric string.
    /// </summary>
    public static class JsonWrapper
    {
        #region Text

        public static object Parse(string json)
        {
            // ToObject copies every value out before the JsonDocument is disposed, so nothing
            // returned refers to it. Malformed text throws JsonException.
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                return ToObject(document.RootElement);
            }
        }

        public static object ParseJsonFromTextAsset(TextAsset asset)
        {
            return Parse(asset.text);
        }

        public static string Serialize(object data)
        {
            return JsonSerializer.Serialize(data);
        }

        #endregion Text

        #region Conversions

        /// <summary>
        /// The flag changes nothing; the callers pass it either way.
        /// </summary>
        public static Dictionary<string, object> AsDictionary(this object data, bool flag = false)
        {
            // A plain cast: null stays null, and a list or a number throws InvalidCastException.
            return (Dictionary<string, object>)data;
        }

        public static Dictionary<TKey, TValue> AsDictionary<TKey, TValue>(this object data)
        {
            if (data == null)
            {
                return null;
            }

            var result = new Dictionary<TKey, TValue>();
            // Keys are converted too, so {"1": 5} reads as a Dictionary<int, int> with key 1. "01"
            // and "1" in one object convert alike, and Add then throws ArgumentException.
            foreach (KeyValuePair<string, object> pair in AsDictionary(data))
            {
                result.Add(ConvertTo<TKey>(pair.Key), ConvertTo<TValue>(pair.Value));
            }
            return result;
        }

        public static int AsInt(this object data)
        {
            // A double is rounded to nearest with halves to even (2.5 gives 2), and null gives 0.
            // A long beyond int range throws OverflowException.
            return Convert.ToInt32(data, CultureInfo.InvariantCulture);
        }

        public static float AsFloat(this object data)
        {
            return Convert.ToSingle(data, CultureInfo.InvariantCulture);
        }

        public static bool AsBool(this object data)
        {
            // JSON true and false arrive as bool. The strings "true" and "False" also convert, and
            // any nonzero number gives true.
            return Convert.ToBoolean(data, CultureInfo.InvariantCulture);
        }

        public static string AsString(this object data)
        {
            // Uses invariant form: a double 1.5 gives "1.5" and true gives "True".
            return data == null ? null : Convert.ToString(data, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads the round-trip ("o") form the game stores dates in, and the current culture's
        /// DateTime.ToString() form of older saves.
        /// </summary>
        public static DateTime AsDateTime(this object data)
        {
            // A missing value reaches Parse as null and throws ArgumentNullException. A string
            // ending in Z or an offset comes back converted to local time.
            return DateTime.Parse(AsString(data), CultureInfo.CurrentCulture);
        }

        public static List<T> AsList<T>(this object data)
        {
            if (data == null)
            {
                return null;
            }

            var result = new List<T>();
            // Each item goes through ConvertTo, so a parsed long 7 becomes int 7.
            foreach (object item in (IEnumerable)data)
            {
                result.Add(ConvertTo<T>(item));
            }
            return result;
        }

        public static T[] AsArray<T>(this object data)
        {
            List<T> list = AsList<T>(data);
            return list == null ? null : list.ToArray();
        }

        public static T AsSerializable<T>(this object data) where T : ISerializable, new()
        {
            var result = new T();
            result.Deserialize(data);
            return result;
        }

        public static List<T> AsListOfSerializables<T>(this object data) where T : ISerializable, new()
        {
            var result = new List<T>();
            // Null data throws NullReferenceException here, unlike AsList, which returns null.
            foreach (object item in (IEnumerable)data)
            {
                result.Add(AsSerializable<T>(item));
            }
            return result;
        }

        public static object SerializeListOfSerializables<T>(List<T> list) where T : ISerializable
        {
            return list.ConvertAll(item => item.Serialize());
        }

        public static object SerializeListOfTypes<T>(List<T> list)
        {
            // Boxes each item into a new list, so later edits to the source list do not reach the
            // serialized copy.
            return list.ConvertAll(item => (object)item);
        }

        #endregion Conversions

        #region Dictionary readers

        /// <summary>
        /// Null when the key is missing; the typed readers below then give their type's default
        /// (0, false, null).
        /// </summary>
        public static object GetValue(this Dictionary<string, object> dictionary, string key)
        {
            return GetValueOrDefault(dictionary, key, null);
        }

        public static object GetValueOrDefault(this Dictionary<string, object> dictionary, string key, object defaultValue)
        {
            object value;
            return dictionary.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static string GetString(this Dictionary<string, object> dictionary, string key)
        {
            return AsString(GetValue(dictionary, key));
        }

        public static int GetInt(this Dictionary<string, object> dictionary, string key)
        {
            return AsInt(GetValue(dictionary, key));
        }

        public static float GetFloat(this Dictionary<string, object> dictionary, string key)
        {
            return AsFloat(GetValue(dictionary, key));
        }

        public static bool GetBool(this Dictionary<string, object> dictionary, string key)
        {
            return AsBool(GetValue(dictionary, key));
        }

        public static DateTime GetDateTime(this Dictionary<string, object> dictionary, string key)
        {
            return AsDateTime(GetValue(dictionary, key));
        }

        #endregion Dictionary readers

        #region Private

        private static T ConvertTo<T>(object value)
        {
            // Needs an IConvertible value, so a nested dictionary or list throws
            // InvalidCastException. Null throws when T is a value type.
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        private static object ToObject(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var dictionary = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        // A repeated property name keeps its last value rather than throwing.
                        dictionary[property.Name] = ToObject(property.Value);
                    }
                    return dictionary;

                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        list.Add(ToObject(item));
                    }
                    return list;

                case JsonValueKind.Number:
                    long longValue;
                    // Whole numbers within long range stay exact. 1.5, 1e20 and even 1.0 fail
                    // TryGetInt64 and arrive as double.
                    return element.TryGetInt64(out longValue) ? longValue : (object)element.GetDouble();

                case JsonValueKind.String:
                    return element.GetString();

                case JsonValueKind.True:
                    return true;

                case JsonValueKind.False:
                    return false;

                // From a parsed document, only JSON null reaches here.
                default:
                    return null;
            }
        }

        #endregion Private
    }
}
