/*
 * Holds one hostile-citizen record as nine fields (ints, floats and a string) and keeps them in
 * step with GDEDataManager under the record's key. Construction registers the key. LoadFromDict
 * fills the backing fields from a dictionary, then LoadFromSavedData reassigns each one from
 * GDEDataManager's reads, so those reads decide the final values. Each property setter writes a
 * changed value straight back through GDEDataManager.Set*, while the load and reset paths assign
 * the backing fields directly and make no Set* calls. SaveToDict goes the other way and builds a
 * dictionary tagged with the "HostileCitizen" schema, and ShallowClone copies the fields into a
 * new record under a fresh GUID key.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GameDataEditor;
namespace GameDataEditor
{
    /// <summary>
    /// Each public property pairs a private static key string with a private backing field. The key
    /// string is the name used for that field in dictionaries and in every GDEDataManager call, so
    /// changing it changes which stored entry the field reads and writes.
    /// </summary>
    public class GDEHostileCitizenData : IGDEData
    {
        // Default schema constructor
        public GDEHostileCitizenData(string key): base(key)
        {
            // Runs on every construction, clones included, so each new GUID key that ShallowClone
            // creates is also registered with GDEDataManager under this object's schema name.
            GDEDataManager.RegisterItem(this.SchemaName(), key);
        }

        /// <summary>
        /// Returns the object ShallowClone builds. Every field is an int, a float or a string, and
        /// C# strings are immutable, so the copy shares no mutable state with the source.
        /// </summary>
        public GDEHostileCitizenData DeepClone()
        {
            GDEHostileCitizenData tmp = this.ShallowClone();
            return tmp;
        }

        public GDEHostileCitizenData ShallowClone()
        {
            // A fresh GUID string becomes the clone's key, so the copy is kept apart from the
            // source's entries and from other clones.
            string keyVal = System.Guid.NewGuid().ToString();
            // The initializer runs after the constructor and goes through the public setters, and
            // each setter calls GDEDataManager only when the value differs from the new object's
            // default. Example: a source with max_health 0 and reward 50 makes no SetInt call for
            // max_health but calls SetInt(cloneKey, "reward", 50).
            GDEHostileCitizenData tmp = new GDEHostileCitizenData(keyVal) {type = type, level = level, prefab_id = prefab_id, max_health = max_health, reward = reward, crime_score = crime_score, min_spawn_angle = min_spawn_angle, max_spawn_angle = max_spawn_angle, radius = radius};
            return tmp;
        }

        public override System.Collections.Generic.Dictionary<string,object> SaveToDict ()
        {
            // The schema entry goes in first. Each field then merges in the dictionary its
            // ToGDEDict call builds under that field's key name, with true passed to every merge.
            var data = new Dictionary<string, object>() 
            {// Add the schema to the dictionary
                {"_gdeSchema", "HostileCitizen"}};// Add properties here
            data.Merge(true, type.ToGDEDict(typeKey));
            data.Merge(true, level.ToGDEDict(levelKey));
            data.Merge(true, prefab_id.ToGDEDict(prefab_idKey));
            data.Merge(true, max_health.ToGDEDict(max_healthKey));
            data.Merge(true, reward.ToGDEDict(rewardKey));
            data.Merge(true, crime_score.ToGDEDict(crime_scoreKey));
            data.Merge(true, min_spawn_angle.ToGDEDict(min_spawn_angleKey));
            data.Merge(true, max_spawn_angle.ToGDEDict(max_spawn_angleKey));
            data.Merge(true, radius.ToGDEDict(radiusKey));
            return data;
        }
        /// <summary>
        /// The body is empty, so rebuildKeyList has no effect for this schema.
        /// </summary>
        public override void UpdateCustomItems(bool rebuildKeyList)
        {

        }
        
        public override void LoadFromDict (string dataKey, Dictionary <string,object> dict)
        {
            // The key is stored before anything else because LoadFromSavedData and every setter
            // address GDEDataManager through _key.
            this._key = dataKey;
            // With no dictionary there is nothing to pre-fill, so only the GDEDataManager reads
            // run, and each one is handed the field's current in-memory value.
            if(dict ==  null)
            {
                this.LoadFromSavedData(dataKey);
            }
            else
            {
                // Load properties here
                dict.TryGetInt(typeKey, out _type);
                // Each TryGet writes straight into the backing field and skips the setters, so
                // loading never triggers a Set* call back into GDEDataManager. prefab_id uses
                // TryGetString and the angles and radius use TryGetFloat, matching each field's
                // declared type.
                dict.TryGetInt(levelKey, out _level);
                dict.TryGetString(prefab_idKey, out _prefab_id);
                dict.TryGetInt(max_healthKey, out _max_health);
                dict.TryGetInt(rewardKey, out _reward);
                dict.TryGetInt(crime_scoreKey, out _crime_score);
                dict.TryGetFloat(min_spawn_angleKey, out _min_spawn_angle);
                dict.TryGetFloat(max_spawn_angleKey, out _max_spawn_angle);
                dict.TryGetFloat(radiusKey, out _radius);
                // Runs after the dictionary pass, so each field ends up holding whatever
                // GDEDataManager returns, with the dictionary value handed in as the last
                // argument.
                this.LoadFromSavedData(dataKey);
            }
        }
        public override void LoadFromSavedData (string dataKey)
        {
            // _key is set again here so this method also works when it is called on its own rather
            // than through LoadFromDict.
            this._key = dataKey;
            // Load properties here
            _type = GDEDataManager.GetInt(_key, typeKey, _type);
            // Each read passes the field's current value as its last argument and assigns the
            // result back. Every line touches only its own key and field, so the order of these
            // reads does not change the outcome.
            _level = GDEDataManager.GetInt(_key, levelKey, _level);
            _prefab_id = GDEDataManager.GetString(_key, prefab_idKey, _prefab_id);
            _max_health = GDEDataManager.GetInt(_key, max_healthKey, _max_health);
            _reward = GDEDataManager.GetInt(_key, rewardKey, _reward);
            _crime_score = GDEDataManager.GetInt(_key, crime_scoreKey, _crime_score);
            _min_spawn_angle = GDEDataManager.GetFloat(_key, min_spawn_angleKey, _min_spawn_angle);
            _max_spawn_angle = GDEDataManager.GetFloat(_key, max_spawn_angleKey, _max_spawn_angle);
            _radius = GDEDataManager.GetFloat(_key, radiusKey, _radius);
        }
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
                // The change check keeps repeated assignments of the same value from reaching
                // GDEDataManager. For ints it is exact equality, so assigning 3 twice in a row
                // makes one SetInt call.
                if( _type != value )
                {
                    _type = value;
                    GDEDataManager.SetInt(_key, typeKey, _type);
                }
            }
        }
        private static string levelKey   = "level";
        private int _level;
        public  int level
        {
            get
            {
                return _level;
            }
            set
            {
                if( _level != value )
                {
                    _level = value;
                    GDEDataManager.SetInt(_key, levelKey, _level);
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
                // String != compares text, not references, so assigning equal text held in a
                // different instance makes no SetString call. null and "" differ, so switching
                // between them does make a call.
                if( _prefab_id != value )
                {
                    _prefab_id = value;
                    GDEDataManager.SetString(_key, prefab_idKey, _prefab_id);
                }
            }
        }
        private static string max_healthKey   = "max_health";
        private int _max_health;
        public  int max_health
        {
            get
            {
                return _max_health;
            }
            set
            {
                // The value is not range-checked; zero or a negative max_health is stored and
                // written as given.
                if( _max_health != value )
                {
                    _max_health = value;
                    GDEDataManager.SetInt(_key, max_healthKey, _max_health);
                }
            }
        }
        private static string rewardKey   = "reward";
        private int _reward;
        public  int reward
        {
            get
            {
                return _reward;
            }
            set
            {
                if( _reward != value )
                {
                    _reward = value;
                    GDEDataManager.SetInt(_key, rewardKey, _reward);
                }
            }
        }
        private static string crime_scoreKey   = "crime_score";
        private int _crime_score;
        public  int crime_score
        {
            get
            {
                return _crime_score;
            }
            set
            {
                if( _crime_score != value )
                {
                    _crime_score = value;
                    GDEDataManager.SetInt(_key, crime_scoreKey, _crime_score);
                }
            }
        }
        private static string min_spawn_angleKey   = "min_spawn_angle";
        private float _min_spawn_angle;
        public  float min_spawn_angle
        {
            get
            {
                return _min_spawn_angle;
            }
            set
            {
                // Float != is exact, so 10.0f after 10.000001f counts as a change. NaN compares
                // unequal to itself, so assigning NaN calls SetFloat on every assignment.
                if( _min_spawn_angle != value )
                {
                    _min_spawn_angle = value;
                    GDEDataManager.SetFloat(_key, min_spawn_angleKey, _min_spawn_angle);
                }
            }
        }
        private static string max_spawn_angleKey   = "max_spawn_angle";
        private float _max_spawn_angle;
        public  float max_spawn_angle
        {
            get
            {
                return _max_spawn_angle;
            }
            set
            {
                if( _max_spawn_angle != value )
                {
                    _max_spawn_angle = value;
                    GDEDataManager.SetFloat(_key, max_spawn_angleKey, _max_spawn_angle);
                }
            }
        }
        private static string radiusKey   = "radius";
        private float _radius;
        public  float radius
        {
            get
            {
                return _radius;
            }
            set
            {
                if( _radius != value )
                {
                    _radius = value;
                    GDEDataManager.SetFloat(_key, radiusKey, _radius);
                }
            }
        }

        #region Data Member Resets
        public void Reset_type()
        {
            // GDEDataManager resets the stored entry first. Get then fetches the item's dictionary
            // by _key, and only this one field is re-read from it, so every other field keeps its
            // value. The field is assigned directly, so no SetInt follows the reset.
            GDEDataManager.ResetToDefault(_key, typeKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(typeKey, out _type);
        }
        public void Reset_level()
        {
            GDEDataManager.ResetToDefault(_key, levelKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(levelKey, out _level);
        }
        public void Reset_prefab_id()
        {
            GDEDataManager.ResetToDefault(_key, prefab_idKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(prefab_idKey, out _prefab_id);
        }
        public void Reset_max_health()
        {
            GDEDataManager.ResetToDefault(_key, max_healthKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(max_healthKey, out _max_health);
        }
        public void Reset_reward()
        {
            GDEDataManager.ResetToDefault(_key, rewardKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(rewardKey, out _reward);
        }
        public void Reset_crime_score()
        {
            GDEDataManager.ResetToDefault(_key, crime_scoreKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(crime_scoreKey, out _crime_score);
        }
        public void Reset_min_spawn_angle()
        {
            GDEDataManager.ResetToDefault(_key, min_spawn_angleKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetFloat(min_spawn_angleKey, out _min_spawn_angle);
        }
        public void Reset_max_spawn_angle()
        {
            GDEDataManager.ResetToDefault(_key, max_spawn_angleKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetFloat(max_spawn_angleKey, out _max_spawn_angle);
        }
        public void Reset_radius()
        {
            GDEDataManager.ResetToDefault(_key, radiusKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetFloat(radiusKey, out _radius);
        }
        public void ResetAll()
        {
            // Every field key is reset before the object reloads, so the reload sees all the
            // defaults together instead of a mix of reset and old entries.
            GDEDataManager.ResetToDefault(_key, typeKey);
            GDEDataManager.ResetToDefault(_key, levelKey);
            GDEDataManager.ResetToDefault(_key, prefab_idKey);
            GDEDataManager.ResetToDefault(_key, max_healthKey);
            GDEDataManager.ResetToDefault(_key, rewardKey);
            GDEDataManager.ResetToDefault(_key, crime_scoreKey);
            GDEDataManager.ResetToDefault(_key, min_spawn_angleKey);
            GDEDataManager.ResetToDefault(_key, max_spawn_angleKey);
            GDEDataManager.ResetToDefault(_key, radiusKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            // Going through LoadFromDict means the dictionary values are then passed through
            // LoadFromSavedData as well. If Get yields null, LoadFromDict falls back to
            // LoadFromSavedData alone.
            LoadFromDict(this._key, dict);
        }
        #endregion
        
    }
}
