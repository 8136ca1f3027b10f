/*
 * Causes of a health change: values 0 to 7 carry the Damage prefix and 8 to 10 the Heal prefix.
 */
namespace Common
{
    public enum HealthType
    {
        Damage_Collision = 0,
        Damage_Crash = 1,
        Damage_Bullet = 2,
        Damage_Heavy_Bullet = 3,
        Damage_Car_Weapon = 4,
        Damage_Explosion = 5,
        Damage_Flame = 6,
        Damage_Poison = 7,
        Heal_Regeneration = 8,
        Heal_MapItem = 9,
        Heal_Skill = 10
    }
}
