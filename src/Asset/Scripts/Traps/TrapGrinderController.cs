/*
 * A grinder that shuttles between a Left Edge and a Right Edge child, damaging and slowing what it
 * touches. Each frame it either accelerates toward the target edge or waits there. It also spins
 * the Grinder child in a direction set by the target edge, and ages the victim list. A victim
 * stays in that list for one second, so re-entering inside that window deals no new hit. OnUsed
 * reloads the record, clears victims and starts at a random point on the edge line.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 분쇄기!
/// </summary>
public class TrapGrinderController : TrapController 
{
    /// <summary>
    /// One struct per recent victim; because it is a value type, an entry changed from the list
    /// must be written back.
    /// </summary>
    private struct VictimInfo
    {
        public GameObject Target;
        public float TimeElpased;
    }

    private int     _kDamage;
    private float   _kMoveSpeed;
    private float   _kAcceleration;
    private float   _kStayTime;
    private float   _kVictimSpeedStuckDuration;
    private float   _kVictimSpeedStuckRatio;

    /// <summary>
    /// Spin speed is the travel speed times 10, in degrees per second, never below 180.
    /// </summary>
    private readonly float _kRotationSpeed = 10.0f;
    private readonly float _KMinimumRotationSpeed = 180.0f;
    
    private Transform _grinder;
    private Transform[] _edge;
    private List<VictimInfo> _victims;
    
    private bool _moving;
    /// <summary>
    /// 0 targets the Left Edge and 1 the Right Edge; it also fixes the spin direction.
    /// </summary>
    private int _targetIndex;
    private float _currentAcceleration;
    private float _stayTimer;

    // ------------------------------------------------------------------------------------------ //

    protected override void Awake()
    {
        base.Awake();

        _edge = new Transform[2];
        _edge[0] = _transform.FindChild("Left Edge");
        _edge[1] = _transform.FindChild("Right Edge");

        _grinder = _transform.FindChild("Grinder");

        _victims = new List<VictimInfo>();
    }

    // ------------------------------------------------------------------------------------------ //

    void Update()
    {
        if (_moving)    MoveToEdge();
        else            StayCurrentEdge();

        RotateGrinder();
        UpdateVictims();
    }

    // ------------------------------------------------------------------------------------------ //

    void OnTriggerEnter(Collider other)
    {
        if (other == null) return;
        if (other.attachedRigidbody == null) return;

        GameObject target = other.attachedRigidbody.gameObject;
        if (target == null) return;

        int layer = other.gameObject.layer;

        // Players take damage through the global EventManager queue, vehicles through their own
        // EventController; any other layer is ignored.
        if (layer == LayerMask.NameToLayer("Player"))
        {
            // An object already hit in the last second is skipped, so re-entering within that
            // second does not stack damage or slows.
            if (!IsExistVictim(target))
            {
                SendPlayerDamageEvent();
                SendSpeedModificationEvent(target);
                AddVictim(target);
            }
        }
        else if (layer == LayerMask.NameToLayer("Vehicle"))
        {
            if (!IsExistVictim(target))
            {
                SendCitizenDamageEvent(target);
                SendSpeedModificationEvent(target);
                AddVictim(target);
            }
        }
    }

    // ------------------------------------------------------------------------------------------ //
    
    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        if (_victims != null)
        {
            // Victims from the previous use are dropped so a pooled grinder starts with an empty
            // list.
            _victims.Clear();
        }

        // Slot mapping: int_1 damage, float_1 base speed, float_2 acceleration, float_3 wait at an
        // edge, float_4 slow duration and float_5 slow ratio.
        _kDamage = _trapData.int_1;
        _kMoveSpeed = _trapData.float_1;
        _kAcceleration = _trapData.float_2;
        _kStayTime = _trapData.float_3;
        _kVictimSpeedStuckDuration = _trapData.float_4;
        _kVictimSpeedStuckRatio = _trapData.float_5;
        _moving = true;
        // The index set here is replaced by RandomizeGrinderPosition when the grinder and the edge
        // array pass its checks.
        _targetIndex = 0;
        _currentAcceleration = 0.0f;
        _stayTimer = 0.0f;

        RandomizeGrinderPosition();
    }

    // ------------------------------------------------------------------------------------------ //

    private void RotateGrinder()
    {
        float amount = (_kMoveSpeed + _currentAcceleration) * _kRotationSpeed;

        // Example: base speed 5 with no built-up acceleration gives 50, which is raised to the 180
        // minimum; base speed 20 gives 200.
        amount = Mathf.Max(amount, _KMinimumRotationSpeed);

        if (_targetIndex == 1)
        {
            // Heading to the Right Edge spins the grinder the other way.
            amount *= -1.0f;
        }

        Vector3 rot = _grinder.localEulerAngles;
        rot.z += amount * Time.deltaTime;
        _grinder.localEulerAngles = rot;
    }

    // ------------------------------------------------------------------------------------------ //

    private void MoveToEdge()
    {
        Vector3 fr = _grinder.position;
        Vector3 to = _edge[_targetIndex].position;

        // Acceleration accumulates while moving, so speed grows linearly. Example: base speed 2
        // and acceleration 4 give a speed of 6 after one second of travel.
        _currentAcceleration += _kAcceleration * Time.deltaTime;
        float amount = Time.deltaTime * (_kMoveSpeed + _currentAcceleration);

        _grinder.position = Vector3.MoveTowards(fr, to, amount);

        // 끝 점에 도착했는가?
        if ((_grinder.position - to).sqrMagnitude < 0.05f)
        {
            // A squared distance under 0.05 means within about 0.22 units; arriving stops movement
            // and restarts the wait timer and the acceleration.
            _moving = false;
            _currentAcceleration = 0.0f;
            _stayTimer = 0.0f;
        }
    }

    // ------------------------------------------------------------------------------------------ //

    private void StayCurrentEdge()
    {
        _stayTimer += Time.deltaTime;

        // After the wait the target edge flips and acceleration starts again from zero.
        if (_stayTimer > _kStayTime)
        {
            _moving = true;
            _stayTimer = 0.0f;
            _currentAcceleration = 0.0f;

            ShiftTargetEdge();
        }
    }

    // ------------------------------------------------------------------------------------------ //

    private void ShiftTargetEdge()
    {
        _targetIndex = (_targetIndex == 0) ? 1 : 0;
    }

    // ------------------------------------------------------------------------------------------ //

    private void RandomizeGrinderPosition()
    {
        if (_grinder == null) return;
        if (_edge.Length < 2) return;

        Vector3 left = _edge[0].position;
        Vector3 right = _edge[1].position;

        // Picks a random point on the segment between the edges but keeps the grinder's own
        // height.
        Vector3 random = Vector3.Lerp(left, right, Random.value);
        _grinder.position = new Vector3(random.x, _grinder.position.y, random.z);
        _targetIndex = Random.Range(0, 2);
    }

    // ------------------------------------------------------------------------------------------ //

    private void UpdateVictims()
    {
        if (_victims == null) return;
        
        // Walks backward so RemoveAt does not skip the entry that moves into the freed slot.
        for (int i = _victims.Count - 1; i >= 0; --i)
        {
            VictimInfo victim = _victims[i];
            victim.TimeElpased += Time.deltaTime;
            _victims[i] = victim;
            
            // Entries older than one second are dropped, which opens that object to another hit.
            if (victim.TimeElpased > 1.0f)
            {
                _victims.RemoveAt(i);
            }
        }
    }
    
    // ------------------------------------------------------------------------------------------ //

    private void AddVictim(GameObject victim)
    {
        if (_victims == null) return;
        if (victim == null) return;

        VictimInfo info = new VictimInfo();
        info.Target = victim;
        info.TimeElpased = 0.0f;
        _victims.Add(info);
    }

    // ------------------------------------------------------------------------------------------ //

    private bool IsExistVictim(GameObject victim)
    {
        if (_victims == null) return false;
        if (victim == null) return false;

        for (int i = 0; i < _victims.Count; ++i)
        {
            if (_victims[i].Target.Equals(victim))
            {
                return true;
            }
        }

        return false;
    }
    
    // ------------------------------------------------------------------------------------------ //
    
    private void SendPlayerDamageEvent()
    {
        EvntGameTrapDamage evt = EventManager.Instance.GetEvent<EvntGameTrapDamage>();

        if (evt != null)
        {
            evt.Damage = _kDamage;
            EventManager.Instance.QueueEvent(evt);
        }
    }

    // ------------------------------------------------------------------------------------------ //

    private void SendCitizenDamageEvent(GameObject target)
    {
        if (target == null) return;

        EventController ec = target.GetComponent<EventController>();
        if (ec == null) return;

        EvntGameTrapDamage evt = ec.GetEvent<EvntGameTrapDamage>();

        if (evt != null)
        {
            evt.Damage = _kDamage;
            ec.Raise(evt);
        }
    }

    // ------------------------------------------------------------------------------------------ //

    private void SendSpeedModificationEvent(GameObject target)
    {
        if (target == null) return;

        EventController ec = target.GetComponent<EventController>();
        if (ec == null) return;

        EvntInternalModifyVehicleSpeed evt = ec.GetEvent<EvntInternalModifyVehicleSpeed>();
        if (evt != null)
        {
            Common.VehicleModInfo info = new Common.VehicleModInfo();
            info.DisappearType = Common.VehicleModInfo.EDisappearType.Time;
            info.Duration = _kVictimSpeedStuckDuration;
            // Grinder slows are always a ratio, unlike the explosive trap's configurable type.
            info.SpeedType = Common.VehicleModInfo.ModificationType.Ratio;
            info.SpeedValue = _kVictimSpeedStuckRatio;
            evt.Info = info;
            ec.Raise(evt);
        }
    }
}
