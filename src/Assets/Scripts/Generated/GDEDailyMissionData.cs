/*
 * Holds one daily mission record of twelve int values and keeps them in step with GDEDataManager
 * under the item's key. Values arrive through LoadFromDict, which reads a dictionary and then
 * overlays what the manager holds, or through LoadFromSavedData alone. Each property setter writes
 * a changed value back to the manager at once. SaveToDict goes the other way, flattening the
 * fields into a dictionary tagged with the schema name. The Reset methods restore manager defaults
 * and then reread the fields without going through the setters.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GameDataEditor;
namespace GameDataEditor
{
    /// <summary>
    /// Every manager call below is addressed by _key, so an instance reads and writes only its own
    /// item's values.
    /// </summary>
    public class GDEDailyMissionData : IGDEData
    {
        // Default schema constructor
        public GDEDailyMissionData(string key): base(key)
        {
            // Registers the key under this schema's name right after the base constructor runs.
            // ShallowClone relies on this, since each clone gets a new key and is registered here
            // before its values are copied in.
            GDEDataManager.RegisterItem(this.SchemaName(), key);
        }

        public GDEDailyMissionData DeepClone()
        {
            // Returns ShallowClone's result with no further copying. Every member is an int, so
            // the copy shares nothing mutable with the source.
            GDEDailyMissionData tmp = this.ShallowClone();
            return tmp;
        }

        public GDEDailyMissionData ShallowClone()
        {
            // A fresh GUID string gives the clone its own item key, so writes through the clone's
            // setters go to that key rather than the source item's.
            string keyVal = System.Guid.NewGuid().ToString();
            // The initializer runs after the constructor, so each assignment goes through a
            // setter. That setter writes under the new key only when the value differs from the
            // new field's starting 0. For example, a category of 3 calls SetInt(newKey,
            // "category", 3), while an lv1_count of 0 makes no call.
            GDEDailyMissionData tmp = new GDEDailyMissionData(keyVal) {category = category, sub_category = sub_category, icon_index = icon_index, lv1_count = lv1_count, lv1_star_reward = lv1_star_reward, lv1_like_reward = lv1_like_reward, lv2_count = lv2_count, lv2_star_reward = lv2_star_reward, lv2_like_reward = lv2_like_reward, lv3_count = lv3_count, lv3_star_reward = lv3_star_reward, lv3_like_reward = lv3_like_reward};
            return tmp;
        }

        public override System.Collections.Generic.Dictionary<string,object> SaveToDict ()
        {
            // The "_gdeSchema" entry tags the dictionary with "DailyMission" before any property
            // is merged in.
            var data = new Dictionary<string, object>() 
            {// Add the schema to the dictionary
                {"_gdeSchema", "DailyMission"}};// Add properties here
            // Each member is turned into a dictionary under its storage key and merged into data,
            // one line per member. A new member therefore needs its own line here, in both load
            // methods and in ResetAll.
            data.Merge(true, category.ToGDEDict(categoryKey));
            data.Merge(true, sub_category.ToGDEDict(sub_categoryKey));
            data.Merge(true, icon_index.ToGDEDict(icon_indexKey));
            data.Merge(true, lv1_count.ToGDEDict(lv1_countKey));
            data.Merge(true, lv1_star_reward.ToGDEDict(lv1_star_rewardKey));
            data.Merge(true, lv1_like_reward.ToGDEDict(lv1_like_rewardKey));
            data.Merge(true, lv2_count.ToGDEDict(lv2_countKey));
            data.Merge(true, lv2_star_reward.ToGDEDict(lv2_star_rewardKey));
            data.Merge(true, lv2_like_reward.ToGDEDict(lv2_like_rewardKey));
            data.Merge(true, lv3_count.ToGDEDict(lv3_countKey));
            data.Merge(true, lv3_star_reward.ToGDEDict(lv3_star_rewardKey));
            data.Merge(true, lv3_like_reward.ToGDEDict(lv3_like_rewardKey));
            return data;
        }
        public override void UpdateCustomItems(bool rebuildKeyList)
        {

        }
        
        /// <summary>
        /// Fills the fields in two passes. First it reads straight from dict through out arguments,
        /// which bypasses the setters and so sends nothing back to the manager. Then it reads from
        /// the manager via LoadFromSavedData.
        /// </summary>
        public override void LoadFromDict (string dataKey, Dictionary <string,object> dict)
        {
            // Set before anything else because LoadFromSavedData and every setter address the
            // manager by _key.
            this._key = dataKey;
            // With no dictionary, the values come only from the manager.
            if(dict ==  null)
            {
                this.LoadFromSavedData(dataKey);
            }
            else
            {
                // Load properties here
                dict.TryGetInt(categoryKey, out _category);
                dict.TryGetInt(sub_categoryKey, out _sub_category);
                dict.TryGetInt(icon_indexKey, out _icon_index);
                dict.TryGetInt(lv1_countKey, out _lv1_count);
                dict.TryGetInt(lv1_star_rewardKey, out _lv1_star_reward);
                dict.TryGetInt(lv1_like_rewardKey, out _lv1_like_reward);
                dict.TryGetInt(lv2_countKey, out _lv2_count);
                dict.TryGetInt(lv2_star_rewardKey, out _lv2_star_reward);
                dict.TryGetInt(lv2_like_rewardKey, out _lv2_like_reward);
                dict.TryGetInt(lv3_countKey, out _lv3_count);
                dict.TryGetInt(lv3_star_rewardKey, out _lv3_star_reward);
                dict.TryGetInt(lv3_like_rewardKey, out _lv3_like_reward);
                // Runs after the dictionary reads so the manager pass comes last. Each field just
                // read from dict is what the matching GetInt call receives as its third argument.
                this.LoadFromSavedData(dataKey);
            }
        }
        /// <summary>
        /// Each GetInt call is handed the field's current value as its third argument, and the
        /// result goes into the backing field rather than the property. Because the setter is
        /// bypassed, loading never triggers a SetInt.
        /// </summary>
        public override void LoadFromSavedData (string dataKey)
        {
            // Repeated here so that a direct call, not only one made through LoadFromDict, reads
            // under the given key.
            this._key = dataKey;
            // Load properties here
            _category = GDEDataManager.GetInt(_key, categoryKey, _category);
            _sub_category = GDEDataManager.GetInt(_key, sub_categoryKey, _sub_category);
            _icon_index = GDEDataManager.GetInt(_key, icon_indexKey, _icon_index);
            _lv1_count = GDEDataManager.GetInt(_key, lv1_countKey, _lv1_count);
            _lv1_star_reward = GDEDataManager.GetInt(_key, lv1_star_rewardKey, _lv1_star_reward);
            _lv1_like_reward = GDEDataManager.GetInt(_key, lv1_like_rewardKey, _lv1_like_reward);
            _lv2_count = GDEDataManager.GetInt(_key, lv2_countKey, _lv2_count);
            _lv2_star_reward = GDEDataManager.GetInt(_key, lv2_star_rewardKey, _lv2_star_reward);
            _lv2_like_reward = GDEDataManager.GetInt(_key, lv2_like_rewardKey, _lv2_like_reward);
            _lv3_count = GDEDataManager.GetInt(_key, lv3_countKey, _lv3_count);
            _lv3_star_reward = GDEDataManager.GetInt(_key, lv3_star_rewardKey, _lv3_star_reward);
            _lv3_like_reward = GDEDataManager.GetInt(_key, lv3_like_rewardKey, _lv3_like_reward);
        }
        /// <summary>
        /// Storage key for category, shared by every instance. The same string is used by
        /// SaveToDict, both load methods, the setter and the reset methods.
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
                // Writes to the manager only on an actual change, so assigning the current value
                // again makes no SetInt call.
                if( _category != value )
                {
                    _category = value;
                    GDEDataManager.SetInt(_key, categoryKey, _category);
                }
            }
        }
        private static string sub_categoryKey   = "sub_category";
        private int _sub_category;
        public  int sub_category
        {
            get
            {
                return _sub_category;
            }
            set
            {
                if( _sub_category != value )
                {
                    _sub_category = value;
                    GDEDataManager.SetInt(_key, sub_categoryKey, _sub_category);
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
        /// <summary>
        /// The nine level members below follow the category pattern exactly. Each has a static
        /// storage key, a backing field that the load and reset methods fill directly, and a setter
        /// that calls SetInt only on change.
        /// </summary>
        private static string lv1_countKey   = "lv1_count";
        private int _lv1_count;
        public  int lv1_count
        {
            get
            {
                return _lv1_count;
            }
            set
            {
                if( _lv1_count != value )
                {
                    _lv1_count = value;
                    GDEDataManager.SetInt(_key, lv1_countKey, _lv1_count);
                }
            }
        }
        private static string lv1_star_rewardKey   = "lv1_star_reward";
        private int _lv1_star_reward;
        public  int lv1_star_reward
        {
            get
            {
                return _lv1_star_reward;
            }
            set
            {
                if( _lv1_star_reward != value )
                {
                    _lv1_star_reward = value;
                    GDEDataManager.SetInt(_key, lv1_star_rewardKey, _lv1_star_reward);
                }
            }
        }
        private static string lv1_like_rewardKey   = "lv1_like_reward";
        private int _lv1_like_reward;
        public  int lv1_like_reward
        {
            get
            {
                return _lv1_like_reward;
            }
            set
            {
                if( _lv1_like_reward != value )
                {
                    _lv1_like_reward = value;
                    GDEDataManager.SetInt(_key, lv1_like_rewardKey, _lv1_like_reward);
                }
            }
        }
        private static string lv2_countKey   = "lv2_count";
        private int _lv2_count;
        public  int lv2_count
        {
            get
            {
                return _lv2_count;
            }
            set
            {
                if( _lv2_count != value )
                {
                    _lv2_count = value;
                    GDEDataManager.SetInt(_key, lv2_countKey, _lv2_count);
                }
            }
        }
        private static string lv2_star_rewardKey   = "lv2_star_reward";
        private int _lv2_star_reward;
        public  int lv2_star_reward
        {
            get
            {
                return _lv2_star_reward;
            }
            set
            {
                if( _lv2_star_reward != value )
                {
                    _lv2_star_reward = value;
                    GDEDataManager.SetInt(_key, lv2_star_rewardKey, _lv2_star_reward);
                }
            }
        }
        private static string lv2_like_rewardKey   = "lv2_like_reward";
        private int _lv2_like_reward;
        public  int lv2_like_reward
        {
            get
            {
                return _lv2_like_reward;
            }
            set
            {
                if( _lv2_like_reward != value )
                {
                    _lv2_like_reward = value;
                    GDEDataManager.SetInt(_key, lv2_like_rewardKey, _lv2_like_reward);
                }
            }
        }
        private static string lv3_countKey   = "lv3_count";
        private int _lv3_count;
        public  int lv3_count
        {
            get
            {
                return _lv3_count;
            }
            set
            {
                if( _lv3_count != value )
                {
                    _lv3_count = value;
                    GDEDataManager.SetInt(_key, lv3_countKey, _lv3_count);
                }
            }
        }
        private static string lv3_star_rewardKey   = "lv3_star_reward";
        private int _lv3_star_reward;
        public  int lv3_star_reward
        {
            get
            {
                return _lv3_star_reward;
            }
            set
            {
                if( _lv3_star_reward != value )
                {
                    _lv3_star_reward = value;
                    GDEDataManager.SetInt(_key, lv3_star_rewardKey, _lv3_star_reward);
                }
            }
        }
        private static string lv3_like_rewardKey   = "lv3_like_reward";
        private int _lv3_like_reward;
        public  int lv3_like_reward
        {
            get
            {
                return _lv3_like_reward;
            }
            set
            {
                if( _lv3_like_reward != value )
                {
                    _lv3_like_reward = value;
                    GDEDataManager.SetInt(_key, lv3_like_rewardKey, _lv3_like_reward);
                }
            }
        }

        #region Data Member Resets
        /// <summary>
        /// Restores the manager's default for this one key, then fetches the item's whole
        /// dictionary and rereads just category from it. The field is filled through out, not the
        /// setter, so the restored value is not written back.
        /// </summary>
        public void Reset_category()
        {
            GDEDataManager.ResetToDefault(_key, categoryKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(categoryKey, out _category);
        }
        public void Reset_sub_category()
        {
            GDEDataManager.ResetToDefault(_key, sub_categoryKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(sub_categoryKey, out _sub_category);
        }
        public void Reset_icon_index()
        {
            GDEDataManager.ResetToDefault(_key, icon_indexKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(icon_indexKey, out _icon_index);
        }
        /// <summary>
        /// Same reset, fetch and reread sequence as Reset_category. Each level member has its own
        /// method of this form, touching only its own key and field.
        /// </summary>
        public void Reset_lv1_count()
        {
            GDEDataManager.ResetToDefault(_key, lv1_countKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(lv1_countKey, out _lv1_count);
        }
        public void Reset_lv1_star_reward()
        {
            GDEDataManager.ResetToDefault(_key, lv1_star_rewardKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(lv1_star_rewardKey, out _lv1_star_reward);
        }
        public void Reset_lv1_like_reward()
        {
            GDEDataManager.ResetToDefault(_key, lv1_like_rewardKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(lv1_like_rewardKey, out _lv1_like_reward);
        }
        public void Reset_lv2_count()
        {
            GDEDataManager.ResetToDefault(_key, lv2_countKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(lv2_countKey, out _lv2_count);
        }
        public void Reset_lv2_star_reward()
        {
            GDEDataManager.ResetToDefault(_key, lv2_star_rewardKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(lv2_star_rewardKey, out _lv2_star_reward);
        }
        public void Reset_lv2_like_reward()
        {
            GDEDataManager.ResetToDefault(_key, lv2_like_rewardKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(lv2_like_rewardKey, out _lv2_like_reward);
        }
        public void Reset_lv3_count()
        {
            GDEDataManager.ResetToDefault(_key, lv3_countKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(lv3_countKey, out _lv3_count);
        }
        public void Reset_lv3_star_reward()
        {
            GDEDataManager.ResetToDefault(_key, lv3_star_rewardKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(lv3_star_rewardKey, out _lv3_star_reward);
        }
        public void Reset_lv3_like_reward()
        {
            GDEDataManager.ResetToDefault(_key, lv3_like_rewardKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(lv3_like_rewardKey, out _lv3_like_reward);
        }
        /// <summary>
        /// Resets all twelve keys one by one, then reloads every field at once through LoadFromDict
        /// instead of twelve separate rereads.
        /// </summary>
        public void ResetAll()
        {
            GDEDataManager.ResetToDefault(_key, categoryKey);
            GDEDataManager.ResetToDefault(_key, sub_categoryKey);
            GDEDataManager.ResetToDefault(_key, icon_indexKey);
            GDEDataManager.ResetToDefault(_key, lv1_countKey);
            GDEDataManager.ResetToDefault(_key, lv1_star_rewardKey);
            GDEDataManager.ResetToDefault(_key, lv1_like_rewardKey);
            GDEDataManager.ResetToDefault(_key, lv2_countKey);
            GDEDataManager.ResetToDefault(_key, lv2_star_rewardKey);
            GDEDataManager.ResetToDefault(_key, lv2_like_rewardKey);
            GDEDataManager.ResetToDefault(_key, lv3_countKey);
            GDEDataManager.ResetToDefault(_key, lv3_star_rewardKey);
            GDEDataManager.ResetToDefault(_key, lv3_like_rewardKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            // LoadFromDict reads the fetched dictionary and then the manager's values, so the
            // fields end up matching what the manager holds after the resets. If Get leaves dict
            // null, LoadFromDict takes its null branch and reads only from the manager.
            LoadFromDict(this._key, dict);
        }
        #endregion
        
    }
}
