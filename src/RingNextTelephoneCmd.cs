/*
 * Passes the ring to the next telephone: the current one rings off, the grid advances to its next
 * telephone, and that one begins ringing. The command then waits 0.7 seconds before finishing.
 */
using UnityEngine;

public class RingNextTelephoneCmd : BaseCommand
{
    float _waitTime;

    GridModel _gridModel;
    Grid _grid;

    public RingNextTelephoneCmd()
    {
        _grid = LevelController.Current.currGridView;
        _gridModel = LevelController.Current.currGridView.model;
    }

    public override void Start()
    {
        base.Start();

        _waitTime = 0.7f;
        Element element = null;
        if (_gridModel.telephoneCurrent != null)
        {
            element = _grid.GetElement((ElementModel)_gridModel.telephoneCurrent.Value);
            if (element != null)
            {
                (element as ElementTelephone).RingOff();
            }
        }
        _gridModel.NextTelephone();
        if (_gridModel.telephoneCurrent != null)
        {
            element = _grid.GetElement((ElementModel)_gridModel.telephoneCurrent.Value);
            (element as ElementTelephone).BeginRing();
        }
    }

    public override void Update(float deltaTime)
    {
        // The wait counts down with Time.deltaTime.
        _waitTime -= Time.deltaTime;
        if (_waitTime <= 0)
        {
            Done();
        }
    }

}
