using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a character's queued behaviours one after another: the first is executed, and when it
/// is done the next one starts. Clear interrupts the running one and drops the queue.
/// </summary>
public class BehaviourManager : MonoBehaviour
{
    private readonly Queue<IBehaviour> _queue = new Queue<IBehaviour>();
    private IBehaviour _current;

    public void Add(IBehaviour behaviour)
    {
        _queue.Enqueue(behaviour);
    }

    public void Clear()
    {
        if (_current != null)
        {
            _current.Interrupt();
            _current = null;
        }
        _queue.Clear();
    }

    /// <summary>True when nothing runs and nothing waits.</summary>
    public bool IsEmpty()
    {
        return _current == null && _queue.Count == 0;
    }

    private void Update()
    {
        if (_current != null && _current.IsDone())
        {
            _current = null;
        }
        if (_current == null && _queue.Count > 0)
        {
            _current = _queue.Dequeue();
            _current.Execute();
        }
    }
}
