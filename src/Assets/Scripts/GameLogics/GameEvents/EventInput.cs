/*
 * Input events: a steering phase with its steer ratio, and a field-less basic-weapon press.
 */
using UnityEngine;

public class EvntInputSteering : GameEvent
{
    public enum PhaseType
    {
        None = -1,
        Start = 0,
        InProgress,
        End,
    }

    public PhaseType Phase = PhaseType.None;

    public float SteerRatio;
}

public class EvntInputBasciWeapon : GameEvent
{
}
