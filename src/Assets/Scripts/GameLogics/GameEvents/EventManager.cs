/*
 * Provides a scene-wide event bus whose events are delivered a frame later. Senders build an event
 * with GetEvent and QueueEvent it, and Update then drains the queue, invoking every listener
 * registered for each event's exact type. The singleton is found lazily through FindObjectOfType
 * and cleared when that instance is destroyed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 게임 전역 이벤트. QueueEvent 로 쌓인 이벤트는 다음 Update 에서 그 타입의 모든 리스너에게 전달된다.
/// </summary>
public class EventManager : MonoBehaviour
{
    public delegate void EventDelegate<T>(T e) where T : GameEvent;

    /// <summary>
    /// Cached after the first successful lookup, so later Instance calls skip the scene search.
    /// </summary>
    private static EventManager _instance;

    private readonly Dictionary<Type, Delegate> _listeners = new Dictionary<Type, Delegate>();
    private readonly Queue<GameEvent> _queue = new Queue<GameEvent>();

    public static EventManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // If no EventManager exists yet, this stays null and the next access searches
                // again.
                _instance = FindObjectOfType(typeof(EventManager)) as EventManager;
            }
            return _instance;
        }
    }

    public void AddListener<T>(EventDelegate<T> del) where T : GameEvent
    {
        Delegate current;
        _listeners.TryGetValue(typeof(T), out current);
        // Removing before combining keeps a listener from being registered twice.
        _listeners[typeof(T)] = Delegate.Combine(Delegate.Remove(current, del), del);
    }

    public void RemoveListener<T>(EventDelegate<T> del) where T : GameEvent
    {
        Delegate current;
        if (_listeners.TryGetValue(typeof(T), out current))
        {
            _listeners[typeof(T)] = Delegate.Remove(current, del);
        }
    }

    public T GetEvent<T>() where T : GameEvent, new()
    {
        return new T();
    }

    public void QueueEvent(GameEvent e)
    {
        _queue.Enqueue(e);
    }

    void Update()
    {
        // 전달 중에 쌓인 이벤트는 다음 프레임에 전달한다.
        int count = _queue.Count;
        // The count is taken first, so events queued by listeners during dispatch wait for the
        // next frame: with 3 queued, a listener that queues 1 more leaves 1 pending.
        for (int i = 0; i < count; ++i)
        {
            Raise(_queue.Dequeue());
        }
    }

    private void Raise(GameEvent e)
    {
        Delegate del;
        // Only listeners of the exact runtime type are invoked.
        if (_listeners.TryGetValue(e.GetType(), out del) && del != null)
        {
            del.DynamicInvoke(e);
        }
    }

    void OnDestroy()
    {
        // Only clears the cache when it points at this object, so destroying a second manager
        // leaves the active one in place.
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
