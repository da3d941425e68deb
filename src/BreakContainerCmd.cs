/*
 * Breaks a container obstacle by refreshing its view's HP, and finishes only when the view raises
 * overCallBack. Done detaches the handler. Removing a new delegate for the same method works
 * because delegates compare by target and method.
 */
using UnityEngine;
public class BreakContainerCmd : BaseCommand
{
    private ObstacleContainer _view;
    private ObstacleModel _obstacle;

    public BreakContainerCmd(ObstacleModel obstacle)
    {
        _obstacle = obstacle;
        _view = LevelController.Current.currGridView.GetObstacle(_obstacle) as ObstacleContainer;
    }

    public override void Start()
    {
        base.Start();
        _view.overCallBack += new System.Action(Done);
        _view.OnHPChange();
    }


    protected override void Done()
    {
        _view.overCallBack -= new System.Action(Done);
        base.Done();
    }

    public override string ToString()
    {
        return "BreakContainerCmd";
    }
}
