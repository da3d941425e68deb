/*
 * A button element jumps in two 1/7 s steps: first up by 0.15 × jumpHeightScale while scaling by
 * 1.1, then back down while scaling to 0.61. It ignores further jumps until the action chain
 * clears the flag. Each jump also plays the "move" animation on the skeleton lines joining it to
 * neighbouring buttons, skipping the side opposite the jump direction.
 */
using System.Collections.Generic;
using QuabeRex.Actions;
using Spine.Unity;
using UnityEngine;

public class ElementButton : Element
{
    public override void ShowJump(bool toLeft, float jumpHeightScale)
    {
        // _isJumping is set here and cleared only by the final MTCallFunc, so overlapping jumps
        // cannot stack moves or scales.
        if (_isJumping) return;

        _isJumping = true;
        var scale_b = 0.61f;
        this.RunActions(
            new MTSpawn (
                new MTMoveBy(1f / 7, Vector3.up * 0.15f * jumpHeightScale),
                new MTScaleBy(1f / 7, 1.1f)
            ),
            new MTSpawn (
                new MTMoveBy(1f / 7, Vector3.down * 0.15f * jumpHeightScale),
                new MTScaleTo(1f / 7, scale_b)
            ),
            new MTCallFunc(() => 
                {
                    _isJumping = false;
                }
            )
        );

        ShakeButtonLines(toLeft);
    }

    private void ShakeButtonLines(bool toLeft)
    {
        GridModel gridModel = LevelController.Current.level.currentGrid;
        Vector2[] dirs = Engine.SIDE_DIRECTIONS;
        for (int i = 0; i < dirs.Length; ++i)
        {
            Vector2 dir = dirs[i];
            // When jumping left, the right-hand neighbour is skipped; otherwise the left-hand one
            // is. Any other direction in SIDE_DIRECTIONS is always checked.
            if (   toLeft  && dir == Vector2.right 
                || !toLeft && dir == Vector2.left) continue;

            // The direction's y offsets the row and its x offsets the column.
            GridPosition pos = new GridPosition(element.row + (int)dirs[i].y, element.col + (int)dirs[i].x);
            CellModel cell = gridModel.GetActiveCellAt(pos.row, pos.col);
            if (cell == null || !cell.HasElement() || cell.element.type != ElementType.Button) continue;

            KeyValuePair<GridPosition, GridPosition> posPair;
            string ani;
            // The line keys are ordered pairs. For directions whose components sum below zero,
            // such as (-1,0), the neighbour goes first and "move_l" plays; otherwise this button
            // goes first and "move_r" plays.
            if (dir.x + dir.y < 0)
            {
                ani = "move_l";
                posPair = new KeyValuePair<GridPosition, GridPosition>(cell.pos, element.position);
            }
            else
            {
                ani = "move_r";
                posPair = new KeyValuePair<GridPosition, GridPosition>(element.position, cell.pos);
            }
            
            SkeletonAnimation buttonLine;
            // A neighbour pair with no stored line is silently ignored.
            if (LevelController.Current.currGridView.buttonLines.TryGetValue(posPair, out buttonLine))
            {
                buttonLine.AnimationState.SetAnimation(0, ani, false);
            }
        }
    }
}
