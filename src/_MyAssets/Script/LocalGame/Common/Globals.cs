/*
 * Shared constants: caps on platform rewards and delivery vehicles, and a square tile 100 by 100.
 */
namespace Common
{
    public static class Globals
    {
        public const int MaxPlatformRewardCount = 6;
        public const int MaxDeliveryVehicleCount = 3;
        public const float TileWidth = 100f;
        public const float TileHeight = 100f;
    }
}
