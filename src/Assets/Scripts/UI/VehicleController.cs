/*
 * Drives a wheeled vehicle by turning a per-vehicle data record into wheel-collider torque, brake
 * and friction settings. Awake loads the record named by DataKey and finds the wheels and effect
 * anchors under fixed child paths. It also sets mass, drag and centre of mass, and Start then
 * copies the record's friction stiffness into the normal values. Update tracks ground contact,
 * auto-reversing, the drift timer, speed modifiers, wheel visuals and torque, and FixedUpdate
 * converts velocity to km/h and runs either the normal or the drift wheel logic. Collisions, floor
 * triggers and explosion or speed events feed modifiers and crash events, while subclasses supply
 * steering, the vehicle type and crash reporting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using DarkTonic.MasterAudio;

/// <summary>
/// Abstract base: a subclass must implement SendCrashEvent and GetVehicleType. UpdateSteering is an
/// empty hook here, so _steering stays 0 and every steering threshold below stays idle unless a
/// subclass writes it.
/// </summary>
public abstract class VehicleController : MonoBehaviour {

    /// <summary>
    /// Key of the GDEVehicleData record built in Awake. It has to be set before Awake runs, because
    /// max speed, torque, acceleration, mass and friction all come from that record.
    /// </summary>
    public string DataKey;
    /// <summary>
    /// Forward and sideways stiffness used outside drifts, and the upper clamp while drifting.
    /// Start overwrites both with the record's values, so any value set before Start is replaced.
    /// </summary>
    public float NormalFFS;
    public float NormalSFS;
    /// <summary>
    /// Lowest stiffness a drift can reach. Start fixes these at 5 and 2, and
    /// UpdateWheelCollidersForDrift clamps each step's stiffness between them and the normal
    /// values.
    /// </summary>
    public float DriftFFS;
    public float DriftSFS;
    
    protected GameDataEditor.GDEVehicleData _vehicleData;

    protected Transform _transform;
    protected Rigidbody _rigidbody;
    protected EventController _ec;
    
    protected Renderer[] _renderers;
    protected List<Material[]> _originalMaterials;
    protected GameObject[] _damageSmokeEffects;
    protected GameObject _destroyExplosionEffect;
    protected GameObject _destroySmokeEffect;

    /// <summary>
    /// Each axle pairs left and right mesh transforms with their wheel colliders. Motor torque only
    /// ever goes to the rear pair, and the front colliders' steer angles drive the visual wheel
    /// yaw.
    /// </summary>
    protected AxleInfo _frontWheel;
    protected AxleInfo _rearWheel;
    /// <summary>
    /// World-space box around the child MeshRenderers at Awake. Its extents size the tire-dust
    /// offset and the forward box cast, and its centre height filters wall contacts in
    /// OnCollisionEnter.
    /// </summary>
    protected Bounds _bounds;

    /// <summary>
    /// Recomputed every Update by UpdateSpeedFactors from the record's max_speed plus
    /// _additionalMaxSpeed, then scaled by floor type and modifiers. Nothing in this class writes
    /// _additionalMaxSpeed, so it stays 0 unless a subclass sets it.
    /// </summary>
    protected float _maxSpeed;
    protected float _additionalMaxSpeed;
    /// <summary>
    /// Speed in whole km/h, refreshed each FixedUpdate. The thresholds 5, 40, 80, 90 and 100 below
    /// are all in this unit, and it is a magnitude, so it stays positive while reversing.
    /// </summary>
    protected float _speed;
    protected float _steering;
    protected float _steeringModifier;
    /// <summary>
    /// Built up by UpdateTorque within [0, max_torque]. Crashes and leaving the ground clear it,
    /// reversing sets it negative, and ending a reverse sets it to the maximum.
    /// </summary>
    protected float _torque;
    /// <summary>
    /// Offsets summed from active speed modifiers. AssignFrontSlip and AssignRearSlip add them on
    /// top of whatever stiffness they are given.
    /// </summary>
    protected float _forwardFrictionStiffness;
    protected float _sidewaysFrictionStiffness;

    /// <summary>
    /// Damage grades 1 to 3 map to smoke objects at indices 0 to 2. Health below 50, 40 and 20
    /// selects grades 1, 2 and 3.
    /// </summary>
    private readonly int kMaxDamageGrade = 3;
    private readonly int kDamageGrade1Threshold = 50;
    private readonly int kDamageGrade2Threshold = 40;
    private readonly int kDamageGrade3Threshold = 20;
    private int _damageGrade = 0;

    /// <summary>
    /// Speed modifiers from floor triggers and speed events. An entry with Duration above 0 expires
    /// once its elapsed time passes that duration. Manual-disappear floor entries stay until
    /// OnTriggerExit removes them by instance id.
    /// </summary>
    protected List<Common.VehicleModInfo> _speedModifiers;

    protected float _initialVelosity = 10f;
    protected bool _alive = true;
    protected bool _grounded = true;

    /// <summary>
    /// When true, FixedUpdate takes the drift path instead of the normal wheel logic. In this class
    /// only UpdateDriftTimer and Awake write it, both setting it false.
    /// </summary>
    protected bool _enableDrift;
    protected bool _drifting;
    protected float _driftStartSteer;
    protected float _driftSkillTimer;
    protected float _driftTimeElapsed;

    /// <summary>
    /// World position recorded when the vehicle is judged airborne. _airTimer counts how long
    /// neither checked wheel has touched ground before that judgement.
    /// </summary>
    protected Vector3 _jumpPosition;
    private float _airTimer = 0f;
    
    /// <summary>
    /// _reversingTimer measures how long the vehicle has stalled below 5 km/h. _reversingCoolTimer
    /// blocks a new reverse for a second after one ends.
    /// </summary>
    protected bool _reversing = false;
    protected float _reversingTimer = 0f;
    protected float _reversingCoolTimer = 0f;

    protected Common.FloorType _currentFloorType;

    /// <summary>
    /// Game mileage at the last tire effect spawn, used to space dust and grass effects by distance
    /// driven.
    /// </summary>
    private float _tireEffectMileage = 0f;
    /// <summary>
    /// Ten-slot buffer reused by CanMoveForward's BoxCastNonAlloc, so each check avoids allocating
    /// a new hit array.
    /// </summary>
    protected RaycastHit[] _raycastCache;

    #region Interfaces

    public AxleInfo FrontWheel {
        get { return _frontWheel; }
    }

    public AxleInfo RearWheel {
        get { return _rearWheel; }
    }

    public Bounds VehicleBounds {
        get { return _bounds; }
    }

    public GameDataEditor.GDEVehicleData VehicleData {
        get { return _vehicleData; }
    }

    /// <summary>
    /// Reads 0 instead of failing when the data record is absent.
    /// </summary>
    public int MaxHealth {
        get { return (_vehicleData != null) ? _vehicleData.max_health : 0; }
    }

    public float Mass {
        get { return (_rigidbody != null) ? _rigidbody.mass : 0f; }
    }

    public float Speed {
        get { return _speed; }
    }

    /// <summary>
    /// The record's unmodified top speed; MaxSpeed below is the per-frame value after floor and
    /// modifier effects.
    /// </summary>
    public float OriginalMaxSpeed {
        get { return (_vehicleData != null) ? (float)_vehicleData.max_speed : 0f; }
    }

    public float MaxSpeed {
        get { return _maxSpeed; }
    }

    /// <summary>
    /// Reads the rear-left collider's applied motor torque, which can differ from _torque. For
    /// example, it reads 0 while the vehicle is over MaxSpeed or drifting hard.
    /// </summary>
    public float Torque {
        get { return _rearWheel.ColliderLeft.motorTorque; }
    }

    public float BrakeFL {
        get { return _frontWheel.ColliderLeft.brakeTorque; }
    }

    public float BrakeFR {
        get { return _frontWheel.ColliderRight.brakeTorque; }
    }

    public float BrakeRL {
        get { return _rearWheel.ColliderLeft.brakeTorque; }
    }

    public float BrakeRR {
        get { return _rearWheel.ColliderRight.brakeTorque; }
    }

    public float Steering {
        get { return _steering; }
    }

    public bool IsGround {
        get { return _grounded; }
    }

    public bool Reversing {
        get { return _reversing; }
    }

    public bool EnableDrift {
        get { return _enableDrift; }
    }

    public bool Drifting {
        get { return _drifting; }
    }
    
    #endregion

    /// <summary>
    /// The initializers depend on _transform being cached first. CalculateVehicleBounds fills
    /// _bounds, which the collision, tire-effect and box-cast code read later. Both listeners
    /// resolve to the overloaded OnEvent methods near the end.
    /// </summary>
    protected virtual void Awake()
    {
        // Built first so CalculatePhysicsInfo and the later per-frame logic can read mass, drag
        // and speed values from it.
        _vehicleData = new GameDataEditor.GDEVehicleData(DataKey);

        _transform = transform;
        _rigidbody = GetComponent<Rigidbody>();
        _ec = GetComponent<EventController>();
        if (_ec != null) {
            _ec.AddListener<EvntInternalExplosion>(OnEvent);
            _ec.AddListener<EvntInternalModifyVehicleSpeed>(OnEvent);
        }

        _speedModifiers = new List<Common.VehicleModInfo>();

        _enableDrift = false;
        _drifting = false;
        _driftStartSteer = 0f;
        _driftSkillTimer = 0f;
        _driftTimeElapsed = 0f;

        // Ten slots is the most hits one forward box cast can report; CanMoveForward only checks
        // whether the count is above zero.
        _raycastCache = new RaycastHit[10];

        InitializeWheelInformation();
        InitializeMaterials();
        InitializeParticles();

        CalculateVehicleBounds();
        CalculateCenterOfMass();
        CalculatePhysicsInfo();
	}

    /// <summary>
    /// Runs after Awake, so the record already exists when its stiffness values are copied here.
    /// </summary>
    protected virtual void Start()
    {
        NormalFFS = _vehicleData.forward_friction_stiffness;
        NormalSFS = _vehicleData.sideways_friction_stiffness;
        DriftFFS = 5f;
        DriftSFS = 2f;
    }
		
	/// <summary>
	/// Skips all wheel work while the game is not playing or after ProcessDestroy has cleared
	/// _alive. Steering is updated before the wheel logic, so this step's thresholds see the
	/// current steer value.
	/// </summary>
	protected virtual void FixedUpdate()
    {
        if (GameManager.Instance.IsPlaying == false)
            return ;
        if (_alive == false)
            return;

        // Converts m/s to km/h and rounds. For example, 12.3 m/s becomes 44.28 and then 44, and 25
        // m/s gives 90.
        _speed = Mathf.Round(_rigidbody.velocity.magnitude * 3.6f);

        UpdateSteering();

        if (_enableDrift) {
            UpdateWheelCollidersForDrift();
        }
        else {
            UpdateWheelColliders();
        }
	}

    /// <summary>
    /// CheckGrounded runs first because it sets _grounded and the floor type that CheckReversing,
    /// UpdateSpeedFactors and UpdateTorque read in the same frame.
    /// </summary>
    protected virtual void Update()
    {
        if (GameManager.Instance.IsPlaying == false)
            return ;
        if (_alive == false)
            return;

        CheckGrounded();
        CheckReversing();
        UpdateDriftTimer();
        UpdateSpeedFactors();
        UpdateWheelTransform();
        UpdateTorque();
    }

    protected virtual void OnCollisionEnter(Collision collision)
    {
        if (_alive == false)
            return ;
        
        GameObject collider = collision.gameObject;
        if (collider == null)
            return ;

        // Layer indices looked up by name on every collision; they are compared against the other
        // object's layer below.
        int vehicle_mask = LayerMask.NameToLayer("Vehicle");
        int player_mask = LayerMask.NameToLayer("Player");

        // 충돌 대상이 Vehichle이면
        if (collider.layer == vehicle_mask || collider.layer == player_mask) {
            // The direction points from the other body to this one, so a negative dot means the
            // other body is ahead. Either way the torque is cleared after the crash event, and
            // acceleration restarts from zero.
            Vector3 direction = (_transform.position - collision.transform.position).normalized;
            float direct_dot = Vector3.Dot(_transform.forward, direction);
            if (direct_dot < 0.0f) 
            {
                _torque = 0f;
            }
            SendCrashEvent(collision.gameObject, collision.relativeVelocity);
            _torque = 0f;
        }

        // 충돌 대상이 Block이면
        if (collider.layer == LayerMask.NameToLayer("Block"))
        {
            // Contacts lower than 20% of the bounds centre height are skipped as ground-level
            // touches. With a centre at y 1.5, only contacts above 0.3 count. The first higher
            // contact sends one crash event and one sound, then the loop stops.
            for (int i = 0 ; i < collision.contacts.Length ; ++i)
            {
                Vector3 point = collision.contacts[i].point;
                if (point.y < _bounds.center.y * 0.2f) {
                    continue;
                }

                SendCrashEvent(collision.gameObject, collision.relativeVelocity);
                _torque = 0f;
                MasterAudio.PlaySound3DAtVector3AndForget("Ingame_Car_Crash_With_Wall", point);
                break;
            }

            // 반대로가던 중이라면 즉시 반대로 가기를 취소하고 전진을 시도한다.
            if (_reversing) {
                // A one-second cooldown keeps CheckReversing from starting a new reverse right
                // after the wall hit.
                _reversingCoolTimer = 1f;
                _reversingTimer = 0f;
                ProcessReversing(false);
            }
        }
	}

    /// <summary>
    /// Floor triggers add speed modifiers, and objects tagged Citizen receive a crash event. Both
    /// use the attached rigidbody's object rather than the collider's own object.
    /// </summary>
    protected virtual void OnTriggerEnter(Collider other)
    {
        if (_alive == false)
            return ;
        if (other.attachedRigidbody == null)
            return;

        GameObject collider = other.attachedRigidbody.gameObject;
        if (collider == null)
            return ;

        // Floor
        if (collider.layer == LayerMask.NameToLayer("Floor")) {            
            // 해당 플로어가 우리의 영향을 줘야할 area라면 스피드 변경
            FloorEnvironments floor_env = collider.GetComponent<FloorEnvironments>();
            if (floor_env == null) {
                return;
            }

            Common.ETargetType target_type = floor_env.TargetType;
            Common.ECitizenType current_type = GetVehicleType();

            // All affects every vehicle, Citizen affects peaceful, hostile and police types, and
            // Player affects only the player. The same rule gates explosions in OnEvent.
            if (target_type.Equals(Common.ETargetType.All)
                || (target_type.Equals(Common.ETargetType.Citizen) && current_type.Equals(Common.ECitizenType.PeacefulCitizen))
                || (target_type.Equals(Common.ETargetType.Citizen) && current_type.Equals(Common.ECitizenType.HostileCitizen))
                || (target_type.Equals(Common.ETargetType.Citizen) && current_type.Equals(Common.ECitizenType.Police))
                || (target_type.Equals(Common.ETargetType.Player) && current_type.Equals(Common.ECitizenType.Player)))
            {
                // Deduplicated by the floor object's instance id, so repeated enters from several
                // colliders on the same floor add only one modifier.
                if (IsExistSpeedModifier(collider.GetInstanceID()) == false) {
                    // 어떤 모드의 Floor이냐
                    Common.VehicleModInfo info = new Common.VehicleModInfo(floor_env.Modifier);
                    // Stored so OnTriggerExit can find and remove this exact modifier.
                    info.InstanceID = collider.GetInstanceID();
                    AddSpeedModifier(info);
                }
            }
        }

        if (collider.tag.Equals("Citizen")) {
            SendPeacefulCitizenCrashEvent(collider);
        }
    }

    /// <summary>
    /// Unlike entry, this runs even after destruction. RemoveSpeedModifier only drops
    /// Manual-disappear entries, so timed floor modifiers run out on their own.
    /// </summary>
    protected virtual void OnTriggerExit(Collider other)
    {
        if (other.attachedRigidbody == null)
            return;

        GameObject collider = other.attachedRigidbody.gameObject;
        if (collider == null)
            return ;

        // Floor
        if (collider.layer == LayerMask.NameToLayer("Floor")) {
            FloorEnvironments floor_env = collider.GetComponent<FloorEnvironments>();
            if (floor_env != null) {
                RemoveSpeedModifier(collider.GetInstanceID());
            }
        }
    }

    protected virtual void OnDrawGizmos()
    {       
        if (this.gameObject.activeSelf == false)
            return ;
    }

    /// <summary>
    /// Meshes and colliders come from fixed child paths such as Mesh/WheelFL and Colliders/WheelFL.
    /// A missing mesh leaves that transform null, which UpdateWheelTransform tolerates. Most later
    /// wheel code reads all four colliders directly, so each is expected to exist.
    /// </summary>
    private void InitializeWheelInformation()
    {
        _frontWheel = new AxleInfo();
        _frontWheel.TransformLeft = _transform.FindChild("Mesh/WheelFL");
        _frontWheel.TransformRight = _transform.FindChild("Mesh/WheelFR");

        Transform frontwheelfl_tr = _transform.FindChild("Colliders/WheelFL");
        if (frontwheelfl_tr != null) {
            _frontWheel.ColliderLeft = frontwheelfl_tr.GetComponent<WheelCollider>();
        }
        else {
            Debug.LogError("No collider object for WheelFL");
        }

        Transform frontwheelfr_tr = _transform.FindChild("Colliders/WheelFR");
        if (frontwheelfr_tr != null) {
            _frontWheel.ColliderRight = frontwheelfr_tr.GetComponent<WheelCollider>();
        }
        else {
            Debug.LogError("No collider object for WheelFR");
        }

        _rearWheel = new AxleInfo();
        _rearWheel.TransformLeft = _transform.FindChild("Mesh/WheelRL");
        _rearWheel.TransformRight = _transform.FindChild("Mesh/WheelRR");

        Transform rearwheelrl_tr = _transform.FindChild("Colliders/WheelRL");
        if (rearwheelrl_tr != null) {
            _rearWheel.ColliderLeft = rearwheelrl_tr.GetComponent<WheelCollider>();
        }
        else {
            Debug.LogError("No collider object for WheelRL");
        }

        Transform rearwheelr_tr = _transform.FindChild("Colliders/WheelRR");
        if (rearwheelr_tr != null) {
            _rearWheel.ColliderRight = rearwheelr_tr.GetComponent<WheelCollider>();
        }
        else {
            Debug.LogError("No collider object for WheelRR");
        }
    }

    /// <summary>
    /// Renderer.materials returns per-renderer instances. Storing them per renderer index lets
    /// ResetToOriginalMeterials undo the damaged and destroyed swaps, so _renderers and
    /// _originalMaterials must keep the same order.
    /// </summary>
    private void InitializeMaterials()
    {
        Transform mesh_tr = _transform.FindChild("Mesh");
        if (mesh_tr == null) {
            return ;
        }

        _renderers = mesh_tr.GetComponentsInChildren<Renderer>();
        _originalMaterials = new List<Material[]>();
        for (int i = 0 ; i < _renderers.Length ; ++i) {
            _originalMaterials.Add(_renderers[i].materials);
        }
    }

    /// <summary>
    /// Each effect is instantiated only when its anchor under Effects exists, placed at the
    /// anchor's origin and left inactive. The damage array is created only when Effects/Damage
    /// Smoke exists, and ProcessDamageGrade and DisableDamageEffects index it directly.
    /// </summary>
    private void InitializeParticles()
    {
        Transform particles_tr = _transform.FindChild("Effects/Damage Smoke");
        if (particles_tr != null)
        {
            _damageGrade = 0;

            _damageSmokeEffects = new GameObject[kMaxDamageGrade];

            GameObject ps_g1 = Resources.Load("Prefabs/Effects/Vehicle_Damage_G1") as GameObject;
            GameObject ps_g2 = Resources.Load("Prefabs/Effects/Vehicle_Damage_G2") as GameObject;
            GameObject ps_g3 = Resources.Load("Prefabs/Effects/Vehicle_Damage_G3") as GameObject;

            _damageSmokeEffects[0] = Instantiate(ps_g1) as GameObject;
            _damageSmokeEffects[0].transform.SetParent(particles_tr);
            _damageSmokeEffects[0].transform.localPosition = Vector3.zero;
            _damageSmokeEffects[0].SetActive(false);

            _damageSmokeEffects[1] = Instantiate(ps_g2) as GameObject;
            _damageSmokeEffects[1].transform.SetParent(particles_tr);
            _damageSmokeEffects[1].transform.localPosition = Vector3.zero;
            _damageSmokeEffects[1].SetActive(false);

            _damageSmokeEffects[2] = Instantiate(ps_g3) as GameObject;
            _damageSmokeEffects[2].transform.SetParent(particles_tr);
            _damageSmokeEffects[2].transform.localPosition = Vector3.zero;
            _damageSmokeEffects[2].SetActive(false);
        }

        Transform destroy_smoke_psgroup_tr = _transform.FindChild("Effects/Destroy Smoke");
        if (destroy_smoke_psgroup_tr != null)
        {
            GameObject ps_smoke = Resources.Load("Prefabs/Effects/Vehicle_Destroy_Smoke_01") as GameObject;

            _destroySmokeEffect = Instantiate(ps_smoke) as GameObject;
            _destroySmokeEffect.transform.SetParent(destroy_smoke_psgroup_tr);
            _destroySmokeEffect.transform.localPosition = Vector3.zero;
            _destroySmokeEffect.SetActive(false);
        }

        Transform destroy_explosion_psgroup_tr = _transform.FindChild("Effects/Destroy Explosion");
        if (destroy_explosion_psgroup_tr != null)
        {
            GameObject ps_explosion = Resources.Load("Prefabs/Effects/Vehicle_Destroy_Explosion_01") as GameObject;

            _destroyExplosionEffect = Instantiate(ps_explosion) as GameObject;
            _destroyExplosionEffect.transform.SetParent(destroy_explosion_psgroup_tr);
            _destroyExplosionEffect.transform.localPosition = Vector3.zero;
            _destroyExplosionEffect.SetActive(false);
        }
    }

    /// <summary>
    /// Checks the lowest threshold first, so the most severe grade wins. Health 35 is not below 20
    /// but is below 40, giving grade 2. Health 45 gives grade 1, and 50 or more gives 0. Only the
    /// previous grade's smoke is hidden before the new one is shown, so at most one smoke object is
    /// active at a time.
    /// </summary>
    protected void ProcessDamageGrade(int current_health)
    {
        int new_grade = 0;
        if (current_health < kDamageGrade3Threshold) {
            new_grade = 3;
        }
        else if (current_health < kDamageGrade2Threshold) {
            new_grade = 2;
        }
        else if (current_health < kDamageGrade1Threshold) {
            new_grade = 1;
        }
        else {
            new_grade = 0;
        }

        if (_damageGrade == new_grade) {
            return ;
        }

        if (new_grade > kMaxDamageGrade) {
            return ;
        }

        // 이전 단계 Effects 비활성
        if (_damageGrade > 0) {
            _damageSmokeEffects[_damageGrade - 1].SetActive(false);
        }

        // 현재 단계 Effects 활성
        _damageGrade = new_grade;
        if (_damageGrade > 0) {
            _damageSmokeEffects[_damageGrade - 1].SetActive(true);
        }
    }

    /// <summary>
    /// Hides all three smoke objects regardless of the current grade.
    /// </summary>
    protected void DisableDamageEffects()
    {
        for (int i = 0 ; i < kMaxDamageGrade ; ++i) {
            _damageSmokeEffects[i].SetActive(false);
        }
    }

    /// <summary>
    /// Coroutine: the destroy smoke is switched on and left on. The explosion is shown for its
    /// particle duration and then hidden. If the explosion has no ParticleSystem, it is never shown
    /// and the final SetActive(false) keeps it hidden.
    /// </summary>
    protected IEnumerator DeadEffect()
    {
        if (_destroySmokeEffect != null) {
            _destroySmokeEffect.SetActive(true);
        }

        if (_destroyExplosionEffect != null) {
            ParticleSystem ps = _destroyExplosionEffect.GetComponent<ParticleSystem>();
            if (ps != null) {
                _destroyExplosionEffect.SetActive(true);
                yield return new WaitForSeconds(ps.duration);     
            }
        }

        if (_destroyExplosionEffect != null) {
            _destroyExplosionEffect.SetActive(false);
        }
    }

    /// <summary>
    /// Returns the vehicle to grade 0 with every damage and destroy effect hidden, so
    /// ProcessDamageGrade can start again from a healthy state.
    /// </summary>
    protected void ResetDamageEffects()
    {
        _damageGrade = 0;
        DisableDamageEffects();
            
        if (_destroySmokeEffect != null) {
            _destroySmokeEffect.SetActive(false);
        }

        if (_destroyExplosionEffect != null) {
            _destroyExplosionEffect.SetActive(false);
        }
    }

    /// <summary>
    /// Fetches the material array, replaces every slot and assigns it back. Editing the returned
    /// array alone would not change the renderer.
    /// </summary>
    protected void ChangeToDestroyMaterial()
    {
        if (_renderers == null) {
            return ;   
        }
        
        for (int i = 0 ; i < _renderers.Length ; ++i) 
        {
            Material[] materials = _renderers[i].materials;

            for (int j = 0 ; j < materials.Length ; ++j) {
                materials[j] = ResourceManager.Instance.VehicleDestroyedMaterial;
            }

            _renderers[i].materials = materials;
        }
    }

    /// <summary>
    /// Same array swap as the destroyed material, using the shared damaged material; subclasses may
    /// override it.
    /// </summary>
    protected virtual void ChangeToDamagedMaterial()
    {
        if (_renderers == null) {
            return ;   
        }
        
        for (int i = 0 ; i < _renderers.Length ; ++i)
        {
            Material[] materials = _renderers[i].materials;
            
            for (int j = 0 ; j < materials.Length ; ++j) {
                materials[j] = ResourceManager.Instance.VehicleDamagedMaterial;
            }

            _renderers[i].materials = materials;
        }
    }

    /// <summary>
    /// Flashes the damaged material for 0.18 s and then restores the originals. It does nothing
    /// once the vehicle is dead, so the destroyed look is not overwritten.
    /// </summary>
    protected IEnumerator DamagedEffect()
    {
        if (_alive == false) {
            yield break;
        }

        ChangeToDamagedMaterial();
        yield return new WaitForSeconds(0.18f);
        ResetToOriginalMeterials();
    }

    /// <summary>
    /// Restores the arrays captured in InitializeMaterials by renderer index.
    /// </summary>
    protected virtual void ResetToOriginalMeterials()
    {
        if (_renderers == null) {
            return ;   
        }

        for (int i = 0 ; i < _renderers.Length ; ++i) {
            _renderers[i].materials = _originalMaterials[i];
        }
    }

    /// <summary>
    /// Yaw is set to the collider's steer angle minus the current z angle. Roll is speed times 7
    /// degrees per second: at 60 km/h and a 0.02 s frame, each wheel turns 8.4 degrees, and the
    /// direction flips while reversing.
    /// </summary>
    protected virtual void UpdateWheelTransform()
    {
        if (_frontWheel != null)
        {
            if (_frontWheel.TransformLeft != null && _frontWheel.ColliderLeft != null)
            {
                Vector3 euler = _frontWheel.TransformLeft.localEulerAngles;
                euler.y = (_frontWheel.ColliderLeft.steerAngle - euler.z);
                _frontWheel.TransformLeft.localEulerAngles = euler;
            }

            if (_frontWheel.TransformRight != null && _frontWheel.ColliderRight != null)
            {
                Vector3 euler = _frontWheel.TransformRight.localEulerAngles;
                euler.y = (_frontWheel.ColliderRight.steerAngle - euler.z);
                _frontWheel.TransformRight.localEulerAngles = euler;
            }
        }

        float forward = (_speed * 7f) * Time.deltaTime;
        if (_reversing) {
            forward *= -1f;
        }

        if (_frontWheel != null)
        {
            if (_frontWheel.TransformLeft != null)
                _frontWheel.TransformLeft.Rotate(forward, 0f, 0f);

            if (_frontWheel.TransformRight != null)
                _frontWheel.TransformRight.Rotate(forward, 0f, 0f);
        }

        if (_rearWheel != null)
        {
            if (_rearWheel.TransformLeft != null)
                _rearWheel.TransformLeft.Rotate(forward, 0f, 0f);

            if (_rearWheel.TransformRight != null)
                _rearWheel.TransformRight.Rotate(forward, 0f, 0f);
        }
    }

    /// <summary>
    /// Ramps torque by acceleration per second while grounded. Above 80 km/h with steering over 15,
    /// it instead loses 30% of that rate. With acceleration 100 and a 0.02 s frame, that is +2 or
    /// -0.6 per frame. The clamp also lifts the negative reversing torque back to 0, so that value
    /// lasts only until UpdateWheelColliders sets it again in the next physics step.
    /// </summary>
    protected virtual void UpdateTorque() {
        if (_grounded == false) {
            return;
        }

        if (_vehicleData == null) {
            return;
        }

        if (_speed > 80 && Mathf.Abs(_steering) > 15f) {
            _torque -= Time.deltaTime * _vehicleData.acceleration * 0.3f;    
        }
        else {
            _torque += Time.deltaTime * _vehicleData.acceleration;
        }

        _torque = Mathf.Clamp(_torque, 0f, (float)_vehicleData.max_torque);
    }

    /// <summary>
    /// Desert scales top speed by 0.93 and Road by 1.15, so 100 becomes 115 on road. Grassland and
    /// None leave it unchanged.
    /// </summary>
    private void UpdateSpeedFactors() {
        float max_speed = (_vehicleData.max_speed + _additionalMaxSpeed);
        _forwardFrictionStiffness = 0f;
        _sidewaysFrictionStiffness = 0f;
        _steeringModifier = 0f;

        // 맵에 의한 영향 계산
        switch (_currentFloorType) {
            case Common.FloorType.Desert:
                _forwardFrictionStiffness *= 0.93f;
                _sidewaysFrictionStiffness *= 0.93f;
                max_speed *= 0.93f;
                break;
            case Common.FloorType.Road:
                _forwardFrictionStiffness *= 1.15f;
                _sidewaysFrictionStiffness *= 1.15f;
                max_speed *= 1.15f;
                break;
        }

        // Floor, 투척 무기의 영향 계산
        for (int i = _speedModifiers.Count-1 ; i >= 0 ; --i) {
            Common.VehicleModInfo info = _speedModifiers[i];
            if (info.Duration > 0f) {
                info.TimeElapsed += Time.deltaTime;
                // Written back into the list so the elapsed time carries over to the next frame.
                _speedModifiers[i] = info;

                if (info.TimeElapsed > info.Duration) 
                {
                    _speedModifiers.RemoveAt(i);
                    continue;
                }
            }

            switch (info.SpeedType) {
                case Common.VehicleModInfo.ModificationType.Ratio:
                    max_speed *= info.SpeedValue;
                    break;
                case Common.VehicleModInfo.ModificationType.Value:
                    max_speed += info.SpeedValue;
                    break;
            }
            // Floored at 0 after each modifier, so a large negative value cannot make the top
            // speed negative.
            max_speed = Mathf.Max(0f, max_speed);

            _forwardFrictionStiffness += info.FFSValue;
            _sidewaysFrictionStiffness += info.SFSValue;

            // 조향 방해
            if (info.SteeringDisturbance) {
                // Assigned rather than summed. Because of the backward walk, the earliest-added
                // disturbing modifier's intensity is the one left at the end.
                _steeringModifier = (info.DisturbanceIntensity * Time.deltaTime);
            }
        }

        _maxSpeed = max_speed;
    }

    /// <summary>
    /// The skill timer counts down only while drift is enabled. Once it is below zero and no drift
    /// is in progress, all drift state returns to its Awake values and FixedUpdate goes back to
    /// normal wheel logic.
    /// </summary>
    private void UpdateDriftTimer()
    {
        if (_enableDrift == false)
            return ;

        _driftSkillTimer -= Time.deltaTime;

        if (_drifting) {
            _driftTimeElapsed += Time.deltaTime;
        }

        // 드리프트 타임이 지나고 드리프트 상태가 아니면 원상복구.
        if (_driftSkillTimer < 0f && _drifting == false)
        {
            _driftSkillTimer = 0f;
            _driftTimeElapsed = 0f;
            _driftStartSteer = 0f;
            _enableDrift = false;
            _drifting = false;
        }
    }

    /// <summary>
    /// Hook for subclasses to set _steering. Steering in degrees is assumed by the 1, 3, 15 and 25
    /// thresholds.
    /// </summary>
    protected virtual void UpdateSteering()
    {
    }

    /// <summary>
    /// Drives the rear wheels and sets stiffness from speed. Under MaxSpeed, the stiffness scales
    /// by max(1, speed/100): at 150 km/h, both axles get 1.5 times the normal values, and below 100
    /// they get exactly the normal values. At or over MaxSpeed, motor torque is cut and the rear
    /// brakes get 1% of max_torque, for example 20 with a maximum of 2000, while the front brakes
    /// keep their previous values.
    /// </summary>
    protected virtual void UpdateWheelColliders()
    {
        // 후진
        if (_reversing)
        {
            // Reversing uses the record's reversing torque as negative motor torque. _speed is a
            // magnitude, so the MaxSpeed check below still applies while backing up.
            _torque = -_vehicleData.reversing_torque;
        }


        if (_speed < MaxSpeed)
        {
            // 속도가 90kmh 미만이거나 지금 이 속도가 MaxSpeed가 꺾이지 않은 속도일 경우 Torque 적용
            if (_speed < 90 || (_speed < MaxSpeed && Mathf.Abs(_steering) < 15f))
            {
                _rearWheel.ColliderLeft.motorTorque = _torque;
                _rearWheel.ColliderRight.motorTorque = _torque;
            }
            // 아니면 0으로 줄여서 마찰력을 이용해서 속도를 못 냄.
            else
            {
                _rearWheel.ColliderLeft.motorTorque = 0f;
                _rearWheel.ColliderRight.motorTorque = 0f;
            }

            // 핸들을 강하게 꺽었을 경우 Slip이 커져서 속도가 줄어들도록 한다. 
            // 다만, 속도가 100kmh 이상일 때부터 적용된다.
            if (Mathf.Abs(_steering) > 25f && _speed > 100f)
            {
                _rearWheel.ColliderLeft.brakeTorque = 0f;
                _rearWheel.ColliderRight.brakeTorque = 0f;
                _frontWheel.ColliderLeft.brakeTorque = 0f;
                _frontWheel.ColliderRight.brakeTorque = 0f;
                
                float velocity_ratio = Mathf.Max(1f, (_speed / 100f));
                AssignRearSlip((NormalFFS * velocity_ratio), (NormalSFS * velocity_ratio));
                AssignFrontSlip((NormalFFS * velocity_ratio), (NormalSFS * velocity_ratio));
            }
            else
            {
                _rearWheel.ColliderLeft.brakeTorque = 0f;
                _rearWheel.ColliderRight.brakeTorque = 0f;
                _frontWheel.ColliderLeft.brakeTorque = 0f;
                _frontWheel.ColliderRight.brakeTorque = 0f;

                // 속도가 100을 넘어갈때부터 NormalStiffness를 조정.
                float velocity_ratio = Mathf.Max(1f, (_speed / 100f));
                AssignRearSlip((NormalFFS * velocity_ratio), (NormalSFS * velocity_ratio));
                AssignFrontSlip((NormalFFS * velocity_ratio), (NormalSFS * velocity_ratio));
            }
        }
        // 현재 속도가 MaxSpeed를 넘어가면 가속 중지.
        // 브레이크를 걸고 있어서 마찰력에 의해 꾸준히 작아지게 된다.
        else
        {
            _rearWheel.ColliderLeft.motorTorque = 0f;
            _rearWheel.ColliderRight.motorTorque = 0f;
            
            _rearWheel.ColliderLeft.brakeTorque = (_vehicleData.max_torque * 0.01f);
            _rearWheel.ColliderRight.brakeTorque = (_vehicleData.max_torque * 0.01f);
        }

        if (_grounded)
        {
            Vector3 angularVelocity = _rigidbody.angularVelocity;
            // Limits yaw rate to 1.8 rad/s while grounded, so a hard turn cannot spin the body
            // faster than that.
            angularVelocity.y = Mathf.Clamp(angularVelocity.y, -1.8f, 1.8f);
            _rigidbody.angularVelocity = angularVelocity;
        }
    }

    /// <summary>
    /// Runs only while drift is enabled. A drift starts when steering passes 3 while not drifting;
    /// otherwise the normal wheel logic runs. During a drift the stiffness moves each step toward
    /// the drift floor or back toward normal, and the drift ends once recovery or low speed is
    /// reached.
    /// </summary>
    private void UpdateWheelCollidersForDrift()
    {
        if (_enableDrift == false) return;

        if (_drifting)
        {
            // Only the left wheels are read, and the result is assigned to both sides of each
            // axle, so both sides share one value.
            float rl_ffs = _rearWheel.ColliderLeft.forwardFriction.stiffness;
            float rl_sfs = _rearWheel.ColliderLeft.sidewaysFriction.stiffness;
            float fl_ffs = _frontWheel.ColliderLeft.forwardFriction.stiffness;
            float fl_sfs = _frontWheel.ColliderLeft.sidewaysFriction.stiffness;

            // Sideways stiffness가 SFS의 80% 이상이거나 속도가 40 이하로 내려가면 드리프트 끝. 
            if (fl_sfs > NormalSFS * 0.8f || _speed < 40) {
                _drifting = false;
            }

            if (_speed > 80 && Mathf.Abs(_steering) > 3f)
            {
                _frontWheel.ColliderLeft.brakeTorque = 0f;
                _frontWheel.ColliderRight.brakeTorque = 0f;
                
                // Above 80 km/h with real steering, the rear wheels brake at 20% of max_torque
                // with no drive, which keeps the rear sliding.
                _rearWheel.ColliderLeft.brakeTorque = (_vehicleData.max_torque * 0.2f);
                _rearWheel.ColliderRight.brakeTorque = (_vehicleData.max_torque * 0.2f);
                _rearWheel.ColliderLeft.motorTorque = 0f;
                _rearWheel.ColliderRight.motorTorque = 0f;
            }
            else
            {
                _frontWheel.ColliderLeft.brakeTorque = 0f;
                _frontWheel.ColliderRight.brakeTorque = 0f;
                _rearWheel.ColliderLeft.brakeTorque = 0f;
                _rearWheel.ColliderRight.brakeTorque = 0f;

                // 드리프트 영역에서의 가속력은 서서히 증가하도록.
                _rearWheel.ColliderLeft.motorTorque = _torque;
                _rearWheel.ColliderRight.motorTorque = _torque;
            }

            float final_ffs_lerp = 0f;
            float final_sfs_lerp = 0f;

            // 반대로 돌리면 레이싱카의 Stiffness 조정 
            if (_driftStartSteer * _steering < 0f) {
                final_ffs_lerp = 20f;
                final_sfs_lerp = 20f;
            }
            else {
                // 스틱이 왔다갔다 하는거 보정
                if (Mathf.Abs(_steering) < 1f) {
                    final_ffs_lerp = 5f;
                    final_sfs_lerp = 5f;
                }
                // 드리프트 영역
                else {
                    // This rate is negative above 50 km/h. At 100 km/h it is -1.5 per second,
                    // pulling stiffness down toward the drift floor, and at 25 km/h it is +0.75,
                    // letting grip return.
                    float velocity_ratio = (1f - (_speed / 50f));
                    final_ffs_lerp = velocity_ratio * 1.5f;
                    final_sfs_lerp = velocity_ratio * 1.5f;
                }
            }

            // 타이어 ffs, sfs를 줄이고 속도에 의한 torque를 적절히 조정. 
            rl_ffs = Mathf.Clamp(rl_ffs + (Time.deltaTime * final_ffs_lerp), DriftFFS, NormalFFS);
            rl_sfs = Mathf.Clamp(rl_sfs + (Time.deltaTime * final_sfs_lerp), DriftSFS, NormalSFS);
            fl_ffs = Mathf.Clamp(fl_ffs + (Time.deltaTime * final_ffs_lerp), DriftFFS, NormalFFS);
            fl_sfs = Mathf.Clamp(fl_sfs + (Time.deltaTime * final_sfs_lerp), DriftSFS, NormalSFS);
            
            AssignFrontSlip(fl_ffs, fl_sfs);
            AssignRearSlip(rl_ffs, rl_sfs);
            
            // After the first 0.2 s of a drift, the yaw rate is capped at 1 rad/s, tighter than
            // the 1.8 used in normal driving.
            if (_driftTimeElapsed > 0.2f)
            {
                Vector3 angularVelocity = _rigidbody.angularVelocity;
                angularVelocity.y = Mathf.Clamp(angularVelocity.y, -1f, 1f);
                _rigidbody.angularVelocity = angularVelocity;
            }
        }
        else
        {
            if (Mathf.Abs(_steering) > 3f)
            {
                _drifting = true;
                _driftStartSteer = _steering;

                // Entry locks the front wheels with full max_torque braking and drops grip to the
                // drift values. Front sideways grip is scaled by 1.5 times the speed ratio: at 120
                // km/h with DriftSFS 2, the front gets 3.6 and the rear 2.4.
                _frontWheel.ColliderLeft.brakeTorque = _vehicleData.max_torque;
                _frontWheel.ColliderRight.brakeTorque = _vehicleData.max_torque;
                _rearWheel.ColliderLeft.brakeTorque = 0f;
                _rearWheel.ColliderRight.brakeTorque = 0f;

                float velocity_ratio = Mathf.Max(1f, (_speed / 100f));
                AssignFrontSlip(DriftFFS, (DriftSFS * velocity_ratio * 1.5f));
                AssignRearSlip(DriftFFS, (DriftSFS * velocity_ratio));
            }
            else {
                // 드리프트 타이밍이 아니면 일반적인 차량 컨트롤 로직
                UpdateWheelColliders();
            }
        }
    }
    #region Process Damage

    /// <summary>
    /// Clearing _alive stops Update, FixedUpdate, collision and trigger-entry handling, and the
    /// flash effect. RemoveDrivingAbility then halts the body.
    /// </summary>
    protected void ProcessDestroy()
    {
        _alive = false;
        RemoveDrivingAbility();
    }

    #endregion

    #region Reversing

    /// <summary>
    /// Ends a reverse from outside with the same one-second cooldown as a wall hit. It then sets
    /// forward velocity to 10 m/s so the vehicle leaves the obstacle at once.
    /// </summary>
    public void ForceStopReversing()
    {
        // 반대로가던 중이라면 즉시 반대로 가기를 취소하고 전진을 시도한다.
        if (_reversing == false)
            return ;

        _reversingCoolTimer = 1f;
        _reversingTimer = 0f;
        ProcessReversing(false);

        // 빠르게 원래의 방향으로 이동시키기 위한 조치.
        if (_rigidbody != null && _transform != null) {
            _rigidbody.velocity = _transform.forward * 10f;
        }
    }
    
    /// <summary>
    /// Runs only while grounded and in the InProgress phase. After the one-second cooldown, staying
    /// below 5 km/h for more than 0.4 s starts a reverse, so a stall right after a reverse ends
    /// waits about 1.4 s. While reversing, each frame's CanMoveForward result decides whether to
    /// stop.
    /// </summary>
    protected void CheckReversing()
    {
        if (_grounded == false) {
            return ;
        }

        if (GameManager.Instance.Phase != Common.InGamePhaseType.InProgress) {
            return ;
        }            
        
        // 현재 후진중이라면 주위의 장애물과의 거리를 체크해 전진할 수 있는지 확인.
        if (_reversing)
        {
            // 전진할 수 없다면 후진을 지속.
            if (CanMoveForward())
            {
                _reversingCoolTimer = 1f;
                _reversingTimer = 0f;
                ProcessReversing(false);
            }
        }

        // 후진이 아닐 경우, 쿨타임 체크
        else
        {
            if (_reversingCoolTimer > 0f) {
                _reversingCoolTimer -= Time.deltaTime;
                return ;
            }

            // 속도가 5km/h 미만일 경우 후진 시간을 체크.
            if (_speed < 5f) {
                _reversingTimer += Time.deltaTime;
                if (_reversingTimer > 0.4f) {
                    _reversingTimer = 0f;
                    ProcessReversing(true);
                }
            }
            // 속도가 5km/h 이상이라면 후진 시간 초기화.
            else {
                _reversingTimer = 0f;
            }
        }
    }

    /// <summary>
    /// Repeated calls with the current state do nothing. Starting a reverse sets velocity to 2 m/s
    /// backwards. Stopping restores full torque on _torque and on the rear colliders immediately,
    /// instead of waiting for the UpdateTorque ramp.
    /// </summary>
    protected virtual void ProcessReversing(bool reversing)
    {
        if (reversing == _reversing) {
            return ;
        }

        _reversing = reversing;

        // 후진 시작 시점에는 갑자기 힘을 줘서 튕겨낸다.
        if (_reversing) {
            if (_rigidbody != null) {
                _rigidbody.velocity = (-_transform.forward * 2f);
            }
        }
        // 전진 시점에는 토크를 원래대로.
        else {
            if (_vehicleData != null)
            {
                _torque = (float)_vehicleData.max_torque;      
                _rearWheel.ColliderLeft.motorTorque = _vehicleData.max_torque;
                _rearWheel.ColliderRight.motorTorque = _vehicleData.max_torque;
            }
        }
    }
    #endregion

    #region 지면관한 로직
    /// <summary>
    /// Only the rear-left and front-right wheels are checked. When the first has no contact, the
    /// hit comes from the second call. The tire-effect and floor-type lookup uses the rigidbody
    /// object under the touching collider.
    /// </summary>
    private void CheckGrounded()
    {
        WheelHit hit;
        if (_rearWheel.ColliderLeft.GetGroundHit(out hit) 
            || _frontWheel.ColliderRight.GetGroundHit(out hit)) 
        {
            if (hit.collider != null && hit.collider.attachedRigidbody != null) {
                GameObject obj = hit.collider.attachedRigidbody.gameObject;
                if (obj != null) {
                    ProcessTireEffect(obj.name);
                }
            }

            // 플레이어 제외한 다른 유닛들은 점프/착지 관련 이벤트 없음. 
            if (_grounded == false) {
                // Fires a landing phase only when the vehicle had been judged airborne, so brief
                // wheel lifts shorter than 0.3 s send nothing.
                SendJumpEvent(EvntPlayerJump.PhaseType.Done);
            }

            _airTimer = 0f;
            _grounded = true;

        } else {

            // The floor type is cleared as soon as both checked wheels lose contact, so floor
            // speed scaling stops before the airborne judgement.
            _currentFloorType = Common.FloorType.None;

            // 공중에 떠있음.
            if (_grounded) {
                _airTimer += Time.deltaTime;
                // The 0.3 s grace period avoids treating bumps as jumps. Once passed, torque is
                // cleared and the start phase is sent once.
                if (_airTimer > 0.3f) {
                    _torque = 0f;
                    _jumpPosition = _transform.position;
                    _grounded = false;

                    SendJumpEvent(EvntPlayerJump.PhaseType.Start);
                }
            }
            // 공중에 떠있는 동안 좌우측 기울기를 복구.
            else {
                Quaternion q = _transform.localRotation;
                // Moves the quaternion's x and z parts toward zero at 0.17 per second, gradually
                // levelling pitch and roll while airborne.
                q.x = Mathf.MoveTowards(q.x, 0f, (Time.deltaTime * 0.17f));
                q.z = Mathf.MoveTowards(q.z, 0f, (Time.deltaTime * 0.17f));
                _transform.localRotation = q;
            }
        }
    }
    #endregion

    #region 타이어의 파티클 관련

    /// <summary>
    /// Floor type comes from substrings of the floor object's name, checked in the order Desert,
    /// Grass, Road. A name matching none keeps the previous type. While reversing, the type still
    /// updates but no effect spawns.
    /// </summary>
    private void ProcessTireEffect(string floor_name) {
        if (floor_name.Contains("Desert")) {
            _currentFloorType = Common.FloorType.Desert;
        } else if (floor_name.Contains("Grass")) {
            _currentFloorType = Common.FloorType.Grassland;
        } else if (floor_name.Contains("Road")) {
            _currentFloorType = Common.FloorType.Road;
        }

        if (_reversing) {
            return ;
        }

        // Prefab/Effects
        // Vehicle_Dust_01 - Desert
        // Vehicle_Grass_01 - Grass
        int quality = QualitySettings.GetQualityLevel();
        // Quality level 0 spawns no tire effects. Level 1 spaces them every 2 units of game
        // mileage, and higher levels every 1.
        if (quality <= 0) {
            return ;
        }

        float game_mileage = GameManager.Instance.Mileage;
        float delta_mileage = game_mileage - _tireEffectMileage;
        float threshold_mileage = 1f;
        switch (quality) {
            case 1: threshold_mileage = 2f; break;
        }
        if (delta_mileage < threshold_mileage) {
            return ;
        }

        _tireEffectMileage = game_mileage;

        if (floor_name.Contains("Desert")) {
            // Spawned behind the vehicle's position by the bounds' half-length along its forward
            // axis.
            Vector3 position = _transform.position + (_transform.forward * -_bounds.extents.z);
            GameManager.Instance.CreateEffect(position, "Vehicle_Dust_01");
        } else if (floor_name.Contains("Grass")) {
            Vector3 position = _transform.position + (_transform.forward * -_bounds.extents.z);
            GameManager.Instance.CreateEffect(position, "Vehicle_Grass_01");
        }
    }
    #endregion

    #region 후진을 위한 충분한 조건인가

    /// <summary>
    /// The box starts at the vehicle's x and z but at a fixed world height of 1, unrotated. It is
    /// swept along forward for the bounds' half-length plus 5, with a half-width of the bounds'
    /// half-width plus 1. With extents x 1 and z 2.5, a 4-wide box is swept 7.5 units. Any hit on
    /// the Vehicle, Block or Floor layers keeps the reverse going.
    /// </summary>
    protected virtual bool CanMoveForward() {
        if (_raycastCache == null) {
            return true;   
        }

        // 전방에 Block이 있는지를 캐스팅해서 확인한다.
        // 제약 : +z 방향을 보고 있을 때만 계산 가능.
        System.Array.Clear(_raycastCache, 0, _raycastCache.Length);

        int mask = LayerMask.GetMask(new string[] {"Vehicle", "Block", "Floor"});
        float y = 1f;
        float x = (_bounds.extents.x + 1f);
        float z = (_bounds.extents.z + 5f);
        Vector3 center = _transform.position;
        center.y = y;
        Vector3 half_extent = new Vector3(x, 0.3f, 0.2f);
        Vector3 forward = _transform.forward;
        int count = Physics.BoxCastNonAlloc(center, half_extent, forward, _raycastCache, Quaternion.identity, z, mask);
        if (count > 0) {
            return false;
        }

        return true;
    }
    #endregion

    /// <summary>
    /// VelocityChange adds 10 m/s along forward regardless of mass, on top of the current velocity.
    /// </summary>
    public virtual void ApplyInitialVelocity() {
        if (_rigidbody != null && _transform != null) {
            Vector3 velocity = _transform.forward * _initialVelosity;
            _rigidbody.AddForce(velocity, ForceMode.VelocityChange);
        }
    }

    /// <summary>
    /// Appends without a duplicate check. Floor callers test IsExistSpeedModifier first, but speed
    /// events do not, so repeated events stack.
    /// </summary>
    protected void AddSpeedModifier(Common.VehicleModInfo info) {
        if (_speedModifiers != null) {
            _speedModifiers.Add(info);
        }
    }

    /// <summary>
    /// Removes every Manual-disappear entry with this instance id. Timed entries with the same id
    /// are left to expire in UpdateSpeedFactors.
    /// </summary>
    protected void RemoveSpeedModifier(int instance_id) {
        if (_speedModifiers == null) {
            return ;
        }

        for (int i = _speedModifiers.Count-1 ; i >= 0 ; --i) {
            Common.VehicleModInfo info = _speedModifiers[i];
            if (info.DisappearType.Equals(Common.VehicleModInfo.EDisappearType.Manual) == false) {
                continue;
            }

            if (info.InstanceID == instance_id) {
                _speedModifiers.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Matches on instance id alone, across every entry in the list.
    /// </summary>
    protected bool IsExistSpeedModifier(int instance_id) {
        if (_speedModifiers == null) {
            return false;
        }

        for (int i = 0 ; i < _speedModifiers.Count ; ++i) {
            if (_speedModifiers[i].InstanceID == instance_id) {
                return true;
            }
        }

        return false;
    }

    #region Destroy

    /// <summary>
    /// Zeroes velocity and disables all four wheel colliders. Gravity and collisions still act on
    /// the rigidbody afterwards.
    /// </summary>
    private void RemoveDrivingAbility()
    {
        if (_rigidbody != null) {
            _rigidbody.velocity = Vector3.zero;
        }

        _frontWheel.ColliderLeft.enabled = false;
        _frontWheel.ColliderRight.enabled = false;
        _rearWheel.ColliderLeft.enabled = false;
        _rearWheel.ColliderRight.enabled = false;
    }
    #endregion

    #region Physics

    /// <summary>
    /// Uses a direct child named CoM. Its localPosition is in this transform's space, the same
    /// space Rigidbody.centerOfMass uses.
    /// </summary>
    protected void CalculateCenterOfMass()
    {
        if (_rigidbody == null) {
            return ;
        }

        Transform com_tr = _transform.FindChild("CoM");
        if (com_tr == null) {
            return ;
        }

        _rigidbody.centerOfMass = com_tr.transform.localPosition;
    }

    /// <summary>
    /// Starts from the mean of the renderer centres with zero size and then grows around each
    /// renderer. A default Bounds would sit at the world origin and stretch the box toward it.
    /// Renderer bounds are world space, so _bounds reflects the spawn pose.
    /// </summary>
    private void CalculateVehicleBounds()
    {
        Transform mesh_tr = _transform.FindChild("Mesh");
        if (mesh_tr == null) {
            return ;   
        }

        Vector3 center = Vector3.zero;
        MeshRenderer[] mesh_renders = mesh_tr.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0 ; i < mesh_renders.Length ; ++i) {
            center += mesh_renders[i].bounds.center;
        }
        center /= mesh_renders.Length;

        _bounds = new Bounds(center, Vector3.zero);
        for (int i = 0 ; i < mesh_renders.Length ; ++i) {
            _bounds.Encapsulate(mesh_renders[i].bounds);
        }
    }

    /// <summary>
    /// 차량의 물성에 대한 계산.
    /// </summary>
    private void CalculatePhysicsInfo()
    {
        // Copies mass, drag and angular drag from the record. CalculatePhysicsInfo runs after
        // CalculateCenterOfMass, so setting mass here does not move the CoM set from the child.
        if (_rigidbody == null) {
            return ;
        }

        if (_vehicleData == null) {
            return ;
        }

        _rigidbody.mass = _vehicleData.mass;
        _rigidbody.drag = _vehicleData.drag;
        _rigidbody.angularDrag = _vehicleData.angular_drag;
    }

    #endregion

    #region Assign Stiffness

    // Front, Rear Stiffness 을 강제로 할당.
    protected void AssignRearSlip(float forward_friction_stiffness, float side_friction_stiffness)
    {
        // WheelFrictionCurve is a struct, so each curve is copied, edited and assigned back.
        // Modifier offsets are added, with floors of 0.5 forward and 0.2 sideways: passing 1.0
        // with an offset of -0.8 gives 0.2, which is raised to 0.5.
        if (_rearWheel == null) return;

        WheelFrictionCurve f_ffs1 = _rearWheel.ColliderLeft.forwardFriction;
        WheelFrictionCurve f_ffs2 = _rearWheel.ColliderRight.forwardFriction;
        f_ffs1.stiffness = Mathf.Max(forward_friction_stiffness + _forwardFrictionStiffness, 0.5f);
        f_ffs2.stiffness = Mathf.Max(forward_friction_stiffness + _forwardFrictionStiffness, 0.5f);
        _rearWheel.ColliderLeft.forwardFriction = f_ffs1;
        _rearWheel.ColliderRight.forwardFriction = f_ffs2;
        
        WheelFrictionCurve f_sfs1 = _rearWheel.ColliderLeft.sidewaysFriction;
        WheelFrictionCurve f_sfs2 = _rearWheel.ColliderRight.sidewaysFriction;
        f_sfs1.stiffness = Mathf.Max(side_friction_stiffness + _sidewaysFrictionStiffness, 0.2f);
        f_sfs2.stiffness = Mathf.Max(side_friction_stiffness + _sidewaysFrictionStiffness, 0.2f);
        _rearWheel.ColliderLeft.sidewaysFriction = f_sfs1;
        _rearWheel.ColliderRight.sidewaysFriction = f_sfs2;
    }

    /// <summary>
    /// Same as AssignRearSlip for the front axle, with the same offsets and floors.
    /// </summary>
    protected void AssignFrontSlip(float forward_friction_stiffness, float side_friction_stiffness)
    {
        if (_frontWheel == null) return;

        WheelFrictionCurve f_ffs1 = _frontWheel.ColliderLeft.forwardFriction;
        WheelFrictionCurve f_ffs2 = _frontWheel.ColliderRight.forwardFriction;
        f_ffs1.stiffness = Mathf.Max(forward_friction_stiffness + _forwardFrictionStiffness, 0.5f);
        f_ffs2.stiffness = Mathf.Max(forward_friction_stiffness + _forwardFrictionStiffness, 0.5f);
        _frontWheel.ColliderLeft.forwardFriction = f_ffs1;
        _frontWheel.ColliderRight.forwardFriction = f_ffs2;
        
        WheelFrictionCurve f_sfs1 = _frontWheel.ColliderLeft.sidewaysFriction;
        WheelFrictionCurve f_sfs2 = _frontWheel.ColliderRight.sidewaysFriction;
        f_sfs1.stiffness = Mathf.Max(side_friction_stiffness + _sidewaysFrictionStiffness, 0.2f);
        f_sfs2.stiffness = Mathf.Max(side_friction_stiffness + _sidewaysFrictionStiffness, 0.2f);
        _frontWheel.ColliderLeft.sidewaysFriction = f_sfs1;
        _frontWheel.ColliderRight.sidewaysFriction = f_sfs2;
    }

    #endregion

    #region Events

    /// <summary>
    /// Called for hits with Vehicle or Player layers and for Block contacts above the height
    /// cut-off. Each subclass decides what a crash reports.
    /// </summary>
    protected abstract void SendCrashEvent(GameObject target, Vector3 relative_velocity);

    /// <summary>
    /// Empty by default, so only subclasses that override it react to jump start and landing.
    /// </summary>
    protected virtual void SendJumpEvent(EvntPlayerJump.PhaseType phase) {
    }

    /// <summary>
    /// Sends the peaceful citizen crash event to the Citizen that colliding to this vehicle.
    /// </summary>
    /// <param name="citizen">Citizen.</param>
    private void SendPeacefulCitizenCrashEvent(GameObject citizen) {
        // Uses a pooled event from the citizen's own EventController and raises it there, so the
        // citizen handles its side of the crash.
        if (citizen == null) {
            return ;
        }

        EventController ec = citizen.GetComponent<EventController>();
        if (ec == null) {
            return ;
        }

        // 시민의 EventController의 pooling 된 이벤트를 받아온다.
        EvntVehicleCrash e = ec.GetEvent<EvntVehicleCrash>();
        if (e != null) {

            e.Vehicle = this.gameObject;
            e.Target = citizen;
            e.Speed = _speed;                           // 참고 : Speed = (rigidbody.velocity.magnitude * 3.6f);
            e.Mass = Mass;
            // A trigger entry carries no collision data, so no relative velocity is available;
            // speed and mass are sent instead.
            e.RelativeVelocity = Vector3.zero;

            ec.Raise(e);
        }
    }

    /// <summary>
    /// Gated by the same target rule as floors. With VelocityChange, the explosion sets a velocity
    /// change that ignores the vehicle's mass.
    /// </summary>
    private void OnEvent(EvntInternalExplosion e) {
        if (e == null) {
            return ;
        }

        if (_rigidbody == null) {
            return ;
        }

        Common.ETargetType target_type = e.TargetType;
        Common.ECitizenType current_type = GetVehicleType();

        if (target_type.Equals(Common.ETargetType.All)
            || (target_type.Equals(Common.ETargetType.Citizen) && current_type.Equals(Common.ECitizenType.PeacefulCitizen))
            || (target_type.Equals(Common.ETargetType.Citizen) && current_type.Equals(Common.ECitizenType.HostileCitizen))
            || (target_type.Equals(Common.ETargetType.Citizen) && current_type.Equals(Common.ECitizenType.Police))
            || (target_type.Equals(Common.ETargetType.Player) && current_type.Equals(Common.ECitizenType.Player)))
        {
            // 영향을 받게하고 튕겨나게 한다.
            float force = e.ExplosionForce;
            float upwards = e.ExplosionUpwardModifier;
            ForceMode mode = ForceMode.VelocityChange;
            _rigidbody.AddExplosionForce(force, e.Position, e.Radius, upwards, mode);
        }
    }

    /// <summary>
    /// Each event adds a new modifier built from the event's info, so identical events stack rather
    /// than replace.
    /// </summary>
    private void OnEvent(EvntInternalModifyVehicleSpeed e) {
        // 새로 추가되는 Modifier 들은 Pool에 집어넣는다.
        AddSpeedModifier(new Common.VehicleModInfo(e.Info));
    }

    /// <summary>
    /// Subclasses report which citizen type this vehicle counts as for floor and explosion
    /// targeting.
    /// </summary>
    protected abstract Common.ECitizenType GetVehicleType();

    #endregion

    #region Debugging

    /// <summary>
    /// Plots speed, rear-left motor and brake torque, front-left steer angle and heading yaw.
    /// Nothing in this class calls it.
    /// </summary>
    protected void DrawDebuggingInformation()
    {
        DebugGraph.Log("Speed", (double)_speed, Color.green);
        DebugGraph.Log("Motor Torque", (double)_rearWheel.ColliderLeft.motorTorque, DebugGraph.DefaultGreen);
        DebugGraph.Log("Brake Torque", (double)_rearWheel.ColliderLeft.brakeTorque, DebugGraph.DefaultRed);

        DebugGraph.MultiLog("Steer Angle", DebugGraph.DefaultBlue, (double)_frontWheel.ColliderLeft.steerAngle);

        DebugGraph.Log("Forward Angle", (double)this.transform.eulerAngles.y);
    }

    #endregion
}
