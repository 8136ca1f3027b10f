/*
 * Implements a harmless citizen that wanders around its spawn point, takes crash and explosion
 * damage, and on death spawns an effect and deactivates itself. OnUsed resets health, reward and
 * crime score from the Default fields and sets both home and destination to the spawn position.
 * Because of that, the first walking Update picks a fresh random point. Death arrives through the
 * object's EventController as EvntInternalDead.
 */
using UnityEngine;

public class PeacefulCitizen : Citizen
{
    public int DefaultHealth = 10;
    public int DefaultReward = 10;
    public int DefaultCrimeScore = 10;
    public float WalkSpeed = 1.5f;

    [HideInInspector]
    public bool CanWalk;
    [HideInInspector]
    public float WalkRadius;

    /// <summary>
    /// Anchor for wandering, captured in OnUsed, so every walk target stays within WalkRadius of
    /// the spawn point.
    /// </summary>
    private Vector3 _home;
    private Vector3 _destination;

    public override Common.ECitizenType GetCitizenType()
    {
        return Common.ECitizenType.PeacefulCitizen;
    }

    protected override void Awake()
    {
        base.Awake();

        if (_ec != null)
        {
            _ec.AddListener<EvntInternalDead>(OnEvent);
        }
    }

    protected override void Update()
    {
        base.Update();

        if (!_alive || !CanWalk)
        {
            return;
        }

        Vector3 position = _transform.position;
        // Within 0.1 units (0.01 squared) the destination counts as reached, and the citizen waits
        // one frame while a new one is chosen.
        if ((_destination - position).sqrMagnitude < 0.01f)
        {
            // The unit-circle point is mapped onto the XZ plane, so a WalkRadius of 5 picks a
            // target up to 5 units from home at the same height.
            Vector2 point = Random.insideUnitCircle * WalkRadius;
            _destination = _home + new Vector3(point.x, 0f, point.y);
            return;
        }

        // The look direction is at least 0.1 units long here, so LookRotation never gets a zero
        // vector.
        _transform.rotation = Quaternion.LookRotation(_destination - position);
        // MoveTowards stops exactly at the destination instead of overshooting, so the reach check
        // above is met.
        _transform.position = Vector3.MoveTowards(position, _destination, WalkSpeed * Time.deltaTime);
    }

    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        MaxHealth = DefaultHealth;
        Reward = DefaultReward;
        CrimeScore = DefaultCrimeScore;

        _home = _transform.position;
        _destination = _home;
    }

    protected override void OnEvent(EvntVehicleCrash e)
    {
        if (!_alive)
        {
            return;
        }

        // 치인 속도(km/h)만큼 피해를 입는다.
        ProcessHealth(-Mathf.Max(1, Mathf.RoundToInt(e.Speed)), e.Vehicle);
    }

    protected override void OnEvent(EvntGameExplosion e)
    {
        if (!_alive)
        {
            return;
        }

        if (!GameLogicUtility.IsHittableAttack(e.TargetType, GetCitizenType()))
        {
            return;
        }

        // Uses the full 3D distance, unlike the walk logic, so height counts toward the blast
        // radius.
        if ((e.Position - _transform.position).sqrMagnitude > e.Radius * e.Radius)
        {
            return;
        }

        SendExplosionEvent(e);
        ProcessHealth(-e.Damage, e.Owner);
    }

    void OnEvent(EvntInternalDead e)
    {
        // Only deactivated here, and the effect spawns at the position where the citizen died.
        GameManager.Instance.CreateEffect(_transform.position, "Citizen_Destroy_01");

        // 풀로의 반납은 시민 그룹이 섹터와 함께 한다.
        gameObject.SetActive(false);
    }
}
