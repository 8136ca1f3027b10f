/*
 * Runs the 3D lobby scene behind the lobby menus, with four rooms: Garage, Studio, Vehicle Shop
 * and Delivery. Awake finds child objects by hierarchy path and caches them, Start hides the rooms
 * and subscribes to events, and from then on the class reacts to lobby events and to animation
 * events raised by its own EventController. Those handlers take models from the object pool, swap
 * room materials and run timed coroutines for effects and sounds. Some steps queue events back to
 * the UI, such as delivery phase changes and studio picks. Room state lives in shared fields,
 * chiefly the per-category equipment map and the list of delivery slots.
 */
using DarkTonic.MasterAudio;
using Common;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using UnityEngine;

/// <summary>
/// Fields and methods are grouped by room. Every object lookup tolerates a missing child by leaving
/// its field null, and every later use checks for null, so a trimmed scene hierarchy disables
/// features without throwing.
/// </summary>
public class BaseCampController : MonoBehaviour 
{
    /*****************************************************************
     * Common
     *****************************************************************/
    public float ShopManEnterSpeed;
    public float ShopManRotateDuration;
    /// <summary>
    /// Intensity units per second removed by LightOffProcess. It is multiplied by Time.deltaTime
    /// each frame, so the fade time does not depend on frame rate.
    /// </summary>
    public float LightOffSpeed;
    /// <summary>
    /// Intensity units per second added by LightOnProcess until the light is back at
    /// _defaultLightIntensity.
    /// </summary>
    public float LightOnSpeed;

    /// <summary>
    /// Scene-wide directional light, looked up by its root path. If it is absent, both light
    /// coroutines exit at once and the delivery basic light is never toggled by them.
    /// </summary>
    private Light _light;
    /// <summary>
    /// Intensity captured in Awake before any fading. LightOnProcess restores the light to this
    /// value.
    /// </summary>
    private float _defaultLightIntensity;
    /// <summary>
    /// Component on the same GameObject that delivers EvntInternalAnimationEvent, which is how
    /// animator clips in the rooms drive the sequences below.
    /// </summary>
    private EventController _ec;

    /// <summary>
    /// Dimmed level LightOffProcess fades to and clamps at.
    /// </summary>
    private readonly float _kOffLightIntensity = 0.1f;

    /// <summary>
    /// Caches scene references only. The room Initialize methods must run before Start, because
    /// Start reads the RoomInfo fields they fill. All lookup paths are relative to this transform.
    /// </summary>
    void Awake()
    {
        GameObject l = GameObject.Find( "/Directional Light" );
        if( l != null )
        {
            _light = l.GetComponent<Light>();
            _defaultLightIntensity = _light.intensity;
        }
        _ec = GetComponent<EventController>();

        // Fixed buffer for Physics.RaycastNonAlloc, so one tap can report at most 8 hits. Hits
        // beyond eight are dropped by the physics call.
        _raycastCache = new RaycastHit[8];

        InitializeRooms();
        InitializeGarage();
        InitializeDelivery();
        InitializeStudio();
        InitializeVehicleShop();
    }

    /// <summary>
    /// Puts every room into its hidden state, marks no room as current, then registers handlers.
    /// Events raised before Start runs are not received.
    /// </summary>
    void Start()
    {
        if( _delivery.Room != null )
        {
            // The delivery room is switched on and straight back off so that its objects go
            // through their first activation once, during startup. Without it, that first
            // activation would happen when the player first opens Delivery.
            _delivery.Room.SetActive( true );
            _delivery.Room.SetActive( false );
        }
        if( _garage.Room != null )
        {
            _garage.Room.SetActive( false );
        }
        if( _studio.Room != null )
        {
            _studio.Room.SetActive( false );
        }
        if( _vehicleShop.Room != null )
        {
            _vehicleShop.Room.SetActive( false );
        }
        // With no current room, the first RoomChangeProcess call finds nothing to hide and only
        // activates the requested room.
        _currentRoomType = LobbyMenuType.None;
        _roomChanging = false;

        if( _ec != null )
        {
            // Animation events from this object's EventController go to the OnEvent overload for
            // EvntInternalAnimationEvent.
            _ec.AddListener<EvntInternalAnimationEvent>( OnEvent );
        }

        // Each event type is bound to the OnEvent overload whose parameter matches it. Overload
        // resolution picks the method from the generic argument, so adding an event means adding
        // both a listener line and a matching overload.
        EventManager.Instance.AddListener<EvntGameInitialLoading>( OnEvent );
        EventManager.Instance.AddListener<EvntLobbyDeliveryBox>( OnEvent );
        EventManager.Instance.AddListener<EvntLobbyDeliveryBoxRollIndex>( OnEvent );
        EventManager.Instance.AddListener<EvntLobbyDeliveryPhase>( OnEvent );
        EventManager.Instance.AddListener<EvntLobbyMenuChange>( OnEvent );
        EventManager.Instance.AddListener<EvntLobbySelectBrand>( OnEvent );
        EventManager.Instance.AddListener<EvntLobbySelectRentalSlot>( OnEvent );
        EventManager.Instance.AddListener<EvntLobbySelectVehicle>( OnEvent );
        EventManager.Instance.AddListener<EvntLobbyStudioActivateSEQ>( OnEvent );
        EventManager.Instance.AddListener<EvntLobbyStudioReturnSEQ>( OnEvent );
        EventManager.Instance.AddListener<EvntLobbyStudioSelectSEQ>( OnEvent );
        EventManager.Instance.AddListener<EvntLobbyVehicleShopActivate>( OnEvent );
        EventManager.Instance.AddListener<EvntLobbyVehicleShopBoxOpen>( OnEvent );
        EventManager.Instance.AddListener<EvntLobbyVehicleShopFinalize>( OnEvent );
    }

    /// <summary>
    /// Only the Studio room needs per-frame work (touch picking). It is keyed on _currentRoomType,
    /// which only RoomChangeProcess sets, not on the UI menu type that the event handlers read.
    /// </summary>
    void Update()
    {
        switch( _currentRoomType )
        {
            case LobbyMenuType.Studio:
            {
                UpdateStudioPicking();
            }
            break;

            default:
            {
            }
            break;
        }
    }

    /*****************************************************************
     * Rooms
     *****************************************************************/
    private struct RoomInfo
    {
        /// <summary>
        /// A struct, so GetRoomInfoFromType hands back copies. Assigning into a returned value
        /// would not change the stored field.
        /// </summary>
        public GameObject       Room;
        public Animator         Animator;
    }

    private RoomInfo            _delivery;
    private RoomInfo            _garage;
    private RoomInfo            _studio;
    private RoomInfo            _vehicleShop;

    /// <summary>
    /// Room shown by RoomChangeProcess. Start sets it to None and only RoomChangeProcess changes it
    /// after that.
    /// </summary>
    private LobbyMenuType       _currentRoomType;
    /// <summary>
    /// Checked at the top of RoomChangeProcess to refuse a new change.
    /// </summary>
    private bool                _roomChanging;
    
    /// <summary>
    /// Fills the four RoomInfo fields from children under "Rooms". A missing child leaves that
    /// room's Room and Animator null, and GetRoomInfoFromType then returns that empty pair.
    /// </summary>
    private void InitializeRooms()
    {
        _delivery = new RoomInfo();
        _garage = new RoomInfo();
        _studio = new RoomInfo();
        _vehicleShop = new RoomInfo();

        Transform trDelivery = transform.FindChild( "Rooms/Delivery" );
        if( trDelivery != null )
        {
            _delivery.Room = trDelivery.gameObject;
            _delivery.Animator = trDelivery.GetComponent<Animator>();
        }
        Transform trGarage = transform.FindChild( "Rooms/Garage" );
        if( trGarage != null )
        {
            _garage.Room = trGarage.gameObject;
            _garage.Animator = trGarage.GetComponent<Animator>();
        }
        Transform trVehicleShop = transform.FindChild( "Rooms/Vehicle Shop" );
        if( trVehicleShop != null )
        {
            _vehicleShop.Room = trVehicleShop.gameObject;
            _vehicleShop.Animator = trVehicleShop.GetComponent<Animator>();
        }
        Transform trStudio = transform.FindChild( "Rooms/Studio" );
        if( trStudio != null )
        {
            _studio.Room = trStudio.gameObject;
            _studio.Animator = trStudio.GetComponent<Animator>();
        }
    }

    /// <summary>
    /// Public coroutine that hides the current room and shows another. Example from Garage to
    /// Studio: the Garage animator gets the "Disappear" trigger, Garage is deactivated 0.3 s later,
    /// one frame passes, _currentRoomType becomes Studio and the Studio root is activated.
    /// </summary>
    public IEnumerator RoomChangeProcess( LobbyMenuType menu_type )
    {
        if( _roomChanging )
        {
            yield break;
        }
        // Asking for the room already shown does nothing. The None check lets a request for None
        // run through, and that request only hides the current room.
        if( _currentRoomType != LobbyMenuType.None && _currentRoomType == menu_type )
        {
            yield break;
        }

        // The trigger fires before the wait so the room's disappear animation has 0.3 s to play
        // before the object is switched off and the animation is cut.
        RoomInfo room = GetRoomInfoFromType( _currentRoomType );
        if( room.Animator != null )
        {
            room.Animator.SetTrigger( "Disappear" );
        }

        yield return new WaitForSeconds( 0.3f );

        if( room.Room != null )
        {
            room.Room.SetActive( false );
        }

        // One frame passes between deactivating the old room and enabling the new one, so both
        // rooms are never enabled in the same frame.
        yield return null;

        // Set before the new room is activated, so Update starts studio picking in the same frame
        // the Studio becomes visible.
        _currentRoomType = menu_type;
        room = GetRoomInfoFromType( _currentRoomType );
        if( room.Room != null )
        {
            room.Room.SetActive( true );
        }

        yield return null;
    }

    /// <summary>
    /// Maps a menu type to its room. None or any other type gets an empty RoomInfo whose null
    /// members make the callers skip every step.
    /// </summary>
    private RoomInfo GetRoomInfoFromType( LobbyMenuType menu_type )
    {
        switch( menu_type )
        {
            case LobbyMenuType.Delivery:        return _delivery;
            case LobbyMenuType.Garage:          return _garage;
            case LobbyMenuType.Studio:          return _studio;
            case LobbyMenuType.VehicleShop:     return _vehicleShop;
            default:                            break;
        }

        return new RoomInfo();
    }

    /*****************************************************************
     * Garage
     *****************************************************************/
    private GameObject                  _garageVehicle; 
    /// <summary>
    /// Pooled booth under the garage Brand Booth anchor. It is either a brand booth or the rental
    /// shop booth.
    /// </summary>
    private GameObject                  _garageBrandBooth; 
    private Transform                   _trVehicleSpawnSpot;
    private Transform                   _trGarageBrandBooth; 
    /// <summary>
    /// Model id of the vehicle now in the garage, or empty. CreateGarageVehicle uses it to skip
    /// re-spawning the same model.
    /// </summary>
    private string                      _garageVehicleID;
    /// <summary>
    /// Brand key of the current garage booth. It is empty when none is shown or when the rental
    /// shop booth is shown.
    /// </summary>
    private string                      _garageBoothID;

    /// <summary>
    /// Resets garage state and caches the two anchors. The anchors stay null if missing, and pooled
    /// objects are then handed a null parent.
    /// </summary>
    private void InitializeGarage()
    {
        _garageVehicle              = null;
        _garageBrandBooth           = null;
        _garageVehicleID            = string.Empty;
        _garageBoothID              = string.Empty;
        
        Transform trGarageBrandBooth = transform.FindChild( "Rooms/Garage/Brand Booth" );
        if( trGarageBrandBooth != null )
        {
            _trGarageBrandBooth = trGarageBrandBooth;
        }

        Transform trVehicleSpawnSpot = transform.FindChild( "Rooms/Garage/Spawn Spot" );
        if( trVehicleSpawnSpot != null )
        {
            _trVehicleSpawnSpot = trVehicleSpawnSpot;
        }
    }

    /// <summary>
    /// Returns the garage vehicle to the pool. The id is cleared only together with the object, so
    /// an id can never outlive its model.
    /// </summary>
    private void ClearGarageVehicle()
    {
        if( _garageVehicle != null )
        {
            ObjectPoolManager.Instance.ReturnGameObject( _garageVehicle );

            _garageVehicle      = null;
            _garageVehicleID    = string.Empty;
        }
    }

    /// <summary>
    /// Swaps the garage vehicle for a pooled instance of model_id. An empty id is ignored and the
    /// same id keeps the current model. Because the old model is cleared before the pool is asked,
    /// a failed fetch leaves the garage empty with an empty id.
    /// </summary>
    private void CreateGarageVehicle( string model_id )
    {
        if( string.IsNullOrEmpty( model_id ) )
        {
            return;
        }

        if( !string.IsNullOrEmpty( _garageVehicleID ) && _garageVehicleID.Equals( model_id ) )
        {
            return;
        }

        ClearGarageVehicle();

        GameObject newVehicle = ObjectPoolManager.Instance.GetGameObject( model_id );
        if( newVehicle == null )
        {
            return;
        }
        
        // GarageMode is set before OnUsed receives the spawn spot. The local position and rotation
        // are then zeroed, so the model sits at the origin of the parent it ends up under.
        LobbyModel lm = newVehicle.GetComponent<LobbyModel>();
        if( lm != null )
        {
            lm.GarageMode = true;
            lm.OnUsed( _trVehicleSpawnSpot );
        }

        if( newVehicle.transform != null )
        {
            newVehicle.transform.localPosition      = Vector3.zero;
            newVehicle.transform.localRotation      = Quaternion.identity;
        }
        
        _garageVehicle      = newVehicle;
        _garageVehicleID    = model_id;
    }

    /// <summary>
    /// Replaces the garage booth with the one for brand_key. The brand data is looked up before the
    /// old booth is released, so an unknown key leaves the current booth in place.
    /// </summary>
    private void CreateGarageBrandBooth( string brand_key )
    {
        if( string.IsNullOrEmpty( brand_key ) )
        {
            return;
        }
        if( !string.IsNullOrEmpty( _garageBoothID ) && _garageBoothID.Equals( brand_key ) )
        {
            return;
        }

        GameDataEditor.GDEBrandData bd = CoreManager.Instance.GetBrandData( brand_key );
        if( bd == null )
        {
            return;
        }

        if( _garageBrandBooth != null )
        {
            ObjectPoolManager.Instance.ReturnGameObject( _garageBrandBooth );
            
            _garageBrandBooth   = null;
            _garageBoothID      = string.Empty;
        }

        // The pool key comes from the brand record's booth_prefab_id, not from the brand key
        // itself.
        GameObject newBrandBooth = ObjectPoolManager.Instance.GetGameObject( bd.booth_prefab_id );
        if( newBrandBooth == null )
        {
            return;
        }
        
        ObjectPoolEntry lm = newBrandBooth.GetComponent<ObjectPoolEntry>();
        if( lm != null )
        {
            lm.OnUsed( _trGarageBrandBooth );
        }
        
        if( newBrandBooth.transform != null )
        {
            newBrandBooth.transform.localPosition       = Vector3.zero;
            newBrandBooth.transform.localRotation       = Quaternion.identity;
        }

        _garageBrandBooth   = newBrandBooth;
        _garageBoothID      = brand_key;
    }

    /// <summary>
    /// Always replaces the garage booth with the fixed rental shop booth. _garageBoothID stays
    /// empty, so a later CreateGarageBrandBooth call is never skipped as a repeat.
    /// </summary>
    void CreateRentalShopBooth()
    {
        if( _garageBrandBooth != null )
        {
            ObjectPoolManager.Instance.ReturnGameObject( _garageBrandBooth );
            _garageBrandBooth = null;
            _garageBoothID = string.Empty;
        }
        
        GameObject shopBooth = ObjectPoolManager.Instance.GetGameObject( "Brand_Booth_Rental_Shop" );
        if( shopBooth == null )
        {
            return;
        }
        
        ObjectPoolEntry lm = shopBooth.GetComponent<ObjectPoolEntry>();
        if( lm != null )
        {
            lm.OnUsed( _trGarageBrandBooth );
        }

        if( shopBooth.transform != null )
        {
            shopBooth.transform.localPosition   = Vector3.zero;
            shopBooth.transform.localRotation   = Quaternion.identity;
        }

        _garageBrandBooth   = shopBooth;
    }

    /// <summary>
    /// Shows a rental shop vehicle. Its data is checked first, then the vehicle is cleared and the
    /// rental booth spawned, then after 0.15 s the model appears. Clearing first also resets
    /// _garageVehicleID, so the model is spawned again even if it matches the previous one.
    /// </summary>
    IEnumerator RentalShopSelectVehicleProcess( string vehicle_key )
    {
        GameDataEditor.GDEVehicleData vd = null;
        if( !CoreManager.Instance.GetVehicleData( vehicle_key, out vd ) )
        {
            yield break;
        }

        ClearGarageVehicle();
        CreateRentalShopBooth();

        yield return new WaitForSeconds( 0.15f );
        
        CreateGarageVehicle( vd.model_id );
    }


    /*****************************************************************
     * Studio
     *****************************************************************/
    private GameObject                              _studioEquipEffect;
    /// <summary>
    /// Effect objects under Studio/Effects, switched on by StudioEquipEffectProcess and all
    /// switched off 4.5 s later.
    /// </summary>
    private GameObject                              _studioEquipEffectMaterial;
    private GameObject                              _studioEquipEffectSpeaker;
    private Transform                               _trStudioEquipEffect;
    /// <summary>
    /// Renderer of the studio room shell. Equipment of the Material category recolours it by
    /// replacing all of its materials.
    /// </summary>
    private MeshRenderer                            _mrStudioRoom;

    /// <summary>
    /// Anchor transform per equipment category. A missing child stores a null value, and equipment
    /// for that category is then handed a null parent.
    /// </summary>
    private Dictionary<StudioEquipmentType,Transform> _trSEQParents;
    /// <summary>
    /// Equipped object per category, seeded with null for nine categories. For Speaker it holds the
    /// left half, and the right half is in _seqRightSpeaker. Material has no entry here.
    /// </summary>
    private Dictionary<StudioEquipmentType,GameObject> _seqs;
    private GameObject                              _seqRightSpeaker;

    /// <summary>
    /// Temporary preview objects. _previewSEQ2 is used only for the right speaker.
    /// ResetStudioPreviewState returns both to the pool.
    /// </summary>
    private GameObject          _previewSEQ1;
    private GameObject          _previewSEQ2;
    /// <summary>
    /// Room materials saved before a material preview. Null means there is nothing to restore.
    /// </summary>
    private Material[]          _originalMaterials;

    /// <summary>
    /// Category the studio UI has selected. It is None after a return or a menu change, which makes
    /// ShowCurrentSEQ and HideCurrentSEQ do nothing.
    /// </summary>
    private StudioEquipmentType _currentSEQCategory;

    /// <summary>
    /// Both dictionaries are created even when the Equipments child is missing. In that case they
    /// stay empty, and every category lookup fails gracefully.
    /// </summary>
    private void InitializeStudio()
    {
        _trSEQParents                   = new Dictionary<StudioEquipmentType, Transform>();
        _seqs                           = new Dictionary<StudioEquipmentType, GameObject>();

        Transform trStudioRoom = transform.FindChild( "Rooms/Studio/Room" );
        if( trStudioRoom != null )
        {
            _mrStudioRoom = trStudioRoom.GetComponent<MeshRenderer>();
        }

        Transform trStudioSEQs = transform.FindChild( "Rooms/Studio/Equipments" );
        if( trStudioSEQs != null )
        {
            _trSEQParents.Add( StudioEquipmentType.Cabinet, trStudioSEQs.FindChild( "Cabinet" ) );
            _trSEQParents.Add( StudioEquipmentType.Camera, trStudioSEQs.FindChild( "Camera" ) );
            _trSEQParents.Add( StudioEquipmentType.Chair, trStudioSEQs.FindChild( "Chair" ) );
            _trSEQParents.Add( StudioEquipmentType.Desk, trStudioSEQs.FindChild( "Desk" ) );
            _trSEQParents.Add( StudioEquipmentType.Light, trStudioSEQs.FindChild( "Light" ) );
            _trSEQParents.Add( StudioEquipmentType.MIC, trStudioSEQs.FindChild( "MIC" ) );
            _trSEQParents.Add( StudioEquipmentType.Monitor, trStudioSEQs.FindChild( "Monitor" ) );
            _trSEQParents.Add( StudioEquipmentType.PC, trStudioSEQs.FindChild( "PC" ) );
            _trSEQParents.Add( StudioEquipmentType.Speaker, trStudioSEQs.FindChild( "Speaker" ) );

            _seqs.Add( StudioEquipmentType.Cabinet, null );
            _seqs.Add( StudioEquipmentType.Camera, null );
            _seqs.Add( StudioEquipmentType.Chair, null );
            _seqs.Add( StudioEquipmentType.Desk, null );
            _seqs.Add( StudioEquipmentType.Light, null );
            _seqs.Add( StudioEquipmentType.MIC, null );
            _seqs.Add( StudioEquipmentType.Monitor, null );
            _seqs.Add( StudioEquipmentType.PC, null );
            _seqs.Add( StudioEquipmentType.Speaker, null );
        }

        Transform trStudioEffects = transform.FindChild( "Rooms/Studio/Effects" );
        if( trStudioEffects != null )
        {
            Transform eq = trStudioEffects.FindChild( "Equip" );
            if( eq != null )
            {
                _studioEquipEffect      = eq.gameObject;
                _trStudioEquipEffect    = eq;
            }
            
            Transform es = trStudioEffects.FindChild( "Equip Speaker" );
            if( es != null )
            {
                _studioEquipEffectSpeaker = es.gameObject;
            }

            Transform em = trStudioEffects.FindChild( "Equip Material" );
            if( em != null )
            {
                _studioEquipEffectMaterial = em.gameObject;
            }
        }
    }

    /// <summary>
    /// Equips one item by category. Speaker and Material have their own paths. Every other category
    /// takes one pooled prefab, tags it with the data key and places it under the category anchor.
    /// </summary>
    private void AllocateStudioEquipment( GameDataEditor.GDEStudioEquipmentData data )
    {
        if( data == null )
        {
            return;
        }
        if( string.IsNullOrEmpty( data.Key ) )
        {
            return;
        }
        
        StudioEquipmentType type = GameLogicUtility.ConvertToSEQType( data.category );
        switch( type )
        {
            case StudioEquipmentType.Speaker:
            {
                AllocateStudioEquipmentForSpeaker( data );
            }
            break;

            case StudioEquipmentType.Material:
            {
                AllocateStudioEquipmentForMaterial( data );
            }
            break;

            default:
            {
                GameObject newEquip = ObjectPoolManager.Instance.GetGameObject( data.prefab_id );
                if( newEquip == null )
                {
                    return;
                }
                
                StudioEquipment se = newEquip.GetComponent<StudioEquipment>();
                if( se == null )
                {
                    // An object without StudioEquipment is destroyed outright instead of going
                    // back to the pool, and nothing is equipped.
                    Destroy( newEquip );
                    return;
                }
                
                se.DataKey = data.Key;
                se.OnUsed( GetSEQParent( type ) );
                newEquip.transform.localPosition    = Vector3.zero;
                newEquip.transform.localRotation    = Quaternion.identity;
                newEquip.transform.localScale       = Vector3.one;

                // Only categories seeded in InitializeStudio are tracked. Any other category's
                // object is still spawned but not stored.
                if( _seqs != null && _seqs.ContainsKey( type ) )
                {
                    _seqs[type] = newEquip;
                }
            }
            break;
        }
    }

    /// <summary>
    /// Speakers come as two pool prefabs named from prefab_id with a suffix. For a prefab_id of "P"
    /// the keys are "P_L" and "P_R", placed under the Speaker anchor's "L" and "R" children.
    /// </summary>
    private void AllocateStudioEquipmentForSpeaker( GameDataEditor.GDEStudioEquipmentData data )
    {
        if( data == null )
        {
            return;
        }
        if( string.IsNullOrEmpty( data.Key ) )
        {
            return;
        }

        // Shared StringBuilder from ResourceManager. Length is reset to 0 before each key is
        // built, because the builder keeps its previous contents.
        StringBuilder sb = ResourceManager.Instance.StringBuilder;
        if( sb == null )
        {
            return;
        }

        StudioEquipmentType type    = StudioEquipmentType.Speaker;
        Transform parent            = GetSEQParent( type );
        
        // Left Speaker
        sb.Length = 0;
        sb.AppendFormat( "{0}_L", data.prefab_id );

        Transform parentL = null;
        if( parent != null )
        {
            parentL = parent.FindChild( "L" );
        }
        
        // If the left half cannot be fetched, the right is never tried. If the right fails, the
        // left is already stored in _seqs and stays equipped alone.
        GameObject newEquipL = ObjectPoolManager.Instance.GetGameObject( sb.ToString() );
        if( newEquipL == null )
        {
            return;
        }
        
        StudioEquipment seL = newEquipL.GetComponent<StudioEquipment>();
        if( seL == null )
        {
            Destroy( newEquipL );
            return;
        }
        
        seL.DataKey = data.Key;
        seL.OnUsed( parentL );
        newEquipL.transform.localPosition     = Vector3.zero;
        newEquipL.transform.localRotation     = Quaternion.identity;
        newEquipL.transform.localScale        = Vector3.one;
        
        if( _seqs != null && _seqs.ContainsKey( type ) )
        {
            _seqs[type] = newEquipL;
        }

        // Right Speaker
        sb.Length = 0;
        sb.AppendFormat( "{0}_R", data.prefab_id );
        Transform parentR = null;
        if( parent != null )
        {
            parentR = parent.FindChild( "R" );
        }
        
        GameObject newEquipR = ObjectPoolManager.Instance.GetGameObject( sb.ToString() );
        if( newEquipR == null )
        {
            return;
        }
        
        StudioEquipment seR = newEquipR.GetComponent<StudioEquipment>();
        if( seR == null )
        {
            Destroy( newEquipR );
            return;
        }
        
        seR.DataKey = data.Key;
        seR.OnUsed( parentR );
        newEquipR.transform.localPosition     = Vector3.zero;
        newEquipR.transform.localRotation     = Quaternion.identity;
        newEquipR.transform.localScale        = Vector3.one;
        
        // The right half is tracked separately, so RemoveStudioEquipment, ShowCurrentSEQ and
        // HideCurrentSEQ must handle it explicitly for Speaker.
        _seqRightSpeaker = newEquipR;
    }

    /// <summary>
    /// Equips a room material by putting the same material into every slot of the room renderer.
    /// </summary>
    private void AllocateStudioEquipmentForMaterial( GameDataEditor.GDEStudioEquipmentData data )
    {
        if( _mrStudioRoom == null )
        {
            return;
        }
        if( data == null )
        {
            return;
        }
        if( string.IsNullOrEmpty( data.Key ) )
        {
            return;
        }

        // The materials array is read, edited and assigned back. Changing the array Unity returns
        // does not update the renderer by itself.
        Material[] mats = _mrStudioRoom.materials;
        for( int i = 0; i < mats.Length; ++i )
        {
            mats[i] = ResourceManager.Instance.GetSEQRoomMaterial( data.prefab_id );
        }
        _mrStudioRoom.materials = mats;

        // Clearing the saved originals matters: ResetStudioPreviewState runs right after
        // equipping, and without this it would put the pre-preview materials back over the one
        // just equipped.
        _originalMaterials = null;
    }

    /// <summary>
    /// Returns the equipped object for a category to the pool and nulls its slot. Categories
    /// without an entry, such as Material, return early.
    /// </summary>
    private void RemoveStudioEquipment( StudioEquipmentType category )
    {
        if( _seqs == null )
        {
            return;
        }
        
        GameObject so = null;
        if( !_seqs.TryGetValue( category, out so ) )
        {
            return;
        }
        
        if( so != null )
        {
            ObjectPoolManager.Instance.ReturnGameObject( so );
            _seqs[category] = null;
        }
        // The right speaker is released even when the left slot was already null.
        if( category == StudioEquipmentType.Speaker && _seqRightSpeaker != null )
        {
            ObjectPoolManager.Instance.ReturnGameObject( _seqRightSpeaker );
            _seqRightSpeaker = null;
        }
    }

    /// <summary>
    /// Shows a not-yet-equipped item in place. Callers hide the equipped item and reset any older
    /// preview first, because only the newest preview object is tracked.
    /// </summary>
    private void PreviewStudioEquipment( GameDataEditor.GDEStudioEquipmentData data )
    {
        if( data == null )
        {
            return;
        }
        
        StudioEquipmentType type = GameLogicUtility.ConvertToSEQType( data.category );
        switch( type )
        {
            case StudioEquipmentType.Material:
            {
                PreviewStudioEquipmentForMaterial( data.prefab_id );
            }
            break;

            case StudioEquipmentType.Speaker:
            {
                PreviewStudioEquipmentForSpeaker( data );
            }
            break;

            default:
            {
                GameObject newEquip = ObjectPoolManager.Instance.GetGameObject( data.prefab_id );
                if( newEquip == null )
                {
                    return;
                }
                
                StudioEquipment se = newEquip.GetComponent<StudioEquipment>();
                if( se == null )
                {
                    Destroy( newEquip );
                    return;
                }
                
                se.DataKey = data.Key;
                se.OnUsed( GetSEQParent( type ) );
                
                // Same spawn steps as AllocateStudioEquipment, plus OnStudioPreview. The object is
                // kept in _previewSEQ1 and not in _seqs, so it never counts as equipped.
                se.OnStudioPreview();
                newEquip.transform.localPosition    = Vector3.zero;
                newEquip.transform.localRotation    = Quaternion.identity;
                newEquip.transform.localScale       = Vector3.one;

                _previewSEQ1 = newEquip;
            }
            break;
        }
    }

    /// <summary>
    /// Preview version of the two-part speaker spawn. Left goes into _previewSEQ1 and right into
    /// _previewSEQ2, and a failed right half leaves the left preview shown.
    /// </summary>
    private void PreviewStudioEquipmentForSpeaker( GameDataEditor.GDEStudioEquipmentData data )
    {
        if( data == null )
        {
            return;
        }

        StringBuilder sb = ResourceManager.Instance.StringBuilder;
        if( sb == null )
        {
            return;
        }

        StudioEquipmentType type    = StudioEquipmentType.Speaker;
        Transform parent            = GetSEQParent( type );
        
        // Left Speaker
        sb.Length = 0;
        sb.AppendFormat( "{0}_L", data.prefab_id );

        Transform parentL = null;
        if( parent != null )
        {
            parentL = parent.FindChild( "L" );
        }
        
        GameObject newEquipL = ObjectPoolManager.Instance.GetGameObject( sb.ToString() );
        if( newEquipL == null )
        {
            return;
        }
        
        StudioEquipment seL = newEquipL.GetComponent<StudioEquipment>();
        if( seL == null )
        {
            Destroy( newEquipL );
            return;
        }
        
        seL.DataKey = data.Key;
        seL.OnUsed( parentL );
        seL.OnStudioPreview();
        newEquipL.transform.localPosition     = Vector3.zero;
        newEquipL.transform.localRotation     = Quaternion.identity;
        newEquipL.transform.localScale        = Vector3.one;
        
        _previewSEQ1 = newEquipL;

        // Right Speaker
        sb.Length = 0;
        sb.AppendFormat( "{0}_R", data.prefab_id );
        Transform parentR = null;
        if( parent != null )
        {
            parentR = parent.FindChild( "R" );
        }
        
        GameObject newEquipR = ObjectPoolManager.Instance.GetGameObject( sb.ToString() );
        if( newEquipR == null )
        {
            return;
        }
        
        StudioEquipment seR = newEquipR.GetComponent<StudioEquipment>();
        if( seR == null )
        {
            Destroy( newEquipR );
            return;
        }
        
        seR.DataKey = data.Key;
        seR.OnUsed( parentR );
        seR.OnStudioPreview();
        newEquipR.transform.localPosition     = Vector3.zero;
        newEquipR.transform.localRotation     = Quaternion.identity;
        newEquipR.transform.localScale        = Vector3.one;
        
        _previewSEQ2 = newEquipR;
    }

    /// <summary>
    /// Saves the current materials, then fills every slot with the preview material. If it is
    /// called twice without a reset, the saved array would be the first preview's materials rather
    /// than the room's real ones.
    /// </summary>
    private void PreviewStudioEquipmentForMaterial( string material_id )
    {
        if( _mrStudioRoom == null )
        {
            return;
        }
        if( material_id == null )
        {
            return;
        }
        if( string.IsNullOrEmpty( material_id ) )
        {
            return;
        }

        _originalMaterials = _mrStudioRoom.materials;

        Material[] mats = _mrStudioRoom.materials;
        for( int i = 0; i < mats.Length; ++i )
        {
            mats[i] = ResourceManager.Instance.GetSEQRoomMaterial( material_id );
        }
        _mrStudioRoom.materials = mats;
    }

    /// <summary>
    /// Undoes a preview by returning both preview objects and restoring saved materials once. The
    /// saved array is then dropped, so a second call changes nothing.
    /// </summary>
    private void ResetStudioPreviewState()
    {
        if( _previewSEQ1 != null )
        {
            ObjectPoolManager.Instance.ReturnGameObject( _previewSEQ1 );
            _previewSEQ1 = null;
        }
        if( _previewSEQ2 != null )
        {
            ObjectPoolManager.Instance.ReturnGameObject( _previewSEQ2 );
            _previewSEQ2 = null;
        }

        if( _mrStudioRoom != null && _originalMaterials != null )
        {
            _mrStudioRoom.materials = _originalMaterials;
            _originalMaterials = null;
        }
    }

    /// <summary>
    /// Re-shows the equipped item of the selected category, with or without highlight. Both speaker
    /// halves are handled when the category is Speaker.
    /// </summary>
    private void ShowCurrentSEQ( bool highlight )
    {
        if( _seqs == null )
        {
            return;
        }

        GameObject so = null;
        if( !_seqs.TryGetValue( _currentSEQCategory, out so ) )
        {
            return;
        }

        StudioEquipment se = so != null ? so.GetComponent<StudioEquipment>() : null;
        if( se != null )
        {
            if( highlight )
            {
                se.Highlight();
            }
            else
            {
                se.StopHighlight();
            }
        }

        // Reactivation undoes HideCurrentSEQ, which switched the equipped item off while a
        // different item was being previewed.
        if( so != null )
        {
            so.SetActive( true );
        }
        if( _currentSEQCategory == StudioEquipmentType.Speaker && _seqRightSpeaker != null )
        {
            StudioEquipment rse = _seqRightSpeaker.GetComponent<StudioEquipment>();
            if( rse != null )
            {
                if( highlight )
                {
                    rse.Highlight();
                }
                else
                {
                    rse.StopHighlight();
                }
            }

            _seqRightSpeaker.SetActive( true );
        }
    }

    /// <summary>
    /// Deactivates the equipped item of the selected category so a preview can take its place. The
    /// objects stay in _seqs and in use, not back in the pool.
    /// </summary>
    private void HideCurrentSEQ()
    {
        if( _seqs == null )
        {
            return;
        }

        GameObject so = null;
        if( !_seqs.TryGetValue( _currentSEQCategory, out so ) )
        {
            return;
        }

        if( so != null )
        {
            so.SetActive( false );
        }
        if( _currentSEQCategory == StudioEquipmentType.Speaker && _seqRightSpeaker != null )
        {
            _seqRightSpeaker.SetActive( false );
        }
    }

    // Picking.
    private float       _pickTimeElapsed;
    /// <summary>
    /// Preallocated in Awake so each tap reuses one buffer. If it is null, picking is skipped
    /// entirely.
    /// </summary>
    private RaycastHit[] _raycastCache;
    /// <summary>
    /// Turns a touch in the Studio into a pick. The timer grows every frame but resets only when a
    /// tap is actually cast, giving at least 0.5 s between casts. A tap at 0.3 s is ignored, and
    /// one at 0.6 s is cast and restarts the timer.
    /// </summary>
    private void UpdateStudioPicking()
    {
        _pickTimeElapsed += Time.deltaTime;
        if( _raycastCache == null )
        {
            return;
        }
        if( _pickTimeElapsed < 0.5f )
        {
            return;
        }
        int touchCount = 0;
        touchCount = Input.touchCount;
        if( touchCount <= 0 )
        {
            return;
        }

        Vector3 point       = Vector3.zero;
        bool began          = false;
        // Only the first touch, and only in the frame it begins, counts. Holding or dragging a
        // finger does not pick again.
        if( Input.GetTouch( 0 ).phase == TouchPhase.Began )
        {
            point = Input.GetTouch( 0 ).position;
            began = true;
        }
        if( !began )
        {
            return;
        }

        Camera cam  = CoreManager.Instance.LobbyCamera;
        if( cam     == null )
        {
            return;
        }

        // The timer resets only after the camera check, so a missing lobby camera leaves it
        // growing.
        _pickTimeElapsed = 0;

        // Clearing the buffer keeps hits from an earlier cast out of this one.
        System.Array.Clear( _raycastCache, 0, _raycastCache.Length );

        Ray ray = cam.ScreenPointToRay( point );
        int hitCount = Physics.RaycastNonAlloc( ray, _raycastCache );
        if( hitCount <= 0 )
        {
            return;
        }

        bool pickedRoom = false;
        for( int i = 0; i < hitCount; ++i )
        {
            // Keeps the loop inside the buffer even if the reported count is larger than its
            // length.
            if( i >= _raycastCache.Length )
            {
                break;
            }

            RaycastHit rh = _raycastCache[i];
            if( rh.collider == null )
            {
                continue;
            }
            // Hits are resolved to the GameObject of the collider's attached Rigidbody. Colliders
            // without one are ignored, and colliders on child objects resolve to the body's
            // object.
            if( rh.collider.attachedRigidbody == null )
            {
                continue;
            }

            GameObject picked = rh.collider.attachedRigidbody.gameObject;
            if( picked == null )
            {
                continue;
            }
            // The first tagged hit in buffer order wins and ends the method, so no "room" deselect
            // event is sent in the same tap.
            if( picked.CompareTag( "Studio Equipment" ) )
            {
                StudioEquipment se = picked.GetComponent<StudioEquipment>();
                if( se != null )
                {
                    se.OnPicked();

                    SendPickingEvent( true, picked.transform.position, se.DataKey );
                }
                
                return;
            }
            else if( picked.name.Equals( "Room" ) )
            {
                // The room shell is identified only by the object name "Room". It only counts as a
                // pick when no equipment was hit.
                pickedRoom = true;
            }
        }

        if( pickedRoom )
        {
            // An empty pick (false, zero position, empty key) tells the UI that the tap hit the
            // room itself.
            SendPickingEvent( false, Vector3.zero, string.Empty );
        }
    }

    /// <summary>
    /// Plays the equip feedback for a category. Speaker and other categories call OnStudioEquipped
    /// on their objects, and each path switches on one effect. After 4.5 s all three effects are
    /// switched off whichever one was used.
    /// </summary>
    IEnumerator StudioEquipEffectProcess( StudioEquipmentType category )
    {
        if( _seqs == null )
        {
            yield break;
        }

        switch( category )
        {
            case StudioEquipmentType.Material:
            {
                if( _studioEquipEffectMaterial != null )
                {
                    _studioEquipEffectMaterial.SetActive( true );
                }
            }
            break;

            case StudioEquipmentType.Speaker:
            {
                GameObject ls = null;
                if( _seqs.TryGetValue( category, out ls ) )
                {
                    if( ls != null )
                    {
                        StudioEquipment ler = ls.GetComponent<StudioEquipment>();
                        if( ler != null )
                        {
                            ler.OnStudioEquipped();
                        }
                    }
                }
                if( _seqRightSpeaker != null )
                {
                    StudioEquipment rer = _seqRightSpeaker.GetComponent<StudioEquipment>();
                    if( rer != null )
                    {
                        rer.OnStudioEquipped();
                    }
                }                
                 
                if( _studioEquipEffectSpeaker != null )
                {
                    _studioEquipEffectSpeaker.SetActive( true );
                }
            }
            break;

            default:
            {
                GameObject newEquip = null;
                if( _seqs.TryGetValue( category, out newEquip ) )
                {
                    if( newEquip != null )
                    {
                        StudioEquipment se = newEquip.GetComponent<StudioEquipment>();
                        if( se != null )
                        {
                            se.OnStudioEquipped();
                        }
                    }
                }

                // The shared equip effect is moved to the category anchor's world position before
                // activation. With no anchor it stays where it was last placed.
                Transform tr = GetSEQParent( category );
                if( _trStudioEquipEffect != null && tr != null )
                {
                    _trStudioEquipEffect.position = tr.position;
                }

                if( _studioEquipEffect != null )
                {
                    _studioEquipEffect.SetActive( true );
                }
            }
            break;
        }

        // This wait is cancelled by StopAllCoroutines, for example on a delivery phase change. The
        // effects would then stay on until the next run.
        yield return new WaitForSeconds( 4.5f );

        if( _studioEquipEffect != null )
        {
            _studioEquipEffect.SetActive( false );
        }
        if( _studioEquipEffectSpeaker != null )
        {
            _studioEquipEffectSpeaker.SetActive( false );
        }
        if( _studioEquipEffectMaterial != null )
        {
            _studioEquipEffectMaterial.SetActive( false );
        }
    }

    /// <summary>
    /// Returns the equipped item's data key, or "seq_none" when the category is untracked, empty,
    /// or its object lacks StudioEquipment. Callers test for both the sentinel and an empty string.
    /// </summary>
    private string GetSEQKey( StudioEquipmentType category )
    {
        string key = "seq_none";
        if( _seqs == null )
        {
            return key;
        }

        GameObject go = null;
        if( !_seqs.TryGetValue( category, out go ) )
        {
            return key;
        }
        if( go == null )
        {
            return key;
        }

        StudioEquipment se = go.GetComponent<StudioEquipment>();
        if( se == null )
        {
            return key;
        }

        return se.DataKey;
    }

    /// <summary>
    /// Category to anchor lookup. It returns null for unknown categories and for anchors missing
    /// from the hierarchy.
    /// </summary>
    private Transform GetSEQParent( StudioEquipmentType category )
    {
        if( _trSEQParents == null )
        {
            return null;
        }

        Transform tr = null;
        if( !_trSEQParents.TryGetValue( category, out tr ) )
        {
            return null;
        }

        return tr;
    }

    /*****************************************************************
     * Vehicle Shop
     *****************************************************************/
    private Animator        _animatorPickMachine;
    /// <summary>
    /// Booth shown behind the vehicle won from the shop. It is released on finalize or when a new
    /// booth replaces it.
    /// </summary>
    private GameObject      _vsBrandBooth;
    private GameObject      _vsBoxOpenEffect;
    private GameObject      _vsVehicleShowEffect;
    private GameObject      _vsFireworksEffect;
    /// <summary>
    /// Vehicle model shown after a box opens. EvntLobbyVehicleShopFinalize returns it to the pool.
    /// </summary>
    private GameObject      _pickedVehicleModel;

    private Transform       _trVSGachaBoxLocation;
    private Transform       _trVSVehicleLocation;
    private Transform       _trVSBoothLocation;
    
    /// <summary>
    /// Fail animations still to play before the machine picks. It is counted down on each
    /// "Pick_Fail_End" animation event.
    /// </summary>
    private int             _pickFailRemainCount;
    /// <summary>
    /// Current fail variant, from 1 to 3, passed to the pick machine animator's "Result" integer
    /// and to the fail box. Finalize sets it to -1.
    /// </summary>
    private int             _pickFailResult;


    /// <summary>
    /// Caches the pick machine animator, the box, vehicle and booth anchors, and the three shop
    /// effects. Each is optional.
    /// </summary>
    private void InitializeVehicleShop()
    {
        Transform trPickMachine = transform.FindChild( "Rooms/Vehicle Shop/Pick Machine" );
        if( trPickMachine != null )
        {
            _animatorPickMachine = trPickMachine.GetComponent<Animator>();
        }

        Transform trLocation = transform.FindChild( "Rooms/Vehicle Shop/Locations/" );
        if( trLocation != null )
        {
            _trVSGachaBoxLocation   = trLocation.FindChild( "Box" );
            _trVSVehicleLocation    = trLocation.FindChild( "Vehicle" );
            _trVSBoothLocation      = trLocation.FindChild( "Booth" );
        }

        Transform trEffects = transform.FindChild( "Rooms/Vehicle Shop/Effects" );
        if( trEffects != null )
        {
            Transform trBoxOpen = trEffects.FindChild( "Box Open" );
            if( trBoxOpen != null )
            {
                _vsBoxOpenEffect = trBoxOpen.gameObject;
            }

            Transform trVehicleShow = trEffects.FindChild( "Vehicle Show" );
            if( trVehicleShow != null )
            {
                _vsVehicleShowEffect = trVehicleShow.gameObject;
            }

            Transform trFireworks = trEffects.FindChild( "Fireworks" );
            if( trFireworks != null )
            {
                _vsFireworksEffect = trFireworks.gameObject;
            }
        }
    }

    /// <summary>
    /// Spawns one gacha box at the box anchor and tells it whether it is the real pick and which
    /// fail variant it shows. Only the position is reset here.
    /// </summary>
    private void CreateGachaBox( bool picked, int fail_index )
    {
        GameObject newBox = ObjectPoolManager.Instance.GetGameObject( GetGachaBoxName( picked ) );
        if( newBox == null )
        {
            return;
        }

        GachaBox gb = newBox.GetComponent<GachaBox>();
        if( gb != null )
        {
            gb.Picked       = picked;
            gb.FailIndex    = fail_index;

            gb.OnUsed( _trVSGachaBoxLocation );
        }
        if( newBox.transform != null )
        {
            newBox.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Chooses the box prefab by rarity. A real pick uses the won vehicle's rarity, and a fail uses
    /// a random value from 1 to 5, since Range with ints excludes the upper bound. Any rarity not
    /// listed, including no picked vehicle, falls back to the Common box.
    /// </summary>
    private string GetGachaBoxName( bool picked )
    {
        Rarity rarity = Rarity.None;
        if( picked )
        {
            // Result에 알맞는 상자
            GameDataEditor.GDEVehicleData pickedVehicle = CoreManager.Instance.PickedVehicleData;
            if( pickedVehicle != null )
            {
                rarity = GameLogicUtility.ConvertToRarity( pickedVehicle.rarity );
            }
        }
        else
        {
            rarity = GameLogicUtility.ConvertToRarity( UnityEngine.Random.Range( 1, 6 ) );
        }

        switch( rarity )
        {
            case Rarity.Common:         return "Gacha_Box_Common";
            case Rarity.Rare:           return "Gacha_Box_Rare";
            case Rarity.Epic:           return "Gacha_Box_Epic";
            case Rarity.Legendary:      return "Gacha_Box_Legendary";
            case Rarity.Myth:           return "Gacha_Box_Myth";
            default:                    return "Gacha_Box_Common";
        }
    }

    /// <summary>
    /// Spawns the won vehicle's brand booth. An empty key and the literal "none" are both treated
    /// as no brand. Unknown brand data keeps the old booth.
    /// </summary>
    private void CreateVehicleShopBrandBooth( string brand_key )
    {
        if( string.IsNullOrEmpty( brand_key ) || brand_key.Equals( "none" ) )
        {
            return;
        }

        GameDataEditor.GDEBrandData bd = CoreManager.Instance.GetBrandData( brand_key );
        if( bd == null )
        {
            return;
        }

        if( _vsBrandBooth != null )
        {
            ObjectPoolManager.Instance.ReturnGameObject( _vsBrandBooth );
            _vsBrandBooth = null;
        }

        GameObject newBrandBooth = ObjectPoolManager.Instance.GetGameObject( bd.booth_prefab_id );
        if( newBrandBooth == null )
        {
            return;
        }
        
        ObjectPoolEntry lm = newBrandBooth.GetComponent<ObjectPoolEntry>();
        if( lm != null )
        {
            lm.OnUsed( _trVSBoothLocation );
        }
        
        if( newBrandBooth.transform != null )
        {
            newBrandBooth.transform.localPosition       = Vector3.zero;
            newBrandBooth.transform.localRotation       = Quaternion.identity;
        }

        _vsBrandBooth = newBrandBooth;
    }

    /// <summary>
    /// Places the won vehicle at the vehicle anchor with GarageMode on. Only the position is
    /// zeroed, so the rotation is whatever OnUsed and the prefab leave.
    /// </summary>
    private void CreateVehicleShopVehicleModel( string prefab_id )
    {
        GameObject newModel = ObjectPoolManager.Instance.GetGameObject( prefab_id );
        if( newModel == null )
        {
            return;
        }
        
        LobbyModel lm = newModel.GetComponent<LobbyModel>();
        if( lm != null )
        {
            lm.GarageMode = true;
            lm.OnUsed( _trVSVehicleLocation );
        }

        if( newModel.transform != null )
        {
            newModel.transform.localPosition      = Vector3.zero;
        }
        
        _pickedVehicleModel = newModel;
    }

    /// <summary>
    /// Reveals the won vehicle. It plays the sound, shows the booth, box open and fireworks
    /// effects, and after 0.5 s spawns the model, shows its effect and plays the fireworks sound.
    /// Without picked data nothing happens.
    /// </summary>
    IEnumerator BoxOpenProcess()
    {
        GameDataEditor.GDEVehicleData data = CoreManager.Instance.PickedVehicleData;
        if( data == null || string.IsNullOrEmpty( data.Key ) )
        {
            yield break;
        }

        MasterAudio.PlaySoundAndForget( "VehicleShop_Get" );

        // 상자 열기 이펙트.
        CreateVehicleShopBrandBooth( data.brand );

        if( _vsBoxOpenEffect != null )
        {
            _vsBoxOpenEffect.SetActive( true );
        }
        if( _vsFireworksEffect != null )
        {
            _vsFireworksEffect.SetActive( true );
        }

        yield return new WaitForSeconds( 0.5f );
        
        CreateVehicleShopVehicleModel( data.model_id );
        if( _vsVehicleShowEffect != null )
        {
            _vsVehicleShowEffect.SetActive( true );
        }

        MasterAudio.PlaySoundAndForget( "MovingMart_Fireworks" );
    }

    /*****************************************************************
     * Delivery
     *****************************************************************/
    private struct DeliverySlotInfo
    {
        /// <summary>
        /// Despite the name, this is the slot's own root GameObject, so hiding it hides the whole
        /// slot including its effects.
        /// </summary>
        public GameObject RewardBox;
        /// <summary>
        /// The three effect arrays are indexed by rarity minus one. Index 0 is Common and index 4
        /// is Myth, as filled in InitializeDelivery.
        /// </summary>
        public GameObject[]  RarityEffects;
        public GameObject[]  RarityOpenEffects;
        public GameObject[]  RarityClosedEffects;
        /// <summary>
        /// Pooled reward shown in this slot. Because the struct is copied out of the list, a change
        /// only sticks after the copy is written back to _deliverySlots.
        /// </summary>
        public GameObject    RewardModel;
        public Transform     SlotTransform;
        public Animator         RewardBoxAnimator;

        /// <summary>
        /// Takes the three effect arrays and nulls every other member, since a struct constructor
        /// must assign all fields.
        /// </summary>
        public DeliverySlotInfo( GameObject[] rarity_container, GameObject[] rarity_open_container, GameObject[] rarity_closed_container )
        {
            RewardBox   = null;
            RarityEffects = rarity_container;
            RarityOpenEffects = rarity_open_container;
            RarityClosedEffects = rarity_closed_container;
            RewardModel = null;
            SlotTransform = null;
            RewardBoxAnimator = null;
        }
    }

    /// <summary>
    /// Marker that is moved over the slot the roll is currently on.
    /// </summary>
    private GameObject              _deliveryBoxIndicator;

    private GameObject              _deliveryGetSpotLight;
    private GameObject              _deliveryFireworksEffect;
    private GameObject              _deliveryBasicLight;
    private GameObject              _deliveryTrailerSmoke;
    private GameObject              _deliveryNumberPadEffect;

    private Transform               _trDeliveryBoxIndicator;
    private Transform               _trDeliveryGetSpotLight;

    private Animator                   _animatorShopMan;
    private Animator                   _animatorNumberPad;
    private Animator                   _animatorMovingMart;
    private Animator                   _animatorDeliverySpotLight;

    private GameObject              _shopMan;
    
    /// <summary>
    /// Delay between a box's open trigger and its reward appearing, and between a close trigger and
    /// the reward hiding.
    /// </summary>
    private readonly float          _kDeliveryModelShowDelay = 0.5f;
    private readonly float          _kDeliveryModelHideDelay = 0.2f;

    /// <summary>
    /// One entry per child of Delivery/Slots, in child order. Slot i shows reward i from
    /// CoreManager.DeliveryRewards, so the child order must match the reward order.
    /// </summary>
    private List<DeliverySlotInfo>  _deliverySlots;

    /// <summary>
    /// Builds the slot list and caches the shop man, trailer, number pad, indicator and effects.
    /// </summary>
    private void InitializeDelivery()
    {
        _deliverySlots = new List<DeliverySlotInfo>();

        Transform trShopMan = transform.FindChild( "Rooms/Delivery/Shop Man" );
        if( trShopMan != null )
        {
            _shopMan        = trShopMan.gameObject;
            _animatorShopMan   = trShopMan.GetComponent<Animator>();
        }

        Transform trMovingMart = transform.FindChild( "Rooms/Delivery/Moving Mart/Base" );
        if( trMovingMart != null )
        {
            _animatorMovingMart = trMovingMart.GetComponent<Animator>();
        }

        Transform trNumberPad = transform.FindChild( "Rooms/Delivery/Moving Mart/Number Pad" );
        if( trNumberPad != null )
        {
            _animatorNumberPad = trNumberPad.GetComponent<Animator>();
        }

        Transform trSlots = transform.FindChild( "Rooms/Delivery/Slots" );
        if( trSlots != null )
        {
            for( int i = 0; i < trSlots.childCount; ++i )
            {
                Transform trSlot = trSlots.GetChild( i );
                if( trSlot == null )
                {
                    continue;
                }

                // The arrays use Globals.MaxPlatformRewardCount as their length, but indices up to
                // 4 are written below, so that count must be at least 5.
                DeliverySlotInfo slot_info      = new DeliverySlotInfo( new GameObject[Globals.MaxPlatformRewardCount],
                                                                        new GameObject[Globals.MaxPlatformRewardCount],
                                                                        new GameObject[Globals.MaxPlatformRewardCount] );
                slot_info.RewardBox             = trSlot.gameObject;
                slot_info.SlotTransform         = trSlot;

                Transform trRewardBox           = trSlot.FindChild( "Reward Box" );
                if( trRewardBox != null )
                {
                    slot_info.RewardBoxAnimator = trRewardBox.GetComponent<Animator>();
                }

                Transform trCommon              = trSlot.FindChild( "Rarity Effects/Common" );
                if( trCommon != null )
                {
                    slot_info.RarityEffects[0]      = trCommon.gameObject;
                }

                Transform trRare                = trSlot.FindChild( "Rarity Effects/Rare" );
                if( trRare != null )
                {
                    slot_info.RarityEffects[1]      = trRare.gameObject;
                }

                Transform trEpic                = trSlot.FindChild( "Rarity Effects/Epic" );
                if( trEpic != null )
                {
                    slot_info.RarityEffects[2]      = trEpic.gameObject;
                }

                Transform trLegendary           = trSlot.FindChild( "Rarity Effects/Legendary" );
                if( trLegendary != null )
                {
                    slot_info.RarityEffects[3]      = trLegendary.gameObject;
                }

                Transform trMyth                = trSlot.FindChild( "Rarity Effects/Myth" );
                if( trMyth != null )
                {
                    slot_info.RarityEffects[4]      = trMyth.gameObject;
                }

                // Rarity Open Effects.
                Transform trOpenCommon              = trSlot.FindChild( "Rarity Effects Open/Common" );
                if( trOpenCommon != null )
                {
                    slot_info.RarityOpenEffects[0]      = trOpenCommon.gameObject;
                }

                Transform trOpenRare                = trSlot.FindChild( "Rarity Effects Open/Rare" );
                if( trOpenRare != null )
                {
                    slot_info.RarityOpenEffects[1]      = trOpenRare.gameObject;
                }

                Transform trOpenEpic                = trSlot.FindChild( "Rarity Effects Open/Epic" );
                if( trOpenEpic != null )
                {
                    slot_info.RarityOpenEffects[2]      = trOpenEpic.gameObject;
                }

                Transform trOpenLegendary           = trSlot.FindChild( "Rarity Effects Open/Legendary" );
                if( trOpenLegendary != null )
                {
                    slot_info.RarityOpenEffects[3]      = trOpenLegendary.gameObject;
                }

                Transform trOpenMyth                = trSlot.FindChild( "Rarity Effects Open/Myth" );
                if( trOpenMyth != null )
                {
                    slot_info.RarityOpenEffects[4]      = trOpenMyth.gameObject;
                }

                // Rarity Closed Effects.
                Transform trClosedCommon              = trSlot.FindChild( "Rarity Effects Closed/Common" );
                if( trClosedCommon != null )
                {
                    slot_info.RarityClosedEffects[0]      = trClosedCommon.gameObject;
                }

                Transform trClosedRare                = trSlot.FindChild( "Rarity Effects Closed/Rare" );
                if( trClosedRare != null )
                {
                    slot_info.RarityClosedEffects[1]      = trClosedRare.gameObject;
                }

                Transform trClosedEpic                = trSlot.FindChild( "Rarity Effects Closed/Epic" );
                if( trClosedEpic != null )
                {
                    slot_info.RarityClosedEffects[2]      = trClosedEpic.gameObject;
                }

                Transform trClosedLegendary           = trSlot.FindChild( "Rarity Effects Closed/Legendary" );
                if( trClosedLegendary != null )
                {
                    slot_info.RarityClosedEffects[3]      = trClosedLegendary.gameObject;
                }

                Transform trClosedMyth                = trSlot.FindChild( "Rarity Effects Closed/Myth" );
                if( trClosedMyth != null )
                {
                    slot_info.RarityClosedEffects[4]      = trClosedMyth.gameObject;
                }

                _deliverySlots.Add( slot_info );
            }
        }

        Transform trBoxIndicator = transform.FindChild( "Rooms/Delivery/Box Indicator" );
        if( trBoxIndicator != null )
        {
            _deliveryBoxIndicator   = trBoxIndicator.gameObject;
            _trDeliveryBoxIndicator = trBoxIndicator;
        }

        Transform trDeliveryEffect  = transform.FindChild( "Rooms/Delivery/Effects" );
        if( trDeliveryEffect != null )
        {
            Transform trSpotLight = trDeliveryEffect.FindChild( "Spot Light" );
            if( trSpotLight != null )
            {
                _deliveryGetSpotLight       = trSpotLight.gameObject;
                _trDeliveryGetSpotLight     = trSpotLight;
                _animatorDeliverySpotLight     = trSpotLight.GetComponent<Animator>();
            }

            Transform trFireworks = trDeliveryEffect.FindChild( "Fireworks" );
            if( trFireworks != null )
            {
                _deliveryFireworksEffect    = trFireworks.gameObject;
            }

            Transform trBasicLight = trDeliveryEffect.FindChild( "Basic Light" );
            if( trBasicLight != null )
            {
                _deliveryBasicLight     = trBasicLight.gameObject;
            }

            Transform trSmoke = trDeliveryEffect.FindChild( "Smoke" );
            if( trSmoke != null )
            {
                _deliveryTrailerSmoke   = trSmoke.gameObject;
            }

            Transform trNumberPadEffect = trDeliveryEffect.FindChild( "Number Pad" );
            if( trNumberPadEffect != null )
            {
                _deliveryNumberPadEffect = trNumberPadEffect.gameObject;
            }
        }
    }

    /// <summary>
    /// Spawns the reward for one slot under its transform and stores it in the slot. slot_index
    /// must be within _deliverySlots, because the list is read before any bounds check. A reward
    /// type not handled here stores a null model.
    /// </summary>
    private void LoadDeliveryModel( Common.DeliveryRewardInfo reward_info, int slot_index )
    {
        if( _deliverySlots == null )
        {
            return;
        }

        DeliverySlotInfo slot_info = _deliverySlots[slot_index];
        GameObject go = null;

        switch( reward_info.RewardType )
        {
            case DeliveryRewardType.Vehicle:
            {
                go = LoadVehicleDeliveryModel( slot_info.SlotTransform, reward_info.RewardDataKey );
            }
            break;

            case DeliveryRewardType.StudioEquipment:
            {
                go = LoadSEQDeliveryModel( slot_info.SlotTransform, reward_info.RewardDataKey );
            }
            break;

            case DeliveryRewardType.Star:
            {
                go = LoadStarDeliveryModel( slot_info.SlotTransform );
            }
            break;

            case DeliveryRewardType.Like:
            {
                go = LoadLikeDeliveryModel( slot_info.SlotTransform );
            }
            break;
        }
        if( go != null )
        {
            go.transform.localPosition = Vector3.zero;
        }

        // The slot was copied out of the list, so it has to be written back for RewardModel to
        // persist.
        if( _deliverySlots != null && _deliverySlots.Count > slot_index )
        {
            slot_info.RewardModel = go;
            _deliverySlots[slot_index] = slot_info;
        }
    }

    /// <summary>
    /// Spawns a vehicle reward. Unlike the garage, GarageMode is false, and Activate is called
    /// before OnUsed.
    /// </summary>
    private GameObject LoadVehicleDeliveryModel( Transform parent, string vehicle_key )
    {
        GameDataEditor.GDEVehicleData data = new GameDataEditor.GDEVehicleData( vehicle_key );
        if( data == null )
        {
            return null;
        }

        GameObject newModel = ObjectPoolManager.Instance.GetGameObject( data.model_id );
        if( newModel == null )
        {
            return null;
        }
        
        LobbyModel lm = newModel.GetComponent<LobbyModel>();
        if( lm != null )
        {
            lm.Activate();
            lm.GarageMode = false;
            lm.OnUsed( parent );
        }

        if( newModel.transform != null )
        {
            newModel.transform.localPosition    = Vector3.zero;
            newModel.transform.localRotation    = Quaternion.identity;
        }

        return newModel;
    }

    /// <summary>
    /// Spawns a studio equipment reward. A Speaker is shown by its left half only, using the "_L"
    /// key.
    /// </summary>
    private GameObject LoadSEQDeliveryModel( Transform parent, string seq_key )
    {
        GameDataEditor.GDEStudioEquipmentData data = new GameDataEditor.GDEStudioEquipmentData( seq_key );
        if( data == null )
        {
            return null;
        }

        string prefabKey = data.prefab_id;
        StudioEquipmentType category = GameLogicUtility.ConvertToSEQType( data.category );
        if( category == StudioEquipmentType.Speaker )
        {
            StringBuilder sb = ResourceManager.Instance.StringBuilder;
            if( sb != null )
            {
                sb.Length = 0;
                sb.AppendFormat( "{0}_L", data.prefab_id );
                prefabKey = sb.ToString();
            }
        }

        GameObject newEquip = ObjectPoolManager.Instance.GetGameObject( prefabKey );
        if( newEquip == null )
        {
            return null;
        }
        
        StudioEquipment se = newEquip.GetComponent<StudioEquipment>();
        if( se != null )
        {
            se.Activate();
            se.DataKey = seq_key;
            se.OnUsed( parent );
        }

        return newEquip;
    }

    /// <summary>
    /// Star rewards always use the same pooled prefab, whatever the amount.
    /// </summary>
    private GameObject LoadStarDeliveryModel( Transform parent )
    {
        GameObject newEquip = ObjectPoolManager.Instance.GetGameObject( "Delivery_Money_Star_01" );
        if( newEquip == null )
        {
            return null;
        }

        DeliveryReward dr = newEquip.GetComponent<DeliveryReward>();
        if( dr != null )
        {
            dr.Activate();
            dr.OnUsed( parent );
        }

        if( newEquip.transform != null )
        {
            newEquip.transform.localPosition        = Vector3.zero;
            newEquip.transform.localRotation        = Quaternion.identity;
        }

        return newEquip;
    }

    /// <summary>
    /// Same as the star reward with the like prefab.
    /// </summary>
    private GameObject LoadLikeDeliveryModel( Transform parent )
    {
        GameObject newEquip = ObjectPoolManager.Instance.GetGameObject( "Delivery_Money_Like_01" );
        if( newEquip == null )
        {
            return null;
        }

        DeliveryReward dr = newEquip.GetComponent<DeliveryReward>();
        if( dr != null )
        {
            dr.Activate();
            dr.OnUsed( parent );
        }

        if( newEquip.transform != null )
        {
            newEquip.transform.localPosition        = Vector3.zero;
            newEquip.transform.localRotation        = Quaternion.identity;
        }

        return newEquip;
    }

    /// <summary>
    /// Puts the Delivery room back to its entry state. It hides every slot and effect, the shop
    /// man, the indicator and the smoke. Reward models stay allocated, and ClearDeliveryModels
    /// returns them when Delivery is left.
    /// </summary>
    private void ResetDeliveryRoom()
    {
        if( _deliverySlots != null )
        {
            for( int i = 0; i < _deliverySlots.Count; ++i )
            {
                DeliverySlotInfo slot_info = _deliverySlots[i];
                if( slot_info.RewardBox != null )
                {
                    slot_info.RewardBox.SetActive( false );
                }

                HideAllRarityEffects( slot_info );
                HideAllOpenRarityEffects( slot_info );
                HideAllClosedRarityEffects( slot_info );
            }
        }

        if( _shopMan != null )
        {
            _shopMan.SetActive( false );
        }

        if( _deliveryBoxIndicator != null )
        {
            _deliveryBoxIndicator.SetActive( false );
        }

        if( _deliveryTrailerSmoke != null )
        {
            _deliveryTrailerSmoke.SetActive( false );
        }
    }

    /// <summary>
    /// Returns every slot's reward model to the pool and writes the nulled slot back to the list.
    /// </summary>
    private void ClearDeliveryModels()
    {
        if( _deliverySlots == null )
        {
            return;
        }

        for( int i = 0; i < _deliverySlots.Count; ++i )
        {
            DeliverySlotInfo slot_info = _deliverySlots[i];
            if( slot_info.RewardModel != null )
            {
                ObjectPoolManager.Instance.ReturnGameObject( slot_info.RewardModel );
                slot_info.RewardModel = null;
                _deliverySlots[i] = slot_info;
            }
        }
    }

    /// <summary>
    /// Shows one open effect. A rarity whose integer value is 3 gives index 2. Values below 1 or
    /// beyond the array length do nothing.
    /// </summary>
    private void ShowOpenRarityEffect( DeliverySlotInfo slot_info, Rarity rarity )
    {
        if( slot_info.RarityOpenEffects == null )
        {
            return;
        }

        int rarity_index = (int)rarity - 1;
        if( rarity_index < 0 )
        {
            return;
        }
        if( slot_info.RarityOpenEffects.Length <= 0 )
        {
            return;
        }
        if( slot_info.RarityOpenEffects.Length <= rarity_index )
        {
            return;
        }

        if( slot_info.RarityOpenEffects[rarity_index] != null )
        {
            slot_info.RarityOpenEffects[rarity_index].SetActive( true );
        }
    }

    /// <summary>
    /// Switches off every open effect in the slot.
    /// </summary>
    private void HideAllOpenRarityEffects( DeliverySlotInfo slot_info )
    {
        if( slot_info.RarityOpenEffects == null )
        {
            return;
        }

        for( int i = 0; i < slot_info.RarityOpenEffects.Length; ++i )
        {
            GameObject effect = slot_info.RarityOpenEffects[i];
            if( effect != null )
            {
                effect.SetActive( false );
            }
        }
    }

    /// <summary>
    /// Closed-box version of ShowOpenRarityEffect, with the same index rules.
    /// </summary>
    private void ShowClosedRarityEffect( DeliverySlotInfo slot_info, Rarity rarity )
    {
        if( slot_info.RarityClosedEffects == null )
        {
            return;
        }

        int rarity_index = (int)rarity - 1;
        if( rarity_index < 0 )
        {
            return;
        }
        if( slot_info.RarityClosedEffects.Length <= 0 )
        {
            return;
        }
        if( slot_info.RarityClosedEffects.Length <= rarity_index )
        {
            return;
        }

        if( slot_info.RarityClosedEffects[rarity_index] != null )
        {
            slot_info.RarityClosedEffects[rarity_index].SetActive( true );
        }
    }

    /// <summary>
    /// Switches off every closed effect in the slot.
    /// </summary>
    private void HideAllClosedRarityEffects( DeliverySlotInfo slot_info )
    {
        if( slot_info.RarityClosedEffects == null )
        {
            return;
        }

        for( int i = 0; i < slot_info.RarityClosedEffects.Length; ++i )
        {
            GameObject effect = slot_info.RarityClosedEffects[i];
            if( effect != null )
            {
                effect.SetActive( false );
            }
        }
    }

    /// <summary>
    /// Base rarity effect, same index rules as the open and closed versions.
    /// </summary>
    private void ShowRarityEffect( DeliverySlotInfo slot_info, Rarity rarity )
    {
        if( slot_info.RarityEffects == null )
        {
            return;
        }
        
        int rarity_index = (int)rarity - 1;
        if( rarity_index < 0 )
        {
            return;
        }
        if( slot_info.RarityEffects.Length <= 0 )
        {
            return;
        }
        if( slot_info.RarityEffects.Length <= rarity_index )
        {
            return;
        }

        if( slot_info.RarityEffects[rarity_index] != null )
        {
            slot_info.RarityEffects[rarity_index].SetActive( true );
        }
    }

    /// <summary>
    /// Hides every slot root. It is used when the moving mart drives away.
    /// </summary>
    private void HideAllRewardBox()
    {
        if( _deliverySlots == null )
        {
            return;
        }
        
        for( int i = 0; i < _deliverySlots.Count; ++i )
        {
            DeliverySlotInfo slot_info = _deliverySlots[i];
            
            if( slot_info.RewardBox != null )
            {
                slot_info.RewardBox.SetActive( false );
            }
        }
    }

    /// <summary>
    /// Index overload with bounds checks that forwards to the slot overload.
    /// </summary>
    private void HideAllRarityEffects( int slot_index )
    {
        if( _deliverySlots == null )
        {
            return;
        }
        if( slot_index < 0 )
        {
            return;
        }
        if( _deliverySlots.Count <= slot_index )
        {
            return;
        }

        HideAllRarityEffects( _deliverySlots[slot_index] );
    }

    private void HideAllRarityEffects( DeliverySlotInfo slot_info )
    {
        if( slot_info.RarityEffects == null )
        {
            return;
        }
        
        for( int i = 0; i < slot_info.RarityEffects.Length; ++i )
        {
            GameObject effect = slot_info.RarityEffects[i];
            if( effect != null )
            {
                effect.SetActive( false );
            }
        }
    }

    /// <summary>
    /// Shows the shop man already in the "Open Idle" state, played on layer 0 from the start,
    /// skipping his entrance.
    /// </summary>
    private void ActivateShopManImmediately()
    {
        if( _shopMan != null )
        {
            _shopMan.SetActive( true );
        }
        if( _animatorShopMan != null )
        {
            _animatorShopMan.Play( "Open Idle", 0, 0 );
        }
    }

    /// <summary>
    /// Rebuilds an already-opened delivery without animation. Every unpicked reward's slot is
    /// shown, its box jumps straight to "Open", and its effect and model appear. Picked rewards
    /// keep the hidden state left by ResetDeliveryRoom.
    /// </summary>
    private void DeliveryBoxOpenAllImmediately()
    {
        ReadOnlyCollection<DeliveryRewardInfo> rewards = CoreManager.Instance.DeliveryRewards;
        if( rewards == null || rewards.Count <= 0 )
        {
            return;
        }

        for( int i = 0; i < rewards.Count; ++i )
        {
            DeliveryRewardInfo dri = rewards[i];
            if( dri.Picked )
            {
                continue;
            }

            if( _deliverySlots != null && _deliverySlots.Count > i )
            {
                DeliverySlotInfo slot = _deliverySlots[i];
                if( slot.RewardBox != null )
                {
                    slot.RewardBox.SetActive( true );
                }
                if( slot.RewardBoxAnimator != null )
                {
                    slot.RewardBoxAnimator.Play( "Open", 0, 0 );
                }

                HideAllClosedRarityEffects( slot );
                ShowRarityEffect( slot, dri.Rarity );
                LoadDeliveryModel( dri, i );
            }
        }
    }

    /// <summary>
    /// First reveal of a single box. It shows the slot and triggers "Open", then after the show
    /// delay swaps closed effects for the base and open rarity effects and spawns the reward model.
    /// </summary>
    IEnumerator DeliveryBoxOpenProcess( DeliverySlotInfo slot_info, DeliveryRewardInfo reward_info, int slot_index )
    {
        if( slot_info.RewardBox != null )
        {
            slot_info.RewardBox.SetActive( true );
        }
        if( slot_info.RewardBoxAnimator != null )
        {
            slot_info.RewardBoxAnimator.SetTrigger( "Open" );
        }

        yield return new WaitForSeconds( _kDeliveryModelShowDelay );

        HideAllClosedRarityEffects( slot_info );
        ShowRarityEffect( slot_info, reward_info.Rarity );
        ShowOpenRarityEffect( slot_info, reward_info.Rarity );
        LoadDeliveryModel( reward_info, slot_index );
    }

    /// <summary>
    /// Reopens a box whose model already exists, re-showing it without spawning. The slot value is
    /// a copy taken when the coroutine is created, so a RewardModel assigned to the list later is
    /// not seen.
    /// </summary>
    IEnumerator DeliveryBoxOpenProcess( DeliverySlotInfo slot_info, Rarity rarity )
    {
        if( slot_info.RewardBoxAnimator != null )
        {
            slot_info.RewardBoxAnimator.SetTrigger( "Open" );
        }

        yield return new WaitForSeconds( _kDeliveryModelShowDelay );

        HideAllClosedRarityEffects( slot_info );
        ShowRarityEffect( slot_info, rarity );
        if( slot_info.RewardModel != null )
        {
            slot_info.RewardModel.SetActive( true );
        }
    }

    /// <summary>
    /// Closes one box. Blend is 0 for a picked reward and 1 otherwise, so the animator can vary the
    /// close. After the hide delay it hides the model and its effects, and shows the closed effect
    /// only for unpicked rewards.
    /// </summary>
    IEnumerator DeliveryBoxCloseProcess( int slot_index )
    {
        if( slot_index < 0 )
        {
            yield break;
        }
        if( _deliverySlots == null )
        {
            yield break;
        }
        if( _deliverySlots.Count <= slot_index )
        {
            yield break;
        }
        DeliveryRewardInfo rinfo = new DeliveryRewardInfo();
        if( !CoreManager.Instance.GetDeliveryRewardInfo( slot_index, out rinfo ) )
        {
            yield break;
        }

        DeliverySlotInfo sinfo = _deliverySlots[slot_index];
        if( sinfo.RewardBoxAnimator != null )
        {
            float blend = rinfo.Picked ? 0f : 1f;
            
            sinfo.RewardBoxAnimator.SetTrigger( "Close" );
            sinfo.RewardBoxAnimator.SetFloat( "Blend", blend );
        }

        yield return new WaitForSeconds( _kDeliveryModelHideDelay );

        if( sinfo.RewardModel != null )
        {
            sinfo.RewardModel.SetActive( false );
        }

        HideAllRarityEffects( sinfo );
        HideAllOpenRarityEffects( sinfo );
        
        if( !rinfo.Picked )
        {
            ShowClosedRarityEffect( sinfo, rinfo.Rarity );
        }
    }

    /// <summary>
    /// Starts each slot's close 0.15 s apart, then waits 1 s and wakes the number pad and shop man.
    /// With 5 slots the closes start at 0 to 0.6 s and the triggers fire at 1.75 s, because the
    /// loop also waits after the last slot.
    /// </summary>
    IEnumerator DeliveryRollReadyProcess()
    {
        if( _deliverySlots == null )
        {
            yield break;
        }

        for( int i = 0; i < _deliverySlots.Count; ++i )
        {
            StartCoroutine( DeliveryBoxCloseProcess( i ) );
            
            yield return new WaitForSeconds( 0.15f );
        }
        
        yield return new WaitForSeconds( 1.0f );

        if( _animatorNumberPad != null )
        {
            _animatorNumberPad.SetTrigger( "Activate" );
        }
        if( _animatorShopMan != null )
        {
            _animatorShopMan.SetTrigger( "Active" );
        }
    }

    /// <summary>
    /// Raises the light toward its default until within 0.1, then snaps to it and turns the basic
    /// light on. With a default of 1.0 and 2 units per second at 60 fps, each step adds about
    /// 0.033, so a fade from 0.1 takes about 24 frames.
    /// </summary>
    IEnumerator LightOnProcess()
    {
        if( _light == null )
        {
            yield break;
        }

        while( Mathf.Abs( _defaultLightIntensity - _light.intensity ) > 0.1f )
        {
            float amount    = LightOnSpeed * Time.deltaTime;

            _light.intensity = Mathf.Min( _defaultLightIntensity, _light.intensity + amount );

            yield return null;
        }

        _light.intensity = _defaultLightIntensity;

        if( _deliveryBasicLight != null )
        {
            _deliveryBasicLight.SetActive( true );
        }
    }

    /// <summary>
    /// Dims the light to 0.1, then turns the basic light off and announces Roll_Ready. It runs from
    /// the "NumberPad_End_Activate" animation event, so that event is what lets the roll begin.
    /// </summary>
    IEnumerator LightOffProcess()
    {
        if( _light == null )
        {
            yield break;
        }

        while( Mathf.Abs( _light.intensity - _kOffLightIntensity ) > 0.1f )
        {
            float amount    = LightOffSpeed * Time.deltaTime;

            _light.intensity = Mathf.Max( _kOffLightIntensity, _light.intensity - amount );

            yield return null;
        }
        
        _light.intensity = _kOffLightIntensity;

        if( _deliveryBasicLight != null )
        {
            _deliveryBasicLight.SetActive( false );
        }

        SendDeliveryPhaseEvent( EvntBasecampDeliveryPhase.PhaseType.Roll_Ready );
    }

    /// <summary>
    /// Celebrates the picked slot. The indicator is hidden, the fireworks and the spot light over
    /// the reward are shown, and the sounds play. The box opens, and after 0.7 s the number pad and
    /// shop man react and the reward is shown and picked.
    /// </summary>
    IEnumerator PickDeliveryRewardProcess( int slot_index )
    {
        if( _deliverySlots == null )
        {
            yield break;
        }
        if( _deliverySlots.Count <= 0 || _deliverySlots.Count <= slot_index )
        {
            yield break;
        }

        DeliveryRewardInfo reward_info = new DeliveryRewardInfo();
        if( !CoreManager.Instance.GetDeliveryRewardInfo( slot_index, out reward_info ) )
        {
            yield break;
        }

        DeliverySlotInfo slot_info = _deliverySlots[slot_index];

        // Box Indicator를 비활성화 시킵니다.
        if( _deliveryBoxIndicator != null )
        {
            _deliveryBoxIndicator.SetActive( false );
        }
        // Fireworks Effect를 활성화 시킵니다.
        if( _deliveryFireworksEffect != null )
        {
            _deliveryFireworksEffect.SetActive( true );
        }
        // Spot Light Effect를 이동시킵니다.
        if( _trDeliveryGetSpotLight != null && slot_info.RewardModel != null )
        {
            Vector3 my      = _trDeliveryGetSpotLight.position;
            Vector3 target  = slot_info.RewardModel.transform.position;

            // Only the x coordinate follows the reward, so the spot light keeps its own height and
            // depth.
            _trDeliveryGetSpotLight.position = new Vector3( target.x, my.y, my.z );
        }
        // Spot Light Effect
        if( _deliveryGetSpotLight != null )
        {
            _deliveryGetSpotLight.SetActive( true );
        }
        if( _animatorDeliverySpotLight != null )
        {
            _animatorDeliverySpotLight.Play( "Activate", 0, 0 );
        }

        MasterAudio.PlaySoundAndForget( "MovingMart_Fireworks" );
        MasterAudio.PlaySoundAndForget( "MovingMart_GetItem" );

        // Open Box
        if( _deliverySlots == null )
        {
            yield break;
        }
        if( _deliverySlots.Count <= 0 || _deliverySlots.Count <= slot_index )
        {
            yield break;
        }

        if( slot_info.RewardBoxAnimator != null )
        {
            slot_info.RewardBoxAnimator.SetTrigger( "Open" );
        }

        // The 0.7 s lets the open animation advance before the reward and its effects appear.
        yield return new WaitForSeconds( 0.7f );

        if( _animatorNumberPad != null )
        {
            _animatorNumberPad.SetTrigger( "Deactivate" );
        }
        if( _deliveryNumberPadEffect != null )
        {
            _deliveryNumberPadEffect.SetActive( false );
        }
        if( _animatorShopMan != null )
        {
            _animatorShopMan.SetTrigger( "Picked" );
        }

        HideAllClosedRarityEffects( slot_info );
        ShowOpenRarityEffect( slot_info, reward_info.Rarity );
        ShowRarityEffect( slot_info, reward_info.Rarity );

        if( slot_info.RewardModel != null )
        {
            slot_info.RewardModel.SetActive( true );

            DeliveryReward dr = slot_info.RewardModel.GetComponent<DeliveryReward>();
            if( dr != null )
            {
                dr.Pick();
            }

            // The coroutine stays alive while the reward's appear animation runs. A
            // StopAllCoroutines from the next phase event ends this wait early.
            while( dr != null && dr.OnAppear )
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Ends a pick. It stops the celebration, starts raising the light, consumes the reward, closes
    /// the box as picked and returns the model. If rewards remain, the unpicked boxes reopen one by
    /// one and Restart_Ready is queued. Otherwise the moving mart is closed.
    /// </summary>
    IEnumerator FinalizeDeliveryRewardsProcess( int slot_index )
    {
        if( _deliverySlots == null )
        {
            yield break;
        }
        if( _deliverySlots.Count <= 0 || _deliverySlots.Count <= slot_index )
        {
            yield break;
        }
        
        // 포상팡팡을 비활성화한다.
        if( _animatorDeliverySpotLight != null )
        {
            _animatorDeliverySpotLight.SetTrigger( "Deactivate" );
        }
        // Fireworks Effect 비활성화
        if( _deliveryFireworksEffect != null )
        {
            _deliveryFireworksEffect.SetActive( false );
        }

        MasterAudio.StopAllOfSound( "MovingMart_Fireworks" );

        // LightOnProcess runs as its own coroutine beside this one, so the light rises while the
        // box closes.
        StartCoroutine( LightOnProcess() );

        DeliverySlotInfo slot_info = _deliverySlots[slot_index];
        if( slot_info.RewardModel != null )
        {
            slot_info.RewardModel.SetActive( true );

            DeliveryReward dr = slot_info.RewardModel.GetComponent<DeliveryReward>();
            if( dr != null )
            {
                dr.Consume();
            }
        }
        
        yield return new WaitForSeconds( 0.3f );
        
        if( slot_info.RewardBoxAnimator != null )
        {
            // Blend is set to 0 before the trigger, the picked variant of the close.
            slot_info.RewardBoxAnimator.SetFloat( "Blend", 0 );
            slot_info.RewardBoxAnimator.SetTrigger( "Close" );
        }

        yield return new WaitForSeconds( 0.1f );
        
        HideAllRarityEffects( slot_info );
        HideAllOpenRarityEffects( slot_info );
        HideAllClosedRarityEffects( slot_info );

        if( slot_info.RewardModel != null )
        {
            ObjectPoolManager.Instance.ReturnGameObject( slot_info.RewardModel );
            slot_info.RewardModel = null;
            _deliverySlots[slot_index] = slot_info;
        }
        
        // CoreManager's remaining count decides between another round and closing the mart.
        if( CoreManager.Instance.CalculateDeliveryRewardRemainCount() > 0 )
        {
            yield return new WaitForSeconds( 1.0f );

            ReadOnlyCollection<DeliveryRewardInfo> rewards = CoreManager.Instance.DeliveryRewards;
            if( rewards == null || rewards.Count <= 0 )
            {
                yield break;
            }

            for( int i = 0; i < rewards.Count; ++i )
            {
                DeliveryRewardInfo reward_info = rewards[i];
                if( reward_info.Picked )
                {
                    continue;
                }

                if( _deliverySlots != null && _deliverySlots.Count > i )
                {
                    DeliverySlotInfo new_slot_info = _deliverySlots[i];

                    StartCoroutine( DeliveryBoxOpenProcess( new_slot_info, reward_info.Rarity ) );

                    yield return new WaitForSeconds( 0.15f );
                }
            }

            yield return new WaitForSeconds( 1.0f );
            
            // Queued only after every unpicked box has started reopening plus 1 s, so the UI
            // restarts once the boxes are visible.
            SendDeliveryPhaseEvent( EvntBasecampDeliveryPhase.PhaseType.Restart_Ready );
        }
        else
        {
            if( _animatorMovingMart != null )
            {
                _animatorMovingMart.SetTrigger( "Close" );
            }
        }
    }

    /// <summary>
    /// Fills the pooled phase event from EventManager and queues it. If no event instance is
    /// available, the phase is not sent.
    /// </summary>
    private void SendDeliveryPhaseEvent( EvntBasecampDeliveryPhase.PhaseType phase )
    {
        EvntBasecampDeliveryPhase e = EventManager.Instance.GetEvent<EvntBasecampDeliveryPhase>();
        if( e == null )
        {
            return;
        }

        e.Phase = phase;
        
        EventManager.Instance.QueueEvent( e );
    }

    /// <summary>
    /// Reports a studio pick, or with picked false a tap on the empty room, through a queued event.
    /// </summary>
    private void SendPickingEvent( bool picked, Vector3 position_world, string data_key )
    {
        EvntBasecampPickedSEQ e = EventManager.Instance.GetEvent<EvntBasecampPickedSEQ>();
        if( e == null )
        {
            return;
        }

        e.Picked            = picked;
        e.WorldPosition     = position_world;
        e.DataKey           = data_key;

        EventManager.Instance.QueueEvent( e );
    }

    /*****************************************************************
     * Event Trigger
     *****************************************************************/
    const int               RANDOM_MAX          = 100;
    /// <summary>
    /// Exclusive upper bound for fail variants, so Random.Range gives 1, 2 or 3.
    /// </summary>
    const int               FAIL_RANDOM_MAX     = 4;

    /// <summary>
    /// Handles animation events by the UI's current menu, not by _currentRoomType. An event name
    /// that does not belong to that menu does nothing.
    /// </summary>
    void OnEvent( EvntInternalAnimationEvent e )
    {
        LobbyMenuType t = UIManager.Instance.CurrentLobbyMenuType;
        switch( t )
        {
            case LobbyMenuType.VehicleShop:
            {
                if( e.EventName.Equals( "Ready_End" ) )
                {
                    if( UnityEngine.Random.Range( 0, RANDOM_MAX ) < 0 )
                    {
                        if( _animatorPickMachine != null )
                        {
                            _animatorPickMachine.SetTrigger( "Pick" );
                        }
                    }
                    else
                    {
                        // Sets up a fail sequence: 1 or 2 fail animations, since the upper bound
                        // is exclusive, with a variant from 1 to 3 written to the animator.
                        _pickFailRemainCount         = UnityEngine.Random.Range( 1, 3 );
                        _pickFailResult              = UnityEngine.Random.Range( 1, FAIL_RANDOM_MAX );;
                        
                        if( _animatorPickMachine != null )
                        {
                            _animatorPickMachine.SetInteger( "Result", _pickFailResult );
                        }
                    }
                }
                else if( e.EventName.Equals( "VehicleShop_Fail_Sound" ) )
                {
                    MasterAudio.PlaySoundAndForget( "VehicleShop_Pick_Fail" );
                }
                else if( e.EventName.Equals( "Pick_Fail_End" ) )
                {
                    // After each fail animation the count drops. While any remain, a different
                    // variant is rolled. From variant 2 the loop rerolls until it gets 1 or 3.
                    // When none remain, the machine gets the "Pick" trigger.
                    _pickFailRemainCount--;

                    if( _pickFailRemainCount > 0 )
                    {
                        int current = _pickFailResult;
                        while( current == _pickFailResult )
                        {
                            current = UnityEngine.Random.Range( 1, FAIL_RANDOM_MAX );
                        }

                        _pickFailResult     = current;

                        if( _animatorPickMachine != null )
                        {
                            _animatorPickMachine.SetInteger( "Result", _pickFailResult );
                        }
                    }
                    else
                    {
                        if( _animatorPickMachine != null )
                        {
                            _animatorPickMachine.SetTrigger( "Pick" );
                        }
                    }
                }
                else if( e.EventName.Equals( "VehicleShop_Fail_Pick" ) )
                {
                    // The box dropped by a fail animation shows the current fail variant and is
                    // not the real pick.
                    CreateGachaBox( false, _pickFailResult );
                }
                else if( e.EventName.Equals( "VehicleShop_Pick" ) )
                {
                    CreateGachaBox( true, 0 );
                }
                else if( e.EventName.Equals( "VehicleShop_Pick_End" ) )
                {
                    // Stops the crane loop started by EvntLobbyVehicleShopActivate.
                    MasterAudio.StopAllOfSound( "VehicleShop_Crane" );
                }
            }
            break;

            case LobbyMenuType.Delivery:
            {
                // The moving mart's animation drives the delivery intro: Open brings the shop man
                // in, and Open_End greets and queues MovingMart_Ready so the UI can continue.
                if( e.EventName.Equals( "MovingMart_Open" ) )
                {
                    if( _shopMan != null )
                    {
                        _shopMan.SetActive( true );
                    }
                    if( _animatorShopMan != null )
                    {
                        _animatorShopMan.SetTrigger( "Enter" );
                    }
                }
                else if( e.EventName.Equals( "MovingMart_Brake" ) )
                {
                    MasterAudio.PlaySoundAndForget( "MovingMart_Incoming_Brake" );
                }
                else if( e.EventName.Equals( "MovingMart_Smoke" ) )
                {
                    if( _deliveryTrailerSmoke != null )
                    {
                        // Switching the smoke off and on restarts it even if it was still active.
                        _deliveryTrailerSmoke.SetActive( false );
                        _deliveryTrailerSmoke.SetActive( true );
                    }
                }
                else if( e.EventName.Equals( "MovingMart_Open_Shutter" ) )
                {
                    MasterAudio.PlaySoundAndForget( "MovingMart_Shutter" );
                }
                else if( e.EventName.Equals( "MovingMart_Open_End" ) )
                {
                    MasterAudio.PlaySoundAndForget( "MovingMart_Hello" );

                    SendDeliveryPhaseEvent( EvntBasecampDeliveryPhase.PhaseType.MovingMart_Ready );
                }
                else if( e.EventName.Equals( "MovingMart_Close" ) )
                {
                    // On close the shop man and all slots are hidden as the mart leaves.
                    if( _shopMan != null )
                    {
                        _shopMan.SetActive( false );
                    }

                    HideAllRewardBox();

                    MasterAudio.PlaySoundAndForget( "MovingMart_Acceleration" );
                }
                else if( e.EventName.Equals( "NumberPad_End_Activate" ) )
                {
                    // Starts the dimming that ends with Roll_Ready.
                    StartCoroutine( LightOffProcess() );
                }
                else if( e.EventName.Equals( "SpotLight_End" ) )
                {
                    if( _deliveryGetSpotLight != null )
                    {
                        _deliveryGetSpotLight.SetActive( false );
                    }
                }
            }
            break;
        }
    }

    /// <summary>
    /// At the end of initial loading, equips every activated single equipment in the studio. If the
    /// same key is already equipped in that category, it is removed first so it is not allocated
    /// twice.
    /// </summary>
    void OnEvent( EvntGameInitialLoading e )
    {
        if( e.Phase != EvntGameInitialLoading.PhaseType.End )
        {
            return;
        }

        ReadOnlyCollection<string> seqs = CoreManager.Instance.ActivatedSingleSEQs;
        for( int i = 0; i < seqs.Count; ++i )
        {
            string seq = seqs[i];

            GameDataEditor.GDEStudioEquipmentData data = new GameDataEditor.GDEStudioEquipmentData( seq );
            if( data == null )
            {
                continue;
            }
            if( string.IsNullOrEmpty( data.Key ) )
            {
                continue;
            }

            StudioEquipmentType type    = GameLogicUtility.ConvertToSEQType( data.category );
            string existing_key         = GetSEQKey( type );
            if( !string.IsNullOrEmpty( existing_key ) )
            {
                if( !existing_key.Equals( "seq_none" ) )
                {
                    if( existing_key.Equals( seq ) )
                    {
                        RemoveStudioEquipment( type );
                    }
                }
            }

            AllocateStudioEquipment( data );
        }
    }

    /// <summary>
    /// Opens one box chosen by the UI, once both the slot and CoreManager's reward for that index
    /// exist.
    /// </summary>
    void OnEvent( EvntLobbyDeliveryBox e )
    {
        if( _deliverySlots == null )
        {
            return;
        }
        if( _deliverySlots.Count <= 0 || _deliverySlots.Count <= e.BoxSlotIndex )
        {
            return;
        }

        DeliverySlotInfo slot_info = _deliverySlots[e.BoxSlotIndex];

        DeliveryRewardInfo reward_info = new DeliveryRewardInfo();
        if( !CoreManager.Instance.GetDeliveryRewardInfo( e.BoxSlotIndex, out reward_info ) )
        {
            return;
        }

        StartCoroutine( DeliveryBoxOpenProcess( slot_info, reward_info, e.BoxSlotIndex ) );
    }

    /// <summary>
    /// Moves the indicator over the slot the roll has reached, changing only x. The indicator is
    /// activated on the first index it receives.
    /// </summary>
    void OnEvent( EvntLobbyDeliveryBoxRollIndex e )
    {
        if( _trDeliveryBoxIndicator == null )
        {
            return;
        }
        if( e.Index < 0 )
        {
            return;
        }
        if( _deliverySlots.Count <= e.Index )
        {
            return;
        }

        DeliverySlotInfo slot_info = _deliverySlots[e.Index];
        if( slot_info.SlotTransform == null )
        {
            return;
        }

        if( _deliveryBoxIndicator != null && !_deliveryBoxIndicator.activeSelf )
        {
            _deliveryBoxIndicator.SetActive( true );
        }

        Vector3 posWorld            = slot_info.SlotTransform.position;
        Vector3 posIndicatorLocal   = _trDeliveryBoxIndicator.position;

        _trDeliveryBoxIndicator.position = new Vector3( posWorld.x, posIndicatorLocal.y, posIndicatorLocal.z );
    }

    /// <summary>
    /// Delivery phases are ignored unless the UI is in Delivery. Picked and Finalize stop every
    /// coroutine on this component first, so the previous sequence cannot overlap the new one.
    /// </summary>
    void OnEvent( EvntLobbyDeliveryPhase e )
    {
        LobbyMenuType t = UIManager.Instance.CurrentLobbyMenuType;
        if( t != LobbyMenuType.Delivery )
        {
            return;
        }

        switch( e.Phase )
        {
            case EvntLobbyDeliveryPhase.PhaseType.Unveil:
            {
                if( _animatorMovingMart != null )
                {
                    _animatorMovingMart.SetTrigger( "Open" );
                }

                MasterAudio.PlaySoundAndForget( "MovingMart_Incoming" );
            }
            break;

            case EvntLobbyDeliveryPhase.PhaseType.Revisit:
            {
                if( _animatorMovingMart != null )
                {
                    // A revisit jumps the mart straight into "Open" instead of replaying the
                    // arrival.
                    _animatorMovingMart.Play( "Open", 0, 0 );
                }

                DeliveryBoxOpenAllImmediately();
                ActivateShopManImmediately();
            }
            break;

            case EvntLobbyDeliveryPhase.PhaseType.RollReady:
            {
                // StopAllCoroutines also cancels non-delivery coroutines on this component, such
                // as light fades or the studio equip effect timer.
                StopAllCoroutines();
                
                StartCoroutine( DeliveryRollReadyProcess() );
            }
            break;

            case EvntLobbyDeliveryPhase.PhaseType.Roll:
            {
                if( _deliveryNumberPadEffect != null )
                {
                    _deliveryNumberPadEffect.SetActive( true );
                }
            }
            break;

            case EvntLobbyDeliveryPhase.PhaseType.Picked:
            {
                StopAllCoroutines();

                StartCoroutine( PickDeliveryRewardProcess( e.PickedSlotIndex ) );
            }
            break;

            case EvntLobbyDeliveryPhase.PhaseType.Finalize:
            {
                StopAllCoroutines();
                
                StartCoroutine( FinalizeDeliveryRewardsProcess( e.PickedSlotIndex ) );
            }
            break;
        }
    }

    /// <summary>
    /// Entering Delivery resets its room and starts the ambience. Entering Studio clears previews
    /// and highlight. Leaving Delivery stops all coroutines, returns the reward models and stops
    /// the ambience. The entry cases run before the leaving check.
    /// </summary>
    void OnEvent( EvntLobbyMenuChange e )
    {
        switch( e.CurrentMenuType )
        {
            case LobbyMenuType.Delivery:
            {
                ResetDeliveryRoom();
                
                MasterAudio.PlaySoundAndForget( "MovingMart_Ambient" );
            }
            break;

            case LobbyMenuType.Studio:
            {
                ResetStudioPreviewState();
                ShowCurrentSEQ( false );

                // With no category selected, later ShowCurrentSEQ and HideCurrentSEQ calls do
                // nothing until a new selection.
                _currentSEQCategory = StudioEquipmentType.None;
            }
            break;
        }

        if( e.PrevMenuType.Equals( LobbyMenuType.Delivery ) )
        {
            StopAllCoroutines();
            ClearDeliveryModels();

            MasterAudio.StopAllOfSound( "MovingMart_Ambient" );
        }
    }

    /// <summary>
    /// Brand selection only changes the garage booth. Repeats and unknown brands are filtered
    /// inside CreateGarageBrandBooth.
    /// </summary>
    void OnEvent( EvntLobbySelectBrand e )
    {
        CreateGarageBrandBooth( e.BrandKey );
    }

    /// <summary>
    /// Resolves the slot to a vehicle key through CoreManager and ignores empty slots.
    /// </summary>
    void OnEvent( EvntLobbySelectRentalSlot e )
    {
        string key = CoreManager.Instance.GetRentalShopVehicleKey( e.SlotIndex );
        if( string.IsNullOrEmpty( key ) )
        {
            return;
        }

        StartCoroutine( RentalShopSelectVehicleProcess( key ) );
    }

    /// <summary>
    /// A vehicle selection without data is ignored.
    /// </summary>
    void OnEvent( EvntLobbySelectVehicle e )
    {
        if( e.VehicleData != null )
        {
            CreateGarageVehicle( e.VehicleData.model_id );
        }
    }

    /// <summary>
    /// Equips a studio item: the old one in the category is removed, the new one allocated, then
    /// any preview reset, and the equip effect played. The reset comes after allocation because
    /// material allocation clears the saved materials, so the reset cannot undo the new material.
    /// </summary>
    void OnEvent( EvntLobbyStudioActivateSEQ e )
    {
        if( e.Data == null )
        {
            return;
        }
        if( string.IsNullOrEmpty( e.Data.Key ) )
        {
            return;
        }

        StudioEquipmentType category    = GameLogicUtility.ConvertToSEQType( e.Data.category );
        RemoveStudioEquipment( category );
        AllocateStudioEquipment( e.Data );
        ResetStudioPreviewState();

        StartCoroutine( StudioEquipEffectProcess( category ) );
    }

    /// <summary>
    /// Leaving equipment selection drops the preview, re-shows the equipped item unhighlighted and
    /// clears the selection.
    /// </summary>
    void OnEvent( EvntLobbyStudioReturnSEQ e )
    {
        ResetStudioPreviewState();
        ShowCurrentSEQ( false );

        _currentSEQCategory = StudioEquipmentType.None;
    }

    /// <summary>
    /// Selects an item. The equipped item of that category is highlighted. If the selected item is
    /// the one already equipped, only previews are cleared. Otherwise the equipped item is hidden
    /// and the selected one is previewed in its place.
    /// </summary>
    void OnEvent( EvntLobbyStudioSelectSEQ e )
    {
        if( e.Data == null )
        {
            return;
        }
        if( string.IsNullOrEmpty( e.Data.Key ) )
        {
            return;
        }

        _currentSEQCategory = GameLogicUtility.ConvertToSEQType( e.Data.category );

        ShowCurrentSEQ( true );

        string seq_key  = GetSEQKey( _currentSEQCategory );
        if( !string.IsNullOrEmpty( seq_key ) )
        {
            if( !seq_key.Equals( "seq_none" ) )
            {
                if( seq_key.Equals( e.Data.Key ) )
                {
                    ResetStudioPreviewState();
                    return;
                }
            }
        }

        HideCurrentSEQ();
        ResetStudioPreviewState();
        PreviewStudioEquipment( e.Data );
    }

    /// <summary>
    /// Starts the pick machine and the crane loop, only while the UI shows the Vehicle Shop.
    /// </summary>
    void OnEvent( EvntLobbyVehicleShopActivate e )
    {
        LobbyMenuType t = UIManager.Instance.CurrentLobbyMenuType;
        if( t != LobbyMenuType.VehicleShop )
        {
            return;
        }
        
        if( _animatorPickMachine != null )
        {
            _animatorPickMachine.SetTrigger( "Activate" );
        }

        MasterAudio.PlaySoundAndForget( "VehicleShop_Crane" );
    }

    /// <summary>
    /// Opens the won box, only while the UI shows the Vehicle Shop.
    /// </summary>
    void OnEvent( EvntLobbyVehicleShopBoxOpen e )
    {
        LobbyMenuType t = UIManager.Instance.CurrentLobbyMenuType;
        if( t != LobbyMenuType.VehicleShop )
        {
            return;
        }

        StartCoroutine( BoxOpenProcess() );
    }

    /// <summary>
    /// Clears everything the shop round created. Models and booth go back to the pool, the effects
    /// go off, the machine resets with Result 0, the fireworks sound stops and the fail counters
    /// reset.
    /// </summary>
    void OnEvent( EvntLobbyVehicleShopFinalize e )
    {
        LobbyMenuType t = UIManager.Instance.CurrentLobbyMenuType;
        if( t != LobbyMenuType.VehicleShop )
        {
            return;
        }
        
        if( _pickedVehicleModel != null )
        {
            ObjectPoolManager.Instance.ReturnGameObject( _pickedVehicleModel );
            _pickedVehicleModel = null;
        }
        if( _vsBrandBooth != null )
        {
            ObjectPoolManager.Instance.ReturnGameObject( _vsBrandBooth );
            _vsBrandBooth = null;
        }
        if( _vsBoxOpenEffect != null )
        {
            _vsBoxOpenEffect.SetActive( false );
        }
        if( _vsVehicleShowEffect != null )
        {
            _vsVehicleShowEffect.SetActive( false );
        }
        if( _vsFireworksEffect != null )
        {
            _vsFireworksEffect.SetActive( false );
        }

        if( _animatorPickMachine != null )
        {
            _animatorPickMachine.SetTrigger( "Reset" );
            _animatorPickMachine.SetInteger( "Result", 0 );
        }

        MasterAudio.StopAllOfSound( "MovingMart_Fireworks" );

        _pickFailRemainCount                = 0;
        _pickFailResult                     = -1;
    }
}
