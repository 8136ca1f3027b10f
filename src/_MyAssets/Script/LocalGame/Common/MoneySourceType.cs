/*
 * Where earned money comes from. None, value zero, is the default.
 */
namespace Common
{
    public enum MoneySourceType
    {
        None,
        ActionProgress,
        MapItem,
        Viewer,
        Skill
    }
}
