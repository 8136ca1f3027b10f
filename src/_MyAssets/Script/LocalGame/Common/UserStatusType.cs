/*
 * Stat kinds grouped by prefix: commission, viewer count, AP, like income, and vehicle attack,
 * defence, health and skill. None is 0 and every later value counts up from it in order, so
 * inserting a value shifts all that follow.
 */
namespace Common
{
    public enum UserStatusType
    {
        None = 0,
        Commission_Decrement,
        Viewer_Initial_Count,
        Viewer_Max_Count,
        Viewer_Initial_Increment,
        Viewer_Base_Increment,
        AP_Positive_Increment,
        AP_LevelUp_Reward_Increment,
        AP_Condition_Increment,
        Like_Income_Base_Increment,
        Like_Result_Bonus,
        Vehicle_Attack_Damage_Increment,
        Vehicle_Hit_Damage_Decrement,
        Vehicle_HP_Max_Increment,
        Vehicle_HP_Regeneration,
        Vehicle_Skill_Max_Count,
        Vehicle_Skill_Duration_Increment,
        Vehicle_Skill_Regeneration
    }
}
