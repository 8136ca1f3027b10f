/*
 * HCMissile and HCStrayBullet cast projectile data's target_type to this.
 */
namespace Common
{
    public enum ETargetType
    {
        All = 0,
        Citizen = 1,
        Player = 2
    }
}
