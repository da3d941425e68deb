/*
 * Plays an obstacle's collect animation toward the given target index and refreshes its HP view.
 * It finishes on the first Update after Start, without waiting for the animation. The view is
 * looked up once, when the command is built.
 */
using UnityEngine;

public class BreakObstacleCmd : BaseCommand
{
    private Obstacle _view;
    private ObstacleModel _obstacle;
    private int _targetIndex;

    public BreakObstacleCmd(ObstacleModel obstacle, int targetIndex)
    {
        _targetIndex = targetIndex;
        _obstacle = obstacle;
        _view = LevelController.Current.currGridView.GetObstacle(_obstacle);
    }

    public override void Start()
    {
        base.Start();
        _view.ShowCollectAnim(_targetIndex);
        _view.OnHPChange();
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        Done();
    }

    protected override void Done()
    {
        base.Done();
    }

    public override string ToString()
    {
        return "BreakObstacleCmd";
    }
}
