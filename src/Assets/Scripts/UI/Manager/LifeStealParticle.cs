/*
 * A pooled pickup that moves toward the player vehicle by Speed units per second each frame. Once
 * it is within 0.1 units, it queues a heal event for LifeAmount and returns to the pool.
 */
using UnityEngine;

/// <summary>
/// 생명력 흡수: 피해를 준 자리에서 플레이어 차량으로 날아가 닿으면 LifeAmount 만큼 회복시킨다.
/// </summary>
public class LifeStealParticle : ObjectPoolEntry
{
    public float Speed = 40.0f;
    public int LifeAmount;

    void Update()
    {
        Transform target = GameManager.Instance.VehicleTransform;
        // With no vehicle present, the pickup goes back to the pool without healing.
        if (target == null)
        {
            ObjectPoolManager.Instance.ReturnGameObject(gameObject);
            return;
        }

        transform.position = Vector3.MoveTowards(transform.position, target.position, Speed * Time.deltaTime);
        // A squared distance of 0.01 is 0.1 units. MoveTowards never overshoots, so the pickup
        // lands exactly on the target once it is within Speed times deltaTime.
        if ((transform.position - target.position).sqrMagnitude > 0.01f)
        {
            return;
        }

        EvntPlayerHeal e = EventManager.Instance.GetEvent<EvntPlayerHeal>();
        e.Amount = LifeAmount;
        EventManager.Instance.QueueEvent(e);

        ObjectPoolManager.Instance.ReturnGameObject(gameObject);
    }
}
