// Replacement for GameDataEditor's runtime dictionary helpers (TryGet*, ToGDEDict, Merge) used by the generated GDE*Data classes.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace GameDataEditor
{
    public static class GDEExtensionMethods
    {
        private static bool TryConvert<T>(Dictionary<string, object> dict, string key, Func<object, T> convert, out T value)
        {
            value = default(T);
            object raw;
            if (!dict.TryGetValue(key, out raw))
            {
                return false;
            }
            try
            {
                value = convert(raw);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool TryGetBool(this Dictionary<string, object> dict, string key, out bool value)
        {
            return TryConvert(dict, key, raw => Convert.ToBoolean(raw, CultureInfo.InvariantCulture), out value);
        }

        public static bool TryGetInt(this Dictionary<string, object> dict, string key, out int value)
        {
            return TryConvert(dict, key, raw => Convert.ToInt32(raw, CultureInfo.InvariantCulture), out value);
        }

        public static bool TryGetFloat(this Dictionary<string, object> dict, string key, out float value)
        {
            return TryConvert(dict, key, raw => Convert.ToSingle(raw, CultureInfo.InvariantCulture), out value);
        }

        public static bool TryGetString(this Dictionary<string, object> dict, string key, out string value)
        {
            value = string.Empty;
            object raw;
            if (!dict.TryGetValue(key, out raw))
            {
                return false;
            }
            value = Convert.ToString(raw, CultureInfo.InvariantCulture);
            return true;
        }

        public static bool TryGetVector2(this Dictionary<string, object> dict, string key, out Vector2 value)
        {
            value = Vector2.zero;
            object raw;
            Dictionary<string, object> xy;
            if (!dict.TryGetValue(key, out raw) || (xy = raw as Dictionary<string, object>) == null)
            {
                return false;
            }
            float x, y;
            bool ok = xy.TryGetFloat("x", out x) & xy.TryGetFloat("y", out y);
            value = new Vector2(x, y);
            return ok;
        }

        public static bool TryGetVector3(this Dictionary<string, object> dict, string key, out Vector3 value)
        {
            value = Vector3.zero;
            object raw;
            Dictionary<string, object> xyz;
            if (!dict.TryGetValue(key, out raw) || (xyz = raw as Dictionary<string, object>) == null)
            {
                return false;
            }
            float x, y, z;
            bool ok = xyz.TryGetFloat("x", out x) & xyz.TryGetFloat("y", out y) & xyz.TryGetFloat("z", out z);
            value = new Vector3(x, y, z);
            return ok;
        }

        public static bool TryGetStringList(this Dictionary<string, object> dict, string key, out List<string> value)
        {
            value = new List<string>();
            object raw;
            List<object> entries;
            if (!dict.TryGetValue(key, out raw) || (entries = raw as List<object>) == null)
            {
                return false;
            }
            foreach (object entry in entries)
            {
                value.Add(Convert.ToString(entry, CultureInfo.InvariantCulture));
            }
            return true;
        }

        public static Dictionary<string, object> ToGDEDict<T>(this T value, string key)
        {
            object plain = value;
            if (plain is Vector2)
            {
                Vector2 v = (Vector2)plain;
                plain = new Dictionary<string, object> { { "x", v.x }, { "y", v.y } };
            }
            else if (plain is Vector3)
            {
                Vector3 v = (Vector3)plain;
                plain = new Dictionary<string, object> { { "x", v.x }, { "y", v.y }, { "z", v.z } };
            }
            else if (plain is List<string>)
            {
                plain = ((List<string>)plain).ConvertAll(entry => (object)entry);
            }
            return new Dictionary<string, object> { { key, plain } };
        }

        public static void Merge(this Dictionary<string, object> dict, bool overwriteExisting, Dictionary<string, object> other)
        {
            foreach (KeyValuePair<string, object> pair in other)
            {
                if (overwriteExisting || !dict.ContainsKey(pair.Key))
                {
                    dict[pair.Key] = pair.Value;
                }
            }
        }
    }
}
