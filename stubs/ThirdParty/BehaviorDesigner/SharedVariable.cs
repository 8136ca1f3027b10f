// Stand-in for Behavior Designer's SharedVariable: a value that the tasks of one tree share; a tree binds its tasks' variables of the same Name to one instance.
namespace BehaviorDesigner.Runtime
{
    public abstract class SharedVariable
    {
        public string Name { get; set; }
    }
}
