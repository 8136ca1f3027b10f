/*
 * Identifies each in-game GUI element, from the top bar to the floating chat.
 */
namespace Common
{
    public enum InGameGUIType
    {
        TopBar,
        ViewerCount,
        HealthBar,
        SkillButton,
        StartMessage,
        Subtitle,
        CrimeMeter,
        ActionFeedback,
        DailyMission,
        FloatingChat
    }
}
