// Stand-in for Unity's MonoBehaviour, coroutines and yield instructions (not the engine); the frame loop is EngineLoop.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// <summary>
    /// Unlike Unity's, this CustomYieldInstruction does not implement IEnumerator, so it can be
    /// yielded by a coroutine but cannot be iterated or passed to StartCoroutine itself.
    /// </summary>
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _until;

        public WaitForSecondsRealtime(float time) { _until = Time.realtimeSinceStartup + time; }

        public override bool keepWaiting { get { return Time.realtimeSinceStartup < _until; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }

        public override bool keepWaiting { get { return !_predicate(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly IEnumerator _routine;
        internal readonly string _methodName;
        internal readonly System.Collections.Generic.Stack<IEnumerator> _stack = new System.Collections.Generic.Stack<IEnumerator>();
        internal object _waitingOn;
        internal double _resumeTime;
        internal int _frame;
        internal int _fixedStep;
        internal bool _done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            _owner = owner;
            _routine = routine;
            _methodName = methodName;
            _stack.Push(routine);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool _awoken;
        [NonSerialized] internal bool _started;

        public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            object result = EngineLoop.CallByName(this, methodName, value);
            IEnumerator routine = result as IEnumerator;
            if (routine == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return EngineLoop.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine) { EngineLoop.StopCoroutines(this, c => c._routine == routine); }

        public void StopCoroutine(Coroutine routine) { EngineLoop.StopCoroutines(this, c => c == routine); }

        public void StopCoroutine(string methodName) { EngineLoop.StopCoroutines(this, c => c._methodName == methodName); }

        public void StopAllCoroutines() { EngineLoop.StopCoroutines(this, c => true); }
    }
}
