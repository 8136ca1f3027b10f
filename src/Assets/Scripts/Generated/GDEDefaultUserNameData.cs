/*
 * Holds a single string, name, for a default user name record and keeps it in step with
 * GDEDataManager under the item's key, in the same pattern as GDEDailyMissionData. LoadFromDict
 * reads a dictionary and then overlays manager values. The setter writes changes back, SaveToDict
 * flattens to a dictionary tagged "DefaultUserName", and the resets restore manager defaults.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GameDataEditor;
namespace GameDataEditor
{
    public class GDEDefaultUserNameData : IGDEData
    {
        // Default schema constructor
        public GDEDefaultUserNameData(string key): base(key)
        {
            GDEDataManager.RegisterItem(this.SchemaName(), key);
        }

        public GDEDefaultUserNameData DeepClone()
        {
            GDEDefaultUserNameData tmp = this.ShallowClone();
            return tmp;
        }

        public GDEDefaultUserNameData ShallowClone()
        {
            string keyVal = System.Guid.NewGuid().ToString();
            // The new instance's _name starts as null, so the setter writes under the new key only
            // when the source name is not null. A null source name is copied by making no call at
            // all.
            GDEDefaultUserNameData tmp = new GDEDefaultUserNameData(keyVal) {name = name};
            return tmp;
        }

        public override System.Collections.Generic.Dictionary<string,object> SaveToDict ()
        {
            var data = new Dictionary<string, object>() 
            {// Add the schema to the dictionary
                {"_gdeSchema", "DefaultUserName"}};// Add properties here
            data.Merge(true, name.ToGDEDict(nameKey));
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
                dict.TryGetString(nameKey, out _name);
                // TryGetString has already set _name through an out argument, so that value is
                // what the manager pass receives as its fallback argument.
                this.LoadFromSavedData(dataKey);
            }
        }
        public override void LoadFromSavedData (string dataKey)
        {
            this._key = dataKey;
            // Load properties here
            _name = GDEDataManager.GetString(_key, nameKey, _name);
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
                // Strings compare by value here, so assigning an equal string makes no SetString
                // call.
                if( _name != value )
                {
                    _name = value;
                    GDEDataManager.SetString(_key, nameKey, _name);
                }
            }
        }

        #region Data Member Resets
        public void Reset_name()
        {
            GDEDataManager.ResetToDefault(_key, nameKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            // Fills _name through out rather than the setter, so the restored default is not
            // written back to the manager.
            dict.TryGetString(nameKey, out _name);
        }
        public void ResetAll()
        {
            GDEDataManager.ResetToDefault(_key, nameKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            LoadFromDict(this._key, dict);
        }
        #endregion
        
    }
}
