/*
 * Payload classes for events internal to one object: pool use and pool return, animation event
 * names, death, explosions with target type, position, damage, radius and force, vehicle speed
 * modifiers, health updates and disappear requests. Several carry no fields and act only as
 * signals.
 */
using UnityEngine;

public class EvntInternalOnUsed : GameEvent
{
}

public class EvntInternalOnReturnToObjectPool : GameEvent
{
}

public class EvntInternalAnimationEvent : GameEvent
{
    public string EventName;
}

public class EvntInternalDead : GameEvent
{
}

public class EvntInternalExplosion : GameEvent
{
    public Common.ETargetType TargetType;

    public Vector3 Position = new Vector3();

    public int Damage = 0;

    public float Radius = 0f;

    public float ExplosionForce = 0f;

    public float ExplosionUpwardModifier = 0f;
}

public class EvntInternalModifyVehicleSpeed : GameEvent
{
    public Common.VehicleModInfo Info;
}

public class EvntInternalUpdateHealth : GameEvent
{
    public int Health;
    public int MaxHealth;
    public int Variation;
}

public class EvntInternalReqDisappear : GameEvent
{
}
