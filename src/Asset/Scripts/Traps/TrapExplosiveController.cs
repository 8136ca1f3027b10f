/*
 * Explosive trap that blows up on the first qualifying touch. OnUsed copies the generic slots of
 * the trap record into typed fields. OnTriggerEnter then queues a city-object destroy event and an
 * explosion event, spawns the effect, optionally slows the toucher, and hands itself back to the
 * object pool.
 */
using UnityEngine;

/// <summary>
/// 폭발 트랩을 위한 컨트롤러 스크립트
/// </summary>
public class TrapExplosiveController : TrapController 
{	
    /// <summary>
    /// These values are read from _trapData in OnUsed and hold defaults until the first use.
    /// </summary>
    private int     _kExplosionDamage;
    private float   _kExplosionRadius;
    private float   _kExplosionForce;
    private float   _kExplosionUpwardModifier;
    private string  _kExplosionEffectName;
    private string  _kExplosionSoundName;
    private bool    _kUseSpeedStuck;
    private int     _kSpeedStuckType;
    private float   _kSpeedStuckDuration;
    private float   _kSpeedStuckValue;

    // ------------------------------------------------------------------------------------------ //

    private void OnTriggerEnter(Collider other)
    {
        if (_transform == null) return;
        if (other.attachedRigidbody == null) return;
        
        GameObject target = other.attachedRigidbody.gameObject;
        // The layer comes from the touching collider's own object, while target is the object
        // owning its rigidbody; the two can differ for child colliders.
        int layer = other.gameObject.layer;

        if (layer == LayerMask.NameToLayer("Player") || layer == LayerMask.NameToLayer("Vehicle") || layer == LayerMask.NameToLayer("Weapon") || layer == LayerMask.NameToLayer("City Object"))
        {
            // The events and the effect take the trap's current position, and they are all issued
            // before the trap goes back to the pool.
            SendDestroyEvent(target);
            SendExplosionEvent();
            GameManager.Instance.CreateEffect(_transform.position, _kExplosionEffectName);
            if(_kUseSpeedStuck) SendSpeedModificationEvent(target);
            ObjectPoolManager.Instance.ReturnGameObject(gameObject);
        }
    }

    // ------------------------------------------------------------------------------------------ //
    
    public override void OnUsed(Transform parent)
    {
        base.OnUsed(parent);

        // Slot mapping: int_1 damage, float_1 to float_3 radius, force and upward modifier,
        // string_1 effect name, string_2 sound name, bool_1 whether to slow, int_2 slow type,
        // float_4 slow duration and float_5 slow amount.
        _kExplosionDamage       = _trapData.int_1;
        _kExplosionRadius       = _trapData.float_1;
        _kExplosionForce        = _trapData.float_2;
        _kExplosionUpwardModifier = _trapData.float_3;
        _kExplosionEffectName   = _trapData.string_1;
        _kExplosionSoundName    = _trapData.string_2;
        _kUseSpeedStuck         = _trapData.bool_1;
        _kSpeedStuckType        = _trapData.int_2;
        _kSpeedStuckDuration    = _trapData.float_4;
        _kSpeedStuckValue       = _trapData.float_5;
    }
    
    // ------------------------------------------------------------------------------------------ //
    
    private void SendDestroyEvent(GameObject killer)
    {
        if (_transform == null) return;

        EvntGameDestroyCityObject evt = EventManager.Instance.GetEvent<EvntGameDestroyCityObject>();
        if (evt == null) return;
        evt.Type = Common.CityObjectType.Common_Explosive_Prop;
        evt.Killer = killer;
        evt.Position = _transform.position;
        // The trap is reported as a generic explosive prop credited to the object that triggered
        // it, with a like reward of 1.
        evt.LikeReward = 1;
        EventManager.Instance.QueueEvent(evt);
    }

    // ------------------------------------------------------------------------------------------ //

    private void SendExplosionEvent()
    {
        EvntGameExplosion evt = EventManager.Instance.GetEvent<EvntGameExplosion>();
        if (evt != null)
        {
            evt.Owner = gameObject;
            // All target types are hit, using the stored radius, force and damage; the event
            // carries the sound name, while the visual effect is spawned separately.
            evt.TargetType = Common.ETargetType.All;
            evt.Position = _transform.position;
            evt.Damage = _kExplosionDamage;
            evt.Radius = _kExplosionRadius;
            evt.ExplosionForce = _kExplosionForce;
            evt.ExplosionUpwardModifier = _kExplosionUpwardModifier;
            evt.ExplosionSoundName = _kExplosionSoundName;
            EventManager.Instance.QueueEvent(evt);
        }
    }

    // ------------------------------------------------------------------------------------------ //

    private void SendSpeedModificationEvent(GameObject target)
    {
        if (target == null) return;

        // The slow is raised straight on the target's own EventController instead of being queued
        // through EventManager; targets without one are skipped.
        EventController ec = target.GetComponent<EventController>();
        if (ec == null) return;

        EvntInternalModifyVehicleSpeed evt = ec.GetEvent<EvntInternalModifyVehicleSpeed>();
        if (evt != null)
        {
            Common.VehicleModInfo info = new Common.VehicleModInfo();

            info.DisappearType = Common.VehicleModInfo.EDisappearType.Time;
            info.Duration = _kSpeedStuckDuration;
            info.SpeedValue = _kSpeedStuckValue;
            // A type of 1 makes the amount an absolute speed value and any other number makes it a
            // ratio; the change expires after the stored duration.
            info.SpeedType = (_kSpeedStuckType == 1) 
                           ? Common.VehicleModInfo.ModificationType.Value 
                           : Common.VehicleModInfo.ModificationType.Ratio;

            evt.Info = info;
            ec.Raise(evt);
        }
    }
}
