// Replacement for GameDataEditor's runtime GDEDataManager: loads the game data file, serves items by key and schema, keeps changed values in PlayerPrefs.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace GameDataEditor
{
    public static class GDEDataManager
    {
        private const string SchemaField = "_gdeSchema";

        private static Dictionary<string, Dictionary<string, object>> _items = new Dictionary<string, Dictionary<string, object>>();
        private static Dictionary<string, List<string>> _keysBySchema = new Dictionary<string, List<string>>();

        public static bool Init(string dataFilePath)
        {
            TextAsset asset = Resources.Load<TextAsset>(dataFilePath);
            if (asset == null)
            {
                Debug.LogError("GDEDataManager: no game data at Resources/" + dataFilePath);
                return false;
            }

            _items.Clear();
            _keysBySchema.Clear();
            JObject root;
            using (JsonTextReader reader = new JsonTextReader(new StringReader(asset.text)))
            {
                reader.DateParseHandling = DateParseHandling.None;
                root = JObject.Load(reader);
            }
            foreach (JProperty property in root.Properties())
            {
                Dictionary<string, object> item = ToPlain(property.Value) as Dictionary<string, object>;
                if (item == null)
                {
                    continue;
                }
                _items[property.Name] = item;
                object schema;
                if (item.TryGetValue(SchemaField, out schema) && schema is string)
                {
                    RegisterItem((string)schema, property.Name);
                }
            }
            return true;
        }

        private static object ToPlain(JToken token)
        {
            JObject obj = token as JObject;
            if (obj != null)
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                foreach (JProperty property in obj.Properties())
                {
                    dict[property.Name] = ToPlain(property.Value);
                }
                return dict;
            }
            JArray array = token as JArray;
            if (array != null)
            {
                List<object> list = new List<object>();
                foreach (JToken entry in array)
                {
                    list.Add(ToPlain(entry));
                }
                return list;
            }
            return ((JValue)token).Value;
        }

        public static bool Get(string key, out Dictionary<string, object> data)
        {
            return _items.TryGetValue(key, out data);
        }

        public static bool GetAllDataKeysBySchema(string schema, out List<string> dataKeys)
        {
            List<string> keys;
            bool found = _keysBySchema.TryGetValue(schema, out keys);
            dataKeys = found ? new List<string>(keys) : new List<string>();
            return found;
        }

        public static void RegisterItem(string schema, string key)
        {
            List<string> keys;
            if (!_keysBySchema.TryGetValue(schema, out keys))
            {
                keys = new List<string>();
                _keysBySchema.Add(schema, keys);
            }
            if (!keys.Contains(key))
            {
                keys.Add(key);
            }
        }

        private static string PrefsKey(string itemKey, string fieldName)
        {
            return itemKey + "_" + fieldName;
        }

        public static void ResetToDefault(string itemKey, string fieldName)
        {
            PlayerPrefs.DeleteKey(PrefsKey(itemKey, fieldName));
        }

        public static bool GetBool(string itemKey, string fieldName, bool defaultVal)
        {
            string key = PrefsKey(itemKey, fieldName);
            return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) != 0 : defaultVal;
        }

        public static int GetInt(string itemKey, string fieldName, int defaultVal)
        {
            string key = PrefsKey(itemKey, fieldName);
            return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) : defaultVal;
        }

        public static float GetFloat(string itemKey, string fieldName, float defaultVal)
        {
            string key = PrefsKey(itemKey, fieldName);
            return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetFloat(key) : defaultVal;
        }

        public static string GetString(string itemKey, string fieldName, string defaultVal)
        {
            string key = PrefsKey(itemKey, fieldName);
            return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : defaultVal;
        }

        public static Vector2 GetVector2(string itemKey, string fieldName, Vector2 defaultVal)
        {
            string key = PrefsKey(itemKey, fieldName);
            if (!PlayerPrefs.HasKey(key))
            {
                return defaultVal;
            }
            float[] xy = JsonConvert.DeserializeObject<float[]>(PlayerPrefs.GetString(key));
            return new Vector2(xy[0], xy[1]);
        }

        public static Vector3 GetVector3(string itemKey, string fieldName, Vector3 defaultVal)
        {
            string key = PrefsKey(itemKey, fieldName);
            if (!PlayerPrefs.HasKey(key))
            {
                return defaultVal;
            }
            float[] xyz = JsonConvert.DeserializeObject<float[]>(PlayerPrefs.GetString(key));
            return new Vector3(xyz[0], xyz[1], xyz[2]);
        }

        public static List<string> GetStringList(string itemKey, string fieldName, List<string> defaultVal)
        {
            string key = PrefsKey(itemKey, fieldName);
            return PlayerPrefs.HasKey(key) ? JsonConvert.DeserializeObject<List<string>>(PlayerPrefs.GetString(key)) : defaultVal;
        }

        public static void SetBool(string itemKey, string fieldName, bool value)
        {
            PlayerPrefs.SetInt(PrefsKey(itemKey, fieldName), value ? 1 : 0);
        }

        public static void SetInt(string itemKey, string fieldName, int value)
        {
            PlayerPrefs.SetInt(PrefsKey(itemKey, fieldName), value);
        }

        public static void SetFloat(string itemKey, string fieldName, float value)
        {
            PlayerPrefs.SetFloat(PrefsKey(itemKey, fieldName), value);
        }

        public static void SetString(string itemKey, string fieldName, string value)
        {
            PlayerPrefs.SetString(PrefsKey(itemKey, fieldName), value);
        }

        public static void SetVector2(string itemKey, string fieldName, Vector2 value)
        {
            PlayerPrefs.SetString(PrefsKey(itemKey, fieldName), JsonConvert.SerializeObject(new float[] { value.x, value.y }));
        }

        public static void SetVector3(string itemKey, string fieldName, Vector3 value)
        {
            PlayerPrefs.SetString(PrefsKey(itemKey, fieldName), JsonConvert.SerializeObject(new float[] { value.x, value.y, value.z }));
        }

        public static void SetStringList(string itemKey, string fieldName, List<string> value)
        {
            PlayerPrefs.SetString(PrefsKey(itemKey, fieldName), JsonConvert.SerializeObject(value));
        }
    }
}
