/*
 * Rearranges jelly elements on a grid by random swaps and can animate their views back into place.
 * Shuffle stores the grid and works out a bounding area. ShuffleMove reads both, so it relies on
 * an earlier Shuffle call. Each swap updates the element models and their cells together.
 */
using System.Collections.Generic;
using UnityEngine;
using QuabeRex;
using QuabeRex.Actions;

public class InspectBeforeGame : Singleton<InspectBeforeGame>
{
    private GridModel gridModel = null;
    /// <summary>
    /// Counts Shuffle calls. The eleventh call resets the count to zero and returns without
    /// shuffling.
    /// </summary>
    private int shuffleCount = 0;
    private Rect shuffleRect = new Rect();

    public InspectBeforeGame() { }

    public void Shuffle(GridModel grid)
    {
        gridModel = grid;
        shuffleCount++;
        if (shuffleCount > 10)
        {
            shuffleCount = 0;
            return;
        }
        shuffleRect = new Rect(0, 0, 0, 0);
        List<CellModel> shuffleList = new List<CellModel>();
        for (int row = grid.activeRange.minRow; row <= grid.activeRange.maxRow; row++)
        {
            for (int col = grid.activeRange.minCol; col <= grid.activeRange.maxCol; col++)
            {
                CellModel cell = grid.GetCellAt(row, col);
                // Only swappable cells that hold a swappable Jelly element take part.
                if (cell != null && cell.swapable && cell.element.type == ElementType.Jelly && cell.element.isSwappable)
                {
                    shuffleList.Add(cell);
                    shuffleRect.x = Mathf.Min(shuffleRect.x, row);
                    shuffleRect.y = Mathf.Min(shuffleRect.y, col);
                    shuffleRect.width = Mathf.Max(shuffleRect.x, row);
                    shuffleRect.height = Mathf.Max(shuffleRect.y, col);
                }
            }
        }
        if (shuffleList.Count > 0)
        {
            // Each position swaps with a randomly chosen one, and the swap is skipped when it
            // picks itself. The same cell can be moved more than once.
            for (int i = 0; i < shuffleList.Count; i++)
            {
                int ii = MTRandom.Next(shuffleList.Count);
                if (i == ii) continue;
                CellModel cm1 = shuffleList[i];
                CellModel cm2 = shuffleList[ii];
                SwapElement(cm1, cm2);
            }
        }
    }

    public void ShuffleMove(List<CellModel> shuffleList)
    {
        int centerX = (int)(shuffleRect.x + shuffleRect.width / 2);
        int centerY = (int)(shuffleRect.y + shuffleRect.height / 2);
        for (int i = 0; i < shuffleList.Count; i++)
        {
             CellModel cm = shuffleList[i];
            Grid gridView = LevelController.Current.GetGridViewById(gridModel.id);
            Element cell = gridView.GetElement(cm.element);
             if (cell != null)
             {
                // Each view first gathers at the area's centre in 0.3 s, then travels for 1 s to
                // its own cell. View x is the column and y is the row, matching the cell target.
                MTFiniteTimeAction moveToPoint = new MTMoveTo(0.3f, new Vector3(centerY, centerX), false);
                MTFiniteTimeAction moveToCell = new MTMoveTo(1f, new Vector3(cm.col, cm.row), false);
                MTFiniteTimeAction moveSequence = new MTSequence(moveToPoint, moveToCell);
                cell.RunAction(moveSequence);
             }
        }
    }


    public void SwapElement(CellModel cell1, CellModel cell2)
    {
        // Swaps the elements' coordinates first, then places each element in the other cell. With
        // ele1 at (2,3) and ele2 at (4,5), ele1 ends up in cell2 at (4,5).
        ElementModel ele1 = cell1.element;
        ElementModel ele2 = cell2.element;
        int row1 = ele1.row;
        int col1 = ele1.col;
        int row2 = ele2.row;
        int col2 = ele2.col;
        ele1.SetPosition(row2, col2);
        ele2.SetPosition(row1, col1);
        cell1.ReplaceElement(ele2);
        cell2.ReplaceElement(ele1);
    }
}
