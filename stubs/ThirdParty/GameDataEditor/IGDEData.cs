// Replacement for GameDataEditor's runtime IGDEData: the base of the generated GDE*Data item classes.
using System.Collections.Generic;

namespace GameDataEditor
{
    public abstract class IGDEData
    {
        protected string _key;

        public string Key
        {
            get { return _key; }
        }

        protected IGDEData(string key)
        {
            _key = key;
            Dictionary<string, object> dict;
            GDEDataManager.Get(key, out dict);
            LoadFromDict(key, dict);
        }

        public string SchemaName()
        {
            string name = GetType().Name;
            return name.Substring(3, name.Length - 7);
        }

        public string SchemaName<T>() where T : IGDEData
        {
            string name = typeof(T).Name;
            return name.Substring(3, name.Length - 7);
        }

        public Dictionary<string, object> ToGDEDict<T>(T value, string key)
        {
            return value.ToGDEDict(key);
        }

        public abstract Dictionary<string, object> SaveToDict();

        public abstract void UpdateCustomItems(bool rebuildKeyList);

        public abstract void LoadFromDict(string dataKey, Dictionary<string, object> dict);

        public abstract void LoadFromSavedData(string dataKey);
    }
}
