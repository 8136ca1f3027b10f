/*
 * Checkpoints for user actions: registering a user name, and each lobby or in-game tutorial step.
 */
namespace Common
{
    public enum UserBehaviourCheckType
    {
        None,
        RegisterUserName,
        Tutorial_Lobby_Ready,
        Tutorial_Lobby_MovingMart,
        Tutorial_Lobby_DailyMission,
        Tutorial_Ingame_Steering,
        Tutorial_Ingame_Skill,
        Tutorial_Ingame_UI
    }
}
