// Stand-in for Behavior Designer's SharedVariable<T>.
namespace BehaviorDesigner.Runtime
{
    public abstract class SharedVariable<T> : SharedVariable
    {
        public T Value { get; set; }
    }
}
