/*
 * Holds one item of the Trap schema as typed fields kept in step with values stored through
 * GDEDataManager, each addressed by the item key plus a fixed field-name string. The constructor
 * registers the key with GDEDataManager. LoadFromDict fills the fields from a definition
 * dictionary and then overlays them with LoadFromSavedData, while each property setter writes a
 * changed value back through a GDEDataManager setter. SaveToDict turns the cached fields back into
 * a dictionary tagged with the schema name. ShallowClone copies the fields into a new item under a
 * fresh Guid key, and the Reset methods restore defaults in GDEDataManager and read them back into
 * the fields.
 */
namespace GameDataEditor
{
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Derives from IGDEData, which supplies the _key field and the save and load members overridden
/// here; every GDEDataManager call in this class passes _key together with one of the static
/// field-name strings.
/// </summary>
public class GDETrapData : IGDEData
{
    /// <summary>
    /// The base constructor runs first with the key; only then is the item registered under the
    /// name SchemaName() returns and the same key, so every instance, clones included, is
    /// registered as soon as it is built.
    /// </summary>
    public GDETrapData(string key) : base(key)
    {
        GDEDataManager.RegisterItem( this.SchemaName(), key );
    }

    /// <summary>
    /// Backing fields for the public properties. LoadFromDict, LoadFromSavedData and the Reset
    /// methods write these directly, skipping the setters, so loading or resetting never triggers a
    /// GDEDataManager Set call.
    /// </summary>
    bool _bool_1;
    bool _bool_2;
    int _int_1;
    int _int_2;
    float _float_1;
    float _float_2;
    float _float_3;
    float _float_4;
    float _float_5;
    float _float_6;
    float _float_7;
    float _float_8;
    float _float_9;
    float _float_10;
    string _string_1;
    string _string_2;
    string _string_3;
    Vector3 _vector3_1;
    Vector3 _vector3_2;

    /// <summary>
    /// Field names shared by the setters, the getters in LoadFromSavedData, SaveToDict,
    /// LoadFromDict and the Reset methods; renaming one changes the name under which that field is
    /// stored, saved and looked up everywhere at once.
    /// </summary>
    static string bool_1Key = "bool_1";
    static string bool_2Key = "bool_2";
    static string int_1Key = "int_1";
    static string int_2Key = "int_2";
    static string float_1Key = "float_1";
    static string float_2Key = "float_2";
    static string float_3Key = "float_3";
    static string float_4Key = "float_4";
    static string float_5Key = "float_5";
    static string float_6Key = "float_6";
    static string float_7Key = "float_7";
    static string float_8Key = "float_8";
    static string float_9Key = "float_9";
    static string float_10Key = "float_10";
    static string string_1Key = "string_1";
    static string string_2Key = "string_2";
    static string string_3Key = "string_3";
    static string vector3_1Key = "vector3_1";
    static string vector3_2Key = "vector3_2";

    public bool bool_1
    {
        get
        {
            return this._bool_1;
        }

        // Writes through to GDEDataManager only when the value actually changes. For example, if
        // _bool_1 is false, assigning false does nothing, while assigning true updates the field
        // first and then calls SetBool with the new value.
        set
        {
            if (this._bool_1 != value)
            {
                this._bool_1 = value;
                GDEDataManager.SetBool( this._key, bool_1Key, this._bool_1 );
            }
        }
    }

    public bool bool_2
    {
        get
        {
            return this._bool_2;
        }

        set
        {
            if (this._bool_2 != value)
            {
                this._bool_2 = value;
                GDEDataManager.SetBool( this._key, bool_2Key, this._bool_2 );
            }
        }
    }

    public int int_1
    {
        get
        {
            return this._int_1;
        }

        // Same change check as the other setters: assigning 5 when _int_1 already holds 5 makes no
        // SetInt call.
        set
        {
            if (this._int_1 != value)
            {
                this._int_1 = value;
                GDEDataManager.SetInt( this._key, int_1Key, this._int_1 );
            }
        }
    }

    public int int_2
    {
        get
        {
            return this._int_2;
        }

        set
        {
            if (this._int_2 != value)
            {
                this._int_2 = value;
                GDEDataManager.SetInt( this._key, int_2Key, this._int_2 );
            }
        }
    }

    public float float_1
    {
        get
        {
            return this._float_1;
        }

        // The float check uses plain inequality, with no tolerance, so 0.1f versus 0.10000001f
        // counts as a change. Because NaN != NaN is true, assigning NaN calls SetFloat every time.
        set
        {
            if (this._float_1 != value)
            {
                this._float_1 = value;
                GDEDataManager.SetFloat( this._key, float_1Key, this._float_1 );
            }
        }
    }

    public float float_2
    {
        get
        {
            return this._float_2;
        }

        set
        {
            if (this._float_2 != value)
            {
                this._float_2 = value;
                GDEDataManager.SetFloat( this._key, float_2Key, this._float_2 );
            }
        }
    }

    public float float_3
    {
        get
        {
            return this._float_3;
        }

        set
        {
            if (this._float_3 != value)
            {
                this._float_3 = value;
                GDEDataManager.SetFloat( this._key, float_3Key, this._float_3 );
            }
        }
    }

    public float float_4
    {
        get
        {
            return this._float_4;
        }

        set
        {
            if (this._float_4 != value)
            {
                this._float_4 = value;
                GDEDataManager.SetFloat( this._key, float_4Key, this._float_4 );
            }
        }
    }

    public float float_5
    {
        get
        {
            return this._float_5;
        }

        set
        {
            if (this._float_5 != value)
            {
                this._float_5 = value;
                GDEDataManager.SetFloat( this._key, float_5Key, this._float_5 );
            }
        }
    }

    public float float_6
    {
        get
        {
            return this._float_6;
        }

        set
        {
            if (this._float_6 != value)
            {
                this._float_6 = value;
                GDEDataManager.SetFloat( this._key, float_6Key, this._float_6 );
            }
        }
    }

    public float float_7
    {
        get
        {
            return this._float_7;
        }

        set
        {
            if (this._float_7 != value)
            {
                this._float_7 = value;
                GDEDataManager.SetFloat( this._key, float_7Key, this._float_7 );
            }
        }
    }

    public float float_8
    {
        get
        {
            return this._float_8;
        }

        set
        {
            if (this._float_8 != value)
            {
                this._float_8 = value;
                GDEDataManager.SetFloat( this._key, float_8Key, this._float_8 );
            }
        }
    }

    public float float_9
    {
        get
        {
            return this._float_9;
        }

        set
        {
            if (this._float_9 != value)
            {
                this._float_9 = value;
                GDEDataManager.SetFloat( this._key, float_9Key, this._float_9 );
            }
        }
    }

    public float float_10
    {
        get
        {
            return this._float_10;
        }

        // The last float setter follows the same pattern; each of the ten float properties passes
        // its own key, so a copy-paste slip in a key name would send the value to another field's
        // slot.
        set
        {
            if (this._float_10 != value)
            {
                this._float_10 = value;
                GDEDataManager.SetFloat( this._key, float_10Key, this._float_10 );
            }
        }
    }

    public string string_1
    {
        get
        {
            return this._string_1;
        }

        // String != compares contents, not references, so assigning an equal string built
        // elsewhere makes no write. Null to null makes none either, while null to "" counts as a
        // change.
        set
        {
            if (this._string_1 != value)
            {
                this._string_1 = value;
                GDEDataManager.SetString( this._key, string_1Key, this._string_1 );
            }
        }
    }

    public string string_2
    {
        get
        {
            return this._string_2;
        }

        set
        {
            if (this._string_2 != value)
            {
                this._string_2 = value;
                GDEDataManager.SetString( this._key, string_2Key, this._string_2 );
            }
        }
    }

    public string string_3
    {
        get
        {
            return this._string_3;
        }

        set
        {
            if (this._string_3 != value)
            {
                this._string_3 = value;
                GDEDataManager.SetString( this._key, string_3Key, this._string_3 );
            }
        }
    }

    public Vector3 vector3_1
    {
        get
        {
            return this._vector3_1;
        }

        // Unity's Vector3 != treats vectors that differ by only a very small amount as equal, so
        // such a tiny change is neither stored in the field nor sent to SetVector3.
        set
        {
            if (this._vector3_1 != value)
            {
                this._vector3_1 = value;
                GDEDataManager.SetVector3( this._key, vector3_1Key, this._vector3_1 );
            }
        }
    }

    public Vector3 vector3_2
    {
        get
        {
            return this._vector3_2;
        }

        set
        {
            if (this._vector3_2 != value)
            {
                this._vector3_2 = value;
                GDEDataManager.SetVector3( this._key, vector3_2Key, this._vector3_2 );
            }
        }
    }

    /// <summary>
    /// Builds the dictionary from the cached field values, read through the getters, not from
    /// GDEDataManager. The result holds the schema tag plus the entries produced by each field's
    /// ToGDEDict call.
    /// </summary>
    public override Dictionary<string,object> SaveToDict ()
    {
        var mergeDict = new Dictionary<string,object> ();
        // The "_gdeSchema" entry is added before any field, and it names the schema as "Trap".
        mergeDict.Add( "_gdeSchema", "Trap" );

        // Each ToGDEDict call wraps one value under its field key. That dictionary is then merged
        // in with the flag set to true on every call.
        mergeDict.Merge( true, bool_1.ToGDEDict( bool_1Key ) );
        mergeDict.Merge( true, bool_2.ToGDEDict( bool_2Key ) );
        mergeDict.Merge( true, int_1.ToGDEDict( int_1Key ) );
        mergeDict.Merge( true, int_2.ToGDEDict( int_2Key ) );
        mergeDict.Merge( true, float_1.ToGDEDict( float_1Key ) );
        mergeDict.Merge( true, float_2.ToGDEDict( float_2Key ) );
        mergeDict.Merge( true, float_3.ToGDEDict( float_3Key ) );
        mergeDict.Merge( true, float_4.ToGDEDict( float_4Key ) );
        mergeDict.Merge( true, float_5.ToGDEDict( float_5Key ) );
        mergeDict.Merge( true, float_6.ToGDEDict( float_6Key ) );
        mergeDict.Merge( true, float_7.ToGDEDict( float_7Key ) );
        mergeDict.Merge( true, float_8.ToGDEDict( float_8Key ) );
        mergeDict.Merge( true, float_9.ToGDEDict( float_9Key ) );
        mergeDict.Merge( true, float_10.ToGDEDict( float_10Key ) );
        mergeDict.Merge( true, string_1.ToGDEDict( string_1Key ) );
        mergeDict.Merge( true, string_2.ToGDEDict( string_2Key ) );
        mergeDict.Merge( true, string_3.ToGDEDict( string_3Key ) );
        mergeDict.Merge( true, vector3_1.ToGDEDict( vector3_1Key ) );
        mergeDict.Merge( true, vector3_2.ToGDEDict( vector3_2Key ) );
        return mergeDict;
    }
    

    public override void UpdateCustomItems( bool rebuildKeyList )
    {
    }

    /// <summary>
    /// Sets _key before anything else, so even the null-dictionary path leaves the item pointing at
    /// dataKey.
    /// </summary>
    public override void LoadFromDict( string dataKey, Dictionary<string, object> dict )
    {
        this._key = dataKey;
        // With no dictionary, the fields keep their current values except where LoadFromSavedData
        // replaces them.
        if (dict == null)
        {
            this.LoadFromSavedData( dataKey );
            return;
        }
        // C# requires an out argument to be assigned before the callee returns normally, so every
        // field here is overwritten on each call, including when its key is absent from dict.
        dict.TryGetBool( bool_1Key, out this._bool_1 );
        dict.TryGetBool( bool_2Key, out this._bool_2 );
        dict.TryGetInt( int_1Key, out this._int_1 );
        dict.TryGetInt( int_2Key, out this._int_2 );
        dict.TryGetFloat( float_1Key, out this._float_1 );
        dict.TryGetFloat( float_2Key, out this._float_2 );
        dict.TryGetFloat( float_3Key, out this._float_3 );
        dict.TryGetFloat( float_4Key, out this._float_4 );
        dict.TryGetFloat( float_5Key, out this._float_5 );
        dict.TryGetFloat( float_6Key, out this._float_6 );
        dict.TryGetFloat( float_7Key, out this._float_7 );
        dict.TryGetFloat( float_8Key, out this._float_8 );
        dict.TryGetFloat( float_9Key, out this._float_9 );
        dict.TryGetFloat( float_10Key, out this._float_10 );
        dict.TryGetString( string_1Key, out this._string_1 );
        dict.TryGetString( string_2Key, out this._string_2 );
        dict.TryGetString( string_3Key, out this._string_3 );
        dict.TryGetVector3( vector3_1Key, out this._vector3_1 );
        dict.TryGetVector3( vector3_2Key, out this._vector3_2 );

        // Runs after the dictionary values are in place, so saved values are applied over the
        // definition values and not the other way round.
        this.LoadFromSavedData( dataKey );
    }

    public override void LoadFromSavedData( string dataKey )
    {
        // Sets _key again so this method also works when called on its own.
        this._key = dataKey;
        // Each getter receives the field's current value as its third argument and the field takes
        // whatever it returns. Called from LoadFromDict, that current value is the one just read
        // from the dictionary.
        this._bool_1 = GDEDataManager.GetBool( this._key, bool_1Key, this._bool_1 );
        this._bool_2 = GDEDataManager.GetBool( this._key, bool_2Key, this._bool_2 );
        this._int_1 = GDEDataManager.GetInt( this._key, int_1Key, this._int_1 );
        this._int_2 = GDEDataManager.GetInt( this._key, int_2Key, this._int_2 );
        this._float_1 = GDEDataManager.GetFloat( this._key, float_1Key, this._float_1 );
        this._float_2 = GDEDataManager.GetFloat( this._key, float_2Key, this._float_2 );
        this._float_3 = GDEDataManager.GetFloat( this._key, float_3Key, this._float_3 );
        this._float_4 = GDEDataManager.GetFloat( this._key, float_4Key, this._float_4 );
        this._float_5 = GDEDataManager.GetFloat( this._key, float_5Key, this._float_5 );
        this._float_6 = GDEDataManager.GetFloat( this._key, float_6Key, this._float_6 );
        this._float_7 = GDEDataManager.GetFloat( this._key, float_7Key, this._float_7 );
        this._float_8 = GDEDataManager.GetFloat( this._key, float_8Key, this._float_8 );
        this._float_9 = GDEDataManager.GetFloat( this._key, float_9Key, this._float_9 );
        this._float_10 = GDEDataManager.GetFloat( this._key, float_10Key, this._float_10 );
        this._string_1 = GDEDataManager.GetString( this._key, string_1Key, this._string_1 );
        this._string_2 = GDEDataManager.GetString( this._key, string_2Key, this._string_2 );
        this._string_3 = GDEDataManager.GetString( this._key, string_3Key, this._string_3 );
        this._vector3_1 = GDEDataManager.GetVector3( this._key, vector3_1Key, this._vector3_1 );
        this._vector3_2 = GDEDataManager.GetVector3( this._key, vector3_2Key, this._vector3_2 );
    }

    /// <summary>
    /// The copy gets a new Guid-based key, so it is registered under its own name and does not
    /// share stored values with this item.
    /// </summary>
    public GDETrapData ShallowClone()
    {
        var newKeyName = System.Guid.NewGuid().ToString();
        var newData = new GDETrapData( newKeyName );

        // Copies go through the public setters, so each is compared with the new item's default
        // field value: false, 0, 0f, null or the zero vector. For example, copying int_1 = 0 makes
        // no SetInt call for the clone, while int_1 = 3 does.
        newData.bool_1 = this.bool_1;
        newData.bool_2 = this.bool_2;
        newData.int_1 = this.int_1;
        newData.int_2 = this.int_2;
        newData.float_1 = this.float_1;
        newData.float_2 = this.float_2;
        newData.float_3 = this.float_3;
        newData.float_4 = this.float_4;
        newData.float_5 = this.float_5;
        newData.float_6 = this.float_6;
        newData.float_7 = this.float_7;
        newData.float_8 = this.float_8;
        newData.float_9 = this.float_9;
        newData.float_10 = this.float_10;
        newData.string_1 = this.string_1;
        newData.string_2 = this.string_2;
        newData.string_3 = this.string_3;
        newData.vector3_1 = this.vector3_1;
        newData.vector3_2 = this.vector3_2;
        // Every field is a value type or an immutable string, so after the copy neither item can
        // change the other through a shared object.
        return newData;
    }

    /// <summary>
    /// Returns exactly what ShallowClone produced. Because the fields hold no mutable reference
    /// types, that copy already shares no state with this item.
    /// </summary>
    public GDETrapData DeepClone()
    {
        var newData = this.ShallowClone();

        return newData;
    }

    /// <summary>
    /// Restores one field's default in GDEDataManager and then rereads only that field from the
    /// item's dictionary, leaving every other cached field as it was.
    /// </summary>
    public void Reset_bool_1()
    {
        // The reset must come before Get so that the dictionary fetched next already holds the
        // default.
        GDEDataManager.ResetToDefault( this._key, bool_1Key );
        Dictionary<string,object> dict;
        GDEDataManager.Get( this._key, out dict );
        // Writes the backing field directly, so no SetBool call follows and the restored default
        // is not sent back through the setter.
        dict.TryGetBool( bool_1Key, out this._bool_1 );
    }

    public void Reset_bool_2()
    {
        GDEDataManager.ResetToDefault( this._key, bool_2Key );
        Dictionary<string,object> dict;
        GDEDataManager.Get( this._key, out dict );
        dict.TryGetBool( bool_2Key, out this._bool_2 );
    }

    public void Reset_int_1()
    {
        GDEDataManager.ResetToDefault( this._key, int_1Key );
        Dictionary<string,object> dict;
        GDEDataManager.Get( this._key, out dict );
        dict.TryGetInt( int_1Key, out this._int_1 );
    }

    /// <summary>
    /// Same three steps as the other Reset methods: reset the stored value, fetch the item
    /// dictionary, then read int_2 back into its field.
    /// </summary>
    public void Reset_int_2()
    {
        GDEDataManager.ResetToDefault( this._key, int_2Key );
        Dictionary<string,object> dict;
        GDEDataManager.Get( this._key, out dict );
        dict.TryGetInt( int_2Key, out this._int_2 );
    }

    public void Reset_float_1()
    {
        GDEDataManager.ResetToDefault( this._key, float_1Key );
        Dictionary<string,object> dict;
        GDEDataManager.Get( this._key, out dict );
        dict.TryGetFloat( float_1Key, out this._float_1 );
    }

    public void Reset_float_2()
    {
        GDEDataManager.ResetToDefault( this._key, float_2Key );
        Dictionary<string,object> dict;
        GDEDataManager.Get( this._key, out dict );
        dict.TryGetFloat( float_2Key, out this._float_2 );
    }

    public void Reset_float_3()
    {
        GDEDataManager.ResetToDefault( this._key, float_3Key );
        Dictionary<string,object> dict;
        GDEDataManager.Get( this._key, out dict );
        dict.TryGetFloat( float_3Key, out this._float_3 );
    }

    public void Reset_float_4()
    {
        GDEDataManager.ResetToDefault( this._key, float_4Key );
        Dictionary<string,object> dict;
        GDEDataManager.Get( this._key, out dict );
        dict.TryGetFloat( float_4Key, out this._float_4 );
    }

    public void Reset_float_5()
    {
        GDEDataManager.ResetToDefault( this._key, float_5Key );
        Dictionary<string,object> dict;
        GDEDataManager.Get( this._key, out dict );
        dict.TryGetFloat( float_5Key, out this._float_5 );
    }

    public void Reset_float_6()
    {
        GDEDataManager.ResetToDefault( this._key, float_6Key );
        Dictionary<string,object> dict;
        GDEDataManager.Get( this._key, out dict );
        dict.TryGetFloat( float_6Key, out this._float_6 );
    }

    public void Reset_float_7()
    {
        GDEDataManager.ResetToDefault( this._key, float_7Key );
        Dictionary<string,object> dict;
        GDEDataManager.Get( this._key, out dict );
        dict.TryGetFloat( float_7Key, out this._float_7 );
    }

    public void Reset_float_8()
    {
        GDEDataManager.ResetToDefault( this._key, float_8Key );
        Dictionary<string,object> dict;
        GDEDataManager.Get( this._key, out dict );
        dict.TryGetFloat( float_8Key, out this._float_8 );
    }

    public void Reset_float_9()
    {
        GDEDataManager.ResetToDefault( this._key, float_9Key );
        Dictionary<string,object> dict;
        GDEDataManager.Get( this._key, out dict );
        dict.TryGetFloat( float_9Key, out this._float_9 );
    }

    public void Reset_float_10()
    {
        GDEDataManager.ResetToDefault( this._key, float_10Key );
        Dictionary<string,object> dict;
        GDEDataManager.Get( this._key, out dict );
        dict.TryGetFloat( float_10Key, out this._float_10 );
    }

    /// <summary>
    /// Strings follow the same steps; TryGetString assigns _string_1 even if the reset left no
    /// entry for it.
    /// </summary>
    public void Reset_string_1()
    {
        GDEDataManager.ResetToDefault( this._key, string_1Key );
        Dictionary<string,object> dict;
        GDEDataManager.Get( this._key, out dict );
        dict.TryGetString( string_1Key, out this._string_1 );
    }

    public void Reset_string_2()
    {
        GDEDataManager.ResetToDefault( this._key, string_2Key );
        Dictionary<string,object> dict;
        GDEDataManager.Get( this._key, out dict );
        dict.TryGetString( string_2Key, out this._string_2 );
    }

    public void Reset_string_3()
    {
        GDEDataManager.ResetToDefault( this._key, string_3Key );
        Dictionary<string,object> dict;
        GDEDataManager.Get( this._key, out dict );
        dict.TryGetString( string_3Key, out this._string_3 );
    }

    /// <summary>
    /// Vector3 fields are reset the same way, reading the restored default back through
    /// TryGetVector3.
    /// </summary>
    public void Reset_vector3_1()
    {
        GDEDataManager.ResetToDefault( this._key, vector3_1Key );
        Dictionary<string,object> dict;
        GDEDataManager.Get( this._key, out dict );
        dict.TryGetVector3( vector3_1Key, out this._vector3_1 );
    }

    public void Reset_vector3_2()
    {
        GDEDataManager.ResetToDefault( this._key, vector3_2Key );
        Dictionary<string,object> dict;
        GDEDataManager.Get( this._key, out dict );
        dict.TryGetVector3( vector3_2Key, out this._vector3_2 );
    }

    /// <summary>
    /// Resets each of the nineteen field keys, in a different order from the declarations but
    /// covering the same set. It then reloads everything in one pass instead of calling the
    /// single-field Reset methods.
    /// </summary>
    public void ResetAll()
    {
        // Every reset runs before the single Get below, so the fetched dictionary reflects all
        // nineteen defaults together.
        GDEDataManager.ResetToDefault( this._key, int_1Key );
        GDEDataManager.ResetToDefault( this._key, int_2Key );
        GDEDataManager.ResetToDefault( this._key, float_1Key );
        GDEDataManager.ResetToDefault( this._key, float_2Key );
        GDEDataManager.ResetToDefault( this._key, float_3Key );
        GDEDataManager.ResetToDefault( this._key, float_4Key );
        GDEDataManager.ResetToDefault( this._key, float_5Key );
        GDEDataManager.ResetToDefault( this._key, float_6Key );
        GDEDataManager.ResetToDefault( this._key, float_7Key );
        GDEDataManager.ResetToDefault( this._key, float_8Key );
        GDEDataManager.ResetToDefault( this._key, float_9Key );
        GDEDataManager.ResetToDefault( this._key, float_10Key );
        GDEDataManager.ResetToDefault( this._key, bool_1Key );
        GDEDataManager.ResetToDefault( this._key, bool_2Key );
        GDEDataManager.ResetToDefault( this._key, vector3_1Key );
        GDEDataManager.ResetToDefault( this._key, vector3_2Key );
        GDEDataManager.ResetToDefault( this._key, string_1Key );
        GDEDataManager.ResetToDefault( this._key, string_2Key );
        GDEDataManager.ResetToDefault( this._key, string_3Key );
        Dictionary<string,object> dict;
        GDEDataManager.Get( this._key, out dict );
        // Passes the fetched dictionary to LoadFromDict, so fields are filled from it and then
        // overlaid by LoadFromSavedData. If Get yields null, only the LoadFromSavedData step runs.
        LoadFromDict( this._key, dict );
    }
}
}
