/*
 * Holds one MapItem record under a string key and keeps its four ints, three floats and two
 * strings in step with GDEDataManager. The constructor registers the key under the schema name.
 * LoadFromDict or LoadFromSavedData then fill the private backing fields, and the manager's reads
 * come last, so what it returns replaces any dictionary value. Each property setter passes a
 * changed value to the manager under the item key and the field's static key name. The Reset
 * methods ask the manager to restore defaults and then reread the backing fields without going
 * through the setters, while SaveToDict flattens the current values plus a schema tag into a
 * dictionary.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GameDataEditor;
namespace GameDataEditor
{
    public class GDEMapItemData : IGDEData
    {
        // Default schema constructor
        public GDEMapItemData(string key): base(key)
        {
            // This runs before any object-initializer assignments, so a clone made in ShallowClone
            // is registered under its new key before its setters start calling the manager.
            GDEDataManager.RegisterItem(this.SchemaName(), key);
        }

        /// <summary>
        /// This returns ShallowClone's result unchanged; every field is an int, float or string, so
        /// there is no nested object to copy separately.
        /// </summary>
        public GDEMapItemData DeepClone()
        {
            GDEMapItemData tmp = this.ShallowClone();
            return tmp;
        }

        public GDEMapItemData ShallowClone()
        {
            // A fresh GUID string becomes the clone's key, so the copy registers and writes under
            // its own key rather than the source item's key.
            string keyVal = System.Guid.NewGuid().ToString();
            // The initializer goes through the public setters, and each setter calls the manager
            // only when the value differs from the new instance's default. For example, a source
            // with category 0 and prefab_id null copies neither through SetInt or SetString, while
            // random_weight 5 triggers SetInt(newKey, "random_weight", 5).
            GDEMapItemData tmp = new GDEMapItemData(keyVal) {category = category, random_weight = random_weight, int_1 = int_1, int_2 = int_2, float_1 = float_1, float_2 = float_2, float_3 = float_3, prefab_id = prefab_id, string_1 = string_1};
            return tmp;
        }

        public override System.Collections.Generic.Dictionary<string,object> SaveToDict ()
        {
            // The dictionary starts with the schema tag "MapItem". Each field is then merged in
            // under its static key name, read through the public getters.
            var data = new Dictionary<string, object>() 
            {// Add the schema to the dictionary
                {"_gdeSchema", "MapItem"}};// Add properties here
            data.Merge(true, category.ToGDEDict(categoryKey));
            data.Merge(true, random_weight.ToGDEDict(random_weightKey));
            data.Merge(true, int_1.ToGDEDict(int_1Key));
            data.Merge(true, int_2.ToGDEDict(int_2Key));
            data.Merge(true, float_1.ToGDEDict(float_1Key));
            data.Merge(true, float_2.ToGDEDict(float_2Key));
            data.Merge(true, float_3.ToGDEDict(float_3Key));
            data.Merge(true, prefab_id.ToGDEDict(prefab_idKey));
            data.Merge(true, string_1.ToGDEDict(string_1Key));
            return data;
        }
        public override void UpdateCustomItems(bool rebuildKeyList)
        {

        }
        
        /// <summary>
        /// With a null dict only the manager is consulted. Otherwise the dict's values seed the
        /// backing fields first, and LoadFromSavedData then runs over them.
        /// </summary>
        public override void LoadFromDict (string dataKey, Dictionary <string,object> dict)
        {
            // The setters and Reset methods all address the manager by _key, so it is assigned
            // before anything else.
            this._key = dataKey;
            if(dict ==  null)
            {
                this.LoadFromSavedData(dataKey);
            }
            else
            {
                // Load properties here
                dict.TryGetInt(categoryKey, out _category);
                dict.TryGetInt(random_weightKey, out _random_weight);
                dict.TryGetInt(int_1Key, out _int_1);
                dict.TryGetInt(int_2Key, out _int_2);
                dict.TryGetFloat(float_1Key, out _float_1);
                dict.TryGetFloat(float_2Key, out _float_2);
                dict.TryGetFloat(float_3Key, out _float_3);
                dict.TryGetString(prefab_idKey, out _prefab_id);
                dict.TryGetString(string_1Key, out _string_1);
                // This comes after the dictionary reads, so each manager lookup gets the
                // dictionary value as its third argument, and its result overwrites the field.
                this.LoadFromSavedData(dataKey);
            }
        }
        public override void LoadFromSavedData (string dataKey)
        {
            // Each field is reassigned from the manager, with the field's current value passed as
            // the third argument. When this is called without a prior dictionary read, that value
            // is whatever the field last held, for example 0 or null on a fresh instance.
            this._key = dataKey;
            // Load properties here
            _category = GDEDataManager.GetInt(_key, categoryKey, _category);
            _random_weight = GDEDataManager.GetInt(_key, random_weightKey, _random_weight);
            _int_1 = GDEDataManager.GetInt(_key, int_1Key, _int_1);
            _int_2 = GDEDataManager.GetInt(_key, int_2Key, _int_2);
            _float_1 = GDEDataManager.GetFloat(_key, float_1Key, _float_1);
            _float_2 = GDEDataManager.GetFloat(_key, float_2Key, _float_2);
            _float_3 = GDEDataManager.GetFloat(_key, float_3Key, _float_3);
            _prefab_id = GDEDataManager.GetString(_key, prefab_idKey, _prefab_id);
            _string_1 = GDEDataManager.GetString(_key, string_1Key, _string_1);
        }
        /// <summary>
        /// These static names are the keys used by SaveToDict, LoadFromDict, the manager calls and
        /// the resets. Changing one changes which stored entry that field reads and writes.
        /// </summary>
        private static string categoryKey   = "category";
        private int _category;
        public  int category
        {
            get
            {
                return _category;
            }
            set
            {
                // An equal value skips the manager call, so assigning the same category twice
                // issues only one SetInt.
                if( _category != value )
                {
                    _category = value;
                    GDEDataManager.SetInt(_key, categoryKey, _category);
                }
            }
        }
        private static string random_weightKey   = "random_weight";
        private int _random_weight;
        public  int random_weight
        {
            get
            {
                return _random_weight;
            }
            set
            {
                if( _random_weight != value )
                {
                    _random_weight = value;
                    GDEDataManager.SetInt(_key, random_weightKey, _random_weight);
                }
            }
        }
        private static string int_1Key   = "int_1";
        private int _int_1;
        public  int int_1
        {
            get
            {
                return _int_1;
            }
            set
            {
                if( _int_1 != value )
                {
                    _int_1 = value;
                    GDEDataManager.SetInt(_key, int_1Key, _int_1);
                }
            }
        }
        private static string int_2Key   = "int_2";
        private int _int_2;
        public  int int_2
        {
            get
            {
                return _int_2;
            }
            set
            {
                if( _int_2 != value )
                {
                    _int_2 = value;
                    GDEDataManager.SetInt(_key, int_2Key, _int_2);
                }
            }
        }
        private static string float_1Key   = "float_1";
        private float _float_1;
        public  float float_1
        {
            get
            {
                return _float_1;
            }
            set
            {
                // Float != is an exact comparison, so any bit-level difference, even a tiny
                // rounding change, triggers a SetFloat.
                if( _float_1 != value )
                {
                    _float_1 = value;
                    GDEDataManager.SetFloat(_key, float_1Key, _float_1);
                }
            }
        }
        private static string float_2Key   = "float_2";
        private float _float_2;
        public  float float_2
        {
            get
            {
                return _float_2;
            }
            set
            {
                if( _float_2 != value )
                {
                    _float_2 = value;
                    GDEDataManager.SetFloat(_key, float_2Key, _float_2);
                }
            }
        }
        private static string float_3Key   = "float_3";
        private float _float_3;
        public  float float_3
        {
            get
            {
                return _float_3;
            }
            set
            {
                if( _float_3 != value )
                {
                    _float_3 = value;
                    GDEDataManager.SetFloat(_key, float_3Key, _float_3);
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
                // String != compares contents, so an equal string held in a different object also
                // skips the write, and so does assigning null to a null field.
                if( _prefab_id != value )
                {
                    _prefab_id = value;
                    GDEDataManager.SetString(_key, prefab_idKey, _prefab_id);
                }
            }
        }
        private static string string_1Key   = "string_1";
        private string _string_1;
        public  string string_1
        {
            get
            {
                return _string_1;
            }
            set
            {
                if( _string_1 != value )
                {
                    _string_1 = value;
                    GDEDataManager.SetString(_key, string_1Key, _string_1);
                }
            }
        }

        #region Data Member Resets
        /// <summary>
        /// This restores the manager's default for the field, then refreshes the backing field from
        /// the manager's dictionary directly instead of through the setter, so no SetInt is issued
        /// for the restored value.
        /// </summary>
        public void Reset_category()
        {
            GDEDataManager.ResetToDefault(_key, categoryKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(categoryKey, out _category);
        }
        public void Reset_random_weight()
        {
            GDEDataManager.ResetToDefault(_key, random_weightKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(random_weightKey, out _random_weight);
        }
        public void Reset_int_1()
        {
            GDEDataManager.ResetToDefault(_key, int_1Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(int_1Key, out _int_1);
        }
        public void Reset_int_2()
        {
            GDEDataManager.ResetToDefault(_key, int_2Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(int_2Key, out _int_2);
        }
        public void Reset_float_1()
        {
            GDEDataManager.ResetToDefault(_key, float_1Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetFloat(float_1Key, out _float_1);
        }
        public void Reset_float_2()
        {
            GDEDataManager.ResetToDefault(_key, float_2Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetFloat(float_2Key, out _float_2);
        }
        public void Reset_float_3()
        {
            GDEDataManager.ResetToDefault(_key, float_3Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetFloat(float_3Key, out _float_3);
        }
        public void Reset_prefab_id()
        {
            GDEDataManager.ResetToDefault(_key, prefab_idKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(prefab_idKey, out _prefab_id);
        }
        public void Reset_string_1()
        {
            GDEDataManager.ResetToDefault(_key, string_1Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(string_1Key, out _string_1);
        }
        /// <summary>
        /// All nine keys are reset before the single reload, so each field ends up with its
        /// restored value.
        /// </summary>
        public void ResetAll()
        {
            GDEDataManager.ResetToDefault(_key, categoryKey);
            GDEDataManager.ResetToDefault(_key, random_weightKey);
            GDEDataManager.ResetToDefault(_key, prefab_idKey);
            GDEDataManager.ResetToDefault(_key, int_1Key);
            GDEDataManager.ResetToDefault(_key, int_2Key);
            GDEDataManager.ResetToDefault(_key, float_1Key);
            GDEDataManager.ResetToDefault(_key, float_2Key);
            GDEDataManager.ResetToDefault(_key, float_3Key);
            GDEDataManager.ResetToDefault(_key, string_1Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            // LoadFromDict re-seeds the fields from the fetched dictionary and then calls
            // LoadFromSavedData. If the fetched dictionary is null, it skips straight to
            // LoadFromSavedData.
            LoadFromDict(this._key, dict);
        }
        #endregion
        
    }
}
