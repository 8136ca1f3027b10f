/*
 * A WorldObjectModel subclass that adds nothing and marks a trap.
 */
namespace Common.ObjectModel
{
    public class TrapModel : WorldObjectModel
    {
    }
}
