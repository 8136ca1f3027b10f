/*
 * Categories an action can fall under, numbered from zero in declared order.
 */
namespace Common
{
    public enum ActionCategory
    {
        Attention,
        Devastator,
        Criminal
    }
}
