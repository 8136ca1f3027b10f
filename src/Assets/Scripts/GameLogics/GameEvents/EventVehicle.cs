/*
 * Payload classes for vehicle events: crashes with the hitting vehicle, target, speed, mass and
 * relative velocity, reversing start and end, drift duration, near-miss location and trap pass
 * results.
 */
using UnityEngine;

public class EvntVehicleCrash : GameEvent
{
    public GameObject Vehicle = null;
    public GameObject Target = null;    
    public float Speed = 0f;
    public float Mass = 0f;
    public Vector3 RelativeVelocity = new Vector3();
}

public class EvntVehicleReversing : GameEvent
{
    public enum PhaseType
    {
        Start = 0,
        End
    }

    public PhaseType Phase = PhaseType.Start;
}

public class EvntVWDrift : GameEvent
{
    // 몇 초간 드리프트 하고 있는가?
    public float Duration = 0f;
}

public class EvntVehicleNearMiss : GameEvent
{
    // near miss가 발생한 위치
    public Vector3 Location = Vector3.zero;
}

public class EvntPlayerPassTrap : GameEvent
{
    public bool Succeed = false;
    public string TrapName = null;

}
