/*
 * A pooled shell that flies from where OnUsed finds it to Destination in FlyingDuration seconds.
 * Horizontal motion is a straight move at HorizontalSpeed. Height is a linear blend from the start
 * height to the destination height, plus a gravity arc that is zero at both ends. When the time is
 * up it snaps to Destination and queues an explosion if the data has a radius. It places a pooled
 * floor object there if the data names one, then returns itself to the pool.
 */
using GameDataEditor;
using UnityEngine;

/// <summary>
/// HCGrenadeLauncher 가 쏘는 포탄. FlyingDuration 동안 포물선을 그리며 Destination 에 떨어져 폭발하고,
/// 데이터에 바닥 프리팹이 있으면 그 자리에 남긴다.
/// GDEProjectileData(DataKey): float_2 폭발 반경, float_3 폭발력, float_4 상향 보정, hit_effect_name 폭발 이펙트, string_1 폭발 사운드, string_2 바닥 프리팹.
/// </summary>
public class HCStrayBullet : ProjectileController
{
    public string DataKey;

    [HideInInspector]
    public Vector3 Destination;

    [HideInInspector]
    public float HorizontalSpeed;

    [HideInInspector]
    public float FlyingDuration;

    private readonly float _kGravity = 9.81f;

    private Vector3 _start;
    private float _timeElapsed;
    private bool _flying;

    void Update()
    {
        if (!_flying)
        {
            return;
        }

        _timeElapsed += Time.deltaTime;
        // Landing is driven by elapsed time, not distance, so any ground left uncovered when the
        // time runs out is covered by the final snap.
        if (_timeElapsed >= FlyingDuration)
        {
            transform.position = Destination;
            Land();
            return;
        }

        Vector3 position = transform.position;
        // Y is flattened to the destination height, so MoveTowards measures only horizontal
        // travel.
        position.y = Destination.y;
        position = Vector3.MoveTowards(position, Destination, HorizontalSpeed * Time.deltaTime);
        float ratio = _timeElapsed / FlyingDuration;
        // The arc term 0.5*g*t*(T-t) peaks at mid-flight. With FlyingDuration 2 at t = 1, it adds
        // 0.5*9.81*1*1 ≈ 4.9 units above the straight blend.
        position.y = Mathf.Lerp(_start.y, Destination.y, ratio) + 0.5f * _kGravity * _timeElapsed * (FlyingDuration - _timeElapsed);
        transform.position = position;
    }

    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        if (PrjData == null && !string.IsNullOrEmpty(DataKey))
        {
            PrjData = new GDEProjectileData(DataKey);
        }

        // The start height is captured here, so the shell must already be placed before OnUsed is
        // called.
        _start = transform.position;
        _timeElapsed = 0f;
        // A FlyingDuration of zero or less leaves the shell idle in Update.
        _flying = FlyingDuration > 0f;
    }

    void Land()
    {
        _flying = false;

        // Without data, the shell only returns itself to the pool.
        if (PrjData != null)
        {
            // A radius of zero skips the explosion, but the floor object is still placed.
            if (PrjData.float_2 > 0f)
            {
                EvntGameExplosion e = EventManager.Instance.GetEvent<EvntGameExplosion>();
                e.Owner = Owner;
                e.TargetType = (Common.ETargetType)PrjData.target_type;
                e.Position = Destination;
                e.Damage = CalculateDamage();
                e.Radius = PrjData.float_2;
                e.ExplosionForce = PrjData.float_3;
                e.ExplosionUpwardModifier = PrjData.float_4;
                e.ExplosionEffectName = PrjData.hit_effect_name;
                e.ExplosionSoundName = PrjData.string_1;
                EventManager.Instance.QueueEvent(e);
            }

            if (!string.IsNullOrEmpty(PrjData.string_2))
            {
                GameObject floor = ObjectPoolManager.Instance.GetGameObject(PrjData.string_2);
                // The floor is positioned and started only if it carries an ObjectPoolEntry.
                ObjectPoolEntry entry = (floor != null) ? floor.GetComponent<ObjectPoolEntry>() : null;
                if (entry != null)
                {
                    floor.transform.position = Destination;
                    entry.OnUsed(GameManager.Instance.ParentEffects);
                }
            }
        }

        ObjectPoolManager.Instance.ReturnGameObject(gameObject);
    }
}
