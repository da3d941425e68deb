/*
 * Tracks mice that have left their cells and keeps moving or collecting them. MouseTouched
 * registers a mouse and hides any other entry for the same collection. Update gives each mouse
 * without a destination a random neighbouring target and starts its move command, or collects the
 * mouse when no cell fits. Collecting stops tracking the mouse, counts it toward the level targets
 * and removes its collection from the grid.
 */
using System.Collections.Generic;
using UnityEngine;

public class MiceHelper
{
    private List<MouseModel> wildMice;

    public MiceHelper()
    {
        wildMice = new List<MouseModel>();
    }

    // 刷新
    public void Update()
    {
        CheckIdleMouse();
    }

    // 清除野鼠
    public void ClearWildMouse()
    {
        wildMice.Clear();
    }

    // 被点击后
    public void MouseTouched(MouseModel model, bool collect = false)
    {
        // 生成中的不能操作
        if (model.fromCell.MouseState != MouseState.Empty) return;
        // With collect set, the mouse is counted and removed at once, without being tracked.
        if (collect)
        {
            CollectMouse(model);
            return;
        }
        // 将相同的老鼠隐藏
        for (int i = 0; i < wildMice.Count; ++i)
        {
            MouseModel m = wildMice[i];
            if (m.collectionModel == model.collectionModel)
            {
                // A mouse that is already tracked with the same start and destination is not added
                // again.
                if (m.toCell == model.toCell && m.fromCell == model.fromCell)
                    return;
                else
                {
                    // Any other entry for the same collection is marked invalid, and its view is
                    // moved to that entry's destination and hidden.
                    m.isValid = false;
                    Collection collect2 = LevelController.Current.currGridView.GetCollection(m.collectionModel);
                    if (collect2 != null) // 将老鼠放回
                    {
                        if (m.toCell != null)
                            collect2.transform.localPosition = new Vector3(m.toCell.col, m.toCell.row, 0);
                        collect2.gameObject.SetActive(false);
                    }
                }
            }
        }
        wildMice.Add(model);
    }

    // 野鼠过期，将其移除
    public void RemoveWildMouse(MouseModel model)
    {
        for (int i = wildMice.Count - 1; i > -1; i--)
        {
            if (wildMice[i] == model)
            {
                wildMice.RemoveAt(i);
                break;
            }
        }
    }

    // 检查空闲的老鼠
    private void CheckIdleMouse()
    {
        // Walks backwards because CollectMouse removes entries from the list during the loop.
        for (int i = wildMice.Count - 1; i > -1; i--)
        {
            MouseModel mouse = wildMice[i];
            if (mouse.toCell == null) // 没有目标点
            {
                CellModel target = TryFindMouseTarget(mouse.fromCell);
                if (target != null)
                {
                    mouse.toCell = target;
                    Engine.Instance.StartMouseMoveCmd(mouse);
                }
                else
                {
                    // 未查找到合适位置，将鼠鼠收集起来
                    CollectMouse(mouse);
                }
            }
        }
    }
    // 随机返回一个格子
    private CellModel TryFindMouseTarget(CellModel fromCell)
    {
        Vector2[] directions = Engine.SIDE_DIRECTIONS;
        // Starts from a random direction and tries each direction in turn, wrapping around. With
        // four directions and a start of 2, the order is 2, 3, 0, 1.
        int dIndex = UnityEngine.Random.Range(0, directions.Length);
        GridModel g = LevelController.Current.level.currentGrid;
        int row = fromCell.row;
        int col = fromCell.col;
        CellModel target;
        for (int i = 0; i < directions.Length; ++i)
        {
            // A direction's x offsets the column and its y the row. A neighbour is used only if it
            // can hide a new mouse and no border blocks the step.
            target = g.GetCellAt(row + (int)directions[dIndex].y, col + (int)directions[dIndex].x);
            if (target != null && target.CanHideNewMice() && !g.IsBorderBlock(fromCell, target))
            {
                return target;
            }
            if (++dIndex >= directions.Length) dIndex = 0;
        }
        // With no usable neighbour the mouse may stay where it is. Returning null makes the caller
        // collect it.
        if (fromCell.CanHideMice()) return fromCell;
        return null;
    }

    private void CollectMouse(MouseModel mouse)
    {
        RemoveWildMouse(mouse);
        LevelController.Current.level.TryAddElimItemToTargets(ItemType.Collection, (int)CollectionType.Mice);
        LevelController.Current.PlayCollectionAnim(mouse.collectionModel);
        LevelController.Current.level.currentGrid.collections.Remove(mouse.collectionModel);
        mouse.fromCell.collectionModel = null;
    }
}
