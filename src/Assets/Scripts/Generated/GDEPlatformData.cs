/*
 * Holds one record of the "Platform" schema as 43 typed values (strings, ints and one float) and
 * keeps them in step with GDEDataManager under this item's key. Data arrives through LoadFromDict,
 * which copies a schema dictionary into the backing fields and then calls LoadFromSavedData to
 * refresh each field from the manager. Property setters push a changed value back through
 * GDEDataManager.SetInt, SetFloat or SetString. The Reset_ methods and ResetAll ask the manager to
 * restore defaults and then re-read the affected fields. SaveToDict flattens the current values
 * into a dictionary tagged with the schema name, and the clone methods build a new item under a
 * fresh GUID key.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GameDataEditor;
namespace GameDataEditor
{
    /// <summary>
    /// Every one of the 43 values follows the same three-part pattern: a static key string, a
    /// private backing field and a public property. The key string is the name used to read, store
    /// and reset that value, so ShallowClone, SaveToDict, LoadFromDict, LoadFromSavedData, the
    /// setter, the Reset_ method and ResetAll must all use the same key for a given field. Adding
    /// or removing a field means touching every one of those places.
    /// </summary>
    public class GDEPlatformData : IGDEData
    {
        // Default schema constructor
        public GDEPlatformData(string key): base(key)
        {
            // Registration happens inside the constructor, before any field is assigned. As a
            // result, every instance is registered with GDEDataManager under its schema name and
            // key, including the copies that ShallowClone creates with a new GUID key.
            GDEDataManager.RegisterItem(this.SchemaName(), key);
        }

        /// <summary>
        /// Returns the result of ShallowClone unchanged. Every field is an int, a float or a
        /// string, so copying the field values already gives an object whose later assignments
        /// never reach this instance. The copy still lives under its own new GUID key, not this
        /// item's key.
        /// </summary>
        public GDEPlatformData DeepClone()
        {
            GDEPlatformData tmp = this.ShallowClone();
            return tmp;
        }

        public GDEPlatformData ShallowClone()
        {
            // A fresh GUID string becomes the copy's key, so a copy never shares storage with its
            // source. Two clones of the same item also get two different keys.
            string keyVal = System.Guid.NewGuid().ToString();
            // The object initializer runs after the constructor has registered the new key, and it
            // assigns through the public properties, so each value passes the setter's
            // changed-value check. The new object's backing fields start at null, 0 or 0f. Copying
            // max_viewer = 500 therefore calls SetInt(newKey, "max_viewer", 500). A max_viewer of
            // 0 or a null name equals the starting value, so no Set call is made for it. The
            // right-hand names read this instance's getters.
            GDEPlatformData tmp = new GDEPlatformData(keyVal) {name = name, lb_name = lb_name, icon_index = icon_index, max_viewer = max_viewer, viewer_increment = viewer_increment, commission = commission, area_1 = area_1, area_2 = area_2, area_3 = area_3, condition_attention = condition_attention, condition_devastator = condition_devastator, condition_criminal = condition_criminal, star_chat_limit = star_chat_limit, star_chat1_min = star_chat1_min, star_chat1_max = star_chat1_max, star_chat2_min = star_chat2_min, star_chat2_max = star_chat2_max, star_chat3_min = star_chat3_min, star_chat3_max = star_chat3_max, reward_1_category = reward_1_category, reward_1_threshold = reward_1_threshold, reward_1_int = reward_1_int, reward_1_string = reward_1_string, reward_2_category = reward_2_category, reward_2_threshold = reward_2_threshold, reward_2_int = reward_2_int, reward_2_string = reward_2_string, reward_3_category = reward_3_category, reward_3_threshold = reward_3_threshold, reward_3_int = reward_3_int, reward_3_string = reward_3_string, reward_4_category = reward_4_category, reward_4_threshold = reward_4_threshold, reward_4_int = reward_4_int, reward_4_string = reward_4_string, reward_5_category = reward_5_category, reward_5_threshold = reward_5_threshold, reward_5_int = reward_5_int, reward_5_string = reward_5_string, reward_6_category = reward_6_category, reward_6_threshold = reward_6_threshold, reward_6_int = reward_6_int, reward_6_string = reward_6_string};
            return tmp;
        }

        /// <summary>
        /// The values come from this instance's in-memory fields, read through the getters;
        /// GDEDataManager is not asked for any of them. The result therefore reflects exactly what
        /// the object holds at the moment of the call, including any value set since the last load.
        /// </summary>
        public override System.Collections.Generic.Dictionary<string,object> SaveToDict ()
        {
            // The "_gdeSchema" entry is added first, before any field is merged. Its value is the
            // schema name that this record belongs to, and the field merges below are added
            // alongside it.
            var data = new Dictionary<string, object>() 
            {// Add the schema to the dictionary
                {"_gdeSchema", "Platform"}};// Add properties here
            // Each value is converted by ToGDEDict under the same key string that LoadFromDict
            // reads, so a dictionary built here uses the key names LoadFromDict looks up. Merge is
            // called with true for every field, and the merges run in the order the properties are
            // declared.
            data.Merge(true, name.ToGDEDict(nameKey));
            data.Merge(true, lb_name.ToGDEDict(lb_nameKey));
            data.Merge(true, icon_index.ToGDEDict(icon_indexKey));
            data.Merge(true, max_viewer.ToGDEDict(max_viewerKey));
            // viewer_increment is the only float field. It is written here through the float
            // value, and it is read back by TryGetFloat, GetFloat and Reset_viewer_increment.
            // Changing its type means changing all of those calls together.
            data.Merge(true, viewer_increment.ToGDEDict(viewer_incrementKey));
            data.Merge(true, commission.ToGDEDict(commissionKey));
            data.Merge(true, area_1.ToGDEDict(area_1Key));
            data.Merge(true, area_2.ToGDEDict(area_2Key));
            data.Merge(true, area_3.ToGDEDict(area_3Key));
            data.Merge(true, condition_attention.ToGDEDict(condition_attentionKey));
            data.Merge(true, condition_devastator.ToGDEDict(condition_devastatorKey));
            data.Merge(true, condition_criminal.ToGDEDict(condition_criminalKey));
            data.Merge(true, star_chat_limit.ToGDEDict(star_chat_limitKey));
            data.Merge(true, star_chat1_min.ToGDEDict(star_chat1_minKey));
            data.Merge(true, star_chat1_max.ToGDEDict(star_chat1_maxKey));
            data.Merge(true, star_chat2_min.ToGDEDict(star_chat2_minKey));
            data.Merge(true, star_chat2_max.ToGDEDict(star_chat2_maxKey));
            data.Merge(true, star_chat3_min.ToGDEDict(star_chat3_minKey));
            data.Merge(true, star_chat3_max.ToGDEDict(star_chat3_maxKey));
            // Each of the six reward groups contributes its four values in the same order:
            // category, threshold, int, string. The same order is used by the property
            // declarations, LoadFromDict, LoadFromSavedData and ResetAll.
            data.Merge(true, reward_1_category.ToGDEDict(reward_1_categoryKey));
            data.Merge(true, reward_1_threshold.ToGDEDict(reward_1_thresholdKey));
            data.Merge(true, reward_1_int.ToGDEDict(reward_1_intKey));
            data.Merge(true, reward_1_string.ToGDEDict(reward_1_stringKey));
            data.Merge(true, reward_2_category.ToGDEDict(reward_2_categoryKey));
            data.Merge(true, reward_2_threshold.ToGDEDict(reward_2_thresholdKey));
            data.Merge(true, reward_2_int.ToGDEDict(reward_2_intKey));
            data.Merge(true, reward_2_string.ToGDEDict(reward_2_stringKey));
            data.Merge(true, reward_3_category.ToGDEDict(reward_3_categoryKey));
            data.Merge(true, reward_3_threshold.ToGDEDict(reward_3_thresholdKey));
            data.Merge(true, reward_3_int.ToGDEDict(reward_3_intKey));
            data.Merge(true, reward_3_string.ToGDEDict(reward_3_stringKey));
            data.Merge(true, reward_4_category.ToGDEDict(reward_4_categoryKey));
            data.Merge(true, reward_4_threshold.ToGDEDict(reward_4_thresholdKey));
            data.Merge(true, reward_4_int.ToGDEDict(reward_4_intKey));
            data.Merge(true, reward_4_string.ToGDEDict(reward_4_stringKey));
            data.Merge(true, reward_5_category.ToGDEDict(reward_5_categoryKey));
            data.Merge(true, reward_5_threshold.ToGDEDict(reward_5_thresholdKey));
            data.Merge(true, reward_5_int.ToGDEDict(reward_5_intKey));
            data.Merge(true, reward_5_string.ToGDEDict(reward_5_stringKey));
            data.Merge(true, reward_6_category.ToGDEDict(reward_6_categoryKey));
            data.Merge(true, reward_6_threshold.ToGDEDict(reward_6_thresholdKey));
            data.Merge(true, reward_6_int.ToGDEDict(reward_6_intKey));
            data.Merge(true, reward_6_string.ToGDEDict(reward_6_stringKey));
            // A new dictionary is built on every call, so a caller can add to or remove entries
            // from the result without changing this object's fields.
            return data;
        }
        /// <summary>
        /// Does nothing and ignores rebuildKeyList. Every field of this type is an int, a float or
        /// a string, and none of them holds another data item that would need updating.
        /// </summary>
        public override void UpdateCustomItems(bool rebuildKeyList)
        {

        }
        
        /// <summary>
        /// Stores dataKey in _key before anything else, because LoadFromSavedData and every later
        /// property setter work against _key. The order of the two steps decides which source wins.
        /// The dictionary values are copied in first, and then each one is handed to GDEDataManager
        /// as the third argument of the matching Get call. Whatever that call returns becomes the
        /// final value of the field.
        /// </summary>
        public override void LoadFromDict (string dataKey, Dictionary <string,object> dict)
        {
            this._key = dataKey;
            // With a null dictionary the per-field reads are skipped, so the fields keep the
            // values they already held (null, 0 and 0f on a fresh instance). Those values are then
            // what LoadFromSavedData passes to GDEDataManager.
            if(dict ==  null)
            {
                this.LoadFromSavedData(dataKey);
            }
            else
            {
                // Load properties here
                dict.TryGetString(nameKey, out _name);
                // The reads go straight into the backing fields through out arguments and bypass
                // the property setters, so loading never writes a value back with SetInt or
                // SetString. C# requires a method to assign its out argument, so each of these
                // calls overwrites its backing field whether or not the dictionary holds that key.
                dict.TryGetString(lb_nameKey, out _lb_name);
                dict.TryGetInt(icon_indexKey, out _icon_index);
                dict.TryGetInt(max_viewerKey, out _max_viewer);
                // viewer_increment is read with TryGetFloat because its backing field is a float.
                // An out argument must match the field's type exactly, so the int and string
                // readers could not be used here.
                dict.TryGetFloat(viewer_incrementKey, out _viewer_increment);
                dict.TryGetInt(commissionKey, out _commission);
                dict.TryGetInt(area_1Key, out _area_1);
                dict.TryGetInt(area_2Key, out _area_2);
                dict.TryGetInt(area_3Key, out _area_3);
                dict.TryGetInt(condition_attentionKey, out _condition_attention);
                dict.TryGetInt(condition_devastatorKey, out _condition_devastator);
                dict.TryGetInt(condition_criminalKey, out _condition_criminal);
                dict.TryGetInt(star_chat_limitKey, out _star_chat_limit);
                dict.TryGetInt(star_chat1_minKey, out _star_chat1_min);
                dict.TryGetInt(star_chat1_maxKey, out _star_chat1_max);
                dict.TryGetInt(star_chat2_minKey, out _star_chat2_min);
                dict.TryGetInt(star_chat2_maxKey, out _star_chat2_max);
                dict.TryGetInt(star_chat3_minKey, out _star_chat3_min);
                dict.TryGetInt(star_chat3_maxKey, out _star_chat3_max);
                dict.TryGetInt(reward_1_categoryKey, out _reward_1_category);
                dict.TryGetInt(reward_1_thresholdKey, out _reward_1_threshold);
                dict.TryGetInt(reward_1_intKey, out _reward_1_int);
                dict.TryGetString(reward_1_stringKey, out _reward_1_string);
                dict.TryGetInt(reward_2_categoryKey, out _reward_2_category);
                dict.TryGetInt(reward_2_thresholdKey, out _reward_2_threshold);
                dict.TryGetInt(reward_2_intKey, out _reward_2_int);
                dict.TryGetString(reward_2_stringKey, out _reward_2_string);
                dict.TryGetInt(reward_3_categoryKey, out _reward_3_category);
                dict.TryGetInt(reward_3_thresholdKey, out _reward_3_threshold);
                dict.TryGetInt(reward_3_intKey, out _reward_3_int);
                dict.TryGetString(reward_3_stringKey, out _reward_3_string);
                dict.TryGetInt(reward_4_categoryKey, out _reward_4_category);
                dict.TryGetInt(reward_4_thresholdKey, out _reward_4_threshold);
                dict.TryGetInt(reward_4_intKey, out _reward_4_int);
                dict.TryGetString(reward_4_stringKey, out _reward_4_string);
                dict.TryGetInt(reward_5_categoryKey, out _reward_5_category);
                dict.TryGetInt(reward_5_thresholdKey, out _reward_5_threshold);
                dict.TryGetInt(reward_5_intKey, out _reward_5_int);
                dict.TryGetString(reward_5_stringKey, out _reward_5_string);
                dict.TryGetInt(reward_6_categoryKey, out _reward_6_category);
                dict.TryGetInt(reward_6_thresholdKey, out _reward_6_threshold);
                dict.TryGetInt(reward_6_intKey, out _reward_6_int);
                dict.TryGetString(reward_6_stringKey, out _reward_6_string);
                // LoadFromSavedData runs last, so its results replace the values just read from
                // the dictionary. If the two steps were swapped, the dictionary would overwrite
                // whatever GDEDataManager had returned for this key.
                this.LoadFromSavedData(dataKey);
            }
        }
        /// <summary>
        /// Refreshes every field from GDEDataManager under (_key, field key). Each field's current
        /// value is passed as the third argument, and the result is assigned to the backing field,
        /// so no Set call follows. LoadFromDict calls this method after filling the fields from a
        /// dictionary, and it can also be called on its own with just a key.
        /// </summary>
        public override void LoadFromSavedData (string dataKey)
        {
            // _key is assigned here as well because this method is public and may be called
            // without LoadFromDict. Every Get call below reads _key rather than dataKey.
            this._key = dataKey;
            // Load properties here
            _name = GDEDataManager.GetString(_key, nameKey, _name);
            _lb_name = GDEDataManager.GetString(_key, lb_nameKey, _lb_name);
            // GetInt is used for every int field, GetString for the string fields and GetFloat for
            // viewer_increment. Each call matches the type of the backing field it assigns, and
            // the results are not checked or clamped.
            _icon_index = GDEDataManager.GetInt(_key, icon_indexKey, _icon_index);
            _max_viewer = GDEDataManager.GetInt(_key, max_viewerKey, _max_viewer);
            _viewer_increment = GDEDataManager.GetFloat(_key, viewer_incrementKey, _viewer_increment);
            _commission = GDEDataManager.GetInt(_key, commissionKey, _commission);
            _area_1 = GDEDataManager.GetInt(_key, area_1Key, _area_1);
            _area_2 = GDEDataManager.GetInt(_key, area_2Key, _area_2);
            _area_3 = GDEDataManager.GetInt(_key, area_3Key, _area_3);
            _condition_attention = GDEDataManager.GetInt(_key, condition_attentionKey, _condition_attention);
            _condition_devastator = GDEDataManager.GetInt(_key, condition_devastatorKey, _condition_devastator);
            _condition_criminal = GDEDataManager.GetInt(_key, condition_criminalKey, _condition_criminal);
            _star_chat_limit = GDEDataManager.GetInt(_key, star_chat_limitKey, _star_chat_limit);
            _star_chat1_min = GDEDataManager.GetInt(_key, star_chat1_minKey, _star_chat1_min);
            _star_chat1_max = GDEDataManager.GetInt(_key, star_chat1_maxKey, _star_chat1_max);
            _star_chat2_min = GDEDataManager.GetInt(_key, star_chat2_minKey, _star_chat2_min);
            _star_chat2_max = GDEDataManager.GetInt(_key, star_chat2_maxKey, _star_chat2_max);
            _star_chat3_min = GDEDataManager.GetInt(_key, star_chat3_minKey, _star_chat3_min);
            _star_chat3_max = GDEDataManager.GetInt(_key, star_chat3_maxKey, _star_chat3_max);
            _reward_1_category = GDEDataManager.GetInt(_key, reward_1_categoryKey, _reward_1_category);
            _reward_1_threshold = GDEDataManager.GetInt(_key, reward_1_thresholdKey, _reward_1_threshold);
            _reward_1_int = GDEDataManager.GetInt(_key, reward_1_intKey, _reward_1_int);
            _reward_1_string = GDEDataManager.GetString(_key, reward_1_stringKey, _reward_1_string);
            _reward_2_category = GDEDataManager.GetInt(_key, reward_2_categoryKey, _reward_2_category);
            _reward_2_threshold = GDEDataManager.GetInt(_key, reward_2_thresholdKey, _reward_2_threshold);
            _reward_2_int = GDEDataManager.GetInt(_key, reward_2_intKey, _reward_2_int);
            _reward_2_string = GDEDataManager.GetString(_key, reward_2_stringKey, _reward_2_string);
            _reward_3_category = GDEDataManager.GetInt(_key, reward_3_categoryKey, _reward_3_category);
            _reward_3_threshold = GDEDataManager.GetInt(_key, reward_3_thresholdKey, _reward_3_threshold);
            _reward_3_int = GDEDataManager.GetInt(_key, reward_3_intKey, _reward_3_int);
            _reward_3_string = GDEDataManager.GetString(_key, reward_3_stringKey, _reward_3_string);
            _reward_4_category = GDEDataManager.GetInt(_key, reward_4_categoryKey, _reward_4_category);
            _reward_4_threshold = GDEDataManager.GetInt(_key, reward_4_thresholdKey, _reward_4_threshold);
            _reward_4_int = GDEDataManager.GetInt(_key, reward_4_intKey, _reward_4_int);
            _reward_4_string = GDEDataManager.GetString(_key, reward_4_stringKey, _reward_4_string);
            _reward_5_category = GDEDataManager.GetInt(_key, reward_5_categoryKey, _reward_5_category);
            _reward_5_threshold = GDEDataManager.GetInt(_key, reward_5_thresholdKey, _reward_5_threshold);
            _reward_5_int = GDEDataManager.GetInt(_key, reward_5_intKey, _reward_5_int);
            _reward_5_string = GDEDataManager.GetString(_key, reward_5_stringKey, _reward_5_string);
            _reward_6_category = GDEDataManager.GetInt(_key, reward_6_categoryKey, _reward_6_category);
            _reward_6_threshold = GDEDataManager.GetInt(_key, reward_6_thresholdKey, _reward_6_threshold);
            _reward_6_int = GDEDataManager.GetInt(_key, reward_6_intKey, _reward_6_int);
            _reward_6_string = GDEDataManager.GetString(_key, reward_6_stringKey, _reward_6_string);
        }
        /// <summary>
        /// The static key strings are shared by all instances. Renaming one changes the name under
        /// which every code path in this class reads, stores and resets that value. Values already
        /// held in GDEDataManager under the old name would no longer be found by this class.
        /// </summary>
        private static string nameKey   = "name";
        private string _name;
        /// <summary>
        /// The setter writes to GDEDataManager only when the new value differs from the backing
        /// field. For strings, != compares contents, so assigning an equal but separate string
        /// makes no SetString call. Assigning null when the field holds text does make a call, and
        /// null is passed to SetString.
        /// </summary>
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
        private static string lb_nameKey   = "lb_name";
        private string _lb_name;
        public  string lb_name
        {
            get
            {
                return _lb_name;
            }
            set
            {
                if( _lb_name != value )
                {
                    _lb_name = value;
                    GDEDataManager.SetString(_key, lb_nameKey, _lb_name);
                }
            }
        }
        private static string icon_indexKey   = "icon_index";
        private int _icon_index;
        /// <summary>
        /// Like every setter in this class, it writes under whatever _key holds at the time of the
        /// call. After LoadFromDict or LoadFromSavedData switches _key, later assignments go to the
        /// new key.
        /// </summary>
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
        private static string max_viewerKey   = "max_viewer";
        private int _max_viewer;
        /// <summary>
        /// The check skips writes that would change nothing. For example, assigning 100 while the
        /// field already holds 100 returns without calling SetInt, but assigning 101 updates the
        /// field and then calls SetInt with 101.
        /// </summary>
        public  int max_viewer
        {
            get
            {
                return _max_viewer;
            }
            set
            {
                if( _max_viewer != value )
                {
                    _max_viewer = value;
                    GDEDataManager.SetInt(_key, max_viewerKey, _max_viewer);
                }
            }
        }
        private static string viewer_incrementKey   = "viewer_increment";
        private float _viewer_increment;
        /// <summary>
        /// The change check compares floats exactly. One edge case follows from this: float.NaN
        /// never equals itself, so assigning NaN while the field already holds NaN still passes the
        /// check and calls SetFloat again.
        /// </summary>
        public  float viewer_increment
        {
            get
            {
                return _viewer_increment;
            }
            set
            {
                if( _viewer_increment != value )
                {
                    _viewer_increment = value;
                    GDEDataManager.SetFloat(_key, viewer_incrementKey, _viewer_increment);
                }
            }
        }
        private static string commissionKey   = "commission";
        private int _commission;
        public  int commission
        {
            get
            {
                return _commission;
            }
            set
            {
                if( _commission != value )
                {
                    _commission = value;
                    GDEDataManager.SetInt(_key, commissionKey, _commission);
                }
            }
        }
        /// <summary>
        /// area_1, area_2 and area_3 are three independent ints, each with its own key. Nothing in
        /// this class relates their values to one another, and each one is stored and reset
        /// separately.
        /// </summary>
        private static string area_1Key   = "area_1";
        private int _area_1;
        public  int area_1
        {
            get
            {
                return _area_1;
            }
            set
            {
                if( _area_1 != value )
                {
                    _area_1 = value;
                    GDEDataManager.SetInt(_key, area_1Key, _area_1);
                }
            }
        }
        private static string area_2Key   = "area_2";
        private int _area_2;
        public  int area_2
        {
            get
            {
                return _area_2;
            }
            set
            {
                if( _area_2 != value )
                {
                    _area_2 = value;
                    GDEDataManager.SetInt(_key, area_2Key, _area_2);
                }
            }
        }
        private static string area_3Key   = "area_3";
        private int _area_3;
        public  int area_3
        {
            get
            {
                return _area_3;
            }
            set
            {
                if( _area_3 != value )
                {
                    _area_3 = value;
                    GDEDataManager.SetInt(_key, area_3Key, _area_3);
                }
            }
        }
        /// <summary>
        /// The three condition_ values are plain ints. Their setters accept any int, including
        /// negative numbers and zero, and store it as given.
        /// </summary>
        private static string condition_attentionKey   = "condition_attention";
        private int _condition_attention;
        public  int condition_attention
        {
            get
            {
                return _condition_attention;
            }
            set
            {
                if( _condition_attention != value )
                {
                    _condition_attention = value;
                    GDEDataManager.SetInt(_key, condition_attentionKey, _condition_attention);
                }
            }
        }
        private static string condition_devastatorKey   = "condition_devastator";
        private int _condition_devastator;
        public  int condition_devastator
        {
            get
            {
                return _condition_devastator;
            }
            set
            {
                if( _condition_devastator != value )
                {
                    _condition_devastator = value;
                    GDEDataManager.SetInt(_key, condition_devastatorKey, _condition_devastator);
                }
            }
        }
        private static string condition_criminalKey   = "condition_criminal";
        private int _condition_criminal;
        public  int condition_criminal
        {
            get
            {
                return _condition_criminal;
            }
            set
            {
                if( _condition_criminal != value )
                {
                    _condition_criminal = value;
                    GDEDataManager.SetInt(_key, condition_criminalKey, _condition_criminal);
                }
            }
        }
        /// <summary>
        /// star_chat_limit is stored separately from the three min/max pairs that follow. None of
        /// these setters compares one value with another.
        /// </summary>
        private static string star_chat_limitKey   = "star_chat_limit";
        private int _star_chat_limit;
        public  int star_chat_limit
        {
            get
            {
                return _star_chat_limit;
            }
            set
            {
                if( _star_chat_limit != value )
                {
                    _star_chat_limit = value;
                    GDEDataManager.SetInt(_key, star_chat_limitKey, _star_chat_limit);
                }
            }
        }
        /// <summary>
        /// Each star_chat min/max pair is kept under two separate keys, and no ordering between a
        /// pair's values is enforced. For example, setting star_chat1_min to 10 and star_chat1_max
        /// to 5 stores both values exactly as given.
        /// </summary>
        private static string star_chat1_minKey   = "star_chat1_min";
        private int _star_chat1_min;
        public  int star_chat1_min
        {
            get
            {
                return _star_chat1_min;
            }
            set
            {
                if( _star_chat1_min != value )
                {
                    _star_chat1_min = value;
                    GDEDataManager.SetInt(_key, star_chat1_minKey, _star_chat1_min);
                }
            }
        }
        private static string star_chat1_maxKey   = "star_chat1_max";
        private int _star_chat1_max;
        public  int star_chat1_max
        {
            get
            {
                return _star_chat1_max;
            }
            set
            {
                if( _star_chat1_max != value )
                {
                    _star_chat1_max = value;
                    GDEDataManager.SetInt(_key, star_chat1_maxKey, _star_chat1_max);
                }
            }
        }
        private static string star_chat2_minKey   = "star_chat2_min";
        private int _star_chat2_min;
        public  int star_chat2_min
        {
            get
            {
                return _star_chat2_min;
            }
            set
            {
                if( _star_chat2_min != value )
                {
                    _star_chat2_min = value;
                    GDEDataManager.SetInt(_key, star_chat2_minKey, _star_chat2_min);
                }
            }
        }
        private static string star_chat2_maxKey   = "star_chat2_max";
        private int _star_chat2_max;
        public  int star_chat2_max
        {
            get
            {
                return _star_chat2_max;
            }
            set
            {
                if( _star_chat2_max != value )
                {
                    _star_chat2_max = value;
                    GDEDataManager.SetInt(_key, star_chat2_maxKey, _star_chat2_max);
                }
            }
        }
        private static string star_chat3_minKey   = "star_chat3_min";
        private int _star_chat3_min;
        public  int star_chat3_min
        {
            get
            {
                return _star_chat3_min;
            }
            set
            {
                if( _star_chat3_min != value )
                {
                    _star_chat3_min = value;
                    GDEDataManager.SetInt(_key, star_chat3_minKey, _star_chat3_min);
                }
            }
        }
        private static string star_chat3_maxKey   = "star_chat3_max";
        private int _star_chat3_max;
        public  int star_chat3_max
        {
            get
            {
                return _star_chat3_max;
            }
            set
            {
                if( _star_chat3_max != value )
                {
                    _star_chat3_max = value;
                    GDEDataManager.SetInt(_key, star_chat3_maxKey, _star_chat3_max);
                }
            }
        }
        /// <summary>
        /// Each of the six reward groups is four independent properties: category, threshold and
        /// int are ints, and string is a string. They are stored and reset one key at a time, so a
        /// group can end up with some values changed and others left as they were.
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
                if( _reward_1_category != value )
                {
                    _reward_1_category = value;
                    GDEDataManager.SetInt(_key, reward_1_categoryKey, _reward_1_category);
                }
            }
        }
        private static string reward_1_thresholdKey   = "reward_1_threshold";
        private int _reward_1_threshold;
        public  int reward_1_threshold
        {
            get
            {
                return _reward_1_threshold;
            }
            set
            {
                if( _reward_1_threshold != value )
                {
                    _reward_1_threshold = value;
                    GDEDataManager.SetInt(_key, reward_1_thresholdKey, _reward_1_threshold);
                }
            }
        }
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
        /// This is the first string field in the reward groups. Its setter follows the same content
        /// comparison as name, so re-assigning equal text makes no SetString call.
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
        private static string reward_2_thresholdKey   = "reward_2_threshold";
        private int _reward_2_threshold;
        public  int reward_2_threshold
        {
            get
            {
                return _reward_2_threshold;
            }
            set
            {
                if( _reward_2_threshold != value )
                {
                    _reward_2_threshold = value;
                    GDEDataManager.SetInt(_key, reward_2_thresholdKey, _reward_2_threshold);
                }
            }
        }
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
        private static string reward_3_thresholdKey   = "reward_3_threshold";
        private int _reward_3_threshold;
        public  int reward_3_threshold
        {
            get
            {
                return _reward_3_threshold;
            }
            set
            {
                if( _reward_3_threshold != value )
                {
                    _reward_3_threshold = value;
                    GDEDataManager.SetInt(_key, reward_3_thresholdKey, _reward_3_threshold);
                }
            }
        }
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
        private static string reward_4_categoryKey   = "reward_4_category";
        private int _reward_4_category;
        public  int reward_4_category
        {
            get
            {
                return _reward_4_category;
            }
            set
            {
                if( _reward_4_category != value )
                {
                    _reward_4_category = value;
                    GDEDataManager.SetInt(_key, reward_4_categoryKey, _reward_4_category);
                }
            }
        }
        private static string reward_4_thresholdKey   = "reward_4_threshold";
        private int _reward_4_threshold;
        public  int reward_4_threshold
        {
            get
            {
                return _reward_4_threshold;
            }
            set
            {
                if( _reward_4_threshold != value )
                {
                    _reward_4_threshold = value;
                    GDEDataManager.SetInt(_key, reward_4_thresholdKey, _reward_4_threshold);
                }
            }
        }
        private static string reward_4_intKey   = "reward_4_int";
        private int _reward_4_int;
        public  int reward_4_int
        {
            get
            {
                return _reward_4_int;
            }
            set
            {
                if( _reward_4_int != value )
                {
                    _reward_4_int = value;
                    GDEDataManager.SetInt(_key, reward_4_intKey, _reward_4_int);
                }
            }
        }
        private static string reward_4_stringKey   = "reward_4_string";
        private string _reward_4_string;
        public  string reward_4_string
        {
            get
            {
                return _reward_4_string;
            }
            set
            {
                if( _reward_4_string != value )
                {
                    _reward_4_string = value;
                    GDEDataManager.SetString(_key, reward_4_stringKey, _reward_4_string);
                }
            }
        }
        private static string reward_5_categoryKey   = "reward_5_category";
        private int _reward_5_category;
        public  int reward_5_category
        {
            get
            {
                return _reward_5_category;
            }
            set
            {
                if( _reward_5_category != value )
                {
                    _reward_5_category = value;
                    GDEDataManager.SetInt(_key, reward_5_categoryKey, _reward_5_category);
                }
            }
        }
        private static string reward_5_thresholdKey   = "reward_5_threshold";
        private int _reward_5_threshold;
        public  int reward_5_threshold
        {
            get
            {
                return _reward_5_threshold;
            }
            set
            {
                if( _reward_5_threshold != value )
                {
                    _reward_5_threshold = value;
                    GDEDataManager.SetInt(_key, reward_5_thresholdKey, _reward_5_threshold);
                }
            }
        }
        private static string reward_5_intKey   = "reward_5_int";
        private int _reward_5_int;
        public  int reward_5_int
        {
            get
            {
                return _reward_5_int;
            }
            set
            {
                if( _reward_5_int != value )
                {
                    _reward_5_int = value;
                    GDEDataManager.SetInt(_key, reward_5_intKey, _reward_5_int);
                }
            }
        }
        private static string reward_5_stringKey   = "reward_5_string";
        private string _reward_5_string;
        public  string reward_5_string
        {
            get
            {
                return _reward_5_string;
            }
            set
            {
                if( _reward_5_string != value )
                {
                    _reward_5_string = value;
                    GDEDataManager.SetString(_key, reward_5_stringKey, _reward_5_string);
                }
            }
        }
        /// <summary>
        /// reward_6 is the last group. A seventh group would need its own keys, fields and
        /// properties, plus matching lines in ShallowClone, SaveToDict, LoadFromDict,
        /// LoadFromSavedData, new Reset_ methods and ResetAll.
        /// </summary>
        private static string reward_6_categoryKey   = "reward_6_category";
        private int _reward_6_category;
        public  int reward_6_category
        {
            get
            {
                return _reward_6_category;
            }
            set
            {
                if( _reward_6_category != value )
                {
                    _reward_6_category = value;
                    GDEDataManager.SetInt(_key, reward_6_categoryKey, _reward_6_category);
                }
            }
        }
        private static string reward_6_thresholdKey   = "reward_6_threshold";
        private int _reward_6_threshold;
        public  int reward_6_threshold
        {
            get
            {
                return _reward_6_threshold;
            }
            set
            {
                if( _reward_6_threshold != value )
                {
                    _reward_6_threshold = value;
                    GDEDataManager.SetInt(_key, reward_6_thresholdKey, _reward_6_threshold);
                }
            }
        }
        private static string reward_6_intKey   = "reward_6_int";
        private int _reward_6_int;
        public  int reward_6_int
        {
            get
            {
                return _reward_6_int;
            }
            set
            {
                if( _reward_6_int != value )
                {
                    _reward_6_int = value;
                    GDEDataManager.SetInt(_key, reward_6_intKey, _reward_6_int);
                }
            }
        }
        private static string reward_6_stringKey   = "reward_6_string";
        private string _reward_6_string;
        public  string reward_6_string
        {
            get
            {
                return _reward_6_string;
            }
            set
            {
                if( _reward_6_string != value )
                {
                    _reward_6_string = value;
                    GDEDataManager.SetString(_key, reward_6_stringKey, _reward_6_string);
                }
            }
        }

        #region Data Member Resets
        /// <summary>
        /// Resets one field in two steps. First ResetToDefault acts on the stored value for (_key,
        /// nameKey). Then the field is re-read from the dictionary that GDEDataManager.Get returns
        /// for _key. The re-read goes into the backing field rather than the property, so no
        /// SetString call writes the value back to the manager.
        /// </summary>
        public void Reset_name()
        {
            // ResetToDefault must run before the read. In the other order, the field would be
            // loaded with the value that was about to be reset.
            GDEDataManager.ResetToDefault(_key, nameKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            // Only nameKey is read from the dictionary, so every other field of this instance
            // keeps its current value.
            dict.TryGetString(nameKey, out _name);
        }
        public void Reset_lb_name()
        {
            GDEDataManager.ResetToDefault(_key, lb_nameKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(lb_nameKey, out _lb_name);
        }
        /// <summary>
        /// Follows the same steps as Reset_name but uses the int reader. Every per-field reset
        /// below has this shape and differs only in the key, the backing field and the TryGet
        /// method used.
        /// </summary>
        public void Reset_icon_index()
        {
            GDEDataManager.ResetToDefault(_key, icon_indexKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(icon_indexKey, out _icon_index);
        }
        public void Reset_max_viewer()
        {
            GDEDataManager.ResetToDefault(_key, max_viewerKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(max_viewerKey, out _max_viewer);
        }
        /// <summary>
        /// Uses TryGetFloat because the out argument is the float backing field, and only the float
        /// reader fits that field's type.
        /// </summary>
        public void Reset_viewer_increment()
        {
            GDEDataManager.ResetToDefault(_key, viewer_incrementKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetFloat(viewer_incrementKey, out _viewer_increment);
        }
        public void Reset_commission()
        {
            GDEDataManager.ResetToDefault(_key, commissionKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(commissionKey, out _commission);
        }
        public void Reset_area_1()
        {
            GDEDataManager.ResetToDefault(_key, area_1Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(area_1Key, out _area_1);
        }
        public void Reset_area_2()
        {
            GDEDataManager.ResetToDefault(_key, area_2Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(area_2Key, out _area_2);
        }
        public void Reset_area_3()
        {
            GDEDataManager.ResetToDefault(_key, area_3Key);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(area_3Key, out _area_3);
        }
        public void Reset_condition_attention()
        {
            GDEDataManager.ResetToDefault(_key, condition_attentionKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(condition_attentionKey, out _condition_attention);
        }
        public void Reset_condition_devastator()
        {
            GDEDataManager.ResetToDefault(_key, condition_devastatorKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(condition_devastatorKey, out _condition_devastator);
        }
        public void Reset_condition_criminal()
        {
            GDEDataManager.ResetToDefault(_key, condition_criminalKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(condition_criminalKey, out _condition_criminal);
        }
        /// <summary>
        /// As in the other resets, only this one key is reset and re-read. Resetting
        /// star_chat_limit leaves the star_chat min/max values untouched, and each of those has its
        /// own reset method below.
        /// </summary>
        public void Reset_star_chat_limit()
        {
            GDEDataManager.ResetToDefault(_key, star_chat_limitKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(star_chat_limitKey, out _star_chat_limit);
        }
        public void Reset_star_chat1_min()
        {
            GDEDataManager.ResetToDefault(_key, star_chat1_minKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(star_chat1_minKey, out _star_chat1_min);
        }
        public void Reset_star_chat1_max()
        {
            GDEDataManager.ResetToDefault(_key, star_chat1_maxKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(star_chat1_maxKey, out _star_chat1_max);
        }
        public void Reset_star_chat2_min()
        {
            GDEDataManager.ResetToDefault(_key, star_chat2_minKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(star_chat2_minKey, out _star_chat2_min);
        }
        public void Reset_star_chat2_max()
        {
            GDEDataManager.ResetToDefault(_key, star_chat2_maxKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(star_chat2_maxKey, out _star_chat2_max);
        }
        public void Reset_star_chat3_min()
        {
            GDEDataManager.ResetToDefault(_key, star_chat3_minKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(star_chat3_minKey, out _star_chat3_min);
        }
        public void Reset_star_chat3_max()
        {
            GDEDataManager.ResetToDefault(_key, star_chat3_maxKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(star_chat3_maxKey, out _star_chat3_max);
        }
        /// <summary>
        /// The reward resets work one value at a time. Restoring a whole group, such as reward_1,
        /// takes four calls: category, threshold, int and string.
        /// </summary>
        public void Reset_reward_1_category()
        {
            GDEDataManager.ResetToDefault(_key, reward_1_categoryKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(reward_1_categoryKey, out _reward_1_category);
        }
        public void Reset_reward_1_threshold()
        {
            GDEDataManager.ResetToDefault(_key, reward_1_thresholdKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(reward_1_thresholdKey, out _reward_1_threshold);
        }
        public void Reset_reward_1_int()
        {
            GDEDataManager.ResetToDefault(_key, reward_1_intKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(reward_1_intKey, out _reward_1_int);
        }
        /// <summary>
        /// The string resets use TryGetString. As in Reset_name, the value lands in the backing
        /// field without passing through the setter's comparison.
        /// </summary>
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
        public void Reset_reward_2_threshold()
        {
            GDEDataManager.ResetToDefault(_key, reward_2_thresholdKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(reward_2_thresholdKey, out _reward_2_threshold);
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
        public void Reset_reward_3_threshold()
        {
            GDEDataManager.ResetToDefault(_key, reward_3_thresholdKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(reward_3_thresholdKey, out _reward_3_threshold);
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
        public void Reset_reward_4_category()
        {
            GDEDataManager.ResetToDefault(_key, reward_4_categoryKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(reward_4_categoryKey, out _reward_4_category);
        }
        public void Reset_reward_4_threshold()
        {
            GDEDataManager.ResetToDefault(_key, reward_4_thresholdKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(reward_4_thresholdKey, out _reward_4_threshold);
        }
        public void Reset_reward_4_int()
        {
            GDEDataManager.ResetToDefault(_key, reward_4_intKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(reward_4_intKey, out _reward_4_int);
        }
        public void Reset_reward_4_string()
        {
            GDEDataManager.ResetToDefault(_key, reward_4_stringKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(reward_4_stringKey, out _reward_4_string);
        }
        public void Reset_reward_5_category()
        {
            GDEDataManager.ResetToDefault(_key, reward_5_categoryKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(reward_5_categoryKey, out _reward_5_category);
        }
        public void Reset_reward_5_threshold()
        {
            GDEDataManager.ResetToDefault(_key, reward_5_thresholdKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(reward_5_thresholdKey, out _reward_5_threshold);
        }
        public void Reset_reward_5_int()
        {
            GDEDataManager.ResetToDefault(_key, reward_5_intKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(reward_5_intKey, out _reward_5_int);
        }
        public void Reset_reward_5_string()
        {
            GDEDataManager.ResetToDefault(_key, reward_5_stringKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(reward_5_stringKey, out _reward_5_string);
        }
        public void Reset_reward_6_category()
        {
            GDEDataManager.ResetToDefault(_key, reward_6_categoryKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(reward_6_categoryKey, out _reward_6_category);
        }
        public void Reset_reward_6_threshold()
        {
            GDEDataManager.ResetToDefault(_key, reward_6_thresholdKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(reward_6_thresholdKey, out _reward_6_threshold);
        }
        public void Reset_reward_6_int()
        {
            GDEDataManager.ResetToDefault(_key, reward_6_intKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(reward_6_intKey, out _reward_6_int);
        }
        /// <summary>
        /// This is the last per-field reset. ResetAll below covers the same 43 keys in one call.
        /// </summary>
        public void Reset_reward_6_string()
        {
            GDEDataManager.ResetToDefault(_key, reward_6_stringKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(reward_6_stringKey, out _reward_6_string);
        }
        /// <summary>
        /// Resets all 43 keys first and only then reloads, so the reload sees every field after its
        /// reset. Unlike the single-field resets, it reloads through LoadFromDict, which reads the
        /// dictionary and then also runs LoadFromSavedData.
        /// </summary>
        public void ResetAll()
        {
            GDEDataManager.ResetToDefault(_key, nameKey);
            GDEDataManager.ResetToDefault(_key, lb_nameKey);
            GDEDataManager.ResetToDefault(_key, icon_indexKey);
            GDEDataManager.ResetToDefault(_key, max_viewerKey);
            GDEDataManager.ResetToDefault(_key, viewer_incrementKey);
            GDEDataManager.ResetToDefault(_key, commissionKey);
            GDEDataManager.ResetToDefault(_key, area_1Key);
            GDEDataManager.ResetToDefault(_key, area_2Key);
            GDEDataManager.ResetToDefault(_key, area_3Key);
            GDEDataManager.ResetToDefault(_key, condition_attentionKey);
            GDEDataManager.ResetToDefault(_key, condition_devastatorKey);
            GDEDataManager.ResetToDefault(_key, condition_criminalKey);
            GDEDataManager.ResetToDefault(_key, star_chat_limitKey);
            GDEDataManager.ResetToDefault(_key, star_chat1_minKey);
            GDEDataManager.ResetToDefault(_key, star_chat1_maxKey);
            GDEDataManager.ResetToDefault(_key, star_chat2_minKey);
            GDEDataManager.ResetToDefault(_key, star_chat2_maxKey);
            GDEDataManager.ResetToDefault(_key, star_chat3_minKey);
            GDEDataManager.ResetToDefault(_key, star_chat3_maxKey);
            GDEDataManager.ResetToDefault(_key, reward_1_categoryKey);
            GDEDataManager.ResetToDefault(_key, reward_1_thresholdKey);
            GDEDataManager.ResetToDefault(_key, reward_1_intKey);
            GDEDataManager.ResetToDefault(_key, reward_1_stringKey);
            GDEDataManager.ResetToDefault(_key, reward_2_categoryKey);
            GDEDataManager.ResetToDefault(_key, reward_2_thresholdKey);
            GDEDataManager.ResetToDefault(_key, reward_2_intKey);
            GDEDataManager.ResetToDefault(_key, reward_2_stringKey);
            GDEDataManager.ResetToDefault(_key, reward_3_categoryKey);
            GDEDataManager.ResetToDefault(_key, reward_3_thresholdKey);
            GDEDataManager.ResetToDefault(_key, reward_3_intKey);
            GDEDataManager.ResetToDefault(_key, reward_3_stringKey);
            GDEDataManager.ResetToDefault(_key, reward_4_categoryKey);
            GDEDataManager.ResetToDefault(_key, reward_4_thresholdKey);
            GDEDataManager.ResetToDefault(_key, reward_4_intKey);
            GDEDataManager.ResetToDefault(_key, reward_4_stringKey);
            GDEDataManager.ResetToDefault(_key, reward_5_categoryKey);
            GDEDataManager.ResetToDefault(_key, reward_5_thresholdKey);
            GDEDataManager.ResetToDefault(_key, reward_5_intKey);
            GDEDataManager.ResetToDefault(_key, reward_5_stringKey);
            GDEDataManager.ResetToDefault(_key, reward_6_categoryKey);
            GDEDataManager.ResetToDefault(_key, reward_6_thresholdKey);
            GDEDataManager.ResetToDefault(_key, reward_6_intKey);
            GDEDataManager.ResetToDefault(_key, reward_6_stringKey);
            // If GDEDataManager.Get leaves dict null, LoadFromDict skips the dictionary reads and
            // calls only LoadFromSavedData. In that case the fields keep their pre-reset values as
            // the third arguments of the Get calls.
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            // Passing this._key keeps the instance on its own key, since LoadFromDict assigns its
            // dataKey argument back to _key before loading.
            LoadFromDict(this._key, dict);
        }
        #endregion
        
    }
}
