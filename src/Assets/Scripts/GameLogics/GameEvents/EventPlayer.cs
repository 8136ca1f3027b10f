/*
 * Payload classes for player events: basic weapon activation results and deactivation, defense
 * buffs, heals, ignored damage, jump phases, skill score rewards, skill ammo counts, coordinate
 * updates and health updates.
 */
using UnityEngine;

public class EvntPlayerActivateBasicWeapon : GameEvent
{
    /// <summary>
    /// When false, BasicWeaponButton plays its failure trigger and keeps accepting presses.
    /// </summary>
    public bool Success = false;

    public float Duration = 0.0f;

    public int RemainCount = 0;

    public float SpeedModifier = 0.0f;
}


public class EvntPlayerDeactivateBasicWeapon : GameEvent
{
}

//방어력 패시브
public class EvntPlayerDefenseBuff : GameEvent
{
    public Common.DefenceBuffInfo Info;
}

public class EvntPlayerHeal : GameEvent
{
    public int Amount = 0;
}

public class EvntPlayerIgnoreDamage : GameEvent
{
}

public class EvntPlayerJump : GameEvent
{
    public enum PhaseType
    {
        Start = 0,
        InProgress,
        Done
    }

    public PhaseType Phase = PhaseType.Start;

    /// <summary>    
    /// END 상태일때만 유효   
    /// </summary>
    public float Duration = 0f;

    /// <summary>
    /// END 상태일때만 유효   
    /// </summary>
    public float Distance = 0f;
}

public class EvntPlayerSkillScore : GameEvent
{
    public Vector3 Position = Vector3.zero;

    public Common.MoneyType MoneyType;

    public int Reward = 0;
}

public class EvntPlayerUpdateSkillCount : GameEvent
{
    public int AmmoCount = 0;
    public int Variation = 0;   
}

public class EvntPlayerUpdateCoord : GameEvent
{
    /// <summary>
    /// A fresh Coord is allocated per instance, so the field is not null by default;
    /// FenceGroupController compares it with its sector's coordinate.
    /// </summary>
    public Common.Coord Coord = new Common.Coord();
}

public class EvntPlayerUpdateHealth : GameEvent
{
    public Common.HealthType HealthType;
    public int Health = 0;
    public int Variation = 0;   //350 전부 소모시 - 350(음수), 350 보충시 350(양수)
    public int Max = 0;
}
