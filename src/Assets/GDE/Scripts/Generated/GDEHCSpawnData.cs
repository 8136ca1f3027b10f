/*
 * Holds one HCSpawn record of twenty-two integer values and keeps it in step with GDEDataManager
 * under the record's key. Each property setter stores a changed value in its field and passes it
 * on with GDEDataManager.SetInt, so reads come from the field while changes go out at once.
 * LoadFromDict fills the fields from a supplied dictionary and then calls LoadFromSavedData, which
 * passes each current field as the third argument to GDEDataManager.GetInt and stores the result.
 * SaveToDict builds a dictionary tagged with the schema name, the Reset methods have the manager
 * restore defaults and then re-read the affected fields, and ShallowClone copies every value into
 * a new record under a fresh Guid key.
 */
namespace GameDataEditor
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Every field follows the same pattern: a private int, a static key string, a property, a line
    /// each in SaveToDict, LoadFromDict and LoadFromSavedData, an assignment in ShallowClone, a
    /// Reset method and a ResetToDefault call in ResetAll. Adding or removing a field means
    /// touching all of these.
    /// </summary>
    public class GDEHCSpawnData : IGDEData
    {
        //Fields
		private int _ground_max;
		private int _air_max;
		/// <summary>
		/// These twenty fields take the same form as ground_max and air_max; no method in this
		/// class reads them as a group or relates them to the two maximums, so each is stored,
		/// loaded and reset on its own.
		/// </summary>
		private int _gc1;
		private int _gc2;
		private int _gc3;
		private int _gc4;
		private int _gc5;
		private int _gb1;
		private int _gb2;
		private int _gb3;
		private int _gb4;
		private int _gb5;
		private int _ac1;
		private int _ac2;
		private int _ac3;
		private int _ac4;
		private int _ac5;
		private int _as1;
		private int _as2;
		private int _as3;
		private int _as4;
		private int _as5;

        /// <summary>
        /// The key goes to the base constructor and is then registered with GDEDataManager under
        /// SchemaName(). ShallowClone relies on this running before its object initializer calls
        /// the setters. The fields are not loaded here, so they stay at zero until LoadFromDict or
        /// LoadFromSavedData runs.
        /// </summary>
        public GDEHCSpawnData(string key) 
            : base(key)
             
        {
            GDEDataManager.RegisterItem(this.SchemaName(), key);                
        }

        //GDE Data access/marshalling code
        private static string ground_maxKey = "ground_max";
		/// <summary>
		/// Each string names its field both in the dictionaries built and read here and in every
		/// GDEDataManager call. The setters, SaveToDict, LoadFromDict, LoadFromSavedData and the
		/// Reset methods all depend on it, so renaming one changes which stored entry the field
		/// maps to.
		/// </summary>
		private static string air_maxKey = "air_max";
		private static string gc1Key = "gc1";
		private static string gc2Key = "gc2";
		private static string gc3Key = "gc3";
		private static string gc4Key = "gc4";
		private static string gc5Key = "gc5";
		private static string gb1Key = "gb1";
		private static string gb2Key = "gb2";
		private static string gb3Key = "gb3";
		private static string gb4Key = "gb4";
		private static string gb5Key = "gb5";
		private static string ac1Key = "ac1";
		private static string ac2Key = "ac2";
		private static string ac3Key = "ac3";
		private static string ac4Key = "ac4";
		private static string ac5Key = "ac5";
		private static string as1Key = "as1";
		private static string as2Key = "as2";
		private static string as3Key = "as3";
		private static string as4Key = "as4";
		private static string as5Key = "as5";

		/// <summary>
		/// The getter returns the cached field with no manager call; only the setter reaches
		/// GDEDataManager.
		/// </summary>
		public int ground_max
        {
            get
            {                
                return _ground_max;
            }
            set
            {
                // The inequality check skips the manager when nothing changes. With ground_max at
                // 5, assigning 5 does nothing, while assigning 7 stores 7 and passes 7 to
                // GDEDataManager.SetInt under _key and ground_maxKey.
                if( _ground_max != value )
                {
                    // The field is updated before SetInt, so the value passed on is the new one
                    // and the getter returns it right away.
                    _ground_max = value;                    
                    GDEDataManager.SetInt( _key, ground_maxKey, _ground_max);                   
                }
            }
        }
		/// <summary>
		/// air_max and every property after it repeat the ground_max pattern: the getter returns
		/// the field, and the setter calls SetInt only when the value differs.
		/// </summary>
		public int air_max
        {
            get
            {                
                return _air_max;
            }
            set
            {
                if( _air_max != value )
                {
                    _air_max = value;                    
                    GDEDataManager.SetInt( _key, air_maxKey, _air_max);                   
                }
            }
        }
		public int gc1
        {
            get
            {                
                return _gc1;
            }
            set
            {
                if( _gc1 != value )
                {
                    _gc1 = value;                    
                    GDEDataManager.SetInt( _key, gc1Key, _gc1);                   
                }
            }
        }
		public int gc2
        {
            get
            {                
                return _gc2;
            }
            set
            {
                if( _gc2 != value )
                {
                    _gc2 = value;                    
                    GDEDataManager.SetInt( _key, gc2Key, _gc2);                   
                }
            }
        }
		public int gc3
        {
            get
            {                
                return _gc3;
            }
            set
            {
                if( _gc3 != value )
                {
                    _gc3 = value;                    
                    GDEDataManager.SetInt( _key, gc3Key, _gc3);                   
                }
            }
        }
		public int gc4
        {
            get
            {                
                return _gc4;
            }
            set
            {
                if( _gc4 != value )
                {
                    _gc4 = value;                    
                    GDEDataManager.SetInt( _key, gc4Key, _gc4);                   
                }
            }
        }
		public int gc5
        {
            get
            {                
                return _gc5;
            }
            set
            {
                if( _gc5 != value )
                {
                    _gc5 = value;                    
                    GDEDataManager.SetInt( _key, gc5Key, _gc5);                   
                }
            }
        }
		/// <summary>
		/// The gb, ac and as groups below keep the same form. Each setter must pair its field with
		/// its own key string, since SetInt, GetInt and the dictionary lookups all go by that
		/// string.
		/// </summary>
		public int gb1
        {
            get
            {                
                return _gb1;
            }
            set
            {
                if( _gb1 != value )
                {
                    _gb1 = value;                    
                    GDEDataManager.SetInt( _key, gb1Key, _gb1);                   
                }
            }
        }
		public int gb2
        {
            get
            {                
                return _gb2;
            }
            set
            {
                if( _gb2 != value )
                {
                    _gb2 = value;                    
                    GDEDataManager.SetInt( _key, gb2Key, _gb2);                   
                }
            }
        }
		public int gb3
        {
            get
            {                
                return _gb3;
            }
            set
            {
                if( _gb3 != value )
                {
                    _gb3 = value;                    
                    GDEDataManager.SetInt( _key, gb3Key, _gb3);                   
                }
            }
        }
		public int gb4
        {
            get
            {                
                return _gb4;
            }
            set
            {
                if( _gb4 != value )
                {
                    _gb4 = value;                    
                    GDEDataManager.SetInt( _key, gb4Key, _gb4);                   
                }
            }
        }
		public int gb5
        {
            get
            {                
                return _gb5;
            }
            set
            {
                if( _gb5 != value )
                {
                    _gb5 = value;                    
                    GDEDataManager.SetInt( _key, gb5Key, _gb5);                   
                }
            }
        }
		public int ac1
        {
            get
            {                
                return _ac1;
            }
            set
            {
                if( _ac1 != value )
                {
                    _ac1 = value;                    
                    GDEDataManager.SetInt( _key, ac1Key, _ac1);                   
                }
            }
        }
		public int ac2
        {
            get
            {                
                return _ac2;
            }
            set
            {
                if( _ac2 != value )
                {
                    _ac2 = value;                    
                    GDEDataManager.SetInt( _key, ac2Key, _ac2);                   
                }
            }
        }
		public int ac3
        {
            get
            {                
                return _ac3;
            }
            set
            {
                if( _ac3 != value )
                {
                    _ac3 = value;                    
                    GDEDataManager.SetInt( _key, ac3Key, _ac3);                   
                }
            }
        }
		public int ac4
        {
            get
            {                
                return _ac4;
            }
            set
            {
                if( _ac4 != value )
                {
                    _ac4 = value;                    
                    GDEDataManager.SetInt( _key, ac4Key, _ac4);                   
                }
            }
        }
		public int ac5
        {
            get
            {                
                return _ac5;
            }
            set
            {
                if( _ac5 != value )
                {
                    _ac5 = value;                    
                    GDEDataManager.SetInt( _key, ac5Key, _ac5);                   
                }
            }
        }
		public int as1
        {
            get
            {                
                return _as1;
            }
            set
            {
                if( _as1 != value )
                {
                    _as1 = value;                    
                    GDEDataManager.SetInt( _key, as1Key, _as1);                   
                }
            }
        }
		public int as2
        {
            get
            {                
                return _as2;
            }
            set
            {
                if( _as2 != value )
                {
                    _as2 = value;                    
                    GDEDataManager.SetInt( _key, as2Key, _as2);                   
                }
            }
        }
		public int as3
        {
            get
            {                
                return _as3;
            }
            set
            {
                if( _as3 != value )
                {
                    _as3 = value;                    
                    GDEDataManager.SetInt( _key, as3Key, _as3);                   
                }
            }
        }
		public int as4
        {
            get
            {                
                return _as4;
            }
            set
            {
                if( _as4 != value )
                {
                    _as4 = value;                    
                    GDEDataManager.SetInt( _key, as4Key, _as4);                   
                }
            }
        }
		public int as5
        {
            get
            {                
                return _as5;
            }
            set
            {
                if( _as5 != value )
                {
                    _as5 = value;                    
                    GDEDataManager.SetInt( _key, as5Key, _as5);                   
                }
            }
        }

        /// <summary>
        /// Builds a fresh dictionary on each call. It first adds the schema name under
        /// "_gdeSchema", then merges one ToGDEDict result per field in field order. Values are read
        /// through the getters, so they are the cached fields, not fresh reads from the manager.
        /// </summary>
        public override Dictionary<string, object> SaveToDict()
        {
            var dict = new Dictionary<string, object>();
            // Dictionary.Add throws on a duplicate key, which cannot happen here because the
            // dictionary was just created.
            dict.Add("_gdeSchema", "HCSpawn" );
			dict.Merge(true, this.ToGDEDict( ground_max, ground_maxKey ) );
			dict.Merge(true, this.ToGDEDict( air_max, air_maxKey ) );
			dict.Merge(true, this.ToGDEDict( gc1, gc1Key ) );
			dict.Merge(true, this.ToGDEDict( gc2, gc2Key ) );
			dict.Merge(true, this.ToGDEDict( gc3, gc3Key ) );
			dict.Merge(true, this.ToGDEDict( gc4, gc4Key ) );
			dict.Merge(true, this.ToGDEDict( gc5, gc5Key ) );
			dict.Merge(true, this.ToGDEDict( gb1, gb1Key ) );
			dict.Merge(true, this.ToGDEDict( gb2, gb2Key ) );
			dict.Merge(true, this.ToGDEDict( gb3, gb3Key ) );
			dict.Merge(true, this.ToGDEDict( gb4, gb4Key ) );
			dict.Merge(true, this.ToGDEDict( gb5, gb5Key ) );
			dict.Merge(true, this.ToGDEDict( ac1, ac1Key ) );
			dict.Merge(true, this.ToGDEDict( ac2, ac2Key ) );
			dict.Merge(true, this.ToGDEDict( ac3, ac3Key ) );
			dict.Merge(true, this.ToGDEDict( ac4, ac4Key ) );
			dict.Merge(true, this.ToGDEDict( ac5, ac5Key ) );
			dict.Merge(true, this.ToGDEDict( as1, as1Key ) );
			dict.Merge(true, this.ToGDEDict( as2, as2Key ) );
			dict.Merge(true, this.ToGDEDict( as3, as3Key ) );
			dict.Merge(true, this.ToGDEDict( as4, as4Key ) );
			dict.Merge(true, this.ToGDEDict( as5, as5Key ) );
            return dict;
        }

        /// <summary>
        /// Every field is an int, so there is nothing to rebuild and rebuildKeyList is ignored.
        /// </summary>
        public override void UpdateCustomItems(bool rebuildKeyList)
        {

        }

        /// <summary>
        /// Two sources feed the fields in turn: the dictionary first, then the manager through
        /// LoadFromSavedData. Its GetInt calls take the values just loaded from the dictionary as
        /// their third argument.
        /// </summary>
        public override void LoadFromDict(string dataKey, Dictionary<string, object> dict)
        {
            // _key is set before any read so that LoadFromSavedData, and any setter called later,
            // use this record's key.
            _key = dataKey;
            // With no dictionary, only the manager is read, and the third GetInt argument is
            // whatever the fields already hold; on a new object each of those is zero.
            if( dict == null )
            {
                LoadFromSavedData(dataKey );
                return;
            }
            
			 // Each field is passed as an out argument, and C# requires TryGetInt to assign it
			 // before returning normally. The field is therefore overwritten whether or not the
			 // key is found, and on a miss it holds whatever TryGetInt assigns.
			 dict.TryGetInt( ground_maxKey , out _ground_max);
			 dict.TryGetInt( air_maxKey , out _air_max);
			 dict.TryGetInt( gc1Key , out _gc1);
			 dict.TryGetInt( gc2Key , out _gc2);
			 dict.TryGetInt( gc3Key , out _gc3);
			 dict.TryGetInt( gc4Key , out _gc4);
			 dict.TryGetInt( gc5Key , out _gc5);
			 dict.TryGetInt( gb1Key , out _gb1);
			 dict.TryGetInt( gb2Key , out _gb2);
			 dict.TryGetInt( gb3Key , out _gb3);
			 dict.TryGetInt( gb4Key , out _gb4);
			 dict.TryGetInt( gb5Key , out _gb5);
			 dict.TryGetInt( ac1Key , out _ac1);
			 dict.TryGetInt( ac2Key , out _ac2);
			 dict.TryGetInt( ac3Key , out _ac3);
			 dict.TryGetInt( ac4Key , out _ac4);
			 dict.TryGetInt( ac5Key , out _ac5);
			 dict.TryGetInt( as1Key , out _as1);
			 dict.TryGetInt( as2Key , out _as2);
			 dict.TryGetInt( as3Key , out _as3);
			 dict.TryGetInt( as4Key , out _as4);
			 dict.TryGetInt( as5Key , out _as5);

            // This call must follow the TryGetInt lines. Swapping them would hand GetInt the old
            // field values, and the dictionary would then overwrite the manager's results.
            LoadFromSavedData(dataKey);
        }

        /// <summary>
        /// Each field is replaced by GetInt's result for _key and its field key, with the field's
        /// current value as the third argument. The fields are assigned directly rather than
        /// through the setters, so loading makes no SetInt calls.
        /// </summary>
        public override void LoadFromSavedData(string dataKey)
        {
            // Set here as well because LoadFromSavedData is public and can be called on its own,
            // not only from LoadFromDict.
            _key = dataKey;            
			// For example, if LoadFromDict has just set _ground_max to 4, GetInt receives 4 as its
			// third argument.
			_ground_max = GDEDataManager.GetInt( _key, ground_maxKey, _ground_max);
			_air_max = GDEDataManager.GetInt( _key, air_maxKey, _air_max);
			_gc1 = GDEDataManager.GetInt( _key, gc1Key, _gc1);
			_gc2 = GDEDataManager.GetInt( _key, gc2Key, _gc2);
			_gc3 = GDEDataManager.GetInt( _key, gc3Key, _gc3);
			_gc4 = GDEDataManager.GetInt( _key, gc4Key, _gc4);
			_gc5 = GDEDataManager.GetInt( _key, gc5Key, _gc5);
			_gb1 = GDEDataManager.GetInt( _key, gb1Key, _gb1);
			_gb2 = GDEDataManager.GetInt( _key, gb2Key, _gb2);
			_gb3 = GDEDataManager.GetInt( _key, gb3Key, _gb3);
			_gb4 = GDEDataManager.GetInt( _key, gb4Key, _gb4);
			_gb5 = GDEDataManager.GetInt( _key, gb5Key, _gb5);
			_ac1 = GDEDataManager.GetInt( _key, ac1Key, _ac1);
			_ac2 = GDEDataManager.GetInt( _key, ac2Key, _ac2);
			_ac3 = GDEDataManager.GetInt( _key, ac3Key, _ac3);
			_ac4 = GDEDataManager.GetInt( _key, ac4Key, _ac4);
			_ac5 = GDEDataManager.GetInt( _key, ac5Key, _ac5);
			_as1 = GDEDataManager.GetInt( _key, as1Key, _as1);
			_as2 = GDEDataManager.GetInt( _key, as2Key, _as2);
			_as3 = GDEDataManager.GetInt( _key, as3Key, _as3);
			_as4 = GDEDataManager.GetInt( _key, as4Key, _as4);
			_as5 = GDEDataManager.GetInt( _key, as5Key, _as5);
        }

        /// <summary>
        /// The new record gets a fresh Guid string as its key, so it does not share an entry with
        /// the source. The constructor registers that key first, and the object initializer then
        /// runs each setter. A new record's fields start at zero, so only nonzero values reach
        /// SetInt: with air_max 3 and gc1 0 in the source, air_max triggers a SetInt call under the
        /// new key and gc1 does not.
        /// </summary>
        public GDEHCSpawnData ShallowClone()
        {
            string guid = Guid.NewGuid().ToString ();
            return new GDEHCSpawnData (guid)
            {                
                ground_max = ground_max,
				air_max = air_max,
				gc1 = gc1,
				gc2 = gc2,
				gc3 = gc3,
				gc4 = gc4,
				gc5 = gc5,
				gb1 = gb1,
				gb2 = gb2,
				gb3 = gb3,
				gb4 = gb4,
				gb5 = gb5,
				ac1 = ac1,
				ac2 = ac2,
				ac3 = ac3,
				ac4 = ac4,
				ac5 = ac5,
				as1 = as1,
				as2 = as2,
				as3 = as3,
				as4 = as4,
				as5 = as5,

            };
        }        

        /// <summary>
        /// All fields are value-type ints, so the shallow copy already holds independent values and
        /// there is nothing further to copy.
        /// </summary>
        public GDEHCSpawnData DeepClone()
        {
            var result = ShallowClone( );
            
            return result;
        }
        //Reset functions

		public void Reset_ground_max()
        {
            // Order matters here. The manager resets the entry first, then the item's whole
            // dictionary is fetched and only ground_max is re-read from it, so the field ends up
            // matching whatever the reset produced.
            GDEDataManager.ResetToDefault( _key, ground_maxKey );
            
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            
            // The field is written directly rather than through the setter, so this re-read sends
            // nothing back through SetInt, and the other fields keep their current values.
            dict.TryGetInt( ground_maxKey, out _ground_max);
        }
		/// <summary>
		/// Each Reset method below follows Reset_ground_max, changing only the key and the field.
		/// If the two were mismatched, the method would reset one entry but reload a different
		/// field.
		/// </summary>
		public void Reset_air_max()
        {
            GDEDataManager.ResetToDefault( _key, air_maxKey );
            
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            
            dict.TryGetInt( air_maxKey, out _air_max);
        }
		public void Reset_gc1()
        {
            GDEDataManager.ResetToDefault( _key, gc1Key );
            
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            
            dict.TryGetInt( gc1Key, out _gc1);
        }
		public void Reset_gc2()
        {
            GDEDataManager.ResetToDefault( _key, gc2Key );
            
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            
            dict.TryGetInt( gc2Key, out _gc2);
        }
		public void Reset_gc3()
        {
            GDEDataManager.ResetToDefault( _key, gc3Key );
            
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            
            dict.TryGetInt( gc3Key, out _gc3);
        }
		public void Reset_gc4()
        {
            GDEDataManager.ResetToDefault( _key, gc4Key );
            
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            
            dict.TryGetInt( gc4Key, out _gc4);
        }
		public void Reset_gc5()
        {
            GDEDataManager.ResetToDefault( _key, gc5Key );
            
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            
            dict.TryGetInt( gc5Key, out _gc5);
        }
		public void Reset_gb1()
        {
            GDEDataManager.ResetToDefault( _key, gb1Key );
            
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            
            dict.TryGetInt( gb1Key, out _gb1);
        }
		public void Reset_gb2()
        {
            GDEDataManager.ResetToDefault( _key, gb2Key );
            
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            
            dict.TryGetInt( gb2Key, out _gb2);
        }
		public void Reset_gb3()
        {
            GDEDataManager.ResetToDefault( _key, gb3Key );
            
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            
            dict.TryGetInt( gb3Key, out _gb3);
        }
		public void Reset_gb4()
        {
            GDEDataManager.ResetToDefault( _key, gb4Key );
            
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            
            dict.TryGetInt( gb4Key, out _gb4);
        }
		public void Reset_gb5()
        {
            GDEDataManager.ResetToDefault( _key, gb5Key );
            
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            
            dict.TryGetInt( gb5Key, out _gb5);
        }
		/// <summary>
		/// Like the g groups, Reset_ac1 through Reset_as5 each clear and reload a single field, so
		/// calling several of them fetches the whole dictionary once per call; ResetAll fetches it
		/// once for all fields.
		/// </summary>
		public void Reset_ac1()
        {
            GDEDataManager.ResetToDefault( _key, ac1Key );
            
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            
            dict.TryGetInt( ac1Key, out _ac1);
        }
		public void Reset_ac2()
        {
            GDEDataManager.ResetToDefault( _key, ac2Key );
            
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            
            dict.TryGetInt( ac2Key, out _ac2);
        }
		public void Reset_ac3()
        {
            GDEDataManager.ResetToDefault( _key, ac3Key );
            
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            
            dict.TryGetInt( ac3Key, out _ac3);
        }
		public void Reset_ac4()
        {
            GDEDataManager.ResetToDefault( _key, ac4Key );
            
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            
            dict.TryGetInt( ac4Key, out _ac4);
        }
		public void Reset_ac5()
        {
            GDEDataManager.ResetToDefault( _key, ac5Key );
            
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            
            dict.TryGetInt( ac5Key, out _ac5);
        }
		public void Reset_as1()
        {
            GDEDataManager.ResetToDefault( _key, as1Key );
            
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            
            dict.TryGetInt( as1Key, out _as1);
        }
		public void Reset_as2()
        {
            GDEDataManager.ResetToDefault( _key, as2Key );
            
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            
            dict.TryGetInt( as2Key, out _as2);
        }
		public void Reset_as3()
        {
            GDEDataManager.ResetToDefault( _key, as3Key );
            
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            
            dict.TryGetInt( as3Key, out _as3);
        }
		public void Reset_as4()
        {
            GDEDataManager.ResetToDefault( _key, as4Key );
            
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            
            dict.TryGetInt( as4Key, out _as4);
        }
		public void Reset_as5()
        {
            GDEDataManager.ResetToDefault( _key, as5Key );
            
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            
            dict.TryGetInt( as5Key, out _as5);
        }

        /// <summary>
        /// All twenty-two keys are reset before anything is reloaded, so every field is read only
        /// after all the defaults are in place.
        /// </summary>
        public void ResetAll()
        {            
            GDEDataManager.ResetToDefault( _key, ground_maxKey );
			GDEDataManager.ResetToDefault( _key, air_maxKey );
			GDEDataManager.ResetToDefault( _key, gc1Key );
			GDEDataManager.ResetToDefault( _key, gc2Key );
			GDEDataManager.ResetToDefault( _key, gc3Key );
			GDEDataManager.ResetToDefault( _key, gc4Key );
			GDEDataManager.ResetToDefault( _key, gc5Key );
			GDEDataManager.ResetToDefault( _key, gb1Key );
			GDEDataManager.ResetToDefault( _key, gb2Key );
			GDEDataManager.ResetToDefault( _key, gb3Key );
			GDEDataManager.ResetToDefault( _key, gb4Key );
			GDEDataManager.ResetToDefault( _key, gb5Key );
			GDEDataManager.ResetToDefault( _key, ac1Key );
			GDEDataManager.ResetToDefault( _key, ac2Key );
			GDEDataManager.ResetToDefault( _key, ac3Key );
			GDEDataManager.ResetToDefault( _key, ac4Key );
			GDEDataManager.ResetToDefault( _key, ac5Key );
			GDEDataManager.ResetToDefault( _key, as1Key );
			GDEDataManager.ResetToDefault( _key, as2Key );
			GDEDataManager.ResetToDefault( _key, as3Key );
			GDEDataManager.ResetToDefault( _key, as4Key );
			GDEDataManager.ResetToDefault( _key, as5Key );
            
            
            // A single Get call serves every field, unlike the per-field Reset methods.
            Dictionary<string, object> dict;
            GDEDataManager.Get( _key, out dict );
            
            // LoadFromDict sets each field from this dictionary and then calls LoadFromSavedData.
            // If Get leaves dict null, LoadFromDict goes straight to LoadFromSavedData and reads
            // only from the manager.
            LoadFromDict(_key, dict );
        }

    }    
}
