/*
 * Holds one ObjectPool record under a string key: one bool, two ints and four strings, each
 * mirrored into GDEDataManager. The constructor registers the key under the schema name.
 * LoadFromDict seeds the backing fields from a dictionary, and LoadFromSavedData then replaces
 * them with the manager's results. Property setters push only changed values to the manager, Reset
 * methods restore defaults and reread the fields, and SaveToDict produces a dictionary tagged with
 * the schema name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GameDataEditor;
namespace GameDataEditor
{
    public class GDEObjectPoolData : IGDEData
    {
        // Default schema constructor
        public GDEObjectPoolData(string key): base(key)
        {
            // Registration happens before any initializer assignments in ShallowClone, so the
            // clone's key exists before its setters write to it.
            GDEDataManager.RegisterItem(this.SchemaName(), key);
        }

        /// <summary>
        /// This is the same as ShallowClone, since the record holds only a bool, ints and strings.
        /// </summary>
        public GDEObjectPoolData DeepClone()
        {
            GDEObjectPoolData tmp = this.ShallowClone();
            return tmp;
        }

        public GDEObjectPoolData ShallowClone()
        {
            // The copy gets its own GUID key, so its writes never touch the source item's entries.
            string keyVal = System.Guid.NewGuid().ToString();
            // Only non-default values reach the manager through the setters. For example,
            // initial_load false and pre_load_count 0 are not written, while a prefab_path of "x"
            // triggers SetString(newKey, "prefab_path", "x").
            GDEObjectPoolData tmp = new GDEObjectPoolData(keyVal) {initial_load = initial_load, load_group = load_group, pre_load_count = pre_load_count, prefab_id = prefab_id, type = type, prefab_path = prefab_path, parent_path = parent_path};
            return tmp;
        }

        public override System.Collections.Generic.Dictionary<string,object> SaveToDict ()
        {
            // The schema tag "ObjectPool" is stored first, and each field is then merged under its
            // static key name.
            var data = new Dictionary<string, object>() 
            {// Add the schema to the dictionary
                {"_gdeSchema", "ObjectPool"}};// Add properties here
            data.Merge(true, initial_load.ToGDEDict(initial_loadKey));
            data.Merge(true, load_group.ToGDEDict(load_groupKey));
            data.Merge(true, pre_load_count.ToGDEDict(pre_load_countKey));
            data.Merge(true, prefab_id.ToGDEDict(prefab_idKey));
            data.Merge(true, type.ToGDEDict(typeKey));
            data.Merge(true, prefab_path.ToGDEDict(prefab_pathKey));
            data.Merge(true, parent_path.ToGDEDict(parent_pathKey));
            return data;
        }
        public override void UpdateCustomItems(bool rebuildKeyList)
        {

        }
        
        public override void LoadFromDict (string dataKey, Dictionary <string,object> dict)
        {
            this._key = dataKey;
            // A null dict skips every dictionary read and loads from the manager alone.
            if(dict ==  null)
            {
                this.LoadFromSavedData(dataKey);
            }
            else
            {
                // Load properties here
                dict.TryGetBool(initial_loadKey, out _initial_load);
                dict.TryGetInt(load_groupKey, out _load_group);
                dict.TryGetInt(pre_load_countKey, out _pre_load_count);
                dict.TryGetString(prefab_idKey, out _prefab_id);
                dict.TryGetString(typeKey, out _type);
                dict.TryGetString(prefab_pathKey, out _prefab_path);
                dict.TryGetString(parent_pathKey, out _parent_path);
                // This runs last, so each manager read receives the dictionary value as its
                // fallback argument and its result wins.
                this.LoadFromSavedData(dataKey);
            }
        }
        public override void LoadFromSavedData (string dataKey)
        {
            // The item's key is set again here because this method can also be called on its own.
            this._key = dataKey;
            // Load properties here
            _initial_load = GDEDataManager.GetBool(_key, initial_loadKey, _initial_load);
            _load_group = GDEDataManager.GetInt(_key, load_groupKey, _load_group);
            _pre_load_count = GDEDataManager.GetInt(_key, pre_load_countKey, _pre_load_count);
            _prefab_id = GDEDataManager.GetString(_key, prefab_idKey, _prefab_id);
            _type = GDEDataManager.GetString(_key, typeKey, _type);
            _prefab_path = GDEDataManager.GetString(_key, prefab_pathKey, _prefab_path);
            _parent_path = GDEDataManager.GetString(_key, parent_pathKey, _parent_path);
        }
        /// <summary>
        /// These static key names tie each field to its dictionary entry and its manager entry;
        /// renaming one changes where that field is stored.
        /// </summary>
        private static string initial_loadKey   = "initial_load";
        private bool _initial_load;
        public  bool initial_load
        {
            get
            {
                return _initial_load;
            }
            set
            {
                // Only an actual change of the bool calls SetBool, so setting true twice writes
                // once.
                if( _initial_load != value )
                {
                    _initial_load = value;
                    GDEDataManager.SetBool(_key, initial_loadKey, _initial_load);
                }
            }
        }
        private static string load_groupKey   = "load_group";
        private int _load_group;
        public  int load_group
        {
            get
            {
                return _load_group;
            }
            set
            {
                if( _load_group != value )
                {
                    _load_group = value;
                    GDEDataManager.SetInt(_key, load_groupKey, _load_group);
                }
            }
        }
        private static string pre_load_countKey   = "pre_load_count";
        private int _pre_load_count;
        public  int pre_load_count
        {
            get
            {
                return _pre_load_count;
            }
            set
            {
                if( _pre_load_count != value )
                {
                    _pre_load_count = value;
                    GDEDataManager.SetInt(_key, pre_load_countKey, _pre_load_count);
                }
            }
        }
        private static string prefab_idKey   = "prefab_id";
        private string _prefab_id;
        public  string prefab_id
        {
            get
            {
                return _prefab_id;
            }
            set
            {
                // String comparison is by content, so an equal string, or null over null, skips
                // SetString.
                if( _prefab_id != value )
                {
                    _prefab_id = value;
                    GDEDataManager.SetString(_key, prefab_idKey, _prefab_id);
                }
            }
        }
        private static string typeKey   = "type";
        private string _type;
        public  string type
        {
            get
            {
                return _type;
            }
            set
            {
                if( _type != value )
                {
                    _type = value;
                    GDEDataManager.SetString(_key, typeKey, _type);
                }
            }
        }
        private static string prefab_pathKey   = "prefab_path";
        private string _prefab_path;
        public  string prefab_path
        {
            get
            {
                return _prefab_path;
            }
            set
            {
                if( _prefab_path != value )
                {
                    _prefab_path = value;
                    GDEDataManager.SetString(_key, prefab_pathKey, _prefab_path);
                }
            }
        }
        private static string parent_pathKey   = "parent_path";
        private string _parent_path;
        public  string parent_path
        {
            get
            {
                return _parent_path;
            }
            set
            {
                if( _parent_path != value )
                {
                    _parent_path = value;
                    GDEDataManager.SetString(_key, parent_pathKey, _parent_path);
                }
            }
        }

        #region Data Member Resets
        /// <summary>
        /// After ResetToDefault, the field is reread from the manager's dictionary into the backing
        /// field directly, bypassing the setter, so no SetBool echoes the default back.
        /// </summary>
        public void Reset_initial_load()
        {
            GDEDataManager.ResetToDefault(_key, initial_loadKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetBool(initial_loadKey, out _initial_load);
        }
        public void Reset_load_group()
        {
            GDEDataManager.ResetToDefault(_key, load_groupKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(load_groupKey, out _load_group);
        }
        public void Reset_pre_load_count()
        {
            GDEDataManager.ResetToDefault(_key, pre_load_countKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(pre_load_countKey, out _pre_load_count);
        }
        public void Reset_prefab_id()
        {
            GDEDataManager.ResetToDefault(_key, prefab_idKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(prefab_idKey, out _prefab_id);
        }
        public void Reset_type()
        {
            GDEDataManager.ResetToDefault(_key, typeKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(typeKey, out _type);
        }
        public void Reset_prefab_path()
        {
            GDEDataManager.ResetToDefault(_key, prefab_pathKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(prefab_pathKey, out _prefab_path);
        }
        public void Reset_parent_path()
        {
            GDEDataManager.ResetToDefault(_key, parent_pathKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(parent_pathKey, out _parent_path);
        }
        /// <summary>
        /// All seven keys are reset, then LoadFromDict reloads every field at once, falling back to
        /// LoadFromSavedData alone if the fetched dictionary is null.
        /// </summary>
        public void ResetAll()
        {
            GDEDataManager.ResetToDefault(_key, initial_loadKey);
            GDEDataManager.ResetToDefault(_key, load_groupKey);
            GDEDataManager.ResetToDefault(_key, prefab_idKey);
            GDEDataManager.ResetToDefault(_key, typeKey);
            GDEDataManager.ResetToDefault(_key, prefab_pathKey);
            GDEDataManager.ResetToDefault(_key, parent_pathKey);
            GDEDataManager.ResetToDefault(_key, pre_load_countKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            LoadFromDict(this._key, dict);
        }
        #endregion
        
    }
}
