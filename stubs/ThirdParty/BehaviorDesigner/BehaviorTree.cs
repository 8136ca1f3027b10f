// Stand-in for Behavior Designer's BehaviorTree component: holds its tasks and, once EnableBehavior is called, runs them each Update as one sequence.
using System;
using System.Collections.Generic;
using System.Reflection;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public class BehaviorTree : MonoBehaviour
    {
        [SerializeField] private List<Task> _tasks = new List<Task>();
        [NonSerialized] private Dictionary<string, SharedVariable> _variables;
        [NonSerialized] private bool _running;
        [NonSerialized] private int _current;
        [NonSerialized] private bool _currentStarted;

        public void AddTask(Task task)
        {
            _tasks.Add(task);
            if (_variables != null)
            {
                Awaken(task);
            }
        }

        private void Awaken(Task task)
        {
            task.Owner = this;
            foreach (FieldInfo field in task.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                SharedVariable variable = field.GetValue(task) as SharedVariable;
                if (variable == null || string.IsNullOrEmpty(variable.Name))
                {
                    continue;
                }
                SharedVariable bound;
                if (_variables.TryGetValue(variable.Name, out bound))
                {
                    field.SetValue(task, bound);
                }
                else
                {
                    _variables.Add(variable.Name, variable);
                }
            }
            task.OnAwake();
        }

        public void EnableBehavior()
        {
            if (_running)
            {
                return;
            }
            if (_variables == null)
            {
                _variables = new Dictionary<string, SharedVariable>();
                for (int i = 0; i < _tasks.Count; ++i)
                {
                    Awaken(_tasks[i]);
                }
            }
            _running = true;
            _current = 0;
            _currentStarted = false;
        }

        public void DisableBehavior()
        {
            if (!_running)
            {
                return;
            }
            if (_currentStarted)
            {
                _tasks[_current].OnEnd();
                _currentStarted = false;
            }
            _running = false;
        }

        /// <summary>
        /// Tasks are ticked from this component's own Update as one flat sequence, whereas Behavior
        /// Designer ticks its trees from a BehaviorManager.
        /// </summary>
        private void Update()
        {
            // A failing task or the end of the sequence ends this tick; the sequence restarts at the next one.
            while (_running && _tasks.Count > 0)
            {
                Task task = _tasks[_current];
                if (!_currentStarted)
                {
                    _currentStarted = true;
                    task.OnStart();
                }
                TaskStatus status = task.OnUpdate();
                if (status == TaskStatus.Running)
                {
                    return;
                }
                task.OnEnd();
                _currentStarted = false;
                _current = status == TaskStatus.Success ? _current + 1 : _tasks.Count;
                if (_current >= _tasks.Count)
                {
                    // This stub always starts over from the first task, while Behavior Designer
                    // stops a finished tree unless restartWhenComplete is set.
                    _current = 0;
                    return;
                }
            }
        }
    }
}
