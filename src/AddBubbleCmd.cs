/*
 * Wraps a grid cell in a bubble obstacle, optionally after a nozzle pop animation. Start creates
 * the bubble model and a hidden view, and stops the cell from receiving while it waits. A delayed
 * callback then reveals the bubble, plays the encase animation and lets the cell receive again
 * before finishing. A cell that is null or cannot be bubbled finishes at once.
 */
using UnityEngine;
using QuabeRex.Utils;
using QuabeRex.Actions;
public class AddBubbleCmd : BaseCommand
{
    /// <summary>
    /// The nozzle the bubble comes from, which is optional. When it is null, or has no view, no pop
    /// animation plays and there is no delay.
    /// </summary>
    private OutBubbleNozzleModel _nozModel;

    private CellModel _cell;

    private Element _elementView;
    private Obstacle _obstacleView;
    public AddBubbleCmd(CellModel cell, OutBubbleNozzleModel model = null)
    {
        _nozModel = model;
        _cell = cell;
    }


    public override void Start()
    {
        base.Start();
        if (_cell != null && _cell.CanBubbled)
        {
            _cell.WaitToReceive(); // 隔离
            Grid gridView = LevelController.Current.currGridView;
            _cell.obstacle = new ObstacleModel(ObstacleType.Bubble, 1, 1, 1, ElementColor.None);
            _cell.obstacle.position = _cell.pos;
            _obstacleView = AssetUtility.CreateObstacle(_cell.obstacle, false);
            gridView.AddItem(_obstacleView);

            _elementView = gridView.GetElement(_cell.element);

            
            // 泡泡的NPC的弹射效果，先隐藏泡泡，再播动画，在显示
            float showDelay = 0f;
            OutBubbleNozzle noz = LevelController.Current.currGridView.GetOutBubbleNozzle(_nozModel);
            if (noz != null)
            {
                noz.ShowPopAnim();
                // This delay matches the nozzle's pop animation so the bubble appears after it.
                // Without a nozzle view the callback runs with zero delay.
                showDelay = 0.4f;
            }
            _obstacleView.anim.gameObject.setVisible(false);

            SoundManager.Instance.CreateBubble();
            MTActionManager.RunActions(
                new MTDelayTime(showDelay),
                new MTCallFunc(delegate
                {
                    AnimFinished();
                })
            );
                
        }
        else
        {
            Done();
        }
    }

    private void AnimFinished()
    {
        if (_obstacleView != null)
        {
            _obstacleView.anim.gameObject.setVisible(true);
            _obstacleView.ShowAnim("bubble_encase", false, 0f, true);
            // The element trapped in the cell plays the same encase animation as the bubble, when
            // the cell has one.
            if (_elementView != null)
                _elementView.ShowAnim("bubble_encase", false, 0f, true);
        }
        _cell.ForbidToReceive(); // 结束隔离
        Done();
    }

    public override string ToString()
    {
        return "AddBubbleCmd";
    }
}
