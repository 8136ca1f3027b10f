/*
 * Holds one Vehicle record, addressed by a string key, as twenty-five typed fields: strings for
 * naming and prefab lookup, ints for counts and limits, a bool, and floats for physics and
 * steering tuning. LoadFromDict fills the backing fields from a dictionary and then calls
 * LoadFromSavedData. SaveToDict rebuilds a dictionary tagged with the schema name. Each property
 * setter pushes a changed value to GDEDataManager under _key. The per-field Reset methods and
 * ResetAll restore manager defaults, then refresh the cached fields from the item's dictionary.
 * Because every call is addressed by _key, the key has to be set by a load before setters or
 * resets act on the intended record.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GameDataEditor;
namespace GameDataEditor
{
    public class GDEVehicleData : IGDEData
    {
        // Default schema constructor
        public GDEVehicleData(string key): base(key)
        {
            // Registration happens on every construction, so clones made with a new GUID key are
            // registered before their initializer assigns any property.
            GDEDataManager.RegisterItem(this.SchemaName(), key);
        }

        /// <summary>
        /// Returns the member-wise copy. All twenty-five fields are strings, ints, floats or a
        /// bool, so no field refers to a mutable object that the two vehicles could end up sharing.
        /// </summary>
        public GDEVehicleData DeepClone()
        {
            GDEVehicleData tmp = this.ShallowClone();
            return tmp;
        }

        public GDEVehicleData ShallowClone()
        {
            // The clone receives a new GUID as its key, so later edits to either vehicle are
            // stored separately. For example, raising price on the copy leaves the original's
            // stored price unchanged.
            string keyVal = System.Guid.NewGuid().ToString();
            // Values are copied through the public setters after construction. Any value differing
            // from what the new instance already holds is sent to the manager under the new key,
            // while equal values are skipped by the setters' change checks. Adding a field to the
            // schema means adding it here too, or the copy keeps its own value for it.
            GDEVehicleData tmp = new GDEVehicleData(keyVal) {name = name, brand = brand, model_id = model_id, prefab_id = prefab_id, rarity = rarity, price = price, icon_index = icon_index, skill_icon_index = skill_icon_index, has_skill = has_skill, activation_time = activation_time, max_ammo_count = max_ammo_count, max_health = max_health, max_speed = max_speed, max_torque = max_torque, reversing_torque = reversing_torque, acceleration = acceleration, mass = mass, drag = drag, angular_drag = angular_drag, forward_friction_stiffness = forward_friction_stiffness, sideways_friction_stiffness = sideways_friction_stiffness, low_speed_steer_angle = low_speed_steer_angle, high_speed_steer_angle = high_speed_steer_angle, ability_1_key = ability_1_key, ability_1_value = ability_1_value};
            return tmp;
        }

        public override System.Collections.Generic.Dictionary<string,object> SaveToDict ()
        {
            // The schema tag goes in first, then one merge per field. The keys written are the
            // same strings the loaders and resets look up.
            var data = new Dictionary<string, object>() 
            {// Add the schema to the dictionary
                {"_gdeSchema", "Vehicle"}};// Add properties here
            // Each property becomes a one-entry dictionary under its field-name string and is
            // merged into the result. The twenty-five merges cover exactly the fields read back in
            // LoadFromDict.
            data.Merge(true, name.ToGDEDict(nameKey));
            data.Merge(true, brand.ToGDEDict(brandKey));
            data.Merge(true, model_id.ToGDEDict(model_idKey));
            data.Merge(true, prefab_id.ToGDEDict(prefab_idKey));
            data.Merge(true, rarity.ToGDEDict(rarityKey));
            data.Merge(true, price.ToGDEDict(priceKey));
            data.Merge(true, icon_index.ToGDEDict(icon_indexKey));
            data.Merge(true, skill_icon_index.ToGDEDict(skill_icon_indexKey));
            data.Merge(true, has_skill.ToGDEDict(has_skillKey));
            data.Merge(true, activation_time.ToGDEDict(activation_timeKey));
            data.Merge(true, max_ammo_count.ToGDEDict(max_ammo_countKey));
            data.Merge(true, max_health.ToGDEDict(max_healthKey));
            data.Merge(true, max_speed.ToGDEDict(max_speedKey));
            data.Merge(true, max_torque.ToGDEDict(max_torqueKey));
            data.Merge(true, reversing_torque.ToGDEDict(reversing_torqueKey));
            data.Merge(true, acceleration.ToGDEDict(accelerationKey));
            data.Merge(true, mass.ToGDEDict(massKey));
            data.Merge(true, drag.ToGDEDict(dragKey));
            data.Merge(true, angular_drag.ToGDEDict(angular_dragKey));
            data.Merge(true, forward_friction_stiffness.ToGDEDict(forward_friction_stiffnessKey));
            data.Merge(true, sideways_friction_stiffness.ToGDEDict(sideways_friction_stiffnessKey));
            data.Merge(true, low_speed_steer_angle.ToGDEDict(low_speed_steer_angleKey));
            data.Merge(true, high_speed_steer_angle.ToGDEDict(high_speed_steer_angleKey));
            data.Merge(true, ability_1_key.ToGDEDict(ability_1_keyKey));
            data.Merge(true, ability_1_value.ToGDEDict(ability_1_valueKey));
            return data;
        }
        /// <summary>
        /// Left empty. Every Vehicle field is a plain string, int, float or bool that the loaders
        /// read directly.
        /// </summary>
        public override void UpdateCustomItems(bool rebuildKeyList)
        {

        }
        
        /// <summary>
        /// The key is set before either branch runs, so the saved-data pass reads under the
        /// requested key even when dict is null. With a dictionary present, values go straight into
        /// the backing fields, so loading never triggers a setter's write back to the manager.
        /// </summary>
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
                dict.TryGetString(brandKey, out _brand);
                dict.TryGetString(model_idKey, out _model_id);
                dict.TryGetString(prefab_idKey, out _prefab_id);
                dict.TryGetInt(rarityKey, out _rarity);
                dict.TryGetInt(priceKey, out _price);
                dict.TryGetInt(icon_indexKey, out _icon_index);
                dict.TryGetInt(skill_icon_indexKey, out _skill_icon_index);
                // has_skill is read as a bool. Nothing in this class ties it to skill_icon_index
                // or activation_time; each is loaded, saved and reset on its own.
                dict.TryGetBool(has_skillKey, out _has_skill);
                dict.TryGetFloat(activation_timeKey, out _activation_time);
                dict.TryGetInt(max_ammo_countKey, out _max_ammo_count);
                dict.TryGetInt(max_healthKey, out _max_health);
                // max_speed, max_torque and reversing_torque are read as ints, unlike the float
                // tuning values that follow, so the dictionary entries for them go through
                // TryGetInt.
                dict.TryGetInt(max_speedKey, out _max_speed);
                dict.TryGetInt(max_torqueKey, out _max_torque);
                dict.TryGetInt(reversing_torqueKey, out _reversing_torque);
                dict.TryGetFloat(accelerationKey, out _acceleration);
                dict.TryGetFloat(massKey, out _mass);
                dict.TryGetFloat(dragKey, out _drag);
                dict.TryGetFloat(angular_dragKey, out _angular_drag);
                dict.TryGetFloat(forward_friction_stiffnessKey, out _forward_friction_stiffness);
                dict.TryGetFloat(sideways_friction_stiffnessKey, out _sideways_friction_stiffness);
                dict.TryGetFloat(low_speed_steer_angleKey, out _low_speed_steer_angle);
                dict.TryGetFloat(high_speed_steer_angleKey, out _high_speed_steer_angle);
                dict.TryGetInt(ability_1_keyKey, out _ability_1_key);
                dict.TryGetFloat(ability_1_valueKey, out _ability_1_value);
                // Called only after all twenty-five dictionary reads, so each field's freshly read
                // value is what LoadFromSavedData passes to the manager alongside its key.
                this.LoadFromSavedData(dataKey);
            }
        }
        /// <summary>
        /// Re-fetches every field from the manager under _key, handing each Get call the field's
        /// current value as the third argument. When reached from LoadFromDict, that value is the
        /// one just taken from the dictionary. The backing fields are assigned, not the properties,
        /// so no Set call follows.
        /// </summary>
        public override void LoadFromSavedData (string dataKey)
        {
            this._key = dataKey;
            // Load properties here
            _name = GDEDataManager.GetString(_key, nameKey, _name);
            _brand = GDEDataManager.GetString(_key, brandKey, _brand);
            _model_id = GDEDataManager.GetString(_key, model_idKey, _model_id);
            _prefab_id = GDEDataManager.GetString(_key, prefab_idKey, _prefab_id);
            _rarity = GDEDataManager.GetInt(_key, rarityKey, _rarity);
            _price = GDEDataManager.GetInt(_key, priceKey, _price);
            _icon_index = GDEDataManager.GetInt(_key, icon_indexKey, _icon_index);
            _skill_icon_index = GDEDataManager.GetInt(_key, skill_icon_indexKey, _skill_icon_index);
            _has_skill = GDEDataManager.GetBool(_key, has_skillKey, _has_skill);
            _activation_time = GDEDataManager.GetFloat(_key, activation_timeKey, _activation_time);
            _max_ammo_count = GDEDataManager.GetInt(_key, max_ammo_countKey, _max_ammo_count);
            _max_health = GDEDataManager.GetInt(_key, max_healthKey, _max_health);
            _max_speed = GDEDataManager.GetInt(_key, max_speedKey, _max_speed);
            _max_torque = GDEDataManager.GetInt(_key, max_torqueKey, _max_torque);
            _reversing_torque = GDEDataManager.GetInt(_key, reversing_torqueKey, _reversing_torque);
            _acceleration = GDEDataManager.GetFloat(_key, accelerationKey, _acceleration);
            _mass = GDEDataManager.GetFloat(_key, massKey, _mass);
            _drag = GDEDataManager.GetFloat(_key, dragKey, _drag);
            _angular_drag = GDEDataManager.GetFloat(_key, angular_dragKey, _angular_drag);
            _forward_friction_stiffness = GDEDataManager.GetFloat(_key, forward_friction_stiffnessKey, _forward_friction_stiffness);
            _sideways_friction_stiffness = GDEDataManager.GetFloat(_key, sideways_friction_stiffnessKey, _sideways_friction_stiffness);
            _low_speed_steer_angle = GDEDataManager.GetFloat(_key, low_speed_steer_angleKey, _low_speed_steer_angle);
            _high_speed_steer_angle = GDEDataManager.GetFloat(_key, high_speed_steer_angleKey, _high_speed_steer_angle);
            _ability_1_key = GDEDataManager.GetInt(_key, ability_1_keyKey, _ability_1_key);
            _ability_1_value = GDEDataManager.GetFloat(_key, ability_1_valueKey, _ability_1_value);
        }
        /// <summary>
        /// Key strings are static and private to this class. prefab_id, rarity, icon_index and the
        /// ability keys share their text with other schema classes without interfering, since each
        /// class addresses its own record key.
        /// </summary>
        private static string nameKey   = "name";
        private string _name;
        /// <summary>
        /// The setter compares text with != before calling SetString. Renaming a vehicle to the
        /// same name writes nothing, and clearing it to null from any non-null string is written as
        /// a change.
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
        private static string brandKey   = "brand";
        private string _brand;
        public  string brand
        {
            get
            {
                return _brand;
            }
            set
            {
                if( _brand != value )
                {
                    _brand = value;
                    GDEDataManager.SetString(_key, brandKey, _brand);
                }
            }
        }
        private static string model_idKey   = "model_id";
        private string _model_id;
        public  string model_id
        {
            get
            {
                return _model_id;
            }
            set
            {
                if( _model_id != value )
                {
                    _model_id = value;
                    GDEDataManager.SetString(_key, model_idKey, _model_id);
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
                if( _prefab_id != value )
                {
                    _prefab_id = value;
                    GDEDataManager.SetString(_key, prefab_idKey, _prefab_id);
                }
            }
        }
        private static string rarityKey   = "rarity";
        private int _rarity;
        public  int rarity
        {
            get
            {
                return _rarity;
            }
            set
            {
                if( _rarity != value )
                {
                    _rarity = value;
                    GDEDataManager.SetInt(_key, rarityKey, _rarity);
                }
            }
        }
        private static string priceKey   = "price";
        private int _price;
        /// <summary>
        /// price is an int, so it holds whole values only. The setter writes through SetInt only
        /// when the amount changes, e.g. 500 then 500 again makes a single write.
        /// </summary>
        public  int price
        {
            get
            {
                return _price;
            }
            set
            {
                if( _price != value )
                {
                    _price = value;
                    GDEDataManager.SetInt(_key, priceKey, _price);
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
        private static string skill_icon_indexKey   = "skill_icon_index";
        private int _skill_icon_index;
        public  int skill_icon_index
        {
            get
            {
                return _skill_icon_index;
            }
            set
            {
                if( _skill_icon_index != value )
                {
                    _skill_icon_index = value;
                    GDEDataManager.SetInt(_key, skill_icon_indexKey, _skill_icon_index);
                }
            }
        }
        private static string has_skillKey   = "has_skill";
        private bool _has_skill;
        /// <summary>
        /// Bool change check: assigning true to a vehicle that already has has_skill true makes no
        /// SetBool call. Flipping it in either direction writes once.
        /// </summary>
        public  bool has_skill
        {
            get
            {
                return _has_skill;
            }
            set
            {
                if( _has_skill != value )
                {
                    _has_skill = value;
                    GDEDataManager.SetBool(_key, has_skillKey, _has_skill);
                }
            }
        }
        private static string activation_timeKey   = "activation_time";
        private float _activation_time;
        /// <summary>
        /// activation_time is a float compared exactly, so even the smallest representable
        /// difference counts as a change and is written through SetFloat.
        /// </summary>
        public  float activation_time
        {
            get
            {
                return _activation_time;
            }
            set
            {
                if( _activation_time != value )
                {
                    _activation_time = value;
                    GDEDataManager.SetFloat(_key, activation_timeKey, _activation_time);
                }
            }
        }
        private static string max_ammo_countKey   = "max_ammo_count";
        private int _max_ammo_count;
        public  int max_ammo_count
        {
            get
            {
                return _max_ammo_count;
            }
            set
            {
                if( _max_ammo_count != value )
                {
                    _max_ammo_count = value;
                    GDEDataManager.SetInt(_key, max_ammo_countKey, _max_ammo_count);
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
                if( _max_health != value )
                {
                    _max_health = value;
                    GDEDataManager.SetInt(_key, max_healthKey, _max_health);
                }
            }
        }
        private static string max_speedKey   = "max_speed";
        private int _max_speed;
        /// <summary>
        /// As an int property, max_speed cannot be assigned a float without an explicit cast. That
        /// cast truncates toward zero, so (int)12.9f stores 12 and (int)-3.7f stores -3.
        /// </summary>
        public  int max_speed
        {
            get
            {
                return _max_speed;
            }
            set
            {
                if( _max_speed != value )
                {
                    _max_speed = value;
                    GDEDataManager.SetInt(_key, max_speedKey, _max_speed);
                }
            }
        }
        private static string max_torqueKey   = "max_torque";
        private int _max_torque;
        public  int max_torque
        {
            get
            {
                return _max_torque;
            }
            set
            {
                if( _max_torque != value )
                {
                    _max_torque = value;
                    GDEDataManager.SetInt(_key, max_torqueKey, _max_torque);
                }
            }
        }
        private static string reversing_torqueKey   = "reversing_torque";
        private int _reversing_torque;
        /// <summary>
        /// reversing_torque is kept separately from max_torque. Setting one never changes or writes
        /// the other.
        /// </summary>
        public  int reversing_torque
        {
            get
            {
                return _reversing_torque;
            }
            set
            {
                if( _reversing_torque != value )
                {
                    _reversing_torque = value;
                    GDEDataManager.SetInt(_key, reversing_torqueKey, _reversing_torque);
                }
            }
        }
        private static string accelerationKey   = "acceleration";
        private float _acceleration;
        public  float acceleration
        {
            get
            {
                return _acceleration;
            }
            set
            {
                if( _acceleration != value )
                {
                    _acceleration = value;
                    GDEDataManager.SetFloat(_key, accelerationKey, _acceleration);
                }
            }
        }
        private static string massKey   = "mass";
        private float _mass;
        /// <summary>
        /// mass, drag and angular_drag are floats compared exactly. Assigning NaN never compares
        /// equal, so it calls SetFloat on every assignment.
        /// </summary>
        public  float mass
        {
            get
            {
                return _mass;
            }
            set
            {
                if( _mass != value )
                {
                    _mass = value;
                    GDEDataManager.SetFloat(_key, massKey, _mass);
                }
            }
        }
        private static string dragKey   = "drag";
        private float _drag;
        public  float drag
        {
            get
            {
                return _drag;
            }
            set
            {
                if( _drag != value )
                {
                    _drag = value;
                    GDEDataManager.SetFloat(_key, dragKey, _drag);
                }
            }
        }
        private static string angular_dragKey   = "angular_drag";
        private float _angular_drag;
        public  float angular_drag
        {
            get
            {
                return _angular_drag;
            }
            set
            {
                if( _angular_drag != value )
                {
                    _angular_drag = value;
                    GDEDataManager.SetFloat(_key, angular_dragKey, _angular_drag);
                }
            }
        }
        private static string forward_friction_stiffnessKey   = "forward_friction_stiffness";
        private float _forward_friction_stiffness;
        /// <summary>
        /// The forward and sideways friction stiffness values are independent floats. Each has its
        /// own key, setter write and Reset method.
        /// </summary>
        public  float forward_friction_stiffness
        {
            get
            {
                return _forward_friction_stiffness;
            }
            set
            {
                if( _forward_friction_stiffness != value )
                {
                    _forward_friction_stiffness = value;
                    GDEDataManager.SetFloat(_key, forward_friction_stiffnessKey, _forward_friction_stiffness);
                }
            }
        }
        private static string sideways_friction_stiffnessKey   = "sideways_friction_stiffness";
        private float _sideways_friction_stiffness;
        public  float sideways_friction_stiffness
        {
            get
            {
                return _sideways_friction_stiffness;
            }
            set
            {
                if( _sideways_friction_stiffness != value )
                {
                    _sideways_friction_stiffness = value;
                    GDEDataManager.SetFloat(_key, sideways_friction_stiffnessKey, _sideways_friction_stiffness);
                }
            }
        }
        private static string low_speed_steer_angleKey   = "low_speed_steer_angle";
        private float _low_speed_steer_angle;
        /// <summary>
        /// The low- and high-speed steer angles are stored as two unrelated floats. Nothing here
        /// orders them or keeps one below the other.
        /// </summary>
        public  float low_speed_steer_angle
        {
            get
            {
                return _low_speed_steer_angle;
            }
            set
            {
                if( _low_speed_steer_angle != value )
                {
                    _low_speed_steer_angle = value;
                    GDEDataManager.SetFloat(_key, low_speed_steer_angleKey, _low_speed_steer_angle);
                }
            }
        }
        private static string high_speed_steer_angleKey   = "high_speed_steer_angle";
        private float _high_speed_steer_angle;
        public  float high_speed_steer_angle
        {
            get
            {
                return _high_speed_steer_angle;
            }
            set
            {
                if( _high_speed_steer_angle != value )
                {
                    _high_speed_steer_angle = value;
                    GDEDataManager.SetFloat(_key, high_speed_steer_angleKey, _high_speed_steer_angle);
                }
            }
        }
        private static string ability_1_keyKey   = "ability_1_key";
        private int _ability_1_key;
        public  int ability_1_key
        {
            get
            {
                return _ability_1_key;
            }
            set
            {
                if( _ability_1_key != value )
                {
                    _ability_1_key = value;
                    GDEDataManager.SetInt(_key, ability_1_keyKey, _ability_1_key);
                }
            }
        }
        private static string ability_1_valueKey   = "ability_1_value";
        private float _ability_1_value;
        /// <summary>
        /// ability_1_value is stored apart from ability_1_key. Resetting one leaves the other's
        /// cached field and stored entry as they were.
        /// </summary>
        public  float ability_1_value
        {
            get
            {
                return _ability_1_value;
            }
            set
            {
                if( _ability_1_value != value )
                {
                    _ability_1_value = value;
                    GDEDataManager.SetFloat(_key, ability_1_valueKey, _ability_1_value);
                }
            }
        }

        #region Data Member Resets
        /// <summary>
        /// Restores the stored default for name under _key, then fetches the item's dictionary and
        /// copies the name back into the backing field. The setter is bypassed, so the reset makes
        /// no extra SetString call.
        /// </summary>
        public void Reset_name()
        {
            GDEDataManager.ResetToDefault(_key, nameKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(nameKey, out _name);
        }
        public void Reset_brand()
        {
            GDEDataManager.ResetToDefault(_key, brandKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(brandKey, out _brand);
        }
        public void Reset_model_id()
        {
            GDEDataManager.ResetToDefault(_key, model_idKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(model_idKey, out _model_id);
        }
        public void Reset_prefab_id()
        {
            GDEDataManager.ResetToDefault(_key, prefab_idKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetString(prefab_idKey, out _prefab_id);
        }
        public void Reset_rarity()
        {
            GDEDataManager.ResetToDefault(_key, rarityKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(rarityKey, out _rarity);
        }
        public void Reset_price()
        {
            GDEDataManager.ResetToDefault(_key, priceKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(priceKey, out _price);
        }
        public void Reset_icon_index()
        {
            GDEDataManager.ResetToDefault(_key, icon_indexKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(icon_indexKey, out _icon_index);
        }
        public void Reset_skill_icon_index()
        {
            GDEDataManager.ResetToDefault(_key, skill_icon_indexKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(skill_icon_indexKey, out _skill_icon_index);
        }
        /// <summary>
        /// Read back with TryGetBool, the same call LoadFromDict uses, so the cached has_skill
        /// matches what the manager now holds for this key.
        /// </summary>
        public void Reset_has_skill()
        {
            GDEDataManager.ResetToDefault(_key, has_skillKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetBool(has_skillKey, out _has_skill);
        }
        public void Reset_activation_time()
        {
            GDEDataManager.ResetToDefault(_key, activation_timeKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetFloat(activation_timeKey, out _activation_time);
        }
        public void Reset_max_ammo_count()
        {
            GDEDataManager.ResetToDefault(_key, max_ammo_countKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(max_ammo_countKey, out _max_ammo_count);
        }
        public void Reset_max_health()
        {
            GDEDataManager.ResetToDefault(_key, max_healthKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(max_healthKey, out _max_health);
        }
        /// <summary>
        /// Reset follows the same reset-fetch-read order as the other fields. Reading before
        /// ResetToDefault would leave the cached max_speed holding the old value.
        /// </summary>
        public void Reset_max_speed()
        {
            GDEDataManager.ResetToDefault(_key, max_speedKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(max_speedKey, out _max_speed);
        }
        public void Reset_max_torque()
        {
            GDEDataManager.ResetToDefault(_key, max_torqueKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(max_torqueKey, out _max_torque);
        }
        public void Reset_reversing_torque()
        {
            GDEDataManager.ResetToDefault(_key, reversing_torqueKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(reversing_torqueKey, out _reversing_torque);
        }
        public void Reset_acceleration()
        {
            GDEDataManager.ResetToDefault(_key, accelerationKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetFloat(accelerationKey, out _acceleration);
        }
        public void Reset_mass()
        {
            GDEDataManager.ResetToDefault(_key, massKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetFloat(massKey, out _mass);
        }
        public void Reset_drag()
        {
            GDEDataManager.ResetToDefault(_key, dragKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetFloat(dragKey, out _drag);
        }
        public void Reset_angular_drag()
        {
            GDEDataManager.ResetToDefault(_key, angular_dragKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetFloat(angular_dragKey, out _angular_drag);
        }
        public void Reset_forward_friction_stiffness()
        {
            GDEDataManager.ResetToDefault(_key, forward_friction_stiffnessKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetFloat(forward_friction_stiffnessKey, out _forward_friction_stiffness);
        }
        public void Reset_sideways_friction_stiffness()
        {
            GDEDataManager.ResetToDefault(_key, sideways_friction_stiffnessKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetFloat(sideways_friction_stiffnessKey, out _sideways_friction_stiffness);
        }
        public void Reset_low_speed_steer_angle()
        {
            GDEDataManager.ResetToDefault(_key, low_speed_steer_angleKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetFloat(low_speed_steer_angleKey, out _low_speed_steer_angle);
        }
        public void Reset_high_speed_steer_angle()
        {
            GDEDataManager.ResetToDefault(_key, high_speed_steer_angleKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetFloat(high_speed_steer_angleKey, out _high_speed_steer_angle);
        }
        public void Reset_ability_1_key()
        {
            GDEDataManager.ResetToDefault(_key, ability_1_keyKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetInt(ability_1_keyKey, out _ability_1_key);
        }
        public void Reset_ability_1_value()
        {
            GDEDataManager.ResetToDefault(_key, ability_1_valueKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            dict.TryGetFloat(ability_1_valueKey, out _ability_1_value);
        }
        /// <summary>
        /// Resets all twenty-five fields in the manager before reading anything back, so the reload
        /// sees every default at once rather than field by field.
        /// </summary>
        public void ResetAll()
        {
            GDEDataManager.ResetToDefault(_key, nameKey);
            GDEDataManager.ResetToDefault(_key, brandKey);
            GDEDataManager.ResetToDefault(_key, model_idKey);
            GDEDataManager.ResetToDefault(_key, prefab_idKey);
            GDEDataManager.ResetToDefault(_key, rarityKey);
            GDEDataManager.ResetToDefault(_key, priceKey);
            GDEDataManager.ResetToDefault(_key, icon_indexKey);
            GDEDataManager.ResetToDefault(_key, skill_icon_indexKey);
            GDEDataManager.ResetToDefault(_key, has_skillKey);
            GDEDataManager.ResetToDefault(_key, activation_timeKey);
            GDEDataManager.ResetToDefault(_key, max_ammo_countKey);
            GDEDataManager.ResetToDefault(_key, max_healthKey);
            GDEDataManager.ResetToDefault(_key, max_speedKey);
            GDEDataManager.ResetToDefault(_key, max_torqueKey);
            GDEDataManager.ResetToDefault(_key, reversing_torqueKey);
            GDEDataManager.ResetToDefault(_key, accelerationKey);
            GDEDataManager.ResetToDefault(_key, massKey);
            GDEDataManager.ResetToDefault(_key, dragKey);
            GDEDataManager.ResetToDefault(_key, angular_dragKey);
            GDEDataManager.ResetToDefault(_key, forward_friction_stiffnessKey);
            GDEDataManager.ResetToDefault(_key, sideways_friction_stiffnessKey);
            GDEDataManager.ResetToDefault(_key, low_speed_steer_angleKey);
            GDEDataManager.ResetToDefault(_key, high_speed_steer_angleKey);
            GDEDataManager.ResetToDefault(_key, ability_1_keyKey);
            GDEDataManager.ResetToDefault(_key, ability_1_valueKey);
            Dictionary <string,object> dict;
            GDEDataManager.Get( _key, out dict );
            // Reloads through LoadFromDict, which reads the dictionary and then runs
            // LoadFromSavedData. A null dict sends it down the saved-data-only branch instead.
            LoadFromDict(this._key, dict);
        }
        #endregion
        
    }
}
