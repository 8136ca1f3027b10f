/*
 * Holds one Custom data row of generic slots, mirrored between private fields and GDEDataManager
 * under the row key: two bools, three ints, nine floats and two strings. Values arrive through
 * LoadFromDict, which reads a dictionary and then overlays saved data, or through
 * LoadFromSavedData alone. Each setter writes a changed slot back to the manager. The Reset
 * methods restore a slot's default in the manager and read it back. SaveToDict exports all sixteen
 * slots under the Custom schema tag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GameDataEditor;
namespace GameDataEditor
{
    public class GDECustomData : IGDEData
    {
        // Default schema constructor
        public GDECustomData(string key): base(key)
        {
            // Registration uses the key passed in, so each clone registers its own GUID key.
            GDEDataManager.RegisterItem(this.SchemaName(), key);
        }

        /// <summary>
        /// Every slot is a value type or an immutable string, so the shallow copy is returned as
        /// is.
        /// </summary>
        public GDECustomData DeepClone()
        {
            GDECustomData tmp = this.ShallowClone();
            return tmp;
        }

        public GDECustomData ShallowClone()
        {
            // The GUID key gives the copy its own stored entries, separate from the source row.
            string keyVal = System.Guid.NewGuid().ToString();
            // All sixteen slots go through their setters, so each slot that differs from the new
            // instance's field is written under the new key.
            GDECustomData tmp = new GDECustomData(keyVal) {bool_1 = bool_1, bool_2 = bool_2, int_1 = int_1, int_2 = int_2, int_3 = int_3, float_1 = float_1, float_2 = float_2, float_3 = float_3, float_4 = float_4, float_5 = float_5, float_6 = float_6, float_7 = float_7, float_8 = float_8, float_9 = float_9, string_1 = string_1, string_2 = string_2};
            return tmp;
        }

        public override System.Collections.Generic.Dictionary<string,object> SaveToDict ()
        {
            // The schema tag goes in first, then each slot is merged in under its own key name.
            var data = new Dictionary<string, object>() 
            {// Add the schema to the dictionary
                {"_gdeSchema", "Custom"}};// Add properties here
            data.Merge(true, bool_1.ToGDEDict(bool_1Key));
            data.Merge(true, bool_2.ToGDEDict(bool_2Key));
            data.Merge(true, int_1.ToGDEDict(int_1Key));
            data.Merge(true, int_2.ToGDEDict(int_2Key));
            data.Merge(true, int_3.ToGDEDict(int_3Key));
            // The nine float slots are exported in numeric order, after the bools and ints.
            data.Merge(true, float_1.ToGDEDict(float_1Key));
            data.Merge(true, float_2.ToGDEDict(float_2Key));
            data.Merge(true, float_3.ToGDEDict(float_3Key));
            data.Merge(true, float_4.ToGDEDict(float_4Key));
            data.Merge(true, float_5.ToGDEDict(float_5Key));
            data.Merge(true, float_6.ToGDEDict(float_6Key));
            data.Merge(true, float_7.ToGDEDict(float_7Key));
            data.Merge(true, float_8.ToGDEDict(float_8Key));
            data.Merge(true, float_9.ToGDEDict(float_9Key));
            // The two string slots are exported last; a null string is passed to ToGDEDict as it
            // is.
            data.Merge(true, string_1.ToGDEDict(string_1Key));
            data.Merge(true, string_2.ToGDEDict(string_2Key));
            return data;
        }
        public override void UpdateCustomItems(bool rebuildKeyList)
        {

        }
        
        public override void LoadFromDict (string dataKey, Dictionary <string,object> dict)
        {
            // dataKey becomes the row key before any read, because LoadFromSavedData and the
            // setters use _key.
            this._key = dataKey;
            if(dict ==  null)
            {
                // Without a dictionary, each slot keeps its current value wherever nothing is
                // saved.
                this.LoadFromSavedData(dataKey);
            }
            else
            {
                // Load properties here
                dict.TryGetBool(bool_1Key, out _bool_1);
                dict.TryGetBool(bool_2Key, out _bool_2);
                dict.TryGetInt(int_1Key, out _int_1);
                dict.TryGetInt(int_2Key, out _int_2);
                dict.TryGetInt(int_3Key, out _int_3);
                dict.TryGetFloat(float_1Key, out _float_1);
                dict.TryGetFloat(float_2Key, out _float_2);
                dict.TryGetFloat(float_3Key, out _float_3);
                dict.TryGetFloat(float_4Key, out _float_4);
                dict.TryGetFloat(float_5Key, out _float_5);
                dict.TryGetFloat(float_6Key, out _float_6);
                dict.TryGetFloat(float_7Key, out _float_7);
                dict.TryGetFloat(float_8Key, out _float_8);
                dict.TryGetFloat(float_9Key, out _float_9);
                dict.TryGetString(string_1Key, out _string_1);
                dict.TryGetString(string_2Key, out _string_2);
                // Saved data is applied after the dictionary, with each dictionary value as the
                // default, so stored values override the dictionary.
                this.LoadFromSavedData(dataKey);
            }
        }
        public override void LoadFromSavedData (string dataKey)
        {
            // Reads all sixteen slots for dataKey; a slot with nothing stored keeps the value it
            // already had.
            this._key = dataKey;
            // Load properties here
            _bool_1 = GDEDataManager.GetBool(_key, bool_1Key, _bool_1);
            _bool_2 = GDEDataManager.GetBool(_key, bool_2Key, _bool_2);
            _int_1 = GDEDataManager.GetInt(_key, int_1Key, _int_1);
            _int_2 = GDEDataManager.GetInt(_key, int_2Key, _int_2);
            _int_3 = GDEDataManager.GetInt(_key, int_3Key, _int_3);
            _float_1 = GDEDataManager.GetFloat(_key, float_1Key, _float_1);
            _float_2 = GDEDataManager.GetFloat(_key, float_2Key, _float_2);
            _float_3 = GDEDataManager.GetFloat(_key, float_3Key, _float_3);
            _float_4 = GDEDataManager.GetFloat(_key, float_4Key, _float_4);
            _float_5 = GDEDataManager.GetFloat(_key, float_5Key, _float_5);
            _float_6 = GDEDataManager.GetFloat(_key, float_6Key, _float_6);
            _float_7 = GDEDataManager.GetFloat(_key, float_7Key, _float_7);
            _float_8 = GDEDataManager.GetFloat(_key, float_8Key, _float_8);
            _float_9 = GDEDataManager.GetFloat(_key, float_9Key, _float_9);
            _string_1 = GDEDataManager.GetString(_key, string_1Key, _string_1);
            _string_2 = GDEDataManager.GetString(_key, string_2Key, _string_2);
        }
        /// <summary>
        /// Name of the bool_1 slot in stored data and dictionaries; SaveToDict, the loaders and the
        /// resets all use it.
        /// </summary>
        private static string bool_1Key   = "bool_1";
        private bool _bool_1;
        public  bool bool_1
        {
            get
            {
                return _bool_1;
            }
            set
            {
                // The manager is written only when the value changes, so assigning the current
                // value costs no store call.
                if( _bool_1 != value )
                {
                    _bool_1 = value;
                    GDEDataManager.SetBool(_key, bool_1Key, _bool_1);
                }
            }
        }
        private static string bool_2Key   = "bool_2";
        private bool _bool_2;
        public  bool bool_2
        {
            get
            {
                return _bool_2;
            }
            set
            {
                // An equal assignment does nothing, which also keeps the clone initializer from
                // writing unchanged defaults.
                if( _bool_2 != value )
                {
                    _bool_2 = value;
                    GDEDataManager.SetBool(_key, bool_2Key, _bool_2);
                }
            }
        }
        /// <summary>
        /// The three int slots use the same pattern, each keyed by its own name.
        /// </summary>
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
                // Any different int, a sign flip included, is stored at once under the row key.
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
                // Updates the field before the write, so a reader sees the new value even while it
                // is being stored.
                if( _int_2 != value )
                {
                    _int_2 = value;
                    GDEDataManager.SetInt(_key, int_2Key, _int_2);
                }
            }
        }
        private static string int_3Key   = "int_3";
        private int _int_3;
        public  int int_3
        {
            get
            {
                return _int_3;
            }
            set
            {
                // Same change check as the other int slots.
                if( _int_3 != value )
                {
                    _int_3 = value;
                    GDEDataManager.SetInt(_key, int_3Key, _int_3);
                }
            }
        }
        /// <summary>
        /// Nine float slots follow, each with the same change-checked setter.
        /// </summary>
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
                // Comparison is exact, so a value that differs only by rounding noise still counts
                // as a change and is written.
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
                // NaN never equals the stored value, so assigning NaN is always written.
                if( _float_3 != value )
                {
                    _float_3 = value;
                    GDEDataManager.SetFloat(_key, float_3Key, _float_3);
                }
            }
        }
        private static string float_4Key   = "float_4";
        private float _float_4;
        public  float float_4
        {
            get
            {
                return _float_4;
            }
            set
            {
                if( _float_4 != value )
                {
                    _float_4 = value;
                    GDEDataManager.SetFloat(_key, float_4Key, _float_4);
                }
            }
        }
        private static string float_5Key   = "float_5";
        private float _float_5;
        public  float float_5
        {
            get
            {
                return _float_5;
            }
            set
            {
                // The fifth float slot writes through in the same way.
                if( _float_5 != value )
                {
                    _float_5 = value;
                    GDEDataManager.SetFloat(_key, float_5Key, _float_5);
                }
            }
        }
        private static string float_6Key   = "float_6";
        private float _float_6;
        public  float float_6
        {
            get
            {
                return _float_6;
            }
            set
            {
                if( _float_6 != value )
                {
                    _float_6 = value;
                    GDEDataManager.SetFloat(_key, float_6Key, _float_6);
                }
            }
        }
        private static string float_7Key   = "float_7";
        private float _float_7;
        public  float float_7
        {
            get
            {
                return _float_7;
            }
            set
            {
                // Same exact comparison as the other float slots.
                if( _float_7 != value )
                {
                    _float_7 = value;
                    GDEDataManager.SetFloat(_key, float_7Key, _float_7);
                }
            }
        }
        private static string float_8Key   = "float_8";
        private float _float_8;
        public  float float_8
        {
            get
            {
                return _float_8;
            }
            set
            {
                if( _float_8 != value )
                {
                    _float_8 = value;
                    GDEDataManager.SetFloat(_key, float_8Key, _float_8);
                }
            }
        }
        private static string float_9Key   = "float_9";
        private float _float_9;
        public  float float_9
        {
            get
            {
                return _float_9;
            }
            set
            {
                // The last float slot, with the same change check.
                if( _float_9 != value )
                {
                    _float_9 = value;
                    GDEDataManager.SetFloat(_key, float_9Key, _float_9);
                }
            }
        }
        /// <summary>
        /// Two string slots close the slot list.
        /// </summary>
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
                // Strings compare by content, and null differs from "", so switching between them
                // is written.
                if( _string_1 != value )
                {
                    _string_1 = value;
                    GDEDataManager.SetString(_key, string_1Key, _string_1);
                }
            }
        }
        private static string string_2Key   = "string_2";
        private string _string_2;
        public  string string_2
        {
            get
            {
                return _string_2;
            }
            set
            {
                // Same content comparison for the second string slot.
                if( _string_2 != value )
                {
                    _string_2 = value;
                    GDEDataManager.SetString(_key, string_2Key, _string_2);
                }
            }
        }

        #region Data Member Resets
        /// <summary>
        /// Asks the manager to restore bool_1's default, then fetches the row's dictionary and
        /// reads the slot back into the field.
        /// </summary>
        public void Reset_bool_1()
        {
            GDEDataManager.ResetToDefault(_key, bool_1Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            // Assigns the private field directly and not through the setter, so the reread value
            // is not written back to the manager.
            dict.TryGetBool(bool_1Key, out _bool_1);
        }
        public void Reset_bool_2()
        {
            GDEDataManager.ResetToDefault(_key, bool_2Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetBool(bool_2Key, out _bool_2);
        }
        /// <summary>
        /// The int slot resets use the same two steps: the default in the manager, then a reread.
        /// </summary>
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
        public void Reset_int_3()
        {
            GDEDataManager.ResetToDefault(_key, int_3Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(int_3Key, out _int_3);
        }
        /// <summary>
        /// The float slot resets follow the same two steps, each touching only its own key.
        /// </summary>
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
        public void Reset_float_4()
        {
            GDEDataManager.ResetToDefault(_key, float_4Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetFloat(float_4Key, out _float_4);
        }
        public void Reset_float_5()
        {
            GDEDataManager.ResetToDefault(_key, float_5Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetFloat(float_5Key, out _float_5);
        }
        public void Reset_float_6()
        {
            GDEDataManager.ResetToDefault(_key, float_6Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetFloat(float_6Key, out _float_6);
        }
        public void Reset_float_7()
        {
            GDEDataManager.ResetToDefault(_key, float_7Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetFloat(float_7Key, out _float_7);
        }
        public void Reset_float_8()
        {
            GDEDataManager.ResetToDefault(_key, float_8Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetFloat(float_8Key, out _float_8);
        }
        /// <summary>
        /// The reset for the last float slot, with the same steps.
        /// </summary>
        public void Reset_float_9()
        {
            GDEDataManager.ResetToDefault(_key, float_9Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetFloat(float_9Key, out _float_9);
        }
        /// <summary>
        /// The string slot resets use the same pattern with TryGetString.
        /// </summary>
        public void Reset_string_1()
        {
            GDEDataManager.ResetToDefault(_key, string_1Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(string_1Key, out _string_1);
        }
        public void Reset_string_2()
        {
            GDEDataManager.ResetToDefault(_key, string_2Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(string_2Key, out _string_2);
        }
        /// <summary>
        /// Resets all sixteen slots in the manager before one fetch, then reloads through
        /// LoadFromDict, which also reads saved data for the row again.
        /// </summary>
        public void ResetAll()
        {
            GDEDataManager.ResetToDefault(_key, bool_1Key);
            GDEDataManager.ResetToDefault(_key, bool_2Key);
            GDEDataManager.ResetToDefault(_key, int_1Key);
            GDEDataManager.ResetToDefault(_key, int_2Key);
            GDEDataManager.ResetToDefault(_key, int_3Key);
            GDEDataManager.ResetToDefault(_key, float_1Key);
            GDEDataManager.ResetToDefault(_key, float_2Key);
            GDEDataManager.ResetToDefault(_key, float_3Key);
            GDEDataManager.ResetToDefault(_key, float_4Key);
            GDEDataManager.ResetToDefault(_key, float_5Key);
            GDEDataManager.ResetToDefault(_key, float_6Key);
            GDEDataManager.ResetToDefault(_key, float_7Key);
            GDEDataManager.ResetToDefault(_key, float_8Key);
            GDEDataManager.ResetToDefault(_key, float_9Key);
            GDEDataManager.ResetToDefault(_key, string_1Key);
            GDEDataManager.ResetToDefault(_key, string_2Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            LoadFromDict(this._key, dict);
        }
        #endregion
        
    }
}
