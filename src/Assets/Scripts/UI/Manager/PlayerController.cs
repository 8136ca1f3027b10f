/*
 * Tracks the player's health, skill charges, invincibility and tile coordinate for the vehicle
 * supplied by the latest vehicle-selection event. Start subscribes to game events, and damage,
 * heal and item events all pass through ProcessDamage or ChangeHealth. Those methods clamp health
 * and publish floating numbers and health events. Update turns the vehicle position into a tile
 * coordinate. While the round is in progress and health is above zero, it also regenerates health
 * on a three-second tick and skill charges at a per-minute rate. Firing the weapon spends a charge
 * and starts coroutines that end the weapon, and for shield weapons the invincibility, after the
 * same duration.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 플레이어의 체력, 스킬 횟수, 무적 상태와 좌표. "/Game Objects/Player" 에 붙어 선택된 차량을 따른다.
/// </summary>
public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Seconds between health regeneration ticks. It also turns the per-second regeneration stat
    /// into a per-tick amount.
    /// </summary>
    private readonly float _kRegenerationTick = 3f;

    private GameObject _vehicle;
    private Rigidbody _vehicleRigidbody;
    private EventController _vehicleEc;
    private PlayerVehicleWeapon _weapon;

    private int _health;
    private int _maxHealth;
    private int _ammoCount;
    private int _maxAmmoCount;
    private bool _invincible;
    private bool _weaponActivated;
    private float _healthRegenTimer;
    private float _skillRegenTimer;
    /// <summary>
    /// Last tile coordinate sent to listeners. It is compared each frame so that a coordinate event
    /// goes out only when the vehicle crosses into another tile.
    /// </summary>
    private Common.Coord _coord;

    public int Health
    {
        get { return _health; }
    }

    public int AmmoCount
    {
        get { return _ammoCount; }
    }

    public bool Invincible
    {
        get { return _invincible; }
    }

    public Common.Coord CurrentCoord
    {
        get { return _coord; }
    }

    void Start()
    {
        EventManager.Instance.AddListener<EvntGameSelectVehicle>(OnEvent);
        EventManager.Instance.AddListener<EvntInputBasciWeapon>(OnEvent);
        EventManager.Instance.AddListener<EvntHCAttackDamage>(OnEvent);
        EventManager.Instance.AddListener<EvntGameTrapDamage>(OnEvent);
        EventManager.Instance.AddListener<EvntGameExplosion>(OnEvent);
        EventManager.Instance.AddListener<EvntPlayerHeal>(OnEvent);
        EventManager.Instance.AddListener<EvntGameGetMapItem>(OnEvent);
    }

    void Update()
    {
        // Nothing runs until a vehicle-selection event has set a non-null vehicle.
        if (_vehicle == null)
        {
            return;
        }

        UpdateCoord();

        if (IsInProgress())
        {
            UpdateRegeneration();
        }
    }

    bool IsInProgress()
    {
        GameManager gm = GameManager.Instance;
        // Health above zero is part of the test, so a dead player does not regenerate, take
        // damage, heal or fire the weapon.
        return gm.Phase == Common.InGamePhaseType.InProgress && gm.IsPlaying && _health > 0;
    }

    void UpdateCoord()
    {
        Vector3 position = _vehicle.transform.position;
        // World position is divided by tile size and rounded to the nearest tile. For example, x
        // 26 with a tile width of 10 gives 2.6, which is column 3.
        Common.Coord coord = new Common.Coord(Mathf.RoundToInt(position.x / Common.Globals.TileWidth),
                                              Mathf.RoundToInt(position.z / Common.Globals.TileHeight));
        if (coord.Equals(_coord))
        {
            return;
        }

        _coord = coord;
        SendCoordEvent();
    }

    // 능력치: Vehicle_HP_Regeneration 은 초당 회복량, Vehicle_Skill_Regeneration 은 분당 회복 횟수.
    void UpdateRegeneration()
    {
        _healthRegenTimer += Time.deltaTime;
        // Because the test is strictly greater-than and the timer resets to zero, a tick fires on
        // the first frame past three seconds and the overshoot is dropped.
        if (_healthRegenTimer > _kRegenerationTick)
        {
            _healthRegenTimer = 0f;

            float hp_regen = CoreManager.Instance.GetUserStatus(Common.UserStatusType.Vehicle_HP_Regeneration);
            // The per-second rate times the tick length, floored. A rate of 0.5 gives floor(1.5) =
            // 1 health per tick, and a rate below about 0.34 gives zero, so no heal.
            int amount = Mathf.FloorToInt(hp_regen * _kRegenerationTick);
            if (amount > 0 && _health < _maxHealth)
            {
                ChangeHealth(amount, Common.HealthType.Heal_Regeneration);
            }
        }

        float skill_regen = CoreManager.Instance.GetUserStatus(Common.UserStatusType.Vehicle_Skill_Regeneration);
        // With regeneration off or charges full, the timer is held at zero, so time spent at full
        // is not banked toward the next charge.
        if (skill_regen <= 0f || _ammoCount >= _maxAmmoCount)
        {
            _skillRegenTimer = 0f;
            return;
        }

        _skillRegenTimer += Time.deltaTime;
        // The interval in seconds is sixty divided by the per-minute rate. For example, a rate of
        // 2 adds one charge every 30 seconds.
        if (_skillRegenTimer > 60f / skill_regen)
        {
            _skillRegenTimer = 0f;
            _ammoCount++;

            EvntPlayerUpdateSkillCount e = EventManager.Instance.GetEvent<EvntPlayerUpdateSkillCount>();
            e.AmmoCount = _ammoCount;
            e.Variation = 1;
            EventManager.Instance.QueueEvent(e);
        }
    }

    void ProcessDamage(int damage, Common.HealthType health_type)
    {
        // Damage is ignored outside an in-progress round, after death, and while the invincible
        // flag set by SendInvincibleEvent is on.
        if (!IsInProgress() || _invincible)
        {
            return;
        }

        float decrement = CoreManager.Instance.GetUserStatus(Common.UserStatusType.Vehicle_Hit_Damage_Decrement);
        // The decrement is a percentage. With 20, damage 10 becomes 8, and a decrement of 100 or
        // more gives zero or less, so the hit is dropped.
        damage = Mathf.RoundToInt(damage * (1f - decrement / 100f));
        if (damage > 0)
        {
            ChangeHealth(-damage, health_type);
        }
    }

    void ChangeHealth(int variation, Common.HealthType health_type)
    {
        int before = _health;
        // Health is clamped to 0..max, then variation is recomputed as the real change. At 95 of
        // 100, a heal of 10 reports +5, and a heal at full health reports 0 and publishes nothing.
        _health = Mathf.Clamp(_health + variation, 0, _maxHealth);
        variation = _health - before;
        if (variation == 0)
        {
            return;
        }

        CreateFloatingHealth(health_type, variation);
        SendHealthEvent(health_type, variation);
    }

    bool CanActivateWeapon()
    {
        // Allows only one activation at a time. The flag is cleared by WeaponProcess when the
        // duration ends.
        return _weapon != null && !_weaponActivated && _ammoCount > 0 && IsInProgress();
    }

    IEnumerator WeaponProcess(float duration)
    {
        // Waits for the same duration passed to the weapon. StopAllCoroutines in the
        // vehicle-selection handler cuts this short, which is why that handler resets the flag
        // itself.
        yield return new WaitForSeconds(duration);

        _weaponActivated = false;
        if (_weapon != null)
        {
            _weapon.Deactivate();
        }

        EventManager.Instance.QueueEvent(EventManager.Instance.GetEvent<EvntPlayerDeactivateBasicWeapon>());
    }

    IEnumerator InvincibleProcess(float duration)
    {
        // The invincible flag is set at the start and cleared after the duration, and both changes
        // are published.
        SendInvincibleEvent(true);
        yield return new WaitForSeconds(duration);
        SendInvincibleEvent(false);
    }

    void CreateFloatingHealth(Common.HealthType health_type, int variation)
    {
        // Pooled text object. If it lacks the floating-health component, it goes straight back to
        // the pool.
        GameObject obj = ObjectPoolManager.Instance.GetGameObject("Floating_Health_01");
        if (obj == null)
        {
            return;
        }

        InGameFloatingHealth floating_health = obj.GetComponent<InGameFloatingHealth>();
        if (floating_health == null)
        {
            ObjectPoolManager.Instance.ReturnGameObject(obj);
            return;
        }

        floating_health.Owner = _vehicle;
        floating_health.HealthType = health_type;
        floating_health.Variation = variation;
        floating_health.OnUsed(UIManager.Instance.TransformCanvas3D);
    }

    void SendHealthEvent(Common.HealthType health_type, int variation)
    {
        EvntPlayerUpdateHealth e = EventManager.Instance.GetEvent<EvntPlayerUpdateHealth>();
        e.HealthType = health_type;
        e.Health = _health;
        e.Variation = variation;
        e.Max = _maxHealth;
        EventManager.Instance.QueueEvent(e);
    }

    void SendInvincibleEvent(bool invincible)
    {
        // Apart from vehicle selection, this is the only place the invincible flag changes.
        _invincible = invincible;

        EvntPlayerInvincible e = EventManager.Instance.GetEvent<EvntPlayerInvincible>();
        e.Invincible = invincible;
        EventManager.Instance.QueueEvent(e);
    }

    void SendCoordEvent()
    {
        EvntPlayerUpdateCoord e = EventManager.Instance.GetEvent<EvntPlayerUpdateCoord>();
        e.Coord = _coord;
        EventManager.Instance.QueueEvent(e);
    }

    void OnEvent(EvntGameSelectVehicle e)
    {
        // Stops any running weapon and invincibility coroutines from the previous vehicle. Their
        // end-of-duration steps never run, so the flags are reset below.
        StopAllCoroutines();

        _vehicle = e.Vehicle;
        if (_vehicle == null)
        {
            // A null vehicle leaves the old stats in place, but Update then does nothing.
            return;
        }

        _vehicleRigidbody = _vehicle.GetComponent<Rigidbody>();
        _vehicleEc = _vehicle.GetComponent<EventController>();
        _weapon = _vehicle.GetComponent<PlayerVehicleWeapon>();

        // Each selected vehicle starts with full health and full skill charges, computed from the
        // current stats.
        _maxHealth = GameLogicUtility.CalculateMaxHP();
        _health = _maxHealth;
        _maxAmmoCount = GameLogicUtility.CalculateMaxSkillCount();
        _ammoCount = _maxAmmoCount;
        _invincible = false;
        _weaponActivated = false;
        _healthRegenTimer = 0f;
        _skillRegenTimer = 0f;

        Vector3 position = _vehicle.transform.position;
        _coord = new Common.Coord(Mathf.RoundToInt(position.x / Common.Globals.TileWidth),
                                  Mathf.RoundToInt(position.z / Common.Globals.TileHeight));
        SendCoordEvent();
        // Variation 0 publishes the starting health and maximum without spawning a floating
        // number.
        SendHealthEvent(Common.HealthType.Heal_Regeneration, 0);
    }

    void OnEvent(EvntInputBasciWeapon e)
    {
        // The result event below is queued whether or not activation succeeds, so listeners also
        // hear about refused presses, with zero duration.
        bool success = CanActivateWeapon();
        float duration = 0f;

        if (success)
        {
            _ammoCount--;
            _weaponActivated = true;

            // Duration is the vehicle's base activation time plus the duration stat. For example,
            // 5 + 1.5 gives 6.5 seconds for both the weapon and any shield.
            duration = CoreManager.Instance.CurrentVehicleData.activation_time
                + CoreManager.Instance.GetUserStatus(Common.UserStatusType.Vehicle_Skill_Duration_Increment);

            _weapon.Activate(duration);
            if (_weapon.Shield)
            {
                StartCoroutine(InvincibleProcess(duration));
            }
            StartCoroutine(WeaponProcess(duration));
        }

        EvntPlayerActivateBasicWeapon evt = EventManager.Instance.GetEvent<EvntPlayerActivateBasicWeapon>();
        evt.Success = success;
        evt.Duration = duration;
        evt.RemainCount = _ammoCount;
        // SpeedModifier is read only on success, when the weapon has been checked as non-null.
        evt.SpeedModifier = success ? _weapon.SpeedModifier : 0f;
        EventManager.Instance.QueueEvent(evt);
    }

    void OnEvent(EvntHCAttackDamage e)
    {
        // An attacker carrying a ProjectileController counts as a bullet. Any other attacker,
        // including a null one, counts as a crash.
        bool bullet = (e.HostileCitizen != null && e.HostileCitizen.GetComponent<ProjectileController>() != null);
        ProcessDamage(e.Damage, bullet ? Common.HealthType.Damage_Bullet : Common.HealthType.Damage_Crash);

        // The push is applied even when ProcessDamage ignored the damage. VelocityChange changes
        // velocity directly, without regard to mass.
        if (e.UseForce && _vehicleRigidbody != null)
        {
            _vehicleRigidbody.AddForceAtPosition(e.Force, e.ForcePosition, ForceMode.VelocityChange);
        }
    }

    void OnEvent(EvntGameTrapDamage e)
    {
        ProcessDamage(e.Damage, Common.HealthType.Damage_Collision);
    }

    void OnEvent(EvntGameExplosion e)
    {
        // The player's own explosions never hurt it.
        if (_vehicle == null || e.Owner == _vehicle)
        {
            return;
        }

        if (!GameLogicUtility.IsHittableAttack(e.TargetType, Common.ECitizenType.Player))
        {
            return;
        }

        // Squared distances avoid a square root. With radius 5, anything at a squared distance of
        // up to 25 is hit.
        if ((_vehicle.transform.position - e.Position).sqrMagnitude > e.Radius * e.Radius)
        {
            return;
        }

        ProcessDamage(e.Damage, Common.HealthType.Damage_Explosion);

        // The explosion is forwarded, with the same position, radius and force values, to the
        // vehicle's own EventController, even when the damage was ignored.
        if (_vehicleEc != null)
        {
            EvntInternalExplosion internal_event = _vehicleEc.GetEvent<EvntInternalExplosion>();
            internal_event.TargetType = e.TargetType;
            internal_event.Position = e.Position;
            internal_event.Damage = e.Damage;
            internal_event.Radius = e.Radius;
            internal_event.ExplosionForce = e.ExplosionForce;
            internal_event.ExplosionUpwardModifier = e.ExplosionUpwardModifier;
            _vehicleEc.Raise(internal_event);
        }
    }

    void OnEvent(EvntPlayerHeal e)
    {
        if (IsInProgress())
        {
            ChangeHealth(e.Amount, Common.HealthType.Heal_Skill);
        }
    }

    void OnEvent(EvntGameGetMapItem e)
    {
        if (e.Type == Common.ItemType.Health && IsInProgress())
        {
            // The amount healed comes from the item's int_1 field. Other item types are ignored
            // here.
            ChangeHealth(e.Data.int_1, Common.HealthType.Heal_MapItem);
        }
    }
}
