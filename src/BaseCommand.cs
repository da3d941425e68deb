using System;

/// <summary>
/// Base of the board's commands (*Cmd): the Commander starts a command, updates it once a frame
/// until it is done, then drops it. Done raises DoneEvent once.
/// </summary>
public class BaseCommand
{
    protected bool _isStarted;
    protected bool _isDone;

    public event Action<BaseCommand> DoneEvent;

    public bool isStarted
    {
        get { return _isStarted; }
    }

    public bool isDone
    {
        get { return _isDone; }
    }

    public virtual void Start()
    {
        _isStarted = true;
        _isDone = false;
    }

    public virtual void Update(float deltaTime)
    {
    }

    protected virtual void Done()
    {
        if (_isDone)
        {
            return;
        }
        _isDone = true;
        if (DoneEvent != null)
        {
            DoneEvent(this);
        }
    }

    public override string ToString()
    {
        return GetType().Name;
    }
}
