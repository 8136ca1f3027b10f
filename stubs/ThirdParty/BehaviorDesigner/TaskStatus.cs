// Stand-in for Behavior Designer's TaskStatus: what a task's OnUpdate reports.
namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus
    {
        Inactive,
        Failure,
        Success,
        Running
    }
}
