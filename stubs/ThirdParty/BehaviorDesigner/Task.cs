// Stand-in for Behavior Designer's Task: the base of the project's tasks, run by the BehaviorTree stand-in that owns it.
// Serializable and not abstract, so that Instantiate copies a tree's task list along with it.
using System;
using System.Collections;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    [Serializable]
    public class Task
    {
        public BehaviorTree Owner { get; internal set; }

        protected GameObject gameObject
        {
            get { return Owner.gameObject; }
        }

        protected Transform transform
        {
            get { return Owner.transform; }
        }

        public virtual void OnAwake()
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }

        public virtual void OnEnd()
        {
        }

        protected T GetComponent<T>() where T : Component
        {
            return Owner.GetComponent<T>();
        }

        protected Coroutine StartCoroutine(IEnumerator routine)
        {
            return Owner.StartCoroutine(routine);
        }
    }
}
