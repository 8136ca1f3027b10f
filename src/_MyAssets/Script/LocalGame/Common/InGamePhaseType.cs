/*
 * Phases within one game, from ready through game over. None is the default.
 */
namespace Common
{
    public enum InGamePhaseType
    {
        None,
        Ready,
        InProgress,
        GameOver
    }
}
