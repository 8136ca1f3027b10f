/*
 * A pickup that explodes when touched. OnUsed reads damage, radius, force, upward modifier and
 * effect name from MapItemData. A trigger contact then queues an explosion event aimed at all
 * target types, sends the normal obtain event, spawns the named effect and returns to the pool.
 */
using UnityEngine;

public class FloatingItemExplosion : FloatingItemController
{
    // from XML.
    private int _kExplosionDamage;
    private float _kExplosionRadius;
    private float _kExplosionForce;
    private float _kExplosionUpwardModifier;
    private string _kExplosionEffectName;

	public override void OnUsed(Transform parent)
    {
        // MapItemData must be assigned before OnUsed is called, as ItemSpawnSpotController.Spawn
        // does, because these fields copy from it.
        base.OnUsed(parent);

        _kExplosionDamage = MapItemData.int_1;

        _kExplosionRadius = MapItemData.float_1;
        _kExplosionForce = MapItemData.float_2;
        _kExplosionUpwardModifier = MapItemData.float_3;

        _kExplosionEffectName = MapItemData.string_1;
    }

    protected override void OnTriggerEnter(Collider other)
    {
        // Replaces the base handler entirely, so no pickup sound plays for this variant.
        SendExplosionEvent();
        SendObtainEvent();
        
        // Effect.
        if (_transform != null)
            GameManager.Instance.CreateEffect(_transform.position, _kExplosionEffectName);

        ObjectPoolManager.Instance.ReturnGameObject(gameObject);
    }

    void SendExplosionEvent()
    {
        EvntGameExplosion evnt = EventManager.Instance.GetEvent<EvntGameExplosion>();
        if (evnt == null)
            return;

        evnt.Owner = gameObject;
        evnt.TargetType = Common.ETargetType.All;
        evnt.Position = _transform.position;
        evnt.Damage = _kExplosionDamage;
        evnt.Radius = _kExplosionRadius;
        evnt.ExplosionForce = _kExplosionForce;
        evnt.ExplosionUpwardModifier = _kExplosionUpwardModifier;

        EventManager.Instance.QueueEvent(evnt);
    }
}
