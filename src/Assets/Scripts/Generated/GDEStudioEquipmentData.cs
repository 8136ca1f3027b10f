/*
 * Holds one StudioEquipment record, addressed by a string key, as twelve typed fields that are
 * kept in step with GDEDataManager. Data comes in through LoadFromDict, which copies values from a
 * dictionary and then runs LoadFromSavedData. Data goes out through SaveToDict. Each property
 * setter writes a changed value back to the manager under the record key and the field's name
 * string. The Reset methods have the manager restore defaults, then read the fields back from the
 * item's dictionary without going through the setters. _key addresses every manager call, so
 * setters and resets act on whichever key the object was last loaded with.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GameDataEditor;
namespace GameDataEditor
{
    public class GDEStudioEquipmentData : IGDEData
    {
        // Default schema constructor
        public GDEStudioEquipmentData(string key): base(key)
        {
            // Runs on every construction, including the copies ShallowClone makes, so each new key
            // is registered before any of its properties are assigned.
            GDEDataManager.RegisterItem(this.SchemaName(), key);
        }

        /// <summary>
        /// Delegates to ShallowClone. Every field is an int, float, string or Vector2, and strings
        /// are immutable, so a member-by-member copy leaves nothing mutable shared between the two
        /// objects.
        /// </summary>
        public GDEStudioEquipmentData DeepClone()
        {
            GDEStudioEquipmentData tmp = this.ShallowClone();
            return tmp;
        }

        /// <summary>
        /// Builds the copy as a new record rather than a second handle on this one. The two objects
        /// then read and write under different keys in the manager.
        /// </summary>
        public GDEStudioEquipmentData ShallowClone()
        {
            // A fresh GUID string becomes the clone's key, so setting a property on the copy never
            // touches the entries stored under this object's key.
            string keyVal = System.Guid.NewGuid().ToString();
            // The object initializer runs after the constructor and assigns through the public
            // setters. Each copied value that differs from what the new instance already holds is
            // therefore also written to the manager under the new key. A value equal to what it
            // holds makes no write.
            GDEStudioEquipmentData tmp = new GDEStudioEquipmentData(keyVal) {category = category, set_id = set_id, rarity = rarity, icon_index = icon_index, prefab_id = prefab_id, scale = scale, rotation = rotation, ability_1_key = ability_1_key, ability_1_value = ability_1_value, ability_2_key = ability_2_key, ability_2_value = ability_2_value, studio_bubble_offset = studio_bubble_offset};
            return tmp;
        }

        public override System.Collections.Generic.Dictionary<string,object> SaveToDict ()
        {
            // The dictionary starts with only the schema tag; each field is merged in below.
            var data = new Dictionary<string, object>() 
            {// Add the schema to the dictionary
                {"_gdeSchema", "StudioEquipment"}};// Add properties here
            // Each property is converted into a small dictionary under its field-name string and
            // merged into the result, one per field. All twelve fields appear here, matching the
            // twelve reads in LoadFromDict.
            data.Merge(true, category.ToGDEDict(categoryKey));
            data.Merge(true, set_id.ToGDEDict(set_idKey));
            data.Merge(true, rarity.ToGDEDict(rarityKey));
            data.Merge(true, icon_index.ToGDEDict(icon_indexKey));
            data.Merge(true, prefab_id.ToGDEDict(prefab_idKey));
            data.Merge(true, scale.ToGDEDict(scaleKey));
            data.Merge(true, rotation.ToGDEDict(rotationKey));
            data.Merge(true, ability_1_key.ToGDEDict(ability_1_keyKey));
            data.Merge(true, ability_1_value.ToGDEDict(ability_1_valueKey));
            data.Merge(true, ability_2_key.ToGDEDict(ability_2_keyKey));
            data.Merge(true, ability_2_value.ToGDEDict(ability_2_valueKey));
            data.Merge(true, studio_bubble_offset.ToGDEDict(studio_bubble_offsetKey));
            return data;
        }
        /// <summary>
        /// Left empty. Every field in this schema is an int, float, string or Vector2 that the
        /// loaders handle directly.
        /// </summary>
        public override void UpdateCustomItems(bool rebuildKeyList)
        {

        }
        
        /// <summary>
        /// Sets the key first, so the saved-data pass and any later setter calls address the same
        /// record. A null dictionary skips straight to saved data. Otherwise each value is copied
        /// from the dictionary into its backing field, bypassing the setters so nothing is written
        /// back while loading, and the saved-data pass then runs.
        /// </summary>
        public override void LoadFromDict (string dataKey, Dictionary <string,object> dict)
        {
            this._key = dataKey;
            if(dict ==  null)
            {
                this.LoadFromSavedData(dataKey);
            }
            else
            {
                // Load properties here
                dict.TryGetInt(categoryKey, out _category);
                dict.TryGetInt(set_idKey, out _set_id);
                dict.TryGetInt(rarityKey, out _rarity);
                dict.TryGetInt(icon_indexKey, out _icon_index);
                dict.TryGetString(prefab_idKey, out _prefab_id);
                dict.TryGetFloat(scaleKey, out _scale);
                dict.TryGetFloat(rotationKey, out _rotation);
                dict.TryGetInt(ability_1_keyKey, out _ability_1_key);
                dict.TryGetFloat(ability_1_valueKey, out _ability_1_value);
                dict.TryGetInt(ability_2_keyKey, out _ability_2_key);
                dict.TryGetFloat(ability_2_valueKey, out _ability_2_value);
                dict.TryGetVector2(studio_bubble_offsetKey, out _studio_bubble_offset);
                // Runs after the dictionary reads, so each field's value taken from the dictionary
                // is what LoadFromSavedData hands the manager as its third argument.
                this.LoadFromSavedData(dataKey);
            }
        }
        /// <summary>
        /// Rereads all twelve fields from the manager under _key, passing each field's current
        /// value as the third argument. Like LoadFromDict, it assigns the backing fields and not
        /// the properties, so loading makes no Set call.
        /// </summary>
        public override void LoadFromSavedData (string dataKey)
        {
            this._key = dataKey;
            // Load properties here
            _category = GDEDataManager.GetInt(_key, categoryKey, _category);
            _set_id = GDEDataManager.GetInt(_key, set_idKey, _set_id);
            _rarity = GDEDataManager.GetInt(_key, rarityKey, _rarity);
            _icon_index = GDEDataManager.GetInt(_key, icon_indexKey, _icon_index);
            _prefab_id = GDEDataManager.GetString(_key, prefab_idKey, _prefab_id);
            _scale = GDEDataManager.GetFloat(_key, scaleKey, _scale);
            _rotation = GDEDataManager.GetFloat(_key, rotationKey, _rotation);
            _ability_1_key = GDEDataManager.GetInt(_key, ability_1_keyKey, _ability_1_key);
            _ability_1_value = GDEDataManager.GetFloat(_key, ability_1_valueKey, _ability_1_value);
            _ability_2_key = GDEDataManager.GetInt(_key, ability_2_keyKey, _ability_2_key);
            _ability_2_value = GDEDataManager.GetFloat(_key, ability_2_valueKey, _ability_2_value);
            _studio_bubble_offset = GDEDataManager.GetVector2(_key, studio_bubble_offsetKey, _studio_bubble_offset);
        }
        /// <summary>
        /// This field-name string is used by SaveToDict, both loaders, the setter and the resets.
        /// Changing the text changes which stored entry all of them read and write. It is static
        /// per class, so the same text in another schema class does not clash.
        /// </summary>
        private static string categoryKey   = "category";
        private int _category;
        /// <summary>
        /// The getter returns the cached field. The setter calls SetInt only when the value
        /// actually changes, so setting category to 3 twice in a row makes one write.
        /// </summary>
        public  int category
        {
            get
            {
                return _category;
            }
            set
            {
                if( _category != value )
                {
                    _category = value;
                    GDEDataManager.SetInt(_key, categoryKey, _category);
                }
            }
        }
        private static string set_idKey   = "set_id";
        private int _set_id;
        public  int set_id
        {
            get
            {
                return _set_id;
            }
            set
            {
                if( _set_id != value )
                {
                    _set_id = value;
                    GDEDataManager.SetInt(_key, set_idKey, _set_id);
                }
            }
        }
        private static string rarityKey   = "rarity";
        private int _rarity;
        public  int rarity
        {
            get
            {
                return _rarity;
            }
            set
            {
                if( _rarity != value )
                {
                    _rarity = value;
                    GDEDataManager.SetInt(_key, rarityKey, _rarity);
                }
            }
        }
        private static string icon_indexKey   = "icon_index";
        private int _icon_index;
        public  int icon_index
        {
            get
            {
                return _icon_index;
            }
            set
            {
                if( _icon_index != value )
                {
                    _icon_index = value;
                    GDEDataManager.SetInt(_key, icon_indexKey, _icon_index);
                }
            }
        }
        private static string prefab_idKey   = "prefab_id";
        private string _prefab_id;
        /// <summary>
        /// String != compares text, not references, so assigning an equal string built elsewhere
        /// writes nothing. Moving between null and any non-null string counts as a change and is
        /// written.
        /// </summary>
        public  string prefab_id
        {
            get
            {
                return _prefab_id;
            }
            set
            {
                if( _prefab_id != value )
                {
                    _prefab_id = value;
                    GDEDataManager.SetString(_key, prefab_idKey, _prefab_id);
                }
            }
        }
        private static string scaleKey   = "scale";
        private float _scale;
        /// <summary>
        /// Float comparison here is exact. 1.0f followed by 1.0000001f counts as a change and is
        /// written, while NaN never equals itself, so assigning NaN calls SetFloat every time.
        /// </summary>
        public  float scale
        {
            get
            {
                return _scale;
            }
            set
            {
                if( _scale != value )
                {
                    _scale = value;
                    GDEDataManager.SetFloat(_key, scaleKey, _scale);
                }
            }
        }
        private static string rotationKey   = "rotation";
        private float _rotation;
        public  float rotation
        {
            get
            {
                return _rotation;
            }
            set
            {
                if( _rotation != value )
                {
                    _rotation = value;
                    GDEDataManager.SetFloat(_key, rotationKey, _rotation);
                }
            }
        }
        private static string ability_1_keyKey   = "ability_1_key";
        private int _ability_1_key;
        /// <summary>
        /// ability_1_key and ability_1_value are stored, set and reset independently. Nothing in
        /// this class keeps an ability key and its value consistent with each other.
        /// </summary>
        public  int ability_1_key
        {
            get
            {
                return _ability_1_key;
            }
            set
            {
                if( _ability_1_key != value )
                {
                    _ability_1_key = value;
                    GDEDataManager.SetInt(_key, ability_1_keyKey, _ability_1_key);
                }
            }
        }
        private static string ability_1_valueKey   = "ability_1_value";
        private float _ability_1_value;
        public  float ability_1_value
        {
            get
            {
                return _ability_1_value;
            }
            set
            {
                if( _ability_1_value != value )
                {
                    _ability_1_value = value;
                    GDEDataManager.SetFloat(_key, ability_1_valueKey, _ability_1_value);
                }
            }
        }
        private static string ability_2_keyKey   = "ability_2_key";
        private int _ability_2_key;
        public  int ability_2_key
        {
            get
            {
                return _ability_2_key;
            }
            set
            {
                if( _ability_2_key != value )
                {
                    _ability_2_key = value;
                    GDEDataManager.SetInt(_key, ability_2_keyKey, _ability_2_key);
                }
            }
        }
        private static string ability_2_valueKey   = "ability_2_value";
        private float _ability_2_value;
        public  float ability_2_value
        {
            get
            {
                return _ability_2_value;
            }
            set
            {
                if( _ability_2_value != value )
                {
                    _ability_2_value = value;
                    GDEDataManager.SetFloat(_key, ability_2_valueKey, _ability_2_value);
                }
            }
        }
        private static string studio_bubble_offsetKey   = "studio_bubble_offset";
        private Vector2 _studio_bubble_offset;
        /// <summary>
        /// The comparison uses Vector2's own inequality operator, and a change is written through
        /// SetVector2 rather than as two separate floats.
        /// </summary>
        public  Vector2 studio_bubble_offset
        {
            get
            {
                return _studio_bubble_offset;
            }
            set
            {
                if( _studio_bubble_offset != value )
                {
                    _studio_bubble_offset = value;
                    GDEDataManager.SetVector2(_key, studio_bubble_offsetKey, _studio_bubble_offset);
                }
            }
        }

        #region Data Member Resets
        /// <summary>
        /// Has the manager reset only this field under _key, then fetches the item's dictionary and
        /// reads the field back from it. The backing field is assigned directly, so the setter's
        /// SetInt is not triggered by the reset.
        /// </summary>
        public void Reset_category()
        {
            GDEDataManager.ResetToDefault(_key, categoryKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(categoryKey, out _category);
        }
        public void Reset_set_id()
        {
            GDEDataManager.ResetToDefault(_key, set_idKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(set_idKey, out _set_id);
        }
        public void Reset_rarity()
        {
            GDEDataManager.ResetToDefault(_key, rarityKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(rarityKey, out _rarity);
        }
        public void Reset_icon_index()
        {
            GDEDataManager.ResetToDefault(_key, icon_indexKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(icon_indexKey, out _icon_index);
        }
        public void Reset_prefab_id()
        {
            GDEDataManager.ResetToDefault(_key, prefab_idKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            // Read back with TryGetString, matching the field's type. Each Reset method pairs its
            // key with the same TryGet call LoadFromDict uses for that field.
            dict.TryGetString(prefab_idKey, out _prefab_id);
        }
        public void Reset_scale()
        {
            GDEDataManager.ResetToDefault(_key, scaleKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetFloat(scaleKey, out _scale);
        }
        public void Reset_rotation()
        {
            GDEDataManager.ResetToDefault(_key, rotationKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetFloat(rotationKey, out _rotation);
        }
        public void Reset_ability_1_key()
        {
            GDEDataManager.ResetToDefault(_key, ability_1_keyKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(ability_1_keyKey, out _ability_1_key);
        }
        public void Reset_ability_1_value()
        {
            GDEDataManager.ResetToDefault(_key, ability_1_valueKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetFloat(ability_1_valueKey, out _ability_1_value);
        }
        public void Reset_ability_2_key()
        {
            GDEDataManager.ResetToDefault(_key, ability_2_keyKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(ability_2_keyKey, out _ability_2_key);
        }
        public void Reset_ability_2_value()
        {
            GDEDataManager.ResetToDefault(_key, ability_2_valueKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetFloat(ability_2_valueKey, out _ability_2_value);
        }
        public void Reset_studio_bubble_offset()
        {
            GDEDataManager.ResetToDefault(_key, studio_bubble_offsetKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetVector2(studio_bubble_offsetKey, out _studio_bubble_offset);
        }
        /// <summary>
        /// Resets every field in the manager before reading anything back, so the reload below sees
        /// all twelve defaults together rather than a mix of old and new values.
        /// </summary>
        public void ResetAll()
        {
            GDEDataManager.ResetToDefault(_key, categoryKey);
            GDEDataManager.ResetToDefault(_key, set_idKey);
            GDEDataManager.ResetToDefault(_key, rarityKey);
            GDEDataManager.ResetToDefault(_key, icon_indexKey);
            GDEDataManager.ResetToDefault(_key, prefab_idKey);
            GDEDataManager.ResetToDefault(_key, scaleKey);
            GDEDataManager.ResetToDefault(_key, rotationKey);
            GDEDataManager.ResetToDefault(_key, ability_1_keyKey);
            GDEDataManager.ResetToDefault(_key, ability_1_valueKey);
            GDEDataManager.ResetToDefault(_key, ability_2_keyKey);
            GDEDataManager.ResetToDefault(_key, ability_2_valueKey);
            GDEDataManager.ResetToDefault(_key, studio_bubble_offsetKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            // LoadFromDict copies from the dictionary and then also runs LoadFromSavedData. If
            // dict comes back null, its null branch reads saved data only.
            LoadFromDict(this._key, dict);
        }
        #endregion
        
    }
}
