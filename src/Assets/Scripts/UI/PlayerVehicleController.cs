/*
 * Adds player-specific behaviour on top of VehicleController. Steering events set a target ratio
 * in -1..1, which UpdateSteering smooths into a speed-dependent wheel angle. Update reports an
 * ongoing jump on each airborne frame and sends a drift event when drifting stops, while
 * overridden hooks publish reversing changes, crashes and jumps. Vehicles entering the trigger
 * become near-miss candidates, a collision cancels a candidate, and leaving the trigger fast
 * enough reports a near miss. Player health events drive destruction at zero health and damage
 * effects otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 플레이어 차량. 조향 입력(EvntInputSteering)으로 달리고 점프, 후진, 드리프트, 니어미스, 충돌을 알린다.
/// </summary>
public class PlayerVehicleController : VehicleController
{
    private readonly float _kSteerSpeed = 8f;
    /// <summary>
    /// Minimum speed, in the same units as _speed, for a vehicle leaving the trigger to count as a
    /// near miss.
    /// </summary>
    private readonly float _kNearMissSpeed = 50f;

    private float _steerRatio;
    private float _airTime;
    private bool _wasDrifting;
    /// <summary>
    /// Instance IDs of vehicles currently inside the trigger that have not touched this vehicle.
    /// </summary>
    private List<int> _nearMissCandidates;

    protected override void Awake()
    {
        base.Awake();

        _nearMissCandidates = new List<int>();

        EventManager.Instance.AddListener<EvntInputSteering>(OnEvent);
        EventManager.Instance.AddListener<EvntPlayerUpdateHealth>(OnEvent);
    }

    void OnDestroy()
    {
        EventManager em = EventManager.Instance;
        if (em != null)
        {
            em.RemoveListener<EvntInputSteering>(OnEvent);
            em.RemoveListener<EvntPlayerUpdateHealth>(OnEvent);
        }
    }

    protected override void Update()
    {
        base.Update();

        if (!GameManager.Instance.IsPlaying || !_alive)
        {
            return;
        }

        if (!_grounded)
        {
            _airTime += Time.deltaTime;
            // Sent on every airborne frame with the air time so far. Air time is reset when the
            // Start phase is sent.
            SendJumpEvent(EvntPlayerJump.PhaseType.InProgress);
        }

        // The drift event fires once, on the frame drifting goes from on to off, and carries the
        // elapsed drift time.
        if (_wasDrifting && !_drifting)
        {
            SendDriftEvent();
        }
        _wasDrifting = _drifting;
    }

    public void ActivateDrift(float duration)
    {
        _enableDrift = true;
        _driftSkillTimer = duration;
        _driftTimeElapsed = 0f;
    }

    protected override void UpdateSteering()
    {
        if (_frontWheel == null || _vehicleData == null)
        {
            return;
        }

        // Speed factor runs from 0 to 1. For example, max speed 100 at speed 50 gives 0.5, so the
        // limit is halfway between the low- and high-speed angles. A non-positive max speed uses
        // the low-speed angle.
        float speed_factor = (_vehicleData.max_speed > 0) ? Mathf.Clamp01(_speed / _vehicleData.max_speed) : 0f;
        float max_steer_angle = Mathf.Lerp(_vehicleData.low_speed_steer_angle, _vehicleData.high_speed_steer_angle, speed_factor);

        // Each frame moves deltaTime × 8 of the way to the target, about 13% at 60 frames per
        // second, capped at the full distance on long frames. The modifier is added after
        // smoothing.
        _steering = Mathf.Lerp(_steering, _steerRatio * max_steer_angle, Mathf.Clamp01(Time.deltaTime * _kSteerSpeed));
        _steering += _steeringModifier;

        // The angle is negated while reversing.
        float angle = _reversing ? -_steering : _steering;
        _frontWheel.ColliderLeft.steerAngle = angle;
        _frontWheel.ColliderRight.steerAngle = angle;
    }

    protected override void ProcessReversing(bool reversing)
    {
        // Captured before the base call, because the phase below reads _reversing after that call.
        bool changed = (reversing != _reversing);

        base.ProcessReversing(reversing);

        if (!changed)
        {
            return;
        }

        EvntVehicleReversing e = EventManager.Instance.GetEvent<EvntVehicleReversing>();
        e.Phase = _reversing ? EvntVehicleReversing.PhaseType.Start : EvntVehicleReversing.PhaseType.End;
        EventManager.Instance.QueueEvent(e);
    }

    protected override void OnCollisionEnter(Collision collision)
    {
        if (collision.rigidbody != null)
        {
            // A vehicle that actually touched this one is dropped from the candidates, so leaving
            // the trigger afterwards reports no near miss.
            _nearMissCandidates.Remove(collision.rigidbody.gameObject.GetInstanceID());
        }

        base.OnCollisionEnter(collision);
    }

    protected override void OnTriggerEnter(Collider other)
    {
        base.OnTriggerEnter(other);

        if (other.attachedRigidbody == null)
        {
            return;
        }

        GameObject target = other.attachedRigidbody.gameObject;
        // Only objects on the Vehicle layer qualify, and each ID is added at most once.
        if (target.layer == LayerMask.NameToLayer("Vehicle") && !_nearMissCandidates.Contains(target.GetInstanceID()))
        {
            _nearMissCandidates.Add(target.GetInstanceID());
        }
    }

    protected override void OnTriggerExit(Collider other)
    {
        base.OnTriggerExit(other);

        if (other.attachedRigidbody == null)
        {
            return;
        }

        GameObject target = other.attachedRigidbody.gameObject;
        // Remove returns false for objects that were never candidates or that collided, so those
        // end here.
        if (!_nearMissCandidates.Remove(target.GetInstanceID()))
        {
            return;
        }

        if (_alive && _speed >= _kNearMissSpeed && GameManager.Instance.Phase == Common.InGamePhaseType.InProgress)
        {
            EvntVehicleNearMiss e = EventManager.Instance.GetEvent<EvntVehicleNearMiss>();
            e.Location = target.transform.position;
            EventManager.Instance.QueueEvent(e);
        }
    }

    protected override Common.ECitizenType GetVehicleType()
    {
        return Common.ECitizenType.Player;
    }

    protected override void SendCrashEvent(GameObject target, Vector3 relative_velocity)
    {
        if (target == null)
        {
            return;
        }

        // The crash is raised on the nearest EventController up the target's hierarchy, and that
        // controller's object is reported as the target.
        EventController ec = target.GetComponentInParent<EventController>();
        if (ec == null)
        {
            return;
        }

        EvntVehicleCrash e = ec.GetEvent<EvntVehicleCrash>();
        e.Vehicle = gameObject;
        e.Target = ec.gameObject;
        e.Speed = _speed;
        e.Mass = Mass;
        e.RelativeVelocity = relative_velocity;
        ec.Raise(e);
    }

    protected override void SendJumpEvent(EvntPlayerJump.PhaseType phase)
    {
        if (phase == EvntPlayerJump.PhaseType.Start)
        {
            _airTime = 0f;
        }

        // Measures horizontal distance only. A jump offset of (3, 2, 4) gives 5.
        Vector3 offset = _transform.position - _jumpPosition;
        offset.y = 0f;

        EvntPlayerJump e = EventManager.Instance.GetEvent<EvntPlayerJump>();
        e.Phase = phase;
        e.Duration = _airTime;
        e.Distance = offset.magnitude;
        EventManager.Instance.QueueEvent(e);
    }

    void SendDriftEvent()
    {
        EvntVWDrift e = EventManager.Instance.GetEvent<EvntVWDrift>();
        e.Duration = _driftTimeElapsed;
        EventManager.Instance.QueueEvent(e);
    }

    void OnEvent(EvntInputSteering e)
    {
        switch (e.Phase)
        {
            case EvntInputSteering.PhaseType.Start:
            case EvntInputSteering.PhaseType.InProgress:
                // Start and progress phases set the ratio. End releases it to zero, so
                // UpdateSteering eases the wheels back to straight.
                _steerRatio = Mathf.Clamp(e.SteerRatio, -1f, 1f);
                break;
            case EvntInputSteering.PhaseType.End:
                _steerRatio = 0f;
                break;
        }
    }

    void OnEvent(EvntPlayerUpdateHealth e)
    {
        // Once the vehicle is destroyed, later health events are ignored.
        if (!_alive)
        {
            return;
        }

        if (e.Health <= 0)
        {
            StopAllCoroutines();
            ProcessDestroy();
            ChangeToDestroyMaterial();
            StartCoroutine(DeadEffect());
            return;
        }

        if (_damageSmokeEffects != null)
        {
            // Health as a whole percentage, for example 30 of 120 gives 25. Max(1, ...) avoids
            // dividing by a zero maximum.
            ProcessDamageGrade(Mathf.RoundToInt(100f * e.Health / Mathf.Max(1, e.Max)));
        }

        // Only losses play the damage effect. Heals and the zero-variation initial update do not.
        if (e.Variation < 0)
        {
            StartCoroutine(DamagedEffect());
        }
    }
}
