// Stand-in for Behavior Designer's Action task base.
namespace BehaviorDesigner.Runtime.Tasks
{
    public abstract class Action : Task
    {
    }
}
