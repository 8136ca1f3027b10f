/*
 * Implements an enemy citizen that damages the player's vehicle when its own vehicle crashes into
 * it, and takes damage from player attacks, explosions, player-vehicle crashes and traps. Damage
 * is applied through the base ProcessHealth, and most sources also spawn pooled floating damage
 * text. Each Update, while alive and while a vehicle exists, it measures its horizontal distance
 * to GameManager's vehicle position. Past 150 units it marks itself dead, queues
 * EvntHostileCitizenDisappear with its Identifier and returns to the pool. A health bar is
 * recreated in OnUsed and removed on pool return, and a wreck left dead while still active gets a
 * 5 second lifespan.
 */
using UnityEngine;
using GameDataEditor;

/// <summary>
/// 범죄 레벨에 따라 GameManager 가 GDEHostileCitizenData 로 스폰하는 적대 시민(경찰차, 헬기, 저격수, ...).
/// 플레이어와 부딪히면 피해를 주고, 멀어지면 사라지며, 죽으면 잠시 뒤 풀로 돌아간다.
/// </summary>
public class HostileCitizen : Citizen
{
    /// <summary>
    /// Damage reported in EvntHCAttackDamage when a crash caused by this citizen's own vehicle hits
    /// an object tagged Player.
    /// </summary>
    public int CrashDamage = 10;

    [HideInInspector]
    public GDEHostileCitizenData HCData;

    [HideInInspector]
    public int Level;

    /// <summary>
    /// Compared in squared form, so 150 units becomes 22500 against sqrMagnitude and no square root
    /// is taken.
    /// </summary>
    private readonly float _kDisappearDistance = 150f;
    private readonly float _kWreckLifespan = 5f;
    private readonly Vector2 _kHealthBarOffset = new Vector2(0f, 50f);

    public override Common.ECitizenType GetCitizenType()
    {
        return Common.ECitizenType.HostileCitizen;
    }

    protected override void Awake()
    {
        base.Awake();

        if (_ec != null)
        {
            // Trap damage comes through this object's own EventController and not the global
            // EventManager.
            _ec.AddListener<EvntGameTrapDamage>(OnEvent);
        }
    }

    protected override void Update()
    {
        base.Update();

        if (!_alive || GameManager.Instance.VehicleTransform == null)
        {
            return;
        }

        Vector3 offset = _transform.position - GameManager.Instance.GetVehiclePosition();
        // Height is ignored, so a citizen 200 units straight above the vehicle never disappears by
        // distance.
        offset.y = 0f;
        if (offset.sqrMagnitude > _kDisappearDistance * _kDisappearDistance)
        {
            Disappear();
        }
    }

    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        // Clears any bar still registered under this instance ID before a new one is made for the
        // reused pool object.
        UIManager.Instance.RemoveHealthBar(gameObject.GetInstanceID());
        UIManager.Instance.CreateHealthBar(gameObject, _kHealthBarOffset);
    }

    public override void OnReturnToObjectPool()
    {
        base.OnReturnToObjectPool();

        UIManager.Instance.RemoveHealthBar(gameObject.GetInstanceID());
    }

    protected override void ProcessHealth(int variation, GameObject hit_object)
    {
        base.ProcessHealth(variation, hit_object);

        // The active check restricts the wreck lifespan to a citizen that is still in the scene
        // when it dies.
        if (!_alive && gameObject.activeInHierarchy)
        {
            AssignLifespan(_kWreckLifespan);
        }
    }

    void Disappear()
    {
        // Cleared before the pool return, so Update and every event handler here ignore the object
        // from this point on.
        _alive = false;

        EvntHostileCitizenDisappear e = EventManager.Instance.GetEvent<EvntHostileCitizenDisappear>();
        e.Identifier = Identifier;
        EventManager.Instance.QueueEvent(e);

        ObjectPoolManager.Instance.ReturnGameObject(gameObject);
    }

    void ShowDamageText(Common.HealthType damage_type, int damage, Vector3 direction)
    {
        GameObject obj = ObjectPoolManager.Instance.GetGameObject("Damage_Text_01");
        if (obj == null)
        {
            // With no pooled object available, the damage is still applied but no text appears.
            return;
        }

        DamageText text = obj.GetComponent<DamageText>();
        if (text == null)
        {
            // A pooled object without DamageText is handed straight back so it is not left checked
            // out.
            ObjectPoolManager.Instance.ReturnGameObject(obj);
            return;
        }

        obj.transform.position = _transform.position;
        text.DamageType = damage_type;
        text.Damage = damage;
        text.Direction = direction;
        text.HorizontalSpeed = 3f;
        text.VerticalSpeed = 12f;
        text.OnUsed(GameManager.Instance.ParentEffects);
    }

    protected override void OnEvent(EvntPlayerAttack e)
    {
        // The text is shown before the base handler runs, and only when this object is the
        // attack's target.
        if (_alive && e.Target == gameObject)
        {
            ShowDamageText(Common.HealthType.Damage_Car_Weapon, e.Damage, e.AttackDirection);
        }

        base.OnEvent(e);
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

        // The offset serves both the radius test and the text direction, which points away from
        // the blast centre.
        Vector3 offset = _transform.position - e.Position;
        if (offset.sqrMagnitude > e.Radius * e.Radius)
        {
            return;
        }

        SendExplosionEvent(e);
        ShowDamageText(Common.HealthType.Damage_Explosion, e.Damage, offset);
        ProcessHealth(-e.Damage, e.Owner);
    }

    // 자신의 차량이 낸 충돌(Vehicle == 자신)은 플레이어에 대한 공격, 플레이어 차량이 낸 충돌은 피해.
    protected override void OnEvent(EvntVehicleCrash e)
    {
        if (!_alive || e.Target == null)
        {
            return;
        }

        // A crash whose Vehicle is this citizen counts as its attack on the player, and one whose
        // Target is this citizen counts as damage it takes.
        if (e.Vehicle == gameObject)
        {
            if (!e.Target.CompareTag("Player"))
            {
                return;
            }

            EvntHCAttackDamage attack = EventManager.Instance.GetEvent<EvntHCAttackDamage>();
            attack.HostileCitizen = gameObject;
            attack.Damage = CrashDamage;
            EventManager.Instance.QueueEvent(attack);
        }
        else if (e.Target == gameObject && e.Vehicle != null && e.Vehicle.CompareTag("Player"))
        {
            // Speed is rounded with a floor of 1, so 0.3 becomes 1 and 42.6 becomes 43 before it
            // is converted to damage.
            int damage = GameLogicUtility.CalculatePlayerAttackDamage(Mathf.Max(1, Mathf.RoundToInt(e.Speed)));
            Vector3 direction = _transform.position - e.Vehicle.transform.position;
            ShowDamageText(Common.HealthType.Damage_Crash, damage, direction);
            ProcessHealth(-damage, e.Vehicle);
        }
    }

    void OnEvent(EvntGameTrapDamage e)
    {
        if (_alive)
        {
            // Trap damage carries no source object, so null is passed as the hit object.
            ProcessHealth(-e.Damage, null);
        }
    }
}
