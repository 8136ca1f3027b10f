/*
 * Unlocked is the flag IsUnlockedSEQSet checks before a region opens its sets.
 */
namespace Common
{
    public struct RegionInfo
    {
        public bool Unlocked;
        public bool AchieveCondition1;
        public bool AchieveCondition2;
        public bool AchieveCondition3;
    }
}
