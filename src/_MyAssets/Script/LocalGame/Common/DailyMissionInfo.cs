/*
 * Per-mission state: category pair, level, progress count, reward type, viewer index, and
 * completion.
 */
namespace Common
{
    public struct DailyMissionInfo
    {
        public int Category;
        public int SubCategory;
        public int Level;
        public int CurrentCount;
        public int RewardType;
        public int ViewerIndex;
        public bool Complete;
    }
}
