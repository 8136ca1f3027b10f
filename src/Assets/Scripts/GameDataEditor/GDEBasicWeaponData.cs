/*
 * Holds one record of the "BasicWeapon" schema as typed fields and keeps them in step with
 * GDEDataManager, which stores values by item key and field key. Each property setter writes its
 * field and, only when the value changes, pushes it to GDEDataManager; the string list is pushed
 * only when Set_string_list_1 is called. Loading goes through LoadFromDict, which reads a
 * dictionary first and then lets LoadFromSavedData replace values from GDEDataManager. _key must
 * be set by one of these before any setter, Set_string_list_1 or Reset method runs. SaveToDict
 * flattens the fields into a dictionary tagged with the schema name, and the clone and reset
 * methods reuse the setters and loaders.
 */
using System;
using System.Collections.Generic;

namespace GameDataEditor
{
    /// <summary>
    /// Inherits _key, SchemaName and the override points SaveToDict, LoadFromDict,
    /// LoadFromSavedData and UpdateCustomItems from IGDEData. Every GDEDataManager get, set and
    /// reset call here uses the pair of _key and one field key.
    /// </summary>
    public class GDEBasicWeaponData : IGDEData
    {
        #region Constructors
        /// <summary>
        /// Passes the key to the base constructor and registers it with GDEDataManager under this
        /// type's schema name, so each construction adds an entry there, including each clone. The
        /// fields keep their type defaults (false, 0, 0f, null) until a load method runs.
        /// </summary>
        public GDEBasicWeaponData(string key) : base(key) {
            GDEDataManager.RegisterItem(this.SchemaName(), key);
        }
        #endregion

        #region Data

        //  -- Keys -- 
        private static string bool_1Key = "bool_1";
        /// <summary>
        /// Together with bool_1Key above, these strings are the field names used as dictionary keys
        /// in SaveToDict and LoadFromDict and as the field part of every GDEDataManager call.
        /// Renaming one changes where its value is stored and read. They are static, so one copy
        /// serves all instances.
        /// </summary>
        private static string bool_2Key = "bool_2";
        private static string bool_3Key = "bool_3";
        private static string bool_4Key = "bool_4";
        private static string bool_5Key = "bool_5";
        private static string bool_6Key = "bool_6";
        private static string bool_7Key = "bool_7";
        private static string int_1Key = "int_1";
        private static string int_2Key = "int_2";
        private static string int_3Key = "int_3";
        private static string int_4Key = "int_4";
        private static string int_5Key = "int_5";
        private static string int_6Key = "int_6";
        private static string float_1Key = "float_1";
        private static string float_2Key = "float_2";
        private static string float_3Key = "float_3";
        private static string float_4Key = "float_4";
        private static string float_5Key = "float_5";
        private static string float_6Key = "float_6";
        private static string float_7Key = "float_7";
        private static string float_8Key = "float_8";
        private static string float_9Key = "float_9";
        private static string string_1Key = "string_1";
        private static string string_2Key = "string_2";
        private static string string_3Key = "string_3";
        private static string string_4Key = "string_4";
        private static string string_list_1Key = "string_list_1";
        #endregion

        #region Attributes
        /// <summary>
        /// These are the backing fields that the getters, the load methods and the Reset methods
        /// read and write directly. Only the property setters push changes to GDEDataManager, so
        /// writing a backing field anywhere else changes this object alone.
        /// </summary>
        private bool _bool_1;
        private bool _bool_2;
        private bool _bool_3;
        private bool _bool_4;
        private bool _bool_5;
        private bool _bool_6;
        private bool _bool_7;
        private int _int_1;
        private int _int_2;
        private int _int_3;
        private int _int_4;
        private int _int_5;
        private int _int_6;
        private float _float_1;
        private float _float_2;
        private float _float_3;
        private float _float_4;
        private float _float_5;
        private float _float_6;
        private float _float_7;
        private float _float_8;
        private float _float_9;
        private string _string_1;
        private string _string_2;
        private string _string_3;
        private string _string_4;

        
        // List attribute:
        // use Set***List for updates 
        public List<string> string_list_1;

        //  -- Getters --
        public bool bool_1 
		{
            get { return _bool_1; }
            set {  
				// The inequality check skips both the field write and the GDEDataManager call when
				// the value is unchanged. With _bool_1 already true, setting true does nothing,
				// while setting false stores false and calls SetBool(_key, "bool_1", false). The
				// same pattern holds for every scalar property below.
				if(_bool_1 != value) {
                _bool_1 = value;
                GDEDataManager.SetBool(_key, bool_1Key, _bool_1);
                }
            }
        }
        public bool bool_2 
		{
            get { return _bool_2; }
            set {  
				if(_bool_2 != value) {
                _bool_2 = value;
                GDEDataManager.SetBool(_key, bool_2Key, _bool_2);
                }
            }
        }
        public bool bool_3 
		{
            get { return _bool_3; }
            set {  
				if(_bool_3 != value) {
                _bool_3 = value;
                GDEDataManager.SetBool(_key, bool_3Key, _bool_3);
                }
            }
        }
        public bool bool_4 
		{
            get { return _bool_4; }
            set {  
				if(_bool_4 != value) {
                _bool_4 = value;
                GDEDataManager.SetBool(_key, bool_4Key, _bool_4);
                }
            }
        }
        public bool bool_5 
		{
            get { return _bool_5; }
            set {  
				if(_bool_5 != value) {
                _bool_5 = value;
                GDEDataManager.SetBool(_key, bool_5Key, _bool_5);
                }
            }
        }
        public bool bool_6 
		{
            get { return _bool_6; }
            set {  
				if(_bool_6 != value) {
                _bool_6 = value;
                GDEDataManager.SetBool(_key, bool_6Key, _bool_6);
                }
            }
        }
        public bool bool_7 
		{
            get { return _bool_7; }
            set {  
				if(_bool_7 != value) {
                _bool_7 = value;
                GDEDataManager.SetBool(_key, bool_7Key, _bool_7);
                }
            }
        }
        public int int_1 
		{
            get { return _int_1; }
            set {  
				// Setting int_1 to 7 while it holds 5 stores 7 and calls SetInt(_key, "int_1", 7);
				// setting 7 again sends nothing.
				if(_int_1 != value) {
                _int_1 = value;
                GDEDataManager.SetInt(_key, int_1Key, _int_1);
                }
            }
        }
        public int int_2 
		{
            get { return _int_2; }
            set {  
				if(_int_2 != value) {
                _int_2 = value;
                GDEDataManager.SetInt(_key, int_2Key, _int_2);
                }
            }
        }
        public int int_3 
		{
            get { return _int_3; }
            set {  
				if(_int_3 != value) {
                _int_3 = value;
                GDEDataManager.SetInt(_key, int_3Key, _int_3);
                }
            }
        }
        public int int_4 
		{
            get { return _int_4; }
            set {  
				if(_int_4 != value) {
                _int_4 = value;
                GDEDataManager.SetInt(_key, int_4Key, _int_4);
                }
            }
        }
        public int int_5 
		{
            get { return _int_5; }
            set {  
				if(_int_5 != value) {
                _int_5 = value;
                GDEDataManager.SetInt(_key, int_5Key, _int_5);
                }
            }
        }
        public int int_6 
		{
            get { return _int_6; }
            set {  
				if(_int_6 != value) {
                _int_6 = value;
                GDEDataManager.SetInt(_key, int_6Key, _int_6);
                }
            }
        }
        public float float_1 
		{
            get { return _float_1; }
            set {  
				// Float comparison uses plain !=, so any difference, however small, triggers a
				// write. Because NaN never equals itself, assigning NaN calls SetFloat every time,
				// even when the field already holds NaN.
				if(_float_1 != value) {
                _float_1 = value;
                GDEDataManager.SetFloat(_key, float_1Key, _float_1);
                }
            }
        }
        public float float_2 
		{
            get { return _float_2; }
            set {  
				if(_float_2 != value) {
                _float_2 = value;
                GDEDataManager.SetFloat(_key, float_2Key, _float_2);
                }
            }
        }
        public float float_3 
		{
            get { return _float_3; }
            set {  
				if(_float_3 != value) {
                _float_3 = value;
                GDEDataManager.SetFloat(_key, float_3Key, _float_3);
                }
            }
        }
        public float float_4 
		{
            get { return _float_4; }
            set {  
				if(_float_4 != value) {
                _float_4 = value;
                GDEDataManager.SetFloat(_key, float_4Key, _float_4);
                }
            }
        }
        public float float_5 
		{
            get { return _float_5; }
            set {  
				if(_float_5 != value) {
                _float_5 = value;
                GDEDataManager.SetFloat(_key, float_5Key, _float_5);
                }
            }
        }
        public float float_6 
		{
            get { return _float_6; }
            set {  
				if(_float_6 != value) {
                _float_6 = value;
                GDEDataManager.SetFloat(_key, float_6Key, _float_6);
                }
            }
        }
        public float float_7 
		{
            get { return _float_7; }
            set {  
				if(_float_7 != value) {
                _float_7 = value;
                GDEDataManager.SetFloat(_key, float_7Key, _float_7);
                }
            }
        }
        public float float_8 
		{
            get { return _float_8; }
            set {  
				if(_float_8 != value) {
                _float_8 = value;
                GDEDataManager.SetFloat(_key, float_8Key, _float_8);
                }
            }
        }
        public float float_9 
		{
            get { return _float_9; }
            set {  
				if(_float_9 != value) {
                _float_9 = value;
                GDEDataManager.SetFloat(_key, float_9Key, _float_9);
                }
            }
        }
        public string string_1 
		{
            get { return _string_1; }
            set {  
				// String != compares contents, not references, so assigning an equal string from
				// another source sends nothing. Changing from null to any string counts as a
				// change and is written.
				if(_string_1 != value) {
                _string_1 = value;
                GDEDataManager.SetString(_key, string_1Key, _string_1);
                }
            }
        }
        public string string_2 
		{
            get { return _string_2; }
            set {  
				if(_string_2 != value) {
                _string_2 = value;
                GDEDataManager.SetString(_key, string_2Key, _string_2);
                }
            }
        }
        public string string_3 
		{
            get { return _string_3; }
            set {  
				if(_string_3 != value) {
                _string_3 = value;
                GDEDataManager.SetString(_key, string_3Key, _string_3);
                }
            }
        }
        public string string_4 
		{
            get { return _string_4; }
            set {  
				if(_string_4 != value) {
                _string_4 = value;
                GDEDataManager.SetString(_key, string_4Key, _string_4);
                }
            }
        }
        /// <summary>
        /// string_list_1 is a public list, so adding or removing elements changes only this object.
        /// This call sends the current list to GDEDataManager under string_list_1Key and must
        /// follow each edit that should be stored. ShallowClone calls it for the copy's list.
        /// </summary>
        public void Set_string_list_1() {
            GDEDataManager.SetStringList(_key, string_list_1Key, string_list_1);
        }
        #endregion

        #region Save and Load
        /// <summary>
        /// Starts from a fresh dictionary holding the schema tag. It then merges in the entries
        /// ToGDEDict produces for each field under that field's key, in the same order as the key
        /// declarations, reading through the public getters.
        /// </summary>
        public override Dictionary<string, object> SaveToDict () {
            Dictionary<string, object> dict = new Dictionary<string, object>();
				
            // The "_gdeSchema" entry records which schema the dictionary belongs to, since the
            // field keys carry no schema name.
            dict.Add("_gdeSchema", "BasicWeapon");
			//  -- Saving --
			dict.Merge (true, bool_1.ToGDEDict(bool_1Key));

			dict.Merge (true, bool_2.ToGDEDict(bool_2Key));

			dict.Merge (true, bool_3.ToGDEDict(bool_3Key));

			dict.Merge (true, bool_4.ToGDEDict(bool_4Key));

			dict.Merge (true, bool_5.ToGDEDict(bool_5Key));

			dict.Merge (true, bool_6.ToGDEDict(bool_6Key));

			dict.Merge (true, bool_7.ToGDEDict(bool_7Key));

			dict.Merge (true, int_1.ToGDEDict(int_1Key));

			dict.Merge (true, int_2.ToGDEDict(int_2Key));

			dict.Merge (true, int_3.ToGDEDict(int_3Key));

			dict.Merge (true, int_4.ToGDEDict(int_4Key));

			dict.Merge (true, int_5.ToGDEDict(int_5Key));

			dict.Merge (true, int_6.ToGDEDict(int_6Key));

			dict.Merge (true, float_1.ToGDEDict(float_1Key));

			dict.Merge (true, float_2.ToGDEDict(float_2Key));

			dict.Merge (true, float_3.ToGDEDict(float_3Key));

			dict.Merge (true, float_4.ToGDEDict(float_4Key));

			dict.Merge (true, float_5.ToGDEDict(float_5Key));

			dict.Merge (true, float_6.ToGDEDict(float_6Key));

			dict.Merge (true, float_7.ToGDEDict(float_7Key));

			dict.Merge (true, float_8.ToGDEDict(float_8Key));

			dict.Merge (true, float_9.ToGDEDict(float_9Key));

			dict.Merge (true, string_1.ToGDEDict(string_1Key));

			dict.Merge (true, string_2.ToGDEDict(string_2Key));

			dict.Merge (true, string_3.ToGDEDict(string_3Key));

			dict.Merge (true, string_4.ToGDEDict(string_4Key));

			// string_list_1 is passed as it stands, so the dictionary reflects the list at this
			// moment. That includes elements added without a call to Set_string_list_1.
			dict.Merge (true, string_list_1.ToGDEDict(string_list_1Key));


            return dict;
        }

        /// <summary>
        /// No field here refers to another data item, so there is nothing to rebuild and
        /// rebuildKeyList has no effect.
        /// </summary>
        public override void UpdateCustomItems(bool rebuildKeyList) {
        }

        /// <summary>
        /// Sets _key first, because LoadFromSavedData and every later setter or Reset call reach
        /// GDEDataManager through it.
        /// </summary>
        public override void LoadFromDict(string dataKey, Dictionary<string, object> dict) {
            _key = dataKey;
            // If the dictionary passed in is null, load any saved data, or defaults
            if(dict == null) {
                // With no dict, the fields keep whatever they hold, which on a fresh object means
                // their type defaults. Those values become the third arguments passed to the
                // GDEDataManager getters.
                LoadFromSavedData(dataKey);
            }
            else {
                // Each TryGet writes straight into a backing field rather than a property. Reading
                // the dict therefore triggers no Set call and writes nothing back to
                // GDEDataManager.
                dict.TryGetBool(bool_1Key, out _bool_1);
                dict.TryGetBool(bool_2Key, out _bool_2);
                dict.TryGetBool(bool_3Key, out _bool_3);
                dict.TryGetBool(bool_4Key, out _bool_4);
                dict.TryGetBool(bool_5Key, out _bool_5);
                dict.TryGetBool(bool_6Key, out _bool_6);
                dict.TryGetBool(bool_7Key, out _bool_7);
                dict.TryGetInt(int_1Key, out _int_1);
                dict.TryGetInt(int_2Key, out _int_2);
                dict.TryGetInt(int_3Key, out _int_3);
                dict.TryGetInt(int_4Key, out _int_4);
                dict.TryGetInt(int_5Key, out _int_5);
                dict.TryGetInt(int_6Key, out _int_6);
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
                dict.TryGetString(string_3Key, out _string_3);
                dict.TryGetString(string_4Key, out _string_4);
                dict.TryGetStringList(string_list_1Key, out string_list_1);
                // Runs after the dict is read so that values from GDEDataManager can replace those
                // taken from it, with each getter receiving the dict value as its fallback. If the
                // dict has int_1 = 10 and GDEDataManager returns 3 for that key, _int_1 ends at 3.
                // Swapping the two steps would let the dict overwrite the stored values.
                LoadFromSavedData(dataKey);
            }
        }

        /// <summary>
        /// Reassigns _key so the method also works when called on its own. It then replaces each
        /// field with what GDEDataManager returns for _key and that field's key, passing the
        /// field's current value as the third argument.
        /// </summary>
        public override void LoadFromSavedData(string dataKey) {
            _key = dataKey;

            // Each line reads the field and writes it back in one step, so the outcome depends on
            // what was loaded before. After LoadFromDict the fallback is the dict value; on a bare
            // new object it is the type default.
            _bool_1 = GDEDataManager.GetBool(_key, bool_1Key, _bool_1);
            _bool_2 = GDEDataManager.GetBool(_key, bool_2Key, _bool_2);
            _bool_3 = GDEDataManager.GetBool(_key, bool_3Key, _bool_3);
            _bool_4 = GDEDataManager.GetBool(_key, bool_4Key, _bool_4);
            _bool_5 = GDEDataManager.GetBool(_key, bool_5Key, _bool_5);
            _bool_6 = GDEDataManager.GetBool(_key, bool_6Key, _bool_6);
            _bool_7 = GDEDataManager.GetBool(_key, bool_7Key, _bool_7);
            _int_1 = GDEDataManager.GetInt(_key, int_1Key, _int_1);
            _int_2 = GDEDataManager.GetInt(_key, int_2Key, _int_2);
            _int_3 = GDEDataManager.GetInt(_key, int_3Key, _int_3);
            _int_4 = GDEDataManager.GetInt(_key, int_4Key, _int_4);
            _int_5 = GDEDataManager.GetInt(_key, int_5Key, _int_5);
            _int_6 = GDEDataManager.GetInt(_key, int_6Key, _int_6);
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
            _string_3 = GDEDataManager.GetString(_key, string_3Key, _string_3);
            _string_4 = GDEDataManager.GetString(_key, string_4Key, _string_4);
            // string_list_1 is reassigned to the result of GetStringList, so code that kept the
            // earlier list reference may no longer be looking at this item's list.
            string_list_1 = GDEDataManager.GetStringList(_key, string_list_1Key, string_list_1);

        }
        #endregion

        #region Clone
        // Return a shallow clone of this item
        public GDEBasicWeaponData ShallowClone() {
            // A new GUID string keys the copy, so the copy does not share GDEDataManager storage
            // with the original. The constructor registers that key.
            string newKey = System.Guid.NewGuid().ToString();
            GDEBasicWeaponData shallow = new GDEBasicWeaponData(newKey);

                // Copies go through the public setters, so each field is written under the new key
                // only when it differs from the new object's default. Copying bool_1 = true sends
                // SetBool, while copying int_1 = 0 makes no SetInt call for it.
                shallow.bool_1 = this.bool_1;
                shallow.bool_2 = this.bool_2;
                shallow.bool_3 = this.bool_3;
                shallow.bool_4 = this.bool_4;
                shallow.bool_5 = this.bool_5;
                shallow.bool_6 = this.bool_6;
                shallow.bool_7 = this.bool_7;
                shallow.int_1 = this.int_1;
                shallow.int_2 = this.int_2;
                shallow.int_3 = this.int_3;
                shallow.int_4 = this.int_4;
                shallow.int_5 = this.int_5;
                shallow.int_6 = this.int_6;
                shallow.float_1 = this.float_1;
                shallow.float_2 = this.float_2;
                shallow.float_3 = this.float_3;
                shallow.float_4 = this.float_4;
                shallow.float_5 = this.float_5;
                shallow.float_6 = this.float_6;
                shallow.float_7 = this.float_7;
                shallow.float_8 = this.float_8;
                shallow.float_9 = this.float_9;
                shallow.string_1 = this.string_1;
                shallow.string_2 = this.string_2;
                shallow.string_3 = this.string_3;
                shallow.string_4 = this.string_4;
                // Copying into a new List keeps later edits to either list from reaching the
                // other. The List<string> copy constructor throws ArgumentNullException when
                // string_list_1 is null, so the original needs a list before it is cloned.
                shallow.string_list_1 = new List<string>(this.string_list_1);
                // The list has no setter, so this explicit call is what stores the copied list
                // under the new key.
                shallow.Set_string_list_1();
            return shallow;
        }

        // Return a deep clone of this item
        public GDEBasicWeaponData DeepClone() {
            // Returns the shallow clone unchanged. With only value types, strings and a list that
            // ShallowClone already copies, there are no nested items a deeper copy would reach.
            GDEBasicWeaponData deep = this.ShallowClone();
            return deep;
        }
        #endregion

        #region Reset functions

        /// <summary>
        /// Asks GDEDataManager to restore the default for this one field, then reads back the
        /// item's whole dictionary and takes bool_1 from it. The value goes into the backing field,
        /// so no SetBool call follows the reset. Each Reset method below repeats these three steps
        /// for its own field.
        /// </summary>
        public void Reset_bool_1() {
            GDEDataManager.ResetToDefault(_key, bool_1Key);
            Dictionary<string, object> dict;
            // dict is used right after this call with no null check, so the method needs
            // GDEDataManager.Get to fill it for _key.
            GDEDataManager.Get(_key, out dict);
            dict.TryGetBool(bool_1Key, out _bool_1);
        }

        public void Reset_bool_2() {
            GDEDataManager.ResetToDefault(_key, bool_2Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetBool(bool_2Key, out _bool_2);
        }

        public void Reset_bool_3() {
            GDEDataManager.ResetToDefault(_key, bool_3Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetBool(bool_3Key, out _bool_3);
        }

        public void Reset_bool_4() {
            GDEDataManager.ResetToDefault(_key, bool_4Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetBool(bool_4Key, out _bool_4);
        }

        public void Reset_bool_5() {
            GDEDataManager.ResetToDefault(_key, bool_5Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetBool(bool_5Key, out _bool_5);
        }

        public void Reset_bool_6() {
            GDEDataManager.ResetToDefault(_key, bool_6Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetBool(bool_6Key, out _bool_6);
        }

        public void Reset_bool_7() {
            GDEDataManager.ResetToDefault(_key, bool_7Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetBool(bool_7Key, out _bool_7);
        }

        public void Reset_int_1() {
            GDEDataManager.ResetToDefault(_key, int_1Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(int_1Key, out _int_1);
        }

        public void Reset_int_2() {
            GDEDataManager.ResetToDefault(_key, int_2Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(int_2Key, out _int_2);
        }

        public void Reset_int_3() {
            GDEDataManager.ResetToDefault(_key, int_3Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(int_3Key, out _int_3);
        }

        public void Reset_int_4() {
            GDEDataManager.ResetToDefault(_key, int_4Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(int_4Key, out _int_4);
        }

        public void Reset_int_5() {
            GDEDataManager.ResetToDefault(_key, int_5Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(int_5Key, out _int_5);
        }

        public void Reset_int_6() {
            GDEDataManager.ResetToDefault(_key, int_6Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(int_6Key, out _int_6);
        }

        public void Reset_float_1() {
            GDEDataManager.ResetToDefault(_key, float_1Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(float_1Key, out _float_1);
        }

        public void Reset_float_2() {
            GDEDataManager.ResetToDefault(_key, float_2Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(float_2Key, out _float_2);
        }

        public void Reset_float_3() {
            GDEDataManager.ResetToDefault(_key, float_3Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(float_3Key, out _float_3);
        }

        public void Reset_float_4() {
            GDEDataManager.ResetToDefault(_key, float_4Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(float_4Key, out _float_4);
        }

        public void Reset_float_5() {
            GDEDataManager.ResetToDefault(_key, float_5Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(float_5Key, out _float_5);
        }

        public void Reset_float_6() {
            GDEDataManager.ResetToDefault(_key, float_6Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(float_6Key, out _float_6);
        }

        public void Reset_float_7() {
            GDEDataManager.ResetToDefault(_key, float_7Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(float_7Key, out _float_7);
        }

        public void Reset_float_8() {
            GDEDataManager.ResetToDefault(_key, float_8Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(float_8Key, out _float_8);
        }

        public void Reset_float_9() {
            GDEDataManager.ResetToDefault(_key, float_9Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(float_9Key, out _float_9);
        }

        public void Reset_string_1() {
            GDEDataManager.ResetToDefault(_key, string_1Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(string_1Key, out _string_1);
        }

        public void Reset_string_2() {
            GDEDataManager.ResetToDefault(_key, string_2Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(string_2Key, out _string_2);
        }

        public void Reset_string_3() {
            GDEDataManager.ResetToDefault(_key, string_3Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(string_3Key, out _string_3);
        }

        public void Reset_string_4() {
            GDEDataManager.ResetToDefault(_key, string_4Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(string_4Key, out _string_4);
        }

        /// <summary>
        /// string_list_1 is reassigned from the read-back dictionary, so an outside reference to
        /// the earlier list may stop following this item.
        /// </summary>
        public void Reset_string_list_1() {
            GDEDataManager.ResetToDefault(_key, string_list_1Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetStringList(string_list_1Key, out string_list_1);
        }
        /// <summary>
        /// Resets every field key first and reloads only once at the end, instead of reading the
        /// dictionary back once per field. The order of the reset calls does not change which keys
        /// end up reset.
        /// </summary>
        public void ResetAll() {
            GDEDataManager.ResetToDefault(_key, int_1Key);
            GDEDataManager.ResetToDefault(_key, int_2Key);
            GDEDataManager.ResetToDefault(_key, int_3Key);
            GDEDataManager.ResetToDefault(_key, int_4Key);
            GDEDataManager.ResetToDefault(_key, int_5Key);
            GDEDataManager.ResetToDefault(_key, int_6Key);
            GDEDataManager.ResetToDefault(_key, float_1Key);
            GDEDataManager.ResetToDefault(_key, float_2Key);
            GDEDataManager.ResetToDefault(_key, float_3Key);
            GDEDataManager.ResetToDefault(_key, float_4Key);
            GDEDataManager.ResetToDefault(_key, float_5Key);
            GDEDataManager.ResetToDefault(_key, float_6Key);
            GDEDataManager.ResetToDefault(_key, float_7Key);
            GDEDataManager.ResetToDefault(_key, float_8Key);
            GDEDataManager.ResetToDefault(_key, float_9Key);
            GDEDataManager.ResetToDefault(_key, bool_1Key);
            GDEDataManager.ResetToDefault(_key, bool_2Key);
            GDEDataManager.ResetToDefault(_key, bool_3Key);
            GDEDataManager.ResetToDefault(_key, bool_4Key);
            GDEDataManager.ResetToDefault(_key, bool_5Key);
            GDEDataManager.ResetToDefault(_key, bool_6Key);
            GDEDataManager.ResetToDefault(_key, bool_7Key);
            GDEDataManager.ResetToDefault(_key, string_1Key);
            GDEDataManager.ResetToDefault(_key, string_2Key);
            GDEDataManager.ResetToDefault(_key, string_3Key);
            GDEDataManager.ResetToDefault(_key, string_4Key);
            GDEDataManager.ResetToDefault(_key, string_list_1Key);
            // The reloaded dictionary goes to LoadFromDict, which reads each field from it and
            // then runs LoadFromSavedData, so values GDEDataManager returns for this key take
            // precedence. If Get leaves dict null, LoadFromDict falls back to LoadFromSavedData
            // alone.
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            LoadFromDict(_key, dict);
        }
        #endregion

    }
}
