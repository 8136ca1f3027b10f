/*
 * Holds one in-app purchase record, with two string fields (id and name) and five int fields, and
 * keeps it in step with GDEDataManager under the record's key. The constructor registers the key.
 * LoadFromDict pre-fills the backing fields from a dictionary, and LoadFromSavedData then
 * reassigns each one from GDEDataManager's reads. Property setters push changed values back
 * through SetString or SetInt, whereas loads and resets write the backing fields directly.
 * SaveToDict produces a dictionary tagged "InAppPurchase", and ShallowClone copies every field
 * into a new record under a fresh GUID key.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GameDataEditor;
namespace GameDataEditor
{
    public class GDEInAppPurchaseData : IGDEData
    {
        // Default schema constructor
        public GDEInAppPurchaseData(string key): base(key)
        {
            // Each construction registers its key, so every clone made by ShallowClone is
            // registered as well.
            GDEDataManager.RegisterItem(this.SchemaName(), key);
        }

        public GDEInAppPurchaseData DeepClone()
        {
            // The copy is the one ShallowClone makes. All seven fields are ints or immutable
            // strings, so nothing mutable is shared between source and copy.
            GDEInAppPurchaseData tmp = this.ShallowClone();
            return tmp;
        }

        public GDEInAppPurchaseData ShallowClone()
        {
            string keyVal = System.Guid.NewGuid().ToString();
            // These assignments go through the setters after the constructor has run. Only values
            // that differ from the new object's defaults (null for id and name, 0 for the ints)
            // produce a Set* call under the new key. Example: a source with count 100 and
            // bonus_count 0 writes only count.
            GDEInAppPurchaseData tmp = new GDEInAppPurchaseData(keyVal) {id = id, name = name, category = category, count = count, bonus_count = bonus_count, bonus_percent = bonus_percent, icon_index = icon_index};
            return tmp;
        }

        public override System.Collections.Generic.Dictionary<string,object> SaveToDict ()
        {
            // Starts with the "_gdeSchema" entry, then merges in each field's ToGDEDict output
            // under that field's key name, passing true on every merge.
            var data = new Dictionary<string, object>() 
            {// Add the schema to the dictionary
                {"_gdeSchema", "InAppPurchase"}};// Add properties here
            data.Merge(true, id.ToGDEDict(idKey));
            data.Merge(true, name.ToGDEDict(nameKey));
            data.Merge(true, category.ToGDEDict(categoryKey));
            data.Merge(true, count.ToGDEDict(countKey));
            data.Merge(true, bonus_count.ToGDEDict(bonus_countKey));
            data.Merge(true, bonus_percent.ToGDEDict(bonus_percentKey));
            data.Merge(true, icon_index.ToGDEDict(icon_indexKey));
            return data;
        }
        /// <summary>
        /// The body is empty, so rebuildKeyList changes nothing for this schema.
        /// </summary>
        public override void UpdateCustomItems(bool rebuildKeyList)
        {

        }
        
        public override void LoadFromDict (string dataKey, Dictionary <string,object> dict)
        {
            // _key is set before any read because LoadFromSavedData addresses GDEDataManager
            // through it.
            this._key = dataKey;
            // A null dictionary skips the pre-fill, so the GDEDataManager reads receive whatever
            // the fields already hold.
            if(dict ==  null)
            {
                this.LoadFromSavedData(dataKey);
            }
            else
            {
                // Load properties here
                dict.TryGetString(idKey, out _id);
                // The TryGet calls assign the backing fields directly and bypass the setters, so
                // no SetString or SetInt runs during a load.
                dict.TryGetString(nameKey, out _name);
                dict.TryGetInt(categoryKey, out _category);
                dict.TryGetInt(countKey, out _count);
                dict.TryGetInt(bonus_countKey, out _bonus_count);
                dict.TryGetInt(bonus_percentKey, out _bonus_percent);
                dict.TryGetInt(icon_indexKey, out _icon_index);
                // Called last so that, for each field, GDEDataManager's result is what remains,
                // with the dictionary value passed in as the starting value.
                this.LoadFromSavedData(dataKey);
            }
        }
        public override void LoadFromSavedData (string dataKey)
        {
            // _key is assigned here too, so a direct call without LoadFromDict still reads under
            // the right key.
            this._key = dataKey;
            // Load properties here
            _id = GDEDataManager.GetString(_key, idKey, _id);
            _name = GDEDataManager.GetString(_key, nameKey, _name);
            // Each field reads only its own key, so these seven reads do not depend on one
            // another's order.
            _category = GDEDataManager.GetInt(_key, categoryKey, _category);
            _count = GDEDataManager.GetInt(_key, countKey, _count);
            _bonus_count = GDEDataManager.GetInt(_key, bonus_countKey, _bonus_count);
            _bonus_percent = GDEDataManager.GetInt(_key, bonus_percentKey, _bonus_percent);
            _icon_index = GDEDataManager.GetInt(_key, icon_indexKey, _icon_index);
        }
        private static string idKey   = "id";
        private string _id;
        public  string id
        {
            get
            {
                return _id;
            }
            set
            {
                // Equal text held in a different string instance counts as no change, because
                // string != compares contents. null versus "" counts as a change.
                if( _id != value )
                {
                    _id = value;
                    GDEDataManager.SetString(_key, idKey, _id);
                }
            }
        }
        private static string nameKey   = "name";
        private string _name;
        public  string name
        {
            get
            {
                return _name;
            }
            set
            {
                if( _name != value )
                {
                    _name = value;
                    GDEDataManager.SetString(_key, nameKey, _name);
                }
            }
        }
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
                if( _category != value )
                {
                    _category = value;
                    GDEDataManager.SetInt(_key, categoryKey, _category);
                }
            }
        }
        private static string countKey   = "count";
        private int _count;
        public  int count
        {
            get
            {
                return _count;
            }
            set
            {
                // Setting count to the value it already holds makes no SetInt call. Any int is
                // accepted, with no range check.
                if( _count != value )
                {
                    _count = value;
                    GDEDataManager.SetInt(_key, countKey, _count);
                }
            }
        }
        private static string bonus_countKey   = "bonus_count";
        private int _bonus_count;
        public  int bonus_count
        {
            get
            {
                return _bonus_count;
            }
            set
            {
                if( _bonus_count != value )
                {
                    _bonus_count = value;
                    GDEDataManager.SetInt(_key, bonus_countKey, _bonus_count);
                }
            }
        }
        private static string bonus_percentKey   = "bonus_percent";
        private int _bonus_percent;
        public  int bonus_percent
        {
            get
            {
                return _bonus_percent;
            }
            set
            {
                if( _bonus_percent != value )
                {
                    // bonus_percent is stored as an int like the other numeric fields here, so
                    // fractional percentages cannot be held.
                    _bonus_percent = value;
                    GDEDataManager.SetInt(_key, bonus_percentKey, _bonus_percent);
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

        #region Data Member Resets
        public void Reset_id()
        {
            // Resets only the id entry, then re-reads id from the dictionary Get returns for _key.
            // Other fields keep their in-memory values, and because the setter is not used,
            // nothing is written back.
            GDEDataManager.ResetToDefault(_key, idKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(idKey, out _id);
        }
        public void Reset_name()
        {
            GDEDataManager.ResetToDefault(_key, nameKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(nameKey, out _name);
        }
        public void Reset_category()
        {
            GDEDataManager.ResetToDefault(_key, categoryKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(categoryKey, out _category);
        }
        public void Reset_count()
        {
            GDEDataManager.ResetToDefault(_key, countKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(countKey, out _count);
        }
        public void Reset_bonus_count()
        {
            GDEDataManager.ResetToDefault(_key, bonus_countKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(bonus_countKey, out _bonus_count);
        }
        public void Reset_bonus_percent()
        {
            GDEDataManager.ResetToDefault(_key, bonus_percentKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(bonus_percentKey, out _bonus_percent);
        }
        public void Reset_icon_index()
        {
            GDEDataManager.ResetToDefault(_key, icon_indexKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(icon_indexKey, out _icon_index);
        }
        public void ResetAll()
        {
            // All seven keys are reset before the single reload, so no field is read back while
            // others still hold their old stored values.
            GDEDataManager.ResetToDefault(_key, idKey);
            GDEDataManager.ResetToDefault(_key, nameKey);
            GDEDataManager.ResetToDefault(_key, categoryKey);
            GDEDataManager.ResetToDefault(_key, countKey);
            GDEDataManager.ResetToDefault(_key, bonus_countKey);
            GDEDataManager.ResetToDefault(_key, bonus_percentKey);
            GDEDataManager.ResetToDefault(_key, icon_indexKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            // LoadFromDict reads the dictionary and then runs LoadFromSavedData. A null dictionary
            // from Get leaves only the saved-data reads.
            LoadFromDict(this._key, dict);
        }
        #endregion
        
    }
}
