// Stand-in for Behavior Designer's Conditional task base.
namespace BehaviorDesigner.Runtime.Tasks
{
    public abstract class Conditional : Task
    {
    }
}
