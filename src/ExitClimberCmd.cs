/*
 * Sends a climber away from its cell. The balloon-away animation and sound start, and the cell's
 * element is cleared at once. After a 0.95 s action delay the view is destroyed and the command
 * finishes.
 */
using QuabeRex.Actions;
using QuabeRex.Utils;
using UnityEngine;

public class ExitClimberCmd : BaseCommand
{
    private CellModel _climberCell;
    private Grid _grid;
    
    public ExitClimberCmd(CellModel cell)
    {
        _climberCell = cell;
        _grid = LevelController.Current.currGridView;
    }

    public override void Start()
    {
        base.Start();
        float recvDelayTime = 0.5f;
        float waitTime = 0.95f;
        
        // The view is looked up before the cell is cleared, because the lookup goes through the
        // model.
        ElementModel model = _climberCell.element;
        Element view = _grid.GetElement(model);
        view.ShowAnim("Balloon_away");
        SoundManager.Instance.BalloonFlyAway();
        
        _climberCell.element = null;
        // This 0.5 s receive delay on the cell is shorter than the 0.95 s wait before the view is
        // destroyed.
        Engine.Instance.SetCellRecvDelayTime(_climberCell, recvDelayTime);
        view.gameObject.RunActions(new MTDelayTime(waitTime), new MTCallFunc(() =>
        {
            _grid.DestroyItem(view);
            Done();
        }));
    }

    protected override void Done()
    {
        base.Done();
    }
}
