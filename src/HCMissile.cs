/*
 * A pooled projectile that OnUsed launches. Each frame it turns toward Destination and moves there
 * in a straight line at the data's float_1 speed. On arrival it queues one explosion event built
 * from its projectile data and returns itself to the object pool. _flying holds Update idle before
 * OnUsed and after the explosion.
 */
using GameDataEditor;
using UnityEngine;

/// <summary>
/// HCMissileController 가 쏘는 미사일. Destination 으로 날아가 폭발한다.
/// GDEProjectileData(DataKey): float_1 속도, float_2 폭발 반경, float_3 폭발력, float_4 상향 보정, hit_effect_name 폭발 이펙트, string_1 폭발 사운드.
/// </summary>
public class HCMissile : ProjectileController
{
    public string DataKey;

    [HideInInspector]
    public Vector3 Destination;

    private bool _flying;

    void Update()
    {
        // Nothing moves until OnUsed has run and projectile data is present.
        if (!_flying || PrjData == null)
        {
            return;
        }

        Vector3 position = transform.position;
        Vector3 to_destination = Destination - position;
        // Skips LookRotation once the missile sits on the target, where the zero vector has no
        // direction.
        if (to_destination.sqrMagnitude > 0.0001f)
        {
            transform.rotation = Quaternion.LookRotation(to_destination);
        }

        transform.position = Vector3.MoveTowards(position, Destination, PrjData.float_1 * Time.deltaTime);
        // Arrival means within 0.1 units, since 0.01 is the squared distance.
        if ((transform.position - Destination).sqrMagnitude < 0.01f)
        {
            Explode();
        }
    }

    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        // Keeps data the shooter already assigned, and loads from DataKey only when none was
        // given.
        if (PrjData == null && !string.IsNullOrEmpty(DataKey))
        {
            PrjData = new GDEProjectileData(DataKey);
        }

        _flying = true;
    }

    void Explode()
    {
        // Cleared before pooling, so the missile stays idle until its next OnUsed.
        _flying = false;

        EvntGameExplosion e = EventManager.Instance.GetEvent<EvntGameExplosion>();
        e.Owner = Owner;
        e.TargetType = (Common.ETargetType)PrjData.target_type;
        e.Position = transform.position;
        e.Damage = CalculateDamage();
        e.Radius = PrjData.float_2;
        e.ExplosionForce = PrjData.float_3;
        e.ExplosionUpwardModifier = PrjData.float_4;
        e.ExplosionEffectName = PrjData.hit_effect_name;
        e.ExplosionSoundName = PrjData.string_1;
        EventManager.Instance.QueueEvent(e);

        ObjectPoolManager.Instance.ReturnGameObject(gameObject);
    }
}
