/*
 * Holds one InGameChat record named by a key: three ints, two floats and two strings, each kept in
 * a private field and mirrored into GDEDataManager. Setters write to the manager only when the
 * value actually changes. LoadFromDict reads an optional dictionary first and then
 * LoadFromSavedData, whose getters fall back to the current field values. SaveToDict builds a
 * schema-tagged dictionary, the clones copy values under a fresh GUID key, and the Reset methods
 * restore a manager default before re-reading the field.
 */
using System;
using System.Collections.Generic;

namespace GameDataEditor
{
	public class GDEInGameChatData
		: IGDEData
	{
		// Constructors
		public GDEInGameChatData(string key)
			:base(key)
		{
			// The key is registered with GDEDataManager under this type's schema name before any
			// setter can write under it.
			GDEDataManager.RegisterItem(this.SchemaName<GDEInGameChatData>(), key);
		}

		/// <summary>
		/// These names serve both as dictionary keys in SaveToDict and LoadFromDict and as field
		/// names in every GDEDataManager call, so renaming one changes where that value is stored.
		/// </summary>
		private static string categoryKey = "category";
		private static string priorityKey = "priority";
		private static string total_countKey = "total_count";
		private static string waiting_timeKey = "waiting_time";
		private static string cooldown_timeKey = "cooldown_time";
		private static string chat_typeKey = "chat_type";
		private static string prefixKey = "prefix";

		private int _category;
		public int category
		{
			get {
				return _category;
			}
			set {
				// Equal values are skipped, so assigning the same value twice writes to the
				// manager only once.
				if (_category != value) {
					_category = value;
					GDEDataManager.SetInt(_key, categoryKey, _category);
				}
			}
		}

		private int _priority;
		public int priority
		{
			get {
				return _priority;
			}
			set {
				if (_priority != value) {
					_priority = value;
					GDEDataManager.SetInt(_key, priorityKey, _priority);
				}
			}
		}

		private int _total_count;
		public int total_count
		{
			get {
				return _total_count;
			}
			set {
				if (_total_count != value) {
					_total_count = value;
					GDEDataManager.SetInt(_key, total_countKey, _total_count);
				}
			}
		}

		private float _waiting_time;
		public float waiting_time
		{
			get {
				return _waiting_time;
			}
			set {
				// Floats are compared exactly, so even a tiny difference such as 1.0f versus
				// 1.0000001f is written.
				if (_waiting_time != value) {
					_waiting_time = value;
					GDEDataManager.SetFloat(_key, waiting_timeKey, _waiting_time);
				}
			}
		}

		private float _cooldown_time;
		public float cooldown_time
		{
			get {
				return _cooldown_time;
			}
			set {
				if (_cooldown_time != value) {
					_cooldown_time = value;
					GDEDataManager.SetFloat(_key, cooldown_timeKey, _cooldown_time);
				}
			}
		}

		private string _chat_type;
		public string chat_type
		{
			get {
				return _chat_type;
			}
			set {
				// String != compares content, not reference, so an equal string built elsewhere
				// does not trigger a write.
				if (_chat_type != value) {
					_chat_type = value;
					GDEDataManager.SetString(_key, chat_typeKey, _chat_type);
				}
			}
		}

		private string _prefix;
		public string prefix
		{
			get {
				return _prefix;
			}
			set {
				if (_prefix != value) {
					_prefix = value;
					GDEDataManager.SetString(_key, prefixKey, _prefix);
				}
			}
		}

		public override Dictionary<string, object> SaveToDict()
		{
			// The "_gdeSchema" entry tags the dictionary with its schema; each field is then
			// turned into its own dictionary under its key and merged in.
			var dict = new Dictionary<string, object> { { "_gdeSchema", "InGameChat" } };
			dict.Merge(true, category.ToGDEDict(categoryKey));
			dict.Merge(true, priority.ToGDEDict(priorityKey));
			dict.Merge(true, total_count.ToGDEDict(total_countKey));
			dict.Merge(true, waiting_time.ToGDEDict(waiting_timeKey));
			dict.Merge(true, cooldown_time.ToGDEDict(cooldown_timeKey));
			dict.Merge(true, chat_type.ToGDEDict(chat_typeKey));
			dict.Merge(true, prefix.ToGDEDict(prefixKey));
			return dict;
		}

		/// <summary>
		/// No field refers to other records, so there is nothing to update here.
		/// </summary>
		public override void UpdateCustomItems(bool rebuildKeyList)
		{
		}

		public override void LoadFromDict(string dataKey, Dictionary<string, object> dict)
		{
			_key = dataKey;
			// With no dictionary, only saved data is read, and the current field values act as the
			// fallbacks.
			if (dict == null) {
				LoadFromSavedData(dataKey);
			}
			else {
				// Dictionary values are read first; the LoadFromSavedData call after them lets any
				// saved values override them.
				dict.TryGetInt(categoryKey, out _category);
				dict.TryGetInt(priorityKey, out _priority);
				dict.TryGetInt(total_countKey, out _total_count);
				dict.TryGetFloat(waiting_timeKey, out _waiting_time);
				dict.TryGetFloat(cooldown_timeKey, out _cooldown_time);
				dict.TryGetString(chat_typeKey, out _chat_type);
				dict.TryGetString(prefixKey, out _prefix);
				LoadFromSavedData(dataKey);
			}
		}

		public override void LoadFromSavedData(string dataKey)
		{
			_key = dataKey;
			// The third argument passes the field's current value as the default, so a key with
			// nothing saved keeps what the dictionary or an earlier load set.
			_category = GDEDataManager.GetInt(_key, categoryKey, _category);
			_priority = GDEDataManager.GetInt(_key, priorityKey, _priority);
			_total_count = GDEDataManager.GetInt(_key, total_countKey, _total_count);
			_waiting_time = GDEDataManager.GetFloat(_key, waiting_timeKey, _waiting_time);
			_cooldown_time = GDEDataManager.GetFloat(_key, cooldown_timeKey, _cooldown_time);
			_chat_type = GDEDataManager.GetString(_key, chat_typeKey, _chat_type);
			_prefix = GDEDataManager.GetString(_key, prefixKey, _prefix);
		}

		public GDEInGameChatData ShallowClone()
		{
			// The fresh GUID makes the clone a separate record. Its initializer goes through the
			// setters, so a value equal to the new object's starting field is not written; for
			// example, category 0 matches the initial _category of 0 and is skipped.
			var newKey = Guid.NewGuid().ToString();
			return new GDEInGameChatData(newKey) {
				category = category,
				priority = priority,
				total_count = total_count,
				waiting_time = waiting_time,
				cooldown_time = cooldown_time,
				chat_type = chat_type,
				prefix = prefix
			};
		}

		public GDEInGameChatData DeepClone()
		{
			// Every field is a value type or a string, so a shallow copy already holds everything.
			var clone = ShallowClone();
			return clone;
		}		// Reset
		public void Reset_category()
		{
			// The manager entry is reset before the dictionary is re-read; in the reverse order
			// the field would reload the stale value.
			GDEDataManager.ResetToDefault(_key, categoryKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetInt(categoryKey, out _category);
		}

		public void Reset_priority()
		{
			GDEDataManager.ResetToDefault(_key, priorityKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetInt(priorityKey, out _priority);
		}

		public void Reset_total_count()
		{
			GDEDataManager.ResetToDefault(_key, total_countKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetInt(total_countKey, out _total_count);
		}

		public void Reset_waiting_time()
		{
			GDEDataManager.ResetToDefault(_key, waiting_timeKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(waiting_timeKey, out _waiting_time);
		}

		public void Reset_cooldown_time()
		{
			GDEDataManager.ResetToDefault(_key, cooldown_timeKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(cooldown_timeKey, out _cooldown_time);
		}

		public void Reset_chat_type()
		{
			GDEDataManager.ResetToDefault(_key, chat_typeKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(chat_typeKey, out _chat_type);
		}

		public void Reset_prefix()
		{
			GDEDataManager.ResetToDefault(_key, prefixKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(prefixKey, out _prefix);
		}

		public void ResetAll()
		{
			// All seven keys are reset, each once, in an order that doesn't matter. LoadFromDict
			// then refreshes every field from the manager's dictionary and after that from saved
			// data.
			GDEDataManager.ResetToDefault(_key, chat_typeKey);
			GDEDataManager.ResetToDefault(_key, categoryKey);
			GDEDataManager.ResetToDefault(_key, priorityKey);
			GDEDataManager.ResetToDefault(_key, waiting_timeKey);
			GDEDataManager.ResetToDefault(_key, cooldown_timeKey);
			GDEDataManager.ResetToDefault(_key, total_countKey);
			GDEDataManager.ResetToDefault(_key, prefixKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			LoadFromDict(_key, dict);
		}
	}
}
