/*
 * Top-level game phases, lobby or in game. None is the default.
 */
namespace Common
{
    public enum GamePhaseType
    {
        None,
        Lobby,
        InGame
    }
}
