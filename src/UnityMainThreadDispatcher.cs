using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs on the main thread, in order, the actions that other threads (the central's socket
/// callbacks) hand it.
/// </summary>
public class UnityMainThreadDispatcher : MonoBehaviour
{
    private static UnityMainThreadDispatcher _Instance;

    private readonly Queue<Action> _Actions = new Queue<Action>();

    public static UnityMainThreadDispatcher Instance()
    {
        return _Instance;
    }

    void Awake()
    {
        _Instance = this;
    }

    public void Enqueue(Action action)
    {
        lock (_Actions)
        {
            _Actions.Enqueue(action);
        }
    }

    void Update()
    {
        while (true)
        {
            Action action;
            lock (_Actions)
            {
                if (_Actions.Count == 0)
                {
                    return;
                }
                action = _Actions.Dequeue();
            }
            action();
        }
    }
}
