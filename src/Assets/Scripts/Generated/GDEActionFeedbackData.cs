/*
 * Holds one ActionFeedback data row: type, group, title, cooldown and like reward, keyed by a
 * string and mirrored between private fields and GDEDataManager. Loading fills the fields from a
 * dictionary, then overlays saved values. Each property setter writes a changed value back to the
 * manager under the row key. Each reset method restores a field's default in the manager and reads
 * it back. SaveToDict exports the fields in a dictionary tagged with the schema name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GameDataEditor;
namespace GameDataEditor
{
    public class GDEActionFeedbackData : IGDEData
    {
        // Default schema constructor
        public GDEActionFeedbackData(string key): base(key)
        {
            // Registers the key under this schema with the manager as soon as the row is made.
            GDEDataManager.RegisterItem(this.SchemaName(), key);
        }

        /// <summary>
        /// Returns the ShallowClone result unchanged.
        /// </summary>
        public GDEActionFeedbackData DeepClone()
        {
            GDEActionFeedbackData tmp = this.ShallowClone();
            return tmp;
        }

        public GDEActionFeedbackData ShallowClone()
        {
            // A fresh GUID key keeps the clone's stored values apart from the source row's.
            string keyVal = System.Guid.NewGuid().ToString();
            // Each property in the initializer runs its setter, so values that differ from the new
            // instance's fields are written to the manager under the new key.
            GDEActionFeedbackData tmp = new GDEActionFeedbackData(keyVal) {type = type, group = group, title = title, cooldown = cooldown, like_reward = like_reward};
            return tmp;
        }

        public override System.Collections.Generic.Dictionary<string,object> SaveToDict ()
        {
            // "_gdeSchema" names the schema, and each property is merged in after it as its own
            // key.
            var data = new Dictionary<string, object>() 
            {// Add the schema to the dictionary
                {"_gdeSchema", "ActionFeedback"}};// Add properties here
            data.Merge(true, type.ToGDEDict(typeKey));
            data.Merge(true, group.ToGDEDict(groupKey));
            data.Merge(true, title.ToGDEDict(titleKey));
            data.Merge(true, cooldown.ToGDEDict(cooldownKey));
            data.Merge(true, like_reward.ToGDEDict(like_rewardKey));
            return data;
        }
        public override void UpdateCustomItems(bool rebuildKeyList)
        {

        }
        
        public override void LoadFromDict (string dataKey, Dictionary <string,object> dict)
        {
            this._key = dataKey;
            // With no dictionary, only saved data is read, and fields keep their current values
            // where nothing is stored.
            if(dict ==  null)
            {
                this.LoadFromSavedData(dataKey);
            }
            else
            {
                // Load properties here
                dict.TryGetInt(typeKey, out _type);
                dict.TryGetInt(groupKey, out _group);
                dict.TryGetString(titleKey, out _title);
                dict.TryGetFloat(cooldownKey, out _cooldown);
                dict.TryGetInt(like_rewardKey, out _like_reward);
                // Saved data is read last, with each value just read from the dictionary passed as
                // the default, so stored values take precedence.
                this.LoadFromSavedData(dataKey);
            }
        }
        /// <summary>
        /// Sets the row key first, because every getter call and later setter uses _key.
        /// </summary>
        public override void LoadFromSavedData (string dataKey)
        {
            this._key = dataKey;
            // Load properties here
            _type = GDEDataManager.GetInt(_key, typeKey, _type);
            _group = GDEDataManager.GetInt(_key, groupKey, _group);
            _title = GDEDataManager.GetString(_key, titleKey, _title);
            _cooldown = GDEDataManager.GetFloat(_key, cooldownKey, _cooldown);
            _like_reward = GDEDataManager.GetInt(_key, like_rewardKey, _like_reward);
        }
        /// <summary>
        /// Name of the type entry in stored data and dictionaries.
        /// </summary>
        private static string typeKey   = "type";
        private int _type;
        public  int type
        {
            get
            {
                return _type;
            }
            set
            {
                // Writing only on change skips a store call when the same value is assigned again.
                if( _type != value )
                {
                    _type = value;
                    GDEDataManager.SetInt(_key, typeKey, _type);
                }
            }
        }
        private static string groupKey   = "group";
        private int _group;
        public  int group
        {
            get
            {
                return _group;
            }
            set
            {
                if( _group != value )
                {
                    _group = value;
                    GDEDataManager.SetInt(_key, groupKey, _group);
                }
            }
        }
        private static string titleKey   = "title";
        private string _title;
        public  string title
        {
            get
            {
                return _title;
            }
            set
            {
                // Strings compare by content, so changing null to "" counts as a change and is
                // written.
                if( _title != value )
                {
                    _title = value;
                    GDEDataManager.SetString(_key, titleKey, _title);
                }
            }
        }
        private static string cooldownKey   = "cooldown";
        private float _cooldown;
        public  float cooldown
        {
            get
            {
                return _cooldown;
            }
            set
            {
                // Comparison is exact, and NaN never equals anything, so assigning NaN is always
                // written.
                if( _cooldown != value )
                {
                    _cooldown = value;
                    GDEDataManager.SetFloat(_key, cooldownKey, _cooldown);
                }
            }
        }
        private static string like_rewardKey   = "like_reward";
        private int _like_reward;
        public  int like_reward
        {
            get
            {
                return _like_reward;
            }
            set
            {
                if( _like_reward != value )
                {
                    _like_reward = value;
                    GDEDataManager.SetInt(_key, like_rewardKey, _like_reward);
                }
            }
        }

        #region Data Member Resets
        /// <summary>
        /// Restores the manager's default for type, then fetches the row's dictionary and reads the
        /// field back from it.
        /// </summary>
        public void Reset_type()
        {
            GDEDataManager.ResetToDefault(_key, typeKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(typeKey, out _type);
        }
        public void Reset_group()
        {
            GDEDataManager.ResetToDefault(_key, groupKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(groupKey, out _group);
        }
        public void Reset_title()
        {
            GDEDataManager.ResetToDefault(_key, titleKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(titleKey, out _title);
        }
        public void Reset_cooldown()
        {
            GDEDataManager.ResetToDefault(_key, cooldownKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetFloat(cooldownKey, out _cooldown);
        }
        public void Reset_like_reward()
        {
            GDEDataManager.ResetToDefault(_key, like_rewardKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(like_rewardKey, out _like_reward);
        }
        /// <summary>
        /// Resets all five fields in the manager, then reloads through LoadFromDict, which also
        /// reads saved data again.
        /// </summary>
        public void ResetAll()
        {
            GDEDataManager.ResetToDefault(_key, typeKey);
            GDEDataManager.ResetToDefault(_key, groupKey);
            GDEDataManager.ResetToDefault(_key, titleKey);
            GDEDataManager.ResetToDefault(_key, cooldownKey);
            GDEDataManager.ResetToDefault(_key, like_rewardKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            LoadFromDict(this._key, dict);
        }
        #endregion
        
    }
}
