/*
 * Holds one item of the "Region" schema as typed C# fields and keeps them in step with
 * GDEDataManager, which addresses each value by the item's key (_key) plus a per-field key string.
 * Values arrive through LoadFromDict, which reads an optional dictionary and then overlays
 * whatever GDEDataManager returns for the same key. They also arrive through the property setters,
 * each of which updates its backing field and calls SetString or SetInt only when the value
 * changes. SaveToDict goes the other way, flattening all 28 fields plus a schema tag into one
 * dictionary. The Reset methods ask GDEDataManager to restore defaults and then reread the
 * affected fields straight into the backing fields, bypassing the setters.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GameDataEditor;
namespace GameDataEditor
{
    /// <summary>
    /// Every one of the 28 fields follows one pattern: a static key string, a private backing field
    /// and a public property whose setter writes through to GDEDataManager. The load and reset
    /// methods assign the backing fields directly, so values change there without any SetString or
    /// SetInt call.
    /// </summary>
    public class GDERegionData : IGDEData
    {
        // Default schema constructor
        public GDERegionData(string key): base(key)
        {
            // Runs for every instance, including each clone made by ShallowClone, so each key
            // passed in is registered under the name from SchemaName() before any property is
            // assigned.
            GDEDataManager.RegisterItem(this.SchemaName(), key);
        }

        /// <summary>
        /// Returns exactly what ShallowClone returns. Every field is an int or a string, and a
        /// string cannot be changed in place, so the copied values leave the clone no mutable state
        /// shared with the source.
        /// </summary>
        public GDERegionData DeepClone()
        {
            GDERegionData tmp = this.ShallowClone();
            return tmp;
        }

        public GDERegionData ShallowClone()
        {
            // The clone gets a fresh GUID string as its key, so it never shares the source's key
            // and each call registers a different key through the constructor.
            string keyVal = System.Guid.NewGuid().ToString();
            // The object initializer runs after the constructor and assigns through the public
            // setters. The clone's backing fields start at null or 0, so a setter only writes to
            // GDEDataManager under the new key when the source value differs. For example, a
            // source with name "Forest" and reward_1_int 0 produces a SetString for name, but no
            // SetInt for reward_1_int, because 0 equals the clone's starting value.
            GDERegionData tmp = new GDERegionData(keyVal) {name = name, prefab_id = prefab_id, platform_id_1 = platform_id_1, platform_id_2 = platform_id_2, platform_id_3 = platform_id_3, platform_id_4 = platform_id_4, platform_id_5 = platform_id_5, unlock_condition1 = unlock_condition1, unlock_condition1_int_1 = unlock_condition1_int_1, unlock_condition1_string_1 = unlock_condition1_string_1, unlock_condition2 = unlock_condition2, unlock_condition2_int_1 = unlock_condition2_int_1, unlock_condition2_string_1 = unlock_condition2_string_1, unlock_condition3 = unlock_condition3, unlock_condition3_int_1 = unlock_condition3_int_1, unlock_condition3_string_1 = unlock_condition3_string_1, reward_1_category = reward_1_category, reward_1_int = reward_1_int, reward_1_string = reward_1_string, reward_2_category = reward_2_category, reward_2_int = reward_2_int, reward_2_string = reward_2_string, reward_3_category = reward_3_category, reward_3_int = reward_3_int, reward_3_string = reward_3_string, seq_unlock_1 = seq_unlock_1, seq_unlock_2 = seq_unlock_2, seq_unlock_3 = seq_unlock_3};
            return tmp;
        }

        /// <summary>
        /// Builds a flat dictionary describing this item: a schema tag plus one entry set per
        /// field, produced by each value's ToGDEDict under that field's key string. The values come
        /// from the backing fields, so the output holds whatever was last loaded, set or reset.
        /// </summary>
        public override System.Collections.Generic.Dictionary<string,object> SaveToDict ()
        {
            // The schema tag goes in before any field. For this class it is always the literal
            // "Region", whatever the item's key.
            var data = new Dictionary<string, object>() 
            {// Add the schema to the dictionary
                {"_gdeSchema", "Region"}};// Add properties here
            // Each field builds its own small dictionary with ToGDEDict and merges it into data in
            // turn. Int and string fields use the same call, so adding a field here only needs its
            // key string and property.
            data.Merge(true, name.ToGDEDict(nameKey));
            data.Merge(true, prefab_id.ToGDEDict(prefab_idKey));
            data.Merge(true, platform_id_1.ToGDEDict(platform_id_1Key));
            data.Merge(true, platform_id_2.ToGDEDict(platform_id_2Key));
            data.Merge(true, platform_id_3.ToGDEDict(platform_id_3Key));
            data.Merge(true, platform_id_4.ToGDEDict(platform_id_4Key));
            data.Merge(true, platform_id_5.ToGDEDict(platform_id_5Key));
            data.Merge(true, unlock_condition1.ToGDEDict(unlock_condition1Key));
            data.Merge(true, unlock_condition1_int_1.ToGDEDict(unlock_condition1_int_1Key));
            data.Merge(true, unlock_condition1_string_1.ToGDEDict(unlock_condition1_string_1Key));
            data.Merge(true, unlock_condition2.ToGDEDict(unlock_condition2Key));
            data.Merge(true, unlock_condition2_int_1.ToGDEDict(unlock_condition2_int_1Key));
            data.Merge(true, unlock_condition2_string_1.ToGDEDict(unlock_condition2_string_1Key));
            data.Merge(true, unlock_condition3.ToGDEDict(unlock_condition3Key));
            data.Merge(true, unlock_condition3_int_1.ToGDEDict(unlock_condition3_int_1Key));
            data.Merge(true, unlock_condition3_string_1.ToGDEDict(unlock_condition3_string_1Key));
            data.Merge(true, reward_1_category.ToGDEDict(reward_1_categoryKey));
            data.Merge(true, reward_1_int.ToGDEDict(reward_1_intKey));
            data.Merge(true, reward_1_string.ToGDEDict(reward_1_stringKey));
            data.Merge(true, reward_2_category.ToGDEDict(reward_2_categoryKey));
            data.Merge(true, reward_2_int.ToGDEDict(reward_2_intKey));
            data.Merge(true, reward_2_string.ToGDEDict(reward_2_stringKey));
            data.Merge(true, reward_3_category.ToGDEDict(reward_3_categoryKey));
            data.Merge(true, reward_3_int.ToGDEDict(reward_3_intKey));
            data.Merge(true, reward_3_string.ToGDEDict(reward_3_stringKey));
            data.Merge(true, seq_unlock_1.ToGDEDict(seq_unlock_1Key));
            data.Merge(true, seq_unlock_2.ToGDEDict(seq_unlock_2Key));
            data.Merge(true, seq_unlock_3.ToGDEDict(seq_unlock_3Key));
            // The caller receives a new dictionary on each call, so changing it does not touch
            // this item's fields.
            return data;
        }
        /// <summary>
        /// The body is empty, so calling it has no effect for this class, whatever rebuildKeyList
        /// is.
        /// </summary>
        public override void UpdateCustomItems(bool rebuildKeyList)
        {

        }
        
        /// <summary>
        /// Fills the fields from dict when one is given, then in every case overlays the values
        /// that GDEDataManager holds for dataKey.
        /// </summary>
        public override void LoadFromDict (string dataKey, Dictionary <string,object> dict)
        {
            // _key is assigned before either branch, so LoadFromSavedData and any later setter or
            // reset calls all use the key passed in here.
            this._key = dataKey;
            // With a null dict there is nothing to read first, so only the GDEDataManager values
            // are loaded.
            if(dict ==  null)
            {
                this.LoadFromSavedData(dataKey);
            }
            else
            {
                // Load properties here
                dict.TryGetString(nameKey, out _name);
                // String fields are read with TryGetString and int fields with TryGetInt. The
                // pairing for each field matches the Get and Set calls used for it elsewhere in
                // this class, and changing a field's type means changing all of them together.
                dict.TryGetString(prefab_idKey, out _prefab_id);
                dict.TryGetString(platform_id_1Key, out _platform_id_1);
                dict.TryGetString(platform_id_2Key, out _platform_id_2);
                dict.TryGetString(platform_id_3Key, out _platform_id_3);
                dict.TryGetString(platform_id_4Key, out _platform_id_4);
                dict.TryGetString(platform_id_5Key, out _platform_id_5);
                // The three unlock_conditionN fields and their _int_1 companions are ints, while
                // the _string_1 companions are strings.
                dict.TryGetInt(unlock_condition1Key, out _unlock_condition1);
                dict.TryGetInt(unlock_condition1_int_1Key, out _unlock_condition1_int_1);
                dict.TryGetString(unlock_condition1_string_1Key, out _unlock_condition1_string_1);
                dict.TryGetInt(unlock_condition2Key, out _unlock_condition2);
                dict.TryGetInt(unlock_condition2_int_1Key, out _unlock_condition2_int_1);
                dict.TryGetString(unlock_condition2_string_1Key, out _unlock_condition2_string_1);
                dict.TryGetInt(unlock_condition3Key, out _unlock_condition3);
                dict.TryGetInt(unlock_condition3_int_1Key, out _unlock_condition3_int_1);
                dict.TryGetString(unlock_condition3_string_1Key, out _unlock_condition3_string_1);
                // Each reward group stores category and int as ints and string as a string.
                dict.TryGetInt(reward_1_categoryKey, out _reward_1_category);
                dict.TryGetInt(reward_1_intKey, out _reward_1_int);
                dict.TryGetString(reward_1_stringKey, out _reward_1_string);
                dict.TryGetInt(reward_2_categoryKey, out _reward_2_category);
                dict.TryGetInt(reward_2_intKey, out _reward_2_int);
                dict.TryGetString(reward_2_stringKey, out _reward_2_string);
                dict.TryGetInt(reward_3_categoryKey, out _reward_3_category);
                dict.TryGetInt(reward_3_intKey, out _reward_3_int);
                dict.TryGetString(reward_3_stringKey, out _reward_3_string);
                dict.TryGetString(seq_unlock_1Key, out _seq_unlock_1);
                dict.TryGetString(seq_unlock_2Key, out _seq_unlock_2);
                dict.TryGetString(seq_unlock_3Key, out _seq_unlock_3);
                // This call comes after the dictionary reads on purpose. LoadFromSavedData passes
                // each field's current value into GetString or GetInt and stores the result, so
                // the dictionary values are what it starts from.
                this.LoadFromSavedData(dataKey);
            }
        }
        /// <summary>
        /// Replaces every backing field with the result of GDEDataManager.GetString or GetInt for
        /// this key and field key. The field's current value is the third argument. The setters are
        /// not used, so no SetString or SetInt call is made while loading.
        /// </summary>
        public override void LoadFromSavedData (string dataKey)
        {
            // Called directly, this method also sets _key. An instance can therefore be pointed at
            // a different stored item without going through LoadFromDict.
            this._key = dataKey;
            // Load properties here
            _name = GDEDataManager.GetString(_key, nameKey, _name);
            // The order of these reads does not matter: each line touches only its own field and
            // key string.
            _prefab_id = GDEDataManager.GetString(_key, prefab_idKey, _prefab_id);
            _platform_id_1 = GDEDataManager.GetString(_key, platform_id_1Key, _platform_id_1);
            _platform_id_2 = GDEDataManager.GetString(_key, platform_id_2Key, _platform_id_2);
            _platform_id_3 = GDEDataManager.GetString(_key, platform_id_3Key, _platform_id_3);
            _platform_id_4 = GDEDataManager.GetString(_key, platform_id_4Key, _platform_id_4);
            _platform_id_5 = GDEDataManager.GetString(_key, platform_id_5Key, _platform_id_5);
            // For an instance that was never loaded from a dictionary, the int passed as the third
            // argument is the field's starting value of 0.
            _unlock_condition1 = GDEDataManager.GetInt(_key, unlock_condition1Key, _unlock_condition1);
            _unlock_condition1_int_1 = GDEDataManager.GetInt(_key, unlock_condition1_int_1Key, _unlock_condition1_int_1);
            _unlock_condition1_string_1 = GDEDataManager.GetString(_key, unlock_condition1_string_1Key, _unlock_condition1_string_1);
            _unlock_condition2 = GDEDataManager.GetInt(_key, unlock_condition2Key, _unlock_condition2);
            _unlock_condition2_int_1 = GDEDataManager.GetInt(_key, unlock_condition2_int_1Key, _unlock_condition2_int_1);
            _unlock_condition2_string_1 = GDEDataManager.GetString(_key, unlock_condition2_string_1Key, _unlock_condition2_string_1);
            _unlock_condition3 = GDEDataManager.GetInt(_key, unlock_condition3Key, _unlock_condition3);
            _unlock_condition3_int_1 = GDEDataManager.GetInt(_key, unlock_condition3_int_1Key, _unlock_condition3_int_1);
            _unlock_condition3_string_1 = GDEDataManager.GetString(_key, unlock_condition3_string_1Key, _unlock_condition3_string_1);
            _reward_1_category = GDEDataManager.GetInt(_key, reward_1_categoryKey, _reward_1_category);
            _reward_1_int = GDEDataManager.GetInt(_key, reward_1_intKey, _reward_1_int);
            _reward_1_string = GDEDataManager.GetString(_key, reward_1_stringKey, _reward_1_string);
            _reward_2_category = GDEDataManager.GetInt(_key, reward_2_categoryKey, _reward_2_category);
            _reward_2_int = GDEDataManager.GetInt(_key, reward_2_intKey, _reward_2_int);
            _reward_2_string = GDEDataManager.GetString(_key, reward_2_stringKey, _reward_2_string);
            _reward_3_category = GDEDataManager.GetInt(_key, reward_3_categoryKey, _reward_3_category);
            _reward_3_int = GDEDataManager.GetInt(_key, reward_3_intKey, _reward_3_int);
            _reward_3_string = GDEDataManager.GetString(_key, reward_3_stringKey, _reward_3_string);
            // The three seq_unlock fields are strings, read the same way as the platform ids.
            _seq_unlock_1 = GDEDataManager.GetString(_key, seq_unlock_1Key, _seq_unlock_1);
            _seq_unlock_2 = GDEDataManager.GetString(_key, seq_unlock_2Key, _seq_unlock_2);
            _seq_unlock_3 = GDEDataManager.GetString(_key, seq_unlock_3Key, _seq_unlock_3);
        }
        /// <summary>
        /// Static, so all instances share it. This string names the field in SaveToDict output, in
        /// dictionary reads and in every GDEDataManager call. Changing it changes which stored
        /// entry this field reads and writes.
        /// </summary>
        private static string nameKey   = "name";
        private string _name;
        /// <summary>
        /// The getter returns the cached backing field and does not consult GDEDataManager.
        /// </summary>
        public  string name
        {
            get
            {
                return _name;
            }
            set
            {
                // The string != operator compares values, so assigning an equal string makes no
                // SetString call. Null counts as different from any non-null string, so setting
                // "A" over null writes it.
                if( _name != value )
                {
                    _name = value;
                    GDEDataManager.SetString(_key, nameKey, _name);
                }
            }
        }
        /// <summary>
        /// Key string for prefab_id, used the same way as nameKey.
        /// </summary>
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
                // Same change check as name: only a different value reaches SetString.
                if( _prefab_id != value )
                {
                    _prefab_id = value;
                    GDEDataManager.SetString(_key, prefab_idKey, _prefab_id);
                }
            }
        }
        /// <summary>
        /// Key strings for platform_id_1 through platform_id_5. All five fields are strings handled
        /// by SetString, GetString and TryGetString.
        /// </summary>
        private static string platform_id_1Key   = "platform_id_1";
        private string _platform_id_1;
        public  string platform_id_1
        {
            get
            {
                return _platform_id_1;
            }
            set
            {
                // An unchanged value skips both the field update and the SetString call.
                if( _platform_id_1 != value )
                {
                    _platform_id_1 = value;
                    GDEDataManager.SetString(_key, platform_id_1Key, _platform_id_1);
                }
            }
        }
        /// <summary>
        /// Second platform id key, matching the pattern of the first.
        /// </summary>
        private static string platform_id_2Key   = "platform_id_2";
        private string _platform_id_2;
        public  string platform_id_2
        {
            get
            {
                return _platform_id_2;
            }
            set
            {
                if( _platform_id_2 != value )
                {
                    _platform_id_2 = value;
                    GDEDataManager.SetString(_key, platform_id_2Key, _platform_id_2);
                }
            }
        }
        /// <summary>
        /// Third platform id key.
        /// </summary>
        private static string platform_id_3Key   = "platform_id_3";
        private string _platform_id_3;
        public  string platform_id_3
        {
            get
            {
                return _platform_id_3;
            }
            set
            {
                if( _platform_id_3 != value )
                {
                    _platform_id_3 = value;
                    GDEDataManager.SetString(_key, platform_id_3Key, _platform_id_3);
                }
            }
        }
        /// <summary>
        /// Fourth platform id key.
        /// </summary>
        private static string platform_id_4Key   = "platform_id_4";
        private string _platform_id_4;
        public  string platform_id_4
        {
            get
            {
                return _platform_id_4;
            }
            set
            {
                if( _platform_id_4 != value )
                {
                    _platform_id_4 = value;
                    GDEDataManager.SetString(_key, platform_id_4Key, _platform_id_4);
                }
            }
        }
        /// <summary>
        /// Fifth and last platform id key. No wider set of platform ids exists in this class.
        /// </summary>
        private static string platform_id_5Key   = "platform_id_5";
        private string _platform_id_5;
        public  string platform_id_5
        {
            get
            {
                return _platform_id_5;
            }
            set
            {
                if( _platform_id_5 != value )
                {
                    _platform_id_5 = value;
                    GDEDataManager.SetString(_key, platform_id_5Key, _platform_id_5);
                }
            }
        }
        /// <summary>
        /// First of the int-typed fields. Its storage goes through SetInt, GetInt and TryGetInt
        /// instead of the string calls.
        /// </summary>
        private static string unlock_condition1Key   = "unlock_condition1";
        private int _unlock_condition1;
        public  int unlock_condition1
        {
            get
            {
                return _unlock_condition1;
            }
            set
            {
                // Int comparison. For example, if unlock_condition1 is 3, assigning 3 does
                // nothing, while assigning 4 stores 4 and calls SetInt(_key, "unlock_condition1",
                // 4).
                if( _unlock_condition1 != value )
                {
                    _unlock_condition1 = value;
                    GDEDataManager.SetInt(_key, unlock_condition1Key, _unlock_condition1);
                }
            }
        }
        /// <summary>
        /// Int companion of unlock_condition1, stored under its own key.
        /// </summary>
        private static string unlock_condition1_int_1Key   = "unlock_condition1_int_1";
        private int _unlock_condition1_int_1;
        public  int unlock_condition1_int_1
        {
            get
            {
                return _unlock_condition1_int_1;
            }
            set
            {
                if( _unlock_condition1_int_1 != value )
                {
                    _unlock_condition1_int_1 = value;
                    GDEDataManager.SetInt(_key, unlock_condition1_int_1Key, _unlock_condition1_int_1);
                }
            }
        }
        /// <summary>
        /// String companion of unlock_condition1, stored with SetString.
        /// </summary>
        private static string unlock_condition1_string_1Key   = "unlock_condition1_string_1";
        private string _unlock_condition1_string_1;
        public  string unlock_condition1_string_1
        {
            get
            {
                return _unlock_condition1_string_1;
            }
            set
            {
                if( _unlock_condition1_string_1 != value )
                {
                    _unlock_condition1_string_1 = value;
                    GDEDataManager.SetString(_key, unlock_condition1_string_1Key, _unlock_condition1_string_1);
                }
            }
        }
        /// <summary>
        /// Second unlock condition. Its three fields mirror the first group's types: int, int,
        /// string.
        /// </summary>
        private static string unlock_condition2Key   = "unlock_condition2";
        private int _unlock_condition2;
        public  int unlock_condition2
        {
            get
            {
                return _unlock_condition2;
            }
            set
            {
                if( _unlock_condition2 != value )
                {
                    _unlock_condition2 = value;
                    GDEDataManager.SetInt(_key, unlock_condition2Key, _unlock_condition2);
                }
            }
        }
        /// <summary>
        /// Int companion of unlock_condition2.
        /// </summary>
        private static string unlock_condition2_int_1Key   = "unlock_condition2_int_1";
        private int _unlock_condition2_int_1;
        public  int unlock_condition2_int_1
        {
            get
            {
                return _unlock_condition2_int_1;
            }
            set
            {
                if( _unlock_condition2_int_1 != value )
                {
                    _unlock_condition2_int_1 = value;
                    GDEDataManager.SetInt(_key, unlock_condition2_int_1Key, _unlock_condition2_int_1);
                }
            }
        }
        /// <summary>
        /// String companion of unlock_condition2.
        /// </summary>
        private static string unlock_condition2_string_1Key   = "unlock_condition2_string_1";
        private string _unlock_condition2_string_1;
        public  string unlock_condition2_string_1
        {
            get
            {
                return _unlock_condition2_string_1;
            }
            set
            {
                if( _unlock_condition2_string_1 != value )
                {
                    _unlock_condition2_string_1 = value;
                    GDEDataManager.SetString(_key, unlock_condition2_string_1Key, _unlock_condition2_string_1);
                }
            }
        }
        /// <summary>
        /// Third and last unlock condition group, again int, int, string.
        /// </summary>
        private static string unlock_condition3Key   = "unlock_condition3";
        private int _unlock_condition3;
        public  int unlock_condition3
        {
            get
            {
                return _unlock_condition3;
            }
            set
            {
                if( _unlock_condition3 != value )
                {
                    _unlock_condition3 = value;
                    GDEDataManager.SetInt(_key, unlock_condition3Key, _unlock_condition3);
                }
            }
        }
        /// <summary>
        /// Int companion of unlock_condition3.
        /// </summary>
        private static string unlock_condition3_int_1Key   = "unlock_condition3_int_1";
        private int _unlock_condition3_int_1;
        public  int unlock_condition3_int_1
        {
            get
            {
                return _unlock_condition3_int_1;
            }
            set
            {
                if( _unlock_condition3_int_1 != value )
                {
                    _unlock_condition3_int_1 = value;
                    GDEDataManager.SetInt(_key, unlock_condition3_int_1Key, _unlock_condition3_int_1);
                }
            }
        }
        /// <summary>
        /// String companion of unlock_condition3.
        /// </summary>
        private static string unlock_condition3_string_1Key   = "unlock_condition3_string_1";
        private string _unlock_condition3_string_1;
        public  string unlock_condition3_string_1
        {
            get
            {
                return _unlock_condition3_string_1;
            }
            set
            {
                if( _unlock_condition3_string_1 != value )
                {
                    _unlock_condition3_string_1 = value;
                    GDEDataManager.SetString(_key, unlock_condition3_string_1Key, _unlock_condition3_string_1);
                }
            }
        }
        /// <summary>
        /// First reward group. category and int are ints, and string is a string.
        /// </summary>
        private static string reward_1_categoryKey   = "reward_1_category";
        private int _reward_1_category;
        public  int reward_1_category
        {
            get
            {
                return _reward_1_category;
            }
            set
            {
                // Like every setter here, this writes through _key. An instance whose key was
                // never set by the constructor or LoadFromDict sends its writes to whatever _key
                // holds.
                if( _reward_1_category != value )
                {
                    _reward_1_category = value;
                    GDEDataManager.SetInt(_key, reward_1_categoryKey, _reward_1_category);
                }
            }
        }
        /// <summary>
        /// Int value of the first reward.
        /// </summary>
        private static string reward_1_intKey   = "reward_1_int";
        private int _reward_1_int;
        public  int reward_1_int
        {
            get
            {
                return _reward_1_int;
            }
            set
            {
                if( _reward_1_int != value )
                {
                    _reward_1_int = value;
                    GDEDataManager.SetInt(_key, reward_1_intKey, _reward_1_int);
                }
            }
        }
        /// <summary>
        /// String value of the first reward.
        /// </summary>
        private static string reward_1_stringKey   = "reward_1_string";
        private string _reward_1_string;
        public  string reward_1_string
        {
            get
            {
                return _reward_1_string;
            }
            set
            {
                if( _reward_1_string != value )
                {
                    _reward_1_string = value;
                    GDEDataManager.SetString(_key, reward_1_stringKey, _reward_1_string);
                }
            }
        }
        /// <summary>
        /// Second reward group, with the same three-field layout as the first.
        /// </summary>
        private static string reward_2_categoryKey   = "reward_2_category";
        private int _reward_2_category;
        public  int reward_2_category
        {
            get
            {
                return _reward_2_category;
            }
            set
            {
                if( _reward_2_category != value )
                {
                    _reward_2_category = value;
                    GDEDataManager.SetInt(_key, reward_2_categoryKey, _reward_2_category);
                }
            }
        }
        /// <summary>
        /// Int value of the second reward.
        /// </summary>
        private static string reward_2_intKey   = "reward_2_int";
        private int _reward_2_int;
        public  int reward_2_int
        {
            get
            {
                return _reward_2_int;
            }
            set
            {
                if( _reward_2_int != value )
                {
                    _reward_2_int = value;
                    GDEDataManager.SetInt(_key, reward_2_intKey, _reward_2_int);
                }
            }
        }
        /// <summary>
        /// String value of the second reward.
        /// </summary>
        private static string reward_2_stringKey   = "reward_2_string";
        private string _reward_2_string;
        public  string reward_2_string
        {
            get
            {
                return _reward_2_string;
            }
            set
            {
                if( _reward_2_string != value )
                {
                    _reward_2_string = value;
                    GDEDataManager.SetString(_key, reward_2_stringKey, _reward_2_string);
                }
            }
        }
        /// <summary>
        /// Third reward group, with the same three-field layout.
        /// </summary>
        private static string reward_3_categoryKey   = "reward_3_category";
        private int _reward_3_category;
        public  int reward_3_category
        {
            get
            {
                return _reward_3_category;
            }
            set
            {
                if( _reward_3_category != value )
                {
                    _reward_3_category = value;
                    GDEDataManager.SetInt(_key, reward_3_categoryKey, _reward_3_category);
                }
            }
        }
        /// <summary>
        /// Int value of the third reward.
        /// </summary>
        private static string reward_3_intKey   = "reward_3_int";
        private int _reward_3_int;
        public  int reward_3_int
        {
            get
            {
                return _reward_3_int;
            }
            set
            {
                if( _reward_3_int != value )
                {
                    _reward_3_int = value;
                    GDEDataManager.SetInt(_key, reward_3_intKey, _reward_3_int);
                }
            }
        }
        /// <summary>
        /// String value of the third reward.
        /// </summary>
        private static string reward_3_stringKey   = "reward_3_string";
        private string _reward_3_string;
        public  string reward_3_string
        {
            get
            {
                return _reward_3_string;
            }
            set
            {
                if( _reward_3_string != value )
                {
                    _reward_3_string = value;
                    GDEDataManager.SetString(_key, reward_3_stringKey, _reward_3_string);
                }
            }
        }
        /// <summary>
        /// First of three seq_unlock strings.
        /// </summary>
        private static string seq_unlock_1Key   = "seq_unlock_1";
        private string _seq_unlock_1;
        public  string seq_unlock_1
        {
            get
            {
                return _seq_unlock_1;
            }
            set
            {
                if( _seq_unlock_1 != value )
                {
                    _seq_unlock_1 = value;
                    GDEDataManager.SetString(_key, seq_unlock_1Key, _seq_unlock_1);
                }
            }
        }
        /// <summary>
        /// Second seq_unlock string.
        /// </summary>
        private static string seq_unlock_2Key   = "seq_unlock_2";
        private string _seq_unlock_2;
        public  string seq_unlock_2
        {
            get
            {
                return _seq_unlock_2;
            }
            set
            {
                if( _seq_unlock_2 != value )
                {
                    _seq_unlock_2 = value;
                    GDEDataManager.SetString(_key, seq_unlock_2Key, _seq_unlock_2);
                }
            }
        }
        /// <summary>
        /// Third seq_unlock string, the last field of the class. A new field needs entries in
        /// ShallowClone, SaveToDict, both load methods, a Reset method and ResetAll.
        /// </summary>
        private static string seq_unlock_3Key   = "seq_unlock_3";
        private string _seq_unlock_3;
        public  string seq_unlock_3
        {
            get
            {
                return _seq_unlock_3;
            }
            set
            {
                // The last setter uses the same change check as all the others.
                if( _seq_unlock_3 != value )
                {
                    _seq_unlock_3 = value;
                    GDEDataManager.SetString(_key, seq_unlock_3Key, _seq_unlock_3);
                }
            }
        }

        #region Data Member Resets
        /// <summary>
        /// Restores one field to its default in GDEDataManager and then copies that value into the
        /// backing field. Only _name changes; the other fields keep their cached values.
        /// </summary>
        public void Reset_name()
        {
            // The reset has to happen before the Get below, or the dictionary read would return
            // the pre-reset value.
            GDEDataManager.ResetToDefault(_key, nameKey);
            Dictionary <string,object> dict;
            // The whole item's dictionary is fetched, but only the nameKey entry is taken from it.
            GDEDataManager.Get( _key, out dict );
            // Writes straight into _name instead of through the setter, so no SetString follows
            // the reset.
            dict.TryGetString(nameKey, out _name);
        }
        /// <summary>
        /// Same reset-then-reread sequence as Reset_name, for prefab_id.
        /// </summary>
        public void Reset_prefab_id()
        {
            GDEDataManager.ResetToDefault(_key, prefab_idKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(prefab_idKey, out _prefab_id);
        }
        /// <summary>
        /// The five platform id resets differ only in the key string and backing field they use.
        /// </summary>
        public void Reset_platform_id_1()
        {
            GDEDataManager.ResetToDefault(_key, platform_id_1Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(platform_id_1Key, out _platform_id_1);
        }
        public void Reset_platform_id_2()
        {
            GDEDataManager.ResetToDefault(_key, platform_id_2Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(platform_id_2Key, out _platform_id_2);
        }
        public void Reset_platform_id_3()
        {
            GDEDataManager.ResetToDefault(_key, platform_id_3Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(platform_id_3Key, out _platform_id_3);
        }
        public void Reset_platform_id_4()
        {
            GDEDataManager.ResetToDefault(_key, platform_id_4Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(platform_id_4Key, out _platform_id_4);
        }
        public void Reset_platform_id_5()
        {
            GDEDataManager.ResetToDefault(_key, platform_id_5Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(platform_id_5Key, out _platform_id_5);
        }
        /// <summary>
        /// Int reset: the value is reread with TryGetInt, matching how this field is loaded in
        /// LoadFromDict.
        /// </summary>
        public void Reset_unlock_condition1()
        {
            GDEDataManager.ResetToDefault(_key, unlock_condition1Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(unlock_condition1Key, out _unlock_condition1);
        }
        public void Reset_unlock_condition1_int_1()
        {
            GDEDataManager.ResetToDefault(_key, unlock_condition1_int_1Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(unlock_condition1_int_1Key, out _unlock_condition1_int_1);
        }
        /// <summary>
        /// String reset for the first unlock condition's string companion.
        /// </summary>
        public void Reset_unlock_condition1_string_1()
        {
            GDEDataManager.ResetToDefault(_key, unlock_condition1_string_1Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(unlock_condition1_string_1Key, out _unlock_condition1_string_1);
        }
        /// <summary>
        /// Resets for the second unlock condition group follow the same int, int, string pattern.
        /// </summary>
        public void Reset_unlock_condition2()
        {
            GDEDataManager.ResetToDefault(_key, unlock_condition2Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(unlock_condition2Key, out _unlock_condition2);
        }
        public void Reset_unlock_condition2_int_1()
        {
            GDEDataManager.ResetToDefault(_key, unlock_condition2_int_1Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(unlock_condition2_int_1Key, out _unlock_condition2_int_1);
        }
        public void Reset_unlock_condition2_string_1()
        {
            GDEDataManager.ResetToDefault(_key, unlock_condition2_string_1Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(unlock_condition2_string_1Key, out _unlock_condition2_string_1);
        }
        /// <summary>
        /// Resets for the third unlock condition group follow the same pattern.
        /// </summary>
        public void Reset_unlock_condition3()
        {
            GDEDataManager.ResetToDefault(_key, unlock_condition3Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(unlock_condition3Key, out _unlock_condition3);
        }
        public void Reset_unlock_condition3_int_1()
        {
            GDEDataManager.ResetToDefault(_key, unlock_condition3_int_1Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(unlock_condition3_int_1Key, out _unlock_condition3_int_1);
        }
        public void Reset_unlock_condition3_string_1()
        {
            GDEDataManager.ResetToDefault(_key, unlock_condition3_string_1Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(unlock_condition3_string_1Key, out _unlock_condition3_string_1);
        }
        /// <summary>
        /// Reward resets use TryGetInt for the category and int fields and TryGetString for the
        /// string field.
        /// </summary>
        public void Reset_reward_1_category()
        {
            GDEDataManager.ResetToDefault(_key, reward_1_categoryKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(reward_1_categoryKey, out _reward_1_category);
        }
        public void Reset_reward_1_int()
        {
            GDEDataManager.ResetToDefault(_key, reward_1_intKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(reward_1_intKey, out _reward_1_int);
        }
        public void Reset_reward_1_string()
        {
            GDEDataManager.ResetToDefault(_key, reward_1_stringKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(reward_1_stringKey, out _reward_1_string);
        }
        public void Reset_reward_2_category()
        {
            GDEDataManager.ResetToDefault(_key, reward_2_categoryKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(reward_2_categoryKey, out _reward_2_category);
        }
        public void Reset_reward_2_int()
        {
            GDEDataManager.ResetToDefault(_key, reward_2_intKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(reward_2_intKey, out _reward_2_int);
        }
        public void Reset_reward_2_string()
        {
            GDEDataManager.ResetToDefault(_key, reward_2_stringKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(reward_2_stringKey, out _reward_2_string);
        }
        public void Reset_reward_3_category()
        {
            GDEDataManager.ResetToDefault(_key, reward_3_categoryKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(reward_3_categoryKey, out _reward_3_category);
        }
        public void Reset_reward_3_int()
        {
            GDEDataManager.ResetToDefault(_key, reward_3_intKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(reward_3_intKey, out _reward_3_int);
        }
        public void Reset_reward_3_string()
        {
            GDEDataManager.ResetToDefault(_key, reward_3_stringKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(reward_3_stringKey, out _reward_3_string);
        }
        /// <summary>
        /// The seq_unlock resets are string resets, like the platform ids.
        /// </summary>
        public void Reset_seq_unlock_1()
        {
            GDEDataManager.ResetToDefault(_key, seq_unlock_1Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(seq_unlock_1Key, out _seq_unlock_1);
        }
        public void Reset_seq_unlock_2()
        {
            GDEDataManager.ResetToDefault(_key, seq_unlock_2Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(seq_unlock_2Key, out _seq_unlock_2);
        }
        /// <summary>
        /// Last single-field reset. Each of the 28 fields has exactly one such method.
        /// </summary>
        public void Reset_seq_unlock_3()
        {
            GDEDataManager.ResetToDefault(_key, seq_unlock_3Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(seq_unlock_3Key, out _seq_unlock_3);
        }
        /// <summary>
        /// Resets all 28 fields in GDEDataManager first, then refreshes the whole object in one
        /// pass. This avoids fetching the dictionary once per field as the single resets do.
        /// </summary>
        public void ResetAll()
        {
            // The order of these resets does not matter. Each targets a distinct key string, and
            // none of them reads back until the end.
            GDEDataManager.ResetToDefault(_key, nameKey);
            GDEDataManager.ResetToDefault(_key, prefab_idKey);
            GDEDataManager.ResetToDefault(_key, platform_id_1Key);
            GDEDataManager.ResetToDefault(_key, platform_id_2Key);
            GDEDataManager.ResetToDefault(_key, platform_id_3Key);
            GDEDataManager.ResetToDefault(_key, platform_id_4Key);
            GDEDataManager.ResetToDefault(_key, platform_id_5Key);
            GDEDataManager.ResetToDefault(_key, unlock_condition1Key);
            GDEDataManager.ResetToDefault(_key, unlock_condition1_int_1Key);
            GDEDataManager.ResetToDefault(_key, unlock_condition1_string_1Key);
            GDEDataManager.ResetToDefault(_key, unlock_condition2Key);
            GDEDataManager.ResetToDefault(_key, unlock_condition2_int_1Key);
            GDEDataManager.ResetToDefault(_key, unlock_condition2_string_1Key);
            GDEDataManager.ResetToDefault(_key, unlock_condition3Key);
            GDEDataManager.ResetToDefault(_key, unlock_condition3_int_1Key);
            GDEDataManager.ResetToDefault(_key, unlock_condition3_string_1Key);
            GDEDataManager.ResetToDefault(_key, reward_1_categoryKey);
            GDEDataManager.ResetToDefault(_key, reward_1_intKey);
            GDEDataManager.ResetToDefault(_key, reward_1_stringKey);
            GDEDataManager.ResetToDefault(_key, reward_2_categoryKey);
            GDEDataManager.ResetToDefault(_key, reward_2_intKey);
            GDEDataManager.ResetToDefault(_key, reward_2_stringKey);
            GDEDataManager.ResetToDefault(_key, reward_3_categoryKey);
            GDEDataManager.ResetToDefault(_key, reward_3_intKey);
            GDEDataManager.ResetToDefault(_key, reward_3_stringKey);
            GDEDataManager.ResetToDefault(_key, seq_unlock_1Key);
            GDEDataManager.ResetToDefault(_key, seq_unlock_2Key);
            GDEDataManager.ResetToDefault(_key, seq_unlock_3Key);
            // The dictionary is fetched only after every reset call, so it reflects all the
            // defaults.
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            // Going through LoadFromDict also runs LoadFromSavedData afterwards. The fields end up
            // with whatever GDEDataManager returns after the dictionary values are read. If dict
            // comes back null, only that second step runs.
            LoadFromDict(this._key, dict);
        }
        #endregion
        
    }
}
