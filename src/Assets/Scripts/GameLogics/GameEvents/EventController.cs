/*
 * Dispatches events synchronously within a single object, keyed by each event's exact runtime
 * type. Listeners are kept as one combined delegate per type, and Raise calls them immediately on
 * the caller's stack.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 한 오브젝트 안의 이벤트. Raise 는 그 타입의 리스너에게 즉시 전달한다.
/// </summary>
public class EventController : MonoBehaviour
{
    private readonly Dictionary<Type, Delegate> _listeners = new Dictionary<Type, Delegate>();

    public void AddListener<T>(EventManager.EventDelegate<T> del) where T : GameEvent
    {
        Delegate current;
        _listeners.TryGetValue(typeof(T), out current);
        // Removing before combining means adding the same delegate twice leaves a single
        // registration.
        _listeners[typeof(T)] = Delegate.Combine(Delegate.Remove(current, del), del);
    }

    public void RemoveListener<T>(EventManager.EventDelegate<T> del) where T : GameEvent
    {
        Delegate current;
        if (_listeners.TryGetValue(typeof(T), out current))
        {
            _listeners[typeof(T)] = Delegate.Remove(current, del);
        }
    }

    public T GetEvent<T>() where T : GameEvent, new()
    {
        // Makes a new instance on every call, with no pooling.
        return new T();
    }

    public void Raise(GameEvent e)
    {
        Delegate del;
        if (e != null && _listeners.TryGetValue(e.GetType(), out del) && del != null)
        {
            // Listeners match the exact event type, so a derived event never reaches listeners of
            // its base type. The null check covers a type whose last listener was removed.
            del.DynamicInvoke(e);
        }
    }
}
