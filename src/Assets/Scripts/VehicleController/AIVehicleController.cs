/*
 * Drives a pooled AI car along a list of world-space waypoints, steering toward the current one
 * unless raycast sensors see a vehicle or block nearby, in which case it steers by an accumulated
 * avoidance value instead. Waypoints arrive through AddWaypoint or the pathfinding callback
 * OnPathComplete. Update advances the waypoint index before base.Update, and FixedUpdate runs
 * UpdateSensors before base.FixedUpdate, so the overridden UpdateSteering reads the counters that
 * UpdateSensors fills. Event listeners handle the pool life cycle: reuse revives the car, death
 * switches its colliders to the "Dead Vehicle" layer, and return to the pool switches them back.
 */
using DarkTonic.MasterAudio;
using Pathfinding;
using System;
using System.Collections.Generic;
using UnityEngine;

public class AIVehicleController : VehicleController
{
    /// <summary>
    /// Used as the Lerp rate with Time.deltaTime; Lerp clamps t to 1, so at 50 and a 0.02 s frame
    /// the steering reaches its target in one frame.
    /// </summary>
    public float HandlingSpeed = 50.0f;

    /// <summary>
    /// Applied to both rear wheels while Stop is set and whenever the centre forward sensor hits
    /// something.
    /// </summary>
    public float BrakeTorque;

    public SensorInfo Sensor;

    /// <summary>
    /// Cleared by AddWaypoint, OnPathComplete and the reuse event, so giving the car a route
    /// restarts it.
    /// </summary>
    [HideInInspector] public bool Stop;

    protected Seeker _seeker;
    protected ABPath _path;

    Transform _trCollider;

    /// <summary>
    /// Index into _waypoints; ClearWaypoints sets it to -1 and the next AddWaypoint sets it back to
    /// 0.
    /// </summary>
    protected List<Vector3> _waypoints;
    protected int _currentWaypoint;

    /// <summary>
    /// Number of sensor rays that hit during the current physics step; any value above zero
    /// switches UpdateSteering to avoidance.
    /// </summary>
    int _sensingCount;
    /// <summary>
    /// Sum of the per-ray avoidance weights, kept within -1 to 1; negative steers left, positive
    /// steers right.
    /// </summary>
    float _currentAvoidSensitivity;

    protected override void Awake()
    {
        base.Awake();

        _seeker = GetComponent<Seeker>();

        // The "Colliders" child whose layer, and that of all its descendants, is swapped on death
        // and on return to the pool.
        _trCollider = _transform.FindChild("Colliders");

        _waypoints = new List<Vector3>();

        // Without an event component the car never receives reuse, death or health events.
        if (_ec != null)
        {
            _ec.AddListener<EvntInternalOnUsed>(OnEvent);
            _ec.AddListener<EvntInternalOnReturnToObjectPool>(OnEvent);
            _ec.AddListener<EvntInternalDead>(OnEvent);
            _ec.AddListener<EvntInternalUpdateHealth>(OnEvent);
        }
    }

    protected override void Update()
    {
        // Neither the waypoint index nor the base update advances while stopped or dead.
        if (Stop || !_alive)
        {
            return;
        }

        UpdateWaypoint();

        base.Update();
    }

    protected override void FixedUpdate()
    {
        if (!_alive)
        {
            return;
        }

        // While stopped, sensors and base physics are skipped and the rear wheels only brake.
        if (Stop)
        {
            _rearWheel.ColliderLeft.motorTorque = 0;
            _rearWheel.ColliderRight.motorTorque = 0;

            _rearWheel.ColliderLeft.brakeTorque = BrakeTorque;
            _rearWheel.ColliderRight.brakeTorque = BrakeTorque;

            AssignRearSlip(3.0f, 3.0f);
        }
        else
        {
            // Sensors run first so steering in this step uses hits from this step.
            UpdateSensors();
            base.FixedUpdate();
        }
    }

    protected override void OnCollisionEnter(Collision collision)
    {
        base.OnCollisionEnter(collision);

        GameObject target = collision.gameObject;

        if (target == null)
        {
            return;
        }

        // Hitting the player adds a 2-second modifier with -10 forward and sideways friction
        // stiffness values.
        if (target.layer == LayerMask.NameToLayer("Player"))
        {
            Common.VehicleModInfo modifier = new Common.VehicleModInfo();
            modifier.DisappearType = Common.VehicleModInfo.EDisappearType.Time;
            modifier.Duration = 2.0f;
            modifier.FFSValue = -10.0f; // forward friction stiffness
            modifier.SFSValue = -10.0f; // sideways friction stiffness

            AddSpeedModifier(modifier);
        }
        else if (target.layer == LayerMask.NameToLayer("Vehicle"))
        {
            // The crash sound is played at the position GameManager reports, not at this car's
            // position.
            Vector3 pos = GameManager.Instance.GetVehiclePosition();
            MasterAudio.PlaySound3DAtVector3AndForget("Ingame_Car_Crash_With_Car", pos, 1, null, 0.0f, null);
        }
    }

    /// <summary>
    /// Function to manage arc turn via linear interpolation.
    /// </summary>
    protected override void UpdateSteering()
    {
        if (_frontWheel == null)
        {
            return;
        }

        // Lerp clamps speedFactor, so at or above max_speed the high-speed angle applies; e.g. low
        // 30, high 10 at half max speed gives 20 degrees.
        float speedFactor = _speed / _vehicleData.max_speed;
        float maxSteerAngle = Mathf.Lerp(_vehicleData.low_speed_steer_angle,
                                         _vehicleData.high_speed_steer_angle,
                                         speedFactor);

        float sensorAdjust = 0.0f;

        // Avoidance can ask for up to twice maxSteerAngle: with maxSteerAngle 20 and sensitivity
        // -1 the target is -40.
        if (_sensingCount > 0)
        {
            sensorAdjust = maxSteerAngle * _currentAvoidSensitivity * 2;
        }
        else
        {
            // With no route the wheels keep their previous steer angle.
            if (_waypoints.Count <= 0)
            {
                return;
            }

            Vector3 toTarget = _waypoints[_currentWaypoint];
            // Flattening the target to the car's height makes the steer depend only on the
            // horizontal direction.
            toTarget.y = _transform.position.y;

            Vector3 toTargetVector = _transform.InverseTransformPoint(toTarget);
            // x / magnitude is the sine of the horizontal angle to the target in local space:
            // straight ahead gives 0, directly to the right gives +maxSteerAngle.
            sensorAdjust = maxSteerAngle * toTargetVector.x / toTargetVector.magnitude;
        }

        _steering = Mathf.Lerp(_steering, sensorAdjust, Time.deltaTime * HandlingSpeed);

        // The modifier is added after smoothing, so it takes effect immediately rather than being
        // eased in.
        _steering += _steeringModifier;

        // Steering is mirrored while reversing so the car still turns toward the target.
        if (_reversing)
        {
            _steering *= -1.0f;
        }

        _frontWheel.ColliderLeft.steerAngle = _steering;
        _frontWheel.ColliderRight.steerAngle = _steering;
    }

    /// <summary>
    /// When the base marks the car as reversing, the avoidance direction is mirrored as well.
    /// </summary>
    protected override void ProcessReversing(bool reversing)
    {
        base.ProcessReversing(reversing);

        if (_reversing)
        {
            _currentAvoidSensitivity *= -1;
        }
    }

    /// <summary>
    /// AI only uses one rigidbody.
    /// </summary>
    protected override void UpdateWheelTransform()
    {
    }

    /// <summary>
    /// Moves to the next waypoint once the current one is within 3 units in local space, and wraps
    /// to 0 after the last, so routes loop.
    /// </summary>
    protected void UpdateWaypoint()
    {
        if (_waypoints.Count <= 0)
        {
            return;
        }

        Vector3 move = _waypoints[_currentWaypoint];
        move.y = _transform.position.y;

        Vector3 local_move = _transform.InverseTransformPoint(move);

        // next move point
        if (local_move.magnitude <= 3.0f)
        {
            ++_currentWaypoint;
        }

        if (_currentWaypoint >= _waypoints.Count)
        {
            _currentWaypoint = 0;
        }
    }

    void DrawSensorLine(Vector3 pos, Vector3 dir, float distance)
    {
        Vector3 end = pos + dir.normalized * distance;
        Debug.DrawLine(pos, end, Color.yellow);
    }

    /// <summary>
    /// Casts seven rays against the Vehicle and Block layers only, so cars on the "Dead Vehicle"
    /// layer are ignored. Hits on the right add negative weights and hits on the left positive
    /// ones, and the straight-ahead offset rays count double; e.g. with AvoidSensitivity 0.4,
    /// right-forward and right-angled hits give -0.8 then -1.2, clamped to -1.
    /// </summary>
    void UpdateSensors()
    {
        // Counters are reset every step, so only the current step's hits steer the car.
        ClearAvoidSensitivity();

        Array.Clear(_raycastCache, 0, _raycastCache.Length);

        float sensor_height = 0.7f;

        // front
        Vector3 pos = _transform.position;
        pos += _transform.forward * Sensor.FrontOffset;
        pos.y += sensor_height;

        int mask = LayerMask.GetMask("Vehicle", "Block");

        Array.Clear(_raycastCache, 0, _raycastCache.Length);
        int count = Physics.RaycastNonAlloc(pos, _transform.forward, _raycastCache, Sensor.FrontLength, mask);

        if (count > 0)
        {
            // The centre ray adds no steering weight, but it still raises _sensingCount, which
            // turns waypoint steering off, and it applies the brakes.
            AddAvoidSensitivity(0.0f);

            _rearWheel.ColliderLeft.brakeTorque = BrakeTorque;
            _rearWheel.ColliderRight.brakeTorque = BrakeTorque;

            Debug.DrawLine(pos, _raycastCache[0].point, Color.red);
        }
        else
        {
            DrawSensorLine(pos, _transform.forward, Sensor.FrontLength);
        }

        // right side
        pos += _transform.right * Sensor.FrontSideDistance;

        Array.Clear(_raycastCache, 0, _raycastCache.Length);
        count = Physics.RaycastNonAlloc(pos, _transform.forward, _raycastCache, Sensor.FrontLength, mask);

        if (count > 0)
        {
            AddAvoidSensitivity(-Sensor.AvoidSensitivity * 2);
            Debug.DrawLine(pos, _raycastCache[0].point, Color.red);
        }
        else
        {
            DrawSensorLine(pos, _transform.forward, Sensor.FrontLength);
        }

        // The angled ray is the forward direction rotated by FrontAngle about the car's up axis.
        Vector3 rightFront = Quaternion.AngleAxis(Sensor.FrontAngle, _transform.up) * _transform.forward;

        Array.Clear(_raycastCache, 0, _raycastCache.Length);
        count = Physics.RaycastNonAlloc(pos, rightFront, _raycastCache, Sensor.FrontLength, mask);

        // right-front
        if (count > 0)
        {
            AddAvoidSensitivity(-Sensor.AvoidSensitivity);
            Debug.DrawLine(pos, _raycastCache[0].point, Color.red);
        }
        else
        {
            DrawSensorLine(pos, rightFront, Sensor.FrontLength);
        }

        // left side
        pos = _transform.position;
        pos += _transform.forward * Sensor.FrontOffset;
        pos -= _transform.right * Sensor.FrontSideDistance;
        pos.y += sensor_height;

        Array.Clear(_raycastCache, 0, _raycastCache.Length);
        count = Physics.RaycastNonAlloc(pos, _transform.forward, _raycastCache, Sensor.FrontLength, mask);

        if (count > 0)
        {
            AddAvoidSensitivity(Sensor.AvoidSensitivity * 2);
            Debug.DrawLine(pos, _raycastCache[0].point, Color.red);
        }
        else
        {
            DrawSensorLine(pos, _transform.forward, Sensor.FrontLength);
        }

        Vector3 leftFront = Quaternion.AngleAxis(-Sensor.FrontAngle, _transform.up) * _transform.forward;

        Array.Clear(_raycastCache, 0, _raycastCache.Length);
        count = Physics.RaycastNonAlloc(pos, leftFront, _raycastCache, Sensor.FrontLength, mask);

        // left-front
        if (count > 0)
        {
            AddAvoidSensitivity(Sensor.AvoidSensitivity);
            Debug.DrawLine(pos, _raycastCache[0].point, Color.red);
        }
        else
        {
            DrawSensorLine(pos, leftFront, Sensor.FrontLength);
        }

        // The side rays start from the car's centre without the forward offset and use SideLength.
        pos = _transform.position;
        pos.y += sensor_height;

        Array.Clear(_raycastCache, 0, _raycastCache.Length);
        count = Physics.RaycastNonAlloc(pos, _transform.right, _raycastCache, Sensor.SideLength, mask);

        // right
        if (count > 0)
        {
            AddAvoidSensitivity(-Sensor.AvoidSensitivity);
            Debug.DrawLine(pos, _raycastCache[0].point, Color.red);
        }
        else
        {
            DrawSensorLine(pos, _transform.right, Sensor.SideLength);
        }

        Array.Clear(_raycastCache, 0, _raycastCache.Length);
        count = Physics.RaycastNonAlloc(pos, -_transform.right, _raycastCache, Sensor.SideLength, mask);

        // left
        if (count > 0)
        {
            AddAvoidSensitivity(Sensor.AvoidSensitivity);
            Debug.DrawLine(pos, _raycastCache[0].point, Color.red);
        }
        else
        {
            DrawSensorLine(pos, -_transform.right, Sensor.SideLength);
        }
    }

    /// <summary>
    /// -1 marks an empty route; UpdateWaypoint and UpdateSteering already return early on an empty
    /// list.
    /// </summary>
    public void ClearWaypoints()
    {
        if (_waypoints != null)
        {
            _waypoints.Clear();
        }

        _currentWaypoint = -1;
    }

    public void AddWaypoint(Vector3 waypoint)
    {
        if (_waypoints != null)
        {
            _waypoints.Add(waypoint);

            if (Stop)
            {
                Stop = false;
            }

            // Resets the index when coming from a cleared route or when this is the only waypoint.
            if (_currentWaypoint < 0 || _waypoints.Count <= 1)
            {
                _currentWaypoint = 0;
            }
        }
    }

    /// <summary>
    /// Pathfinding callback: a failed path keeps the old route, otherwise the previous path is
    /// released before the new one is claimed and its vectorPath replaces all waypoints from index
    /// 0.
    /// </summary>
    public void OnPathComplete(Path p)
    {
        if (p.error)
        {
            return;
        }

        if (_path != null)
        {
            _path.Release(this, false);
        }

        _path = p as ABPath;
        _path.Claim(this);

        _waypoints.Clear();
        _waypoints.AddRange(p.vectorPath);

        _currentWaypoint = 0;

        if (Stop)
        {
            Stop = false;
        }
    }

    protected void ClearAvoidSensitivity()
    {
        _sensingCount = 0;
        _currentAvoidSensitivity = 0;
    }

    /// <summary>
    /// The clamp is applied after each addition, so the order of hits affects the result: -0.8,
    /// then +0.4, then -0.8 ends at -1 rather than at the unclamped -1.2.
    /// </summary>
    protected void AddAvoidSensitivity(float sensitivity)
    {
        ++_sensingCount;

        float sens = _currentAvoidSensitivity + sensitivity;
        _currentAvoidSensitivity = Mathf.Clamp(sens, -1.0f, 1.0f);
    }

    protected override Common.ECitizenType GetVehicleType()
    {
        return Common.ECitizenType.PeacefulCitizen;
    }

    /// <summary>
    /// Fills the event object obtained from the event component with this car, the target and the
    /// impact data, then raises it; nothing is sent without a target or event component.
    /// </summary>
    protected override void SendCrashEvent(GameObject target, Vector3 relative_velocity)
    {
        if (target == null)
        {
            return;
        }

        if (_ec == null)
        {
            return;
        }

        EvntVehicleCrash evt = _ec.GetEvent<EvntVehicleCrash>();

        if (evt != null)
        {
            evt.Vehicle = gameObject;
            evt.Target = target;
            evt.Speed = _speed;
            evt.Mass = Mass;
            evt.RelativeVelocity = relative_velocity;
            _ec.Raise(evt);
        }
    }

    /// <summary>
    /// Revives a car taken from the pool: wheel colliders are re-enabled, baseline friction is
    /// reloaded from the vehicle data and the centre of mass is recomputed.
    /// </summary>
    protected virtual void OnEvent(EvntInternalOnUsed e)
    {
        _alive = true;
        Stop = false;

        _frontWheel.ColliderLeft.enabled = true;
        _frontWheel.ColliderRight.enabled = true;
        _rearWheel.ColliderLeft.enabled = true;
        _rearWheel.ColliderRight.enabled = true;

        NormalFFS = _vehicleData.forward_friction_stiffness;
        NormalSFS = _vehicleData.sideways_friction_stiffness;

        CalculateCenterOfMass();
    }

    /// <summary>
    /// Restores materials, damage effects, the "Vehicle" collider layer and the data mass before
    /// the car goes back to the pool.
    /// </summary>
    protected virtual void OnEvent(EvntInternalOnReturnToObjectPool e)
    {
        ResetToOriginalMeterials();
        ResetDamageEffects();
        ChangeToAliveRigidbody();
    }

    /// <summary>
    /// Stops running coroutines before starting the death effect, then moves the colliders to "Dead
    /// Vehicle" so other cars' sensors stop seeing this one.
    /// </summary>
    protected virtual void OnEvent(EvntInternalDead e)
    {
        StopAllCoroutines();
        StartCoroutine(DeadEffect());

        ProcessDestroy();
        DisableDamageEffects();
        ChangeToDestroyMaterial();
        ChangeToDeadRigidbody();

        if (_transform != null)
        {
            MasterAudio.PlaySound3DAtVector3AndForget("Ingame_Car_Explode", _transform.position, 1, null, 0.0f, null);
        }
    }

    void OnEvent(EvntInternalUpdateHealth e)
    {
        ProcessDamageGrade(e.Health);

        // A negative health change means damage, so the damaged effect is restarted.
        if (e.Variation < 0)
        {
            StopCoroutine(DamagedEffect());
            StartCoroutine(DamagedEffect());
        }
    }

    /// <summary>
    /// Sets the layer on every descendant but not on tr itself, so callers set the root's layer
    /// separately.
    /// </summary>
    void ChangeCollidersLayerRecursivelry(Transform tr, int layer)
    {
        if (tr == null)
        {
            return;
        }

        for (int i = 0; i < tr.childCount; ++i)
        {
            Transform child = tr.GetChild(i);

            if (child == null || child.gameObject == null)
            {
                continue;
            }

            child.gameObject.layer = layer;

            ChangeCollidersLayerRecursivelry(child, layer);
        }
    }

    void ChangeToDeadRigidbody()
    {
        if (_rigidbody == null)
        {
            return;
        }

        if (_trCollider != null && _trCollider.gameObject != null)
        {
            int layer = LayerMask.NameToLayer("Dead Vehicle");
            _trCollider.gameObject.layer = layer;

            ChangeCollidersLayerRecursivelry(_trCollider, layer);
        }
    }

    /// <summary>
    /// Unlike ChangeToDeadRigidbody, this also restores the rigidbody mass from the vehicle data.
    /// </summary>
    void ChangeToAliveRigidbody()
    {
        if (_rigidbody == null)
        {
            return;
        }

        if (_trCollider != null && _trCollider.gameObject != null)
        {
            int layer = LayerMask.NameToLayer("Vehicle");
            _trCollider.gameObject.layer = layer;

            ChangeCollidersLayerRecursivelry(_trCollider, layer);
        }

        _rigidbody.mass = _vehicleData.mass;
    }
}
