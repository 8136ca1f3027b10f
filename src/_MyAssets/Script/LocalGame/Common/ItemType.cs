/*
 * Kinds of item: the two currencies, viewers, health, explosion and ammo.
 */
namespace Common
{
    public enum ItemType
    {
        Like,
        Star,
        Viewer,
        Health,
        Explosion,
        Ammo
    }
}
