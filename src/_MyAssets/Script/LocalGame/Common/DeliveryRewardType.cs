/*
 * Kinds of delivery reward: vehicles, studio equipment, Star or Like.
 */
namespace Common
{
    public enum DeliveryRewardType
    {
        Vehicle,
        StudioEquipment,
        Star,
        Like
    }
}
