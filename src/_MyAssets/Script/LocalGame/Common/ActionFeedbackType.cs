/*
 * Kinds of action feedback, from near misses and damage taken to destruction and eliminations.
 * None is zero, the default.
 */
namespace Common
{
    public enum ActionFeedbackType
    {
        None,
        NearMiss,
        Damage_Flame,
        Damage_Explosion,
        Damage_Poision,
        Damage_Crash,
        Pass_Trap,
        Jump_Distance,
        Destruction_Bomb,
        Destruction_Tree,
        Destruction_Env,
        Destruction_Fence,
        Eliminate_Police,
        Attack_Citizen,
        Eliminate_Hostile_Citizen
    }
}
