/*
 * Fires bursts of pooled "HC_Missile_01" missiles at points ahead of the player's vehicle. One
 * timer serves both phases. While idle it counts toward CooldownTime and starts a burst once
 * CanFire passes; while firing it releases one missile each time it exceeds RateOfFire. Each
 * missile gets a landing point from CalculateMissileDestination and a floor marker effect there.
 */
using UnityEngine;

public class HCMissileController : MonoBehaviour
{
    public int MissilesPerShot;
    public float RateOfFire;
    public float CooldownTime;
    public float MinAttackRange;
    public float MaxAttackRange;
    // Cache.
    private Transform _transform;
    private Transform _fireHole;
    private EventController _ec;
    // Variables.
    private bool _firing;
    private float _fireTimer;
    /// <summary>
    /// Missiles still owed in the current burst.
    /// </summary>
    private int _remainMissileCount;

    void Awake()
    {
        _transform = transform;
        _fireHole = _transform.Find("Fire Hole");

        // Event.
        _ec = GetComponent<EventController>();
        if (_ec != null)
        {
            _ec.AddListener<EvntInternalOnUsed>(OnEvent);
            _ec.AddListener<EvntInternalOnReturnToObjectPool>(OnEvent);
        }
    }

    void Update()
    {
        // Example with MissilesPerShot 3 and RateOfFire 0.2: one missile leaves when the burst
        // starts and two more at later intervals. One further interval with none left ends the
        // burst, and the cooldown count restarts from zero.
        _fireTimer += Time.deltaTime;
        if (_firing)
        {
            if (_fireTimer > RateOfFire)
            {
                _fireTimer = 0.0f;
                if (_remainMissileCount > 0)
                {
                    _remainMissileCount--;
                    Fire();
                }
                else
                    _firing = false;
            }
        }
        else
        {
            if (_fireTimer > CooldownTime && CanFire())
            {
                _fireTimer = 0.0f;
                _firing = true;
                _remainMissileCount = MissilesPerShot;

                // Fire() first time.
                if (_remainMissileCount > 0)
                {
                    _remainMissileCount--;
                    Fire();
                }
            }
        }
    }

    void Fire()
    {
        Vector3 destination;
        // A failed destination search skips this missile, but the burst count was already
        // decremented, so the burst sends one fewer.
        if (CalculateMissileDestination(out destination) == false)
            return;

        GameObject obj = ObjectPoolManager.Instance.GetGameObject("HC_Missile_01");
        if (obj == null)
            return;
        HCMissile bullet = obj.GetComponent<HCMissile>();
        if (bullet == null)
            return;

        // The heading is flattened to the fire hole's height so the missile starts level, while
        // Destination keeps the floor height.
        Vector3 destination2D = new Vector3(destination.x, _fireHole.position.y, destination.z);
        Vector3 velocity = (destination2D - _fireHole.position).normalized;
        obj.transform.position = _fireHole.position;
        obj.transform.rotation = Quaternion.LookRotation(velocity);
        bullet.Owner = gameObject;
        bullet.Destination = destination;
        bullet.OnUsed(GameManager.Instance.ParentProjectiles);

        // 바스라지는 바닥 이펙트를 생성한다.
        CreateImpactPointEffect(destination);
    }

    bool CanFire()
    {
        Vector3 vehiclePosition = GameManager.Instance.GetVehiclePosition();
        Vector3 distance = vehiclePosition - _transform.position;
        // Range uses the full 3D distance; only the facing test below ignores height.
        if (distance.sqrMagnitude < MinAttackRange * MinAttackRange)
            return false;
        if (distance.sqrMagnitude > MaxAttackRange * MaxAttackRange)
            return false;

        // 높이는 고려하지 않는다.
        distance.y = 0.0f;

        float dot = Vector3.Dot(_transform.forward, distance.normalized);
        // A dot of 0.85 allows about 32 degrees either side of forward; _transform.forward itself
        // keeps any tilt.
        if (dot < 0.85f)
            return false;

        return true;
    }

    bool CalculateMissileDestination(out Vector3 destination)
    {
        int mask = LayerMask.GetMask("Block");
        // Tries up to 10 random candidates, reading the vehicle state again each time. Example:
        // speed 20 gives 9 to 12 units ahead, turned up to 10 degrees left or right.
        for (int i = 0; i < 10; i++)
        {
            Vector3 vehiclePosition = GameManager.Instance.GetVehiclePosition();
            Vector3 vehicleDirection = GameManager.Instance.GetVehicleForwardDirection();
            float speed = GameManager.Instance.GetVehicleSpeed();
            // 좀 더 먼 곳의 위치를 공격 목표로 한다.
            float factor = UnityEngine.Random.Range(0.45f, 0.6f);
            // 공격 목표지점을 전방보다 조금 좌우로 퍼지게 한다.
            Quaternion rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(-10.0f, 10.0f), Vector3.up);
            destination = vehiclePosition + rotation * vehicleDirection * (speed * factor);

            // Rejects spots with Block-layer objects within 3 units and spots with no floor below.
            if (GameLogicUtility.IsEmptyArea(destination, 3.0f, mask) == false)
                continue;

            float floorHeight = 0.0f;
            if (GameManager.Instance.CheckFloor(destination, out floorHeight) == false)
                continue;

            destination.y = floorHeight;
            return true;
        }

        // Callers must check the return value; this vector is not a target.
        destination = Vector3.zero;
        return false;
    }

    void CreateImpactPointEffect(Vector3 destination)
    {
        // Calculate height.
        float floorHeight = 0.0f;
        if (GameManager.Instance.CheckFloor(destination, out floorHeight))
        {
            Vector3 position = new Vector3(destination.x, floorHeight, destination.z);
            GameManager.Instance.CreateEffect(position, "Attack_Impact_Point_01");
        }
    }

    void OnEvent(EvntInternalOnUsed e)
    {
        // Starting at 80 percent of the cooldown lets the first burst begin after 20 percent of
        // it, once CanFire passes.
        _fireTimer = this.CooldownTime * 0.8f;
    }

    void OnEvent(EvntInternalOnReturnToObjectPool e)
    {
    }
}
