/*
 * Holds one Brand data row whose only field, booth_prefab_id, is mirrored between a private field
 * and GDEDataManager under the row key. It follows the same cycle as the other GDE row classes.
 * Dictionary values load first and saved data overlays them. The setter writes on change, and
 * reset reads the default back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GameDataEditor;
namespace GameDataEditor
{
    public class GDEBrandData : IGDEData
    {
        // Default schema constructor
        public GDEBrandData(string key): base(key)
        {
            GDEDataManager.RegisterItem(this.SchemaName(), key);
        }

        public GDEBrandData DeepClone()
        {
            GDEBrandData tmp = this.ShallowClone();
            return tmp;
        }

        public GDEBrandData ShallowClone()
        {
            string keyVal = System.Guid.NewGuid().ToString();
            // The clone gets a new GUID key, and its setter writes booth_prefab_id only if it
            // differs from the new instance's field.
            GDEBrandData tmp = new GDEBrandData(keyVal) {booth_prefab_id = booth_prefab_id};
            return tmp;
        }

        public override System.Collections.Generic.Dictionary<string,object> SaveToDict ()
        {
            var data = new Dictionary<string, object>() 
            {// Add the schema to the dictionary
                {"_gdeSchema", "Brand"}};// Add properties here
            data.Merge(true, booth_prefab_id.ToGDEDict(booth_prefab_idKey));
            return data;
        }
        public override void UpdateCustomItems(bool rebuildKeyList)
        {

        }
        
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
                dict.TryGetString(booth_prefab_idKey, out _booth_prefab_id);
                // The saved value is read after the dictionary value, so it takes precedence when
                // present.
                this.LoadFromSavedData(dataKey);
            }
        }
        public override void LoadFromSavedData (string dataKey)
        {
            this._key = dataKey;
            // Load properties here
            _booth_prefab_id = GDEDataManager.GetString(_key, booth_prefab_idKey, _booth_prefab_id);
        }
        private static string booth_prefab_idKey   = "booth_prefab_id";
        private string _booth_prefab_id;
        public  string booth_prefab_id
        {
            get
            {
                return _booth_prefab_id;
            }
            set
            {
                // Null and empty strings differ here, so a change either way is written.
                if( _booth_prefab_id != value )
                {
                    _booth_prefab_id = value;
                    GDEDataManager.SetString(_key, booth_prefab_idKey, _booth_prefab_id);
                }
            }
        }

        #region Data Member Resets
        public void Reset_booth_prefab_id()
        {
            GDEDataManager.ResetToDefault(_key, booth_prefab_idKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(booth_prefab_idKey, out _booth_prefab_id);
        }
        /// <summary>
        /// With a single field, this resets the same entry as Reset_booth_prefab_id but reloads
        /// through LoadFromDict.
        /// </summary>
        public void ResetAll()
        {
            GDEDataManager.ResetToDefault(_key, booth_prefab_idKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            LoadFromDict(this._key, dict);
        }
        #endregion
        
    }
}
