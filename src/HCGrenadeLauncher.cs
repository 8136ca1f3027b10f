/*
 * Drives an enemy grenade launcher that lobs projectiles ahead of the player's vehicle. Its
 * settings load from GDEBasicWeaponData when the EventController reports EvntInternalOnUsed. Each
 * frame Update checks height, distance band and facing, and while all of them pass it builds a
 * fire charge that is rolled against a random integer. A successful roll picks a landing point and
 * stores it in _fireDestination. It then either triggers the "Shoot" animation, whose animation
 * event later calls Shoot, or calls Shoot directly.
 */
using UnityEngine;

public class HCGrenadeLauncher : MonoBehaviour
{
    // XML-based variables.
    public string DataKey;
    private int _kMinFireProbability;
    private int _kMaxFireProbability;
    private int _kAngleCheckType;
    private float _kFlyingDuration;
    private float _kMinFireDistance;
    private float _kMaxFireDistance;
    private float _kMaxFireHeight;
    private float _kFireAngle;
    private float _kFireProbIncrement;
    private float _kMinTargetSpeedFactor;
    private float _kMaxTargetSpeedFactor;
    private float _kDestinationTestRadius;
    private bool _kUseFireEvent;
    private bool _kUseHeightLimit;
    private bool _kUseImpactPoint;
    private System.Collections.Generic.List<string> _kProjectiles;
    // Cache.
    private Transform _transform;
    private Transform _fireHole;
    private EventController _ec;
    private Animator _animator;
    // Variables.
    private float _fireProbability;
    /// <summary>
    /// Target chosen at roll time and kept in a field, so Shoot can still use it after the
    /// animation delay.
    /// </summary>
    private Vector3 _fireDestination;

    void Awake()
    {
        _kProjectiles = new System.Collections.Generic.List<string>();

        _transform = transform;
        // Projectiles spawn at this child, and Shoot does nothing while it is missing.
        _fireHole = _transform.FindChild("Weapon");

        // Event.
        _ec = GetComponentInParent<EventController>();
        _animator = GetComponentInChildren<Animator>();
        if (_ec != null)
        {
            _ec.AddListener<EvntInternalOnUsed>(OnEvent);
            _ec.AddListener<EvntInternalOnReturnToObjectPool>(OnEvent);
            _ec.AddListener<EvntInternalAnimationEvent>(OnEvent);
        }
    }

    void Update()
    {
        if (GameManager.Instance.GameOver)
            return;
        if (_transform == null)
            return;
        // With height limiting on, a launcher below _kMaxFireHeight resets its charge and cannot
        // fire.
        if (_kUseHeightLimit && _transform.position.y < _kMaxFireHeight)
        {
            _fireProbability = 0.0f;
            return;
        }

        Vector3 vehiclePosition = GameManager.Instance.GetVehiclePosition();
        float distanceSqr = (vehiclePosition - _transform.position).sqrMagnitude;

        // Squared distances avoid a square root. Example: min 10 and max 40 keep charging only
        // while distanceSqr lies between 100 and 1600.
        if (distanceSqr < _kMinFireDistance * _kMinFireDistance)
            _fireProbability = 0.0f;
        else if (distanceSqr > _kMaxFireDistance * _kMaxFireDistance)
            _fireProbability = 0.0f;
        else
        {
            Vector3 a;
            Vector3 b;

            // Type 1 compares the launcher's facing with the vehicle's heading. Type 2 compares it
            // with the flat direction toward the vehicle, ignoring height. Any other value
            // disables firing.
            if (_kAngleCheckType == 1)
            {
                // To Vehicle
                a = _transform.forward;
                b = GameManager.Instance.GetVehicleForwardDirection();
            }
            else if (_kAngleCheckType == 2)
            {
                // To Enemy
                Vector3 aa = new Vector3(_transform.position.x, 0.0f, _transform.position.z);
                Vector3 bb = new Vector3(vehiclePosition.x, 0.0f, vehiclePosition.z);
                Vector3 direction = (bb - aa).normalized;
                a = _transform.forward;
                b = direction;
            }
            else
            {
                _fireProbability = 0.0f;
                return;
            }

            float dot = Vector3.Dot(a, b);
            // Leaving the cone resets the charge, so charge builds only while the launcher stays
            // in range and facing without a break.
            if (dot < MathUtility.AngleToDotFactor(_kFireAngle))
            {
                _fireProbability = 0.0f;
                return;
            }

            // Charge grows linearly and is floored before the roll, and the int Random.Range
            // excludes its maximum. Example: min 0, max 100, increment 20: after 1.5 s the charge
            // is 30, so values 0 to 29 fire, a 30 percent chance on that frame.
            _fireProbability += Time.deltaTime * _kFireProbIncrement;
            int value = UnityEngine.Random.Range(_kMinFireProbability, _kMaxFireProbability);
            int probability = Mathf.FloorToInt(_fireProbability);
            if (value < probability)
            {
                // Shot
                _fireProbability = 0.0f;
                if (CalculateProjectileDestination(out _fireDestination))
                {
                    // With the fire event on, Shoot waits for the animation's "Shoot" event,
                    // handled in the EvntInternalAnimationEvent listener. Without an Animator it
                    // fires at once.
                    if (_kUseFireEvent && _animator != null)
                        _animator.SetTrigger("Shoot");
                    else
                        Shoot();
                }
            }
        }
    }

    void Shoot()
    {
        if (_fireHole == null)
            return;
        if (_kProjectiles == null)
            return;
        if (_kProjectiles.Count <= 0)
            return;

        // The speed lets the projectile cover the straight-line distance from the fire hole in
        // _kFlyingDuration. Example: 30 units over 1.5 s gives 20.
        float speed = CalculateHorizontalSpeed(_fireDestination);

        // Picks one prefab name uniformly, since Random.Range(0, Count) never returns Count.
        string prefabName = _kProjectiles[UnityEngine.Random.Range(0, _kProjectiles.Count)];
        GameObject obj = ObjectPoolManager.Instance.GetGameObject(prefabName);
        if (obj == null)
            return;
        HCStrayBullet bullet = obj.GetComponent<HCStrayBullet>();
        if (bullet == null)
        {
            // Objects without HCStrayBullet are destroyed instead of being returned to the pool.
            Destroy(obj);
            return;
        }
        obj.transform.position = _fireHole.position;
        bullet.Destination = _fireDestination;
        bullet.HorizontalSpeed = speed;
        bullet.FlyingDuration = _kFlyingDuration;
        // Position and flight fields are assigned before OnUsed hands the bullet to
        // ParentProjectiles.
        bullet.OnUsed(GameManager.Instance.ParentProjectiles);

        if (_kUseImpactPoint)
            CreateImpactPointEffect(_fireDestination);
    }

    void CreateImpactPointEffect(Vector3 destination)
    {
        // Calculate height.
        float floorHeight = 0.0f;
        // The marker sits at floor height under the target, and none is made when no floor is
        // found.
        if (GameManager.Instance.CheckFloor(destination, out floorHeight))
        {
            Vector3 position = new Vector3(destination.x, floorHeight, destination.z);
            GameManager.Instance.CreateEffect(position, "Attack_Impact_Point_01", 1.0f);
        }
    }

    bool CalculateProjectileDestination(out Vector3 destination)
    {
        // Assigned first so the out parameter has a value on the early return.
        destination = _transform.position;

        float vehicleSpeed = GameManager.Instance.GetVehicleSpeed();
        Transform trVehicle = GameManager.Instance.VehicleTransform;
        if (trVehicle == null)
            return false;

        // 차량 앞쪽을 공격 목표로 설정한다.
        float speedFactor = UnityEngine.Random.Range(_kMinTargetSpeedFactor, _kMaxTargetSpeedFactor);
        // Leads the vehicle along its forward axis by its speed times a random factor. Example:
        // speed 20 and factor 0.5 aim 10 units ahead.
        destination = trVehicle.position + trVehicle.forward * (vehicleSpeed * speedFactor);

        // Only one candidate is tried, so a blocked or disallowed spot cancels this shot.
        if (GameLogicUtility.IsEmptyArea(destination, _kDestinationTestRadius) == false)
            return false;
        if (GameManager.Instance.CanTakeAttackLocation(destination, _kDestinationTestRadius) == false)
            return false;

        return true;
    }

    float CalculateHorizontalSpeed(Vector3 destination)
    {
        float distance = Vector3.Distance(destination, _fireHole.position);
        return distance / _kFlyingDuration;
    }

    void OnEvent(EvntInternalOnUsed e)
    {
        GameDataEditor.GDEBasicWeaponData basicWeaponData = new GameDataEditor.GDEBasicWeaponData(DataKey);
        // An empty or missing key leaves every previous setting in place.
        if (basicWeaponData.Key == null || basicWeaponData.Key.Length <= 0)
            return;
        _kMinFireProbability = basicWeaponData.int_1;
        _kMaxFireProbability = basicWeaponData.int_2;
        _kAngleCheckType = basicWeaponData.int_3;
        _kFlyingDuration = basicWeaponData.float_1;
        _kMinFireDistance = basicWeaponData.float_2;
        _kMaxFireDistance = basicWeaponData.float_3;
        _kMaxFireHeight = basicWeaponData.float_4;
        _kFireAngle = basicWeaponData.float_5;
        _kFireProbIncrement = basicWeaponData.float_6;
        _kMinTargetSpeedFactor = basicWeaponData.float_7;
        _kMaxTargetSpeedFactor = basicWeaponData.float_8;
        _kDestinationTestRadius = basicWeaponData.float_9;
        _kUseFireEvent = basicWeaponData.bool_1;
        _kUseHeightLimit = basicWeaponData.bool_2;
        _kUseImpactPoint = basicWeaponData.bool_3;
        // The list is replaced rather than appended, so reuse from the pool does not pile up
        // names.
        if (_kProjectiles != null)
        {
            _kProjectiles.Clear();
            _kProjectiles.AddRange(basicWeaponData.string_list_1);
        }

        // Clears charge and target so a reused launcher starts from zero.
        _fireProbability = 0.0f;
        _fireDestination = Vector3.zero;
    }

    void OnEvent(EvntInternalOnReturnToObjectPool e)
    {
    }

    void OnEvent(EvntInternalAnimationEvent e)
    {
        // Animation events with any other name are ignored.
        if (e.EventName.Equals("Shoot"))
            Shoot();
    }
}
