// Stand-in for the platform's achievement service (Game Center / Google Play Games): keeps the progress reported per achievement.
using System.Collections.Generic;

namespace Achievements
{
    public static class AchievementService
    {
        private static readonly Dictionary<string, double> _progress = new Dictionary<string, double>();

        public static void ReportProgress(string achievementId, double percent)
        {
            _progress[achievementId] = percent;
        }

        public static double GetProgress(string achievementId)
        {
            double percent;
            return _progress.TryGetValue(achievementId, out percent) ? percent : 0.0;
        }
    }
}
