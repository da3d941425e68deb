using System.Collections.Generic;

/// <summary>
/// Switches the state of every curtain view at start, then finishes once more than one second has
/// passed.
/// </summary>
public class CurtainSwitchCmd : BaseCommand
{
    private Dictionary<CurtainModel, CurtainView> _curtains;
    private float _passedTime;
    public CurtainSwitchCmd(Dictionary<CurtainModel, CurtainView> curtains)
    {
        _curtains = curtains;
    }
    public override void Start()
    {
        base.Start();
        foreach (var c in _curtains.Values)
        {
            c.SwitchState();
        }
        _passedTime = 0f;
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        // Once Done has run, the timer stops, so Done is not called again.
        if (this._isDone)
        {
            return;
        }
        this._passedTime += deltaTime;
        if (this._passedTime > 1f)
        {
            Done();
        }
    }
}
