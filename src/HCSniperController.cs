/*
 * Controls a sniper helicopter gun that tracks the player's vehicle, shows a laser line and aim
 * marker, and fires one fast bullet after holding aim for ShootTime. LateUpdate turns the gun
 * toward the vehicle within pitch and yaw limits, raycasts along the barrel and redraws the pooled
 * VectorLine. It reports aim state through ProcessOnTarget, which sets _onTarget and queues Start,
 * InProgress or Cancel events. Update counts the held aim and cancels it if the vehicle turns away
 * from its heading at aim start. After a shot or a cancel, CoolDownTime holds, and LateUpdate
 * stops tracking meanwhile. The line and bullet data arrive on EvntInternalOnUsed, and the line
 * goes back on EvntInternalOnReturnToObjectPool.
 */
using UnityEngine;
using Vectrosity;

public class HCSniperController : MonoBehaviour
{
    public float RotateLimitPitch;
    public float RotateLimitYaw;
    public float ShootTime;
    public float CoolDownTime;
    public float AngularSpeed;
    // Cache.
    private GameObject _aimingEffect;
    private Transform _trGun;
    private Transform _trFireHole;
    private EventController _ec;
    private GameDataEditor.GDEProjectileData _bulletData;
    private VectorLine _line;
    // Variables.
    private bool _onTarget;
    /// <summary>
    /// Vehicle heading captured when aim started; Update compares the current heading against it.
    /// </summary>
    private Vector3 _onTargetDirection;
    private float _fireTimer;
    /// <summary>
    /// While positive, Update only counts down and LateUpdate skips tracking and line drawing.
    /// </summary>
    private float _coolDownTimer;

    void Awake()
    {
        InitializeFireHole();

        // Aim Effect.
        Transform trEffect = transform.FindChild("Effects/Aim");
        if (trEffect != null)
        {
            _aimingEffect = trEffect.gameObject;
            if (_aimingEffect != null)
            {
                _aimingEffect.SetActive(false);
            }
        }

        _ec = GetComponent<EventController>();
        if (_ec != null)
        {
            _ec.AddListener<EvntInternalOnUsed>(OnEvent);
            _ec.AddListener<EvntInternalOnReturnToObjectPool>(OnEvent);
        }
    }

    void Update()
    {
        if (_coolDownTimer > 0.0f)
        {
            _coolDownTimer -= Time.deltaTime;
        }
        else
        {
            if (_onTarget)
            {
                Vector3 vehicleDirection = GameManager.Instance.GetVehicleForwardDirection();
                float dot = Vector3.Dot(vehicleDirection, _onTargetDirection);
                // Below 0.45, about 63 degrees of vehicle turn since aim started, the shot is
                // abandoned and the cooldown begins.
                if (dot < 0.45f)
                {
                    _fireTimer = 0.0f;
                    _coolDownTimer = CoolDownTime;

                    // Remove line.
                    if (_line != null)
                    {
                        _line.active = false;
                        _line.points3.Clear();
                    }

                    // Queues a Cancel event and clears _onTarget, because false differs from the
                    // current true.
                    ProcessOnTarget(false, Vector3.zero);
                }
                else
                {
                    // Hold time accumulates only while on target; any frame off target resets it
                    // to zero in the else branch below.
                    _fireTimer += Time.deltaTime;
                    if (_fireTimer > ShootTime)
                    {
                        _fireTimer = 0.0f;
                        _coolDownTimer = CoolDownTime;
                        // Cleared directly instead of through ProcessOnTarget, so no Cancel event
                        // is queued for a shot that fires.
                        _onTarget = false;

                        // Remove line.
                        if (_line != null)
                        {
                            _line.active = false;
                            _line.points3.Clear();
                        }

                        // 발사
                        CreateBullet();
                    }
                }
            }
            else
                _fireTimer = 0.0f;
        }
    }

    void LateUpdate()
    {
        if (_line == null)
            return;
        if (_trFireHole == null)
            return;
        if (_coolDownTimer > 0.0f)
            return;

        Vector3 position = GameManager.Instance.GetVehiclePosition();
        Bounds bounds = GameManager.Instance.VehicleBounds;
        // The aim point is the vehicle position plus VehicleBounds.center.
        Vector3 aimPos = position + bounds.center;
        Quaternion quat = Quaternion.LookRotation(aimPos - _trGun.position);
        // RotateTowards caps the turn at AngularSpeed degrees per second. Example: 90 with a 0.02
        // s frame allows 1.8 degrees.
        float maxDegreeDelta = AngularSpeed * Time.deltaTime;
        _trGun.rotation = Quaternion.RotateTowards(_trGun.rotation, quat, maxDegreeDelta);
        // After the world-space turn, local pitch and yaw from MathUtility.AdjustRotation are
        // clamped to plus or minus their limits and roll is zeroed. The gun therefore stays within
        // that range relative to its parent.
        Vector3 localEulerAngles = MathUtility.AdjustRotation(_trGun.localRotation.eulerAngles);
        localEulerAngles.x = Mathf.Clamp(localEulerAngles.x, -RotateLimitPitch, RotateLimitPitch);
        localEulerAngles.y = Mathf.Clamp(localEulerAngles.y, -RotateLimitYaw, RotateLimitYaw);
        localEulerAngles.z = 0.0f;
        _trGun.localRotation = Quaternion.Euler(localEulerAngles);

        int mask = LayerMask.GetMask("City Object", "Block", "Vehicle", "Player", "Floor");
        RaycastHit hitInfo;
        // The outcome is read from hitInfo.collider, which stays null when nothing on these layers
        // lies within 100 units.
        Physics.Raycast(_trFireHole.position, _trFireHole.forward, out hitInfo, 100.0f, mask);

        _line.points3.Clear();
        _line.points3.Add(_trFireHole.position);

        if (hitInfo.collider != null)
        {
            // Only a collider tagged Player counts as on target; any other hit reports off target.
            bool player = hitInfo.collider.gameObject.tag.Equals("Player");
            ProcessOnTarget(player, hitInfo.point);

            if (!_line.active)
                _line.active = true;
            _line.points3.Add(hitInfo.point);

            // 바닥 이펙트.
            if (hitInfo.collider.gameObject.layer == LayerMask.NameToLayer("Floor"))
            {
                // The ground marker follows the beam only while the beam lands on the Floor layer.
                float floorHeight = 0.0f;
                if (SceneUtility.CheckFloor(hitInfo.point, out floorHeight) && _aimingEffect != null)
                {
                    Vector3 aimPosition = hitInfo.point;
                    // Lifted 0.1 above the floor height found at the hit point.
                    aimPosition.y = floorHeight + 0.1f;
                    _aimingEffect.transform.position = aimPosition;
                    _aimingEffect.SetActive(true);
                }
            }
        }
        else
        {
            // With no hit, the line runs 150 units along the barrel.
            Vector3 pos = _trFireHole.position;
            pos += _trFireHole.forward * 150.0f;
            _line.points3.Add(pos);

            ProcessOnTarget(false, Vector3.zero);
        }

        _line.Draw3D();
    }

    void InitializeFireHole()
    {
        _trGun = transform.FindChild("Mesh/Helicopter/Gun");
        _trFireHole = _trGun.FindChild("Fire Hole");
    }

    void ProcessOnTarget(bool on_target, Vector3 hit_position)
    {
        EvntHCSniperAimInformation ev = EventManager.Instance.GetEvent<EvntHCSniperAimInformation>();
        if (ev == null)
            return;
        ev.Owner = gameObject;

        // While aim holds, each call queues InProgress with the latest hit point.
        if (_onTarget == on_target)
        {
            if (_onTarget)
            {
                ev.Phase = EvntHCSniperAimInformation.PhaseType.InProgress;
                ev.AimingLocation = hit_position;
            }
        }
        else
        {
            // Flag changed.
            _onTarget = on_target;
            if (_onTarget)
            {
                // Start carries ShootTime as Duration, so listeners know how long until the shot.
                ev.Phase = EvntHCSniperAimInformation.PhaseType.Start;
                ev.AimingLocation = hit_position;
                ev.Duration = ShootTime;

                // 방향을 저장한다.
                _onTargetDirection = GameManager.Instance.GetVehicleForwardDirection();

                // The floor marker is hidden once aim locks onto the player.
                if (_aimingEffect != null)
                    _aimingEffect.SetActive(false);
            }
            else
            {
                ev.Phase = EvntHCSniperAimInformation.PhaseType.Cancel;
            }
        }

        EventManager.Instance.QueueEvent(ev);
    }

    void CreateBullet()
    {
        // Without loaded bullet data nothing fires.
        if (_bulletData.Key == null || _bulletData.Key.Length <= 0)
            return;

        Transform trVehicle = GameManager.Instance.VehicleTransform;
        if (trVehicle == null)
            return;

        GameObject obj = ObjectPoolManager.Instance.GetGameObject(_bulletData.prefab_name);
        if (obj == null)
            return;

        ProjectileController bullet = obj.GetComponent<ProjectileController>();
        if (bullet == null)
        {
            Destroy(obj);
            return;
        }

        // Transform.
        obj.transform.position = _trFireHole.position;
        obj.transform.rotation = _trFireHole.rotation;

        // Fire direction.
        float time = UnityEngine.Random.Range(0.1f, 0.15f);
        // Leads the vehicle by 0.1 to 0.15 seconds of its speed along its forward axis.
        float speed = GameManager.Instance.GetVehicleSpeed();
        Vector3 predictedPos = trVehicle.position + (trVehicle.forward * (speed * time));
        // The bullet's rotation was copied before this LookAt, so only its velocity uses the lead
        // direction.
        _trFireHole.LookAt(predictedPos);

        // Velocity.
        bullet.PrjData = _bulletData;
        bullet.Owner = gameObject;
        // Velocity has magnitude 150 along the re-aimed fire hole's forward axis.
        bullet.Velocity = _trFireHole.TransformDirection(0.0f, 0.0f, 150.0f);
        bullet.OnUsed(GameManager.Instance.ParentProjectiles);
    }

    void OnEvent(EvntInternalOnUsed e)
    {
        // Bullet data loads by a fixed key each time the helicopter is taken from the pool.
        _bulletData = new GameDataEditor.GDEProjectileData("prj_HC_Sniper_Bullet_01");

        // Line.
        _line = ResourceManager.Instance.GetHCSniperLine();

        // Red Dot.
        GameObject redDot = ObjectPoolManager.Instance.GetGameObject("Sniper_Red_Dot_01");
        if (redDot == null)
            return;
        SniperRedDotController ctrl = redDot.GetComponent<SniperRedDotController>();
        if (ctrl == null)
            return;
        // The red dot is parented under the 3D UI canvas and given this helicopter as its owner.
        ctrl.Owner = gameObject;
        ctrl.OnUsed(UIManager.Instance.TransformCanvas3D);
    }

    void OnEvent(EvntInternalOnReturnToObjectPool e)
    {
        if (_line != null)
        {
            // The line goes back to ResourceManager and the field is nulled, so LateUpdate stops
            // drawing.
            ResourceManager.Instance.ReturnHCSniperLine(_line);
            _line = null;
        }
    }
}
