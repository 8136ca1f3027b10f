/*
 * Moves a pooled projectile straight along Velocity each frame and returns it to ObjectPoolManager
 * once it has flown longer than PrjData.max_duration or farther than max_distance. OnUsed records
 * the start point and resets the clock, so both limits count from each reuse. Trigger hits skip
 * the Owner and end on Block or City Object layers. When IsHittableAttack accepts the pair, a hit
 * damages a Citizen through its EventController or the player through EventManager.
 */
using UnityEngine;

/// <summary>
/// Velocity 로 곧게 날아가는 총알 (HC 저격수, 총잡이, 플레이어 무기).
/// 맞힌 대상이 PrjData.target_type 에 맞으면 피해를 주고, 관통(penetrative)이 아니면 사라진다.
/// max_duration 또는 max_distance 를 넘으면 사라진다.
/// </summary>
public class BulletController : ProjectileController
{
    private Vector3 _start;
    private float _timeElapsed;

    void Update()
    {
        // Until PrjData is set, the bullet neither moves nor expires.
        if (PrjData == null)
        {
            return;
        }

        _timeElapsed += Time.deltaTime;
        transform.position += Velocity * Time.deltaTime;

        // A limit of zero or less turns that check off. Distance compares squares, so a
        // max_distance of 10 ends the flight once the squared travel exceeds 100.
        bool expired = (PrjData.max_duration > 0f && _timeElapsed > PrjData.max_duration)
            || (PrjData.max_distance > 0f && (transform.position - _start).sqrMagnitude > PrjData.max_distance * PrjData.max_distance);
        if (expired)
        {
            ObjectPoolManager.Instance.ReturnGameObject(gameObject);
        }
    }

    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        _start = transform.position;
        _timeElapsed = 0f;
    }

    void OnTriggerEnter(Collider other)
    {
        if (PrjData == null || other == null)
        {
            return;
        }

        // A child collider counts as the object holding its Rigidbody, so the Owner check and the
        // Citizen lookup see the whole body.
        GameObject target = (other.attachedRigidbody != null) ? other.attachedRigidbody.gameObject : other.gameObject;
        if (target == Owner)
        {
            return;
        }

        Citizen citizen = target.GetComponent<Citizen>();
        if (citizen == null && !target.CompareTag("Player"))
        {
            // 벽과 도시 오브젝트에 막힌다.
            if (target.layer == LayerMask.NameToLayer("Block") || target.layer == LayerMask.NameToLayer("City Object"))
            {
                Hit(true);
            }
            return;
        }

        // Without a Citizen, only a Player-tagged target gets this far, so it is judged as
        // ECitizenType.Player.
        Common.ECitizenType citizen_type = (citizen != null) ? citizen.GetCitizenType() : Common.ECitizenType.Player;
        if (!GameLogicUtility.IsHittableAttack((Common.ETargetType)PrjData.target_type, citizen_type))
        {
            return;
        }

        if (citizen != null)
        {
            SendAttackEvent(target);
        }
        else
        {
            EvntHCAttackDamage e = EventManager.Instance.GetEvent<EvntHCAttackDamage>();
            e.HostileCitizen = gameObject;
            e.Damage = CalculateDamage();
            EventManager.Instance.QueueEvent(e);
        }

        // Penetrative bullets show the hit effect and keep flying.
        Hit(!PrjData.penetrative);
    }

    void Hit(bool stop)
    {
        if (!string.IsNullOrEmpty(PrjData.hit_effect_name))
        {
            GameManager.Instance.CreateEffect(transform.position, PrjData.hit_effect_name);
        }

        if (stop)
        {
            ObjectPoolManager.Instance.ReturnGameObject(gameObject);
        }
    }

    void SendAttackEvent(GameObject target)
    {
        EventController ec = target.GetComponent<EventController>();
        if (ec == null)
        {
            return;
        }

        EvntPlayerAttack e = ec.GetEvent<EvntPlayerAttack>();
        e.Target = target;
        e.Damage = CalculateDamage();
        e.BasePosition = transform.position;
        e.AttackDirection = Velocity;
        e.HitEffectName = PrjData.hit_effect_name;
        ec.Raise(e);
    }
}
