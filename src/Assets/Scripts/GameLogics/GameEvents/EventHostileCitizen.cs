/*
 * Payload classes for hostile-citizen events: an attack carrying damage and an optional force with
 * its application point, a disappearance keyed by identifier, and a sniper aim report that moves
 * through start, in-progress and cancel phases with an aim location and duration.
 */
using UnityEngine;

public class EvntHCAttackDamage : GameEvent
{
    public GameObject HostileCitizen;
    public int Damage = 0;
    public bool UseForce = false;
    public Vector3 Force = Vector3.zero;
    public Vector3 ForcePosition = Vector3.zero;
}

public class EvntHostileCitizenDisappear : GameEvent
{
    public int Identifier;
}

public class EvntHCSniperAimInformation : GameEvent
{
    public enum PhaseType
    {
        Start = 0,
        InProgress = 1,
        Cancel = 2
    }

    public PhaseType Phase = PhaseType.Start;
    public GameObject Owner = null;
    public Vector3 AimingLocation = Vector3.zero;
    public float Duration;
}
