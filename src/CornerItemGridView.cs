/*
 * Keeps one game object per grid corner, matching the item ids held by a corner item model.
 * RefreshViews compares each corner's current id with the view it holds. It destroys stale views
 * and creates new ones through the model's item checker.
 */
using System.Collections.Generic;
using UnityEngine;

public class CornerItemView
{
    public GameObject itemView;
    public int id;

    public CornerItemView(int id, GameObject obj)
    { 
        this.id = id;
        itemView = obj;
    }
}

public class CornerItemGrid
{
    Dictionary<GridPosition, CornerItemView> _cornerItemViews;

    Transform _holder;

    CornerItemGridModel _model;

    public CornerItemGrid(Transform itemHolder, CornerItemGridModel model)
    {
        _cornerItemViews = new Dictionary<GridPosition, CornerItemView>();
        _model = model;
        _holder = itemHolder;
    }

    public GameObject GetCornerView(GridPosition pos)
    {
        CornerItemView cornerview;
        if (_cornerItemViews.TryGetValue(pos, out cornerview))
        {
            return cornerview.itemView;
        }
        return null;
    }

    public void RefreshViews(GridRange gridRange)
    {
        // Spans grow by one, so the scan covers one extra row and column of corners beyond the
        // given range.
        var range = new GridRange(gridRange.minRow,
                                  gridRange.minCol,
                                  gridRange.rowSpan + 1,
                                  gridRange.colSpan + 1);
        int minRow = range.minRow;
        int maxRow = range.maxRow;
        int minCol = range.minCol;
        int maxCol = range.maxCol;
   

        var pos3 = new Vector3();
        for (int row = minRow; row <= maxRow; row++)
        {
            for (int col = minCol; col <= maxCol; col++)
            {
                int itemID = _model.GetItemID(new GridPosition(row, col));

                GridPosition p = new GridPosition(row, col);
                CornerItemView view;
                if (_cornerItemViews.TryGetValue(p, out view))
                {
                    // An unchanged id keeps its existing object.
                    if (view.id == itemID)
                        continue;

                    GameObject obj = _cornerItemViews[p].itemView;
                    GameObject.Destroy(obj);
                    _cornerItemViews.Remove(p);
                }
                // Id 0 means no item, so the position is left empty after any old view is
                // destroyed.
                if (itemID == 0)
                    continue;

                GameObject itemObj = _model.itemChecker.CreateCornerItem(itemID);
                // Corners sit half a cell below and left of cell (row, col): corner (2,3) lands at
                // local (2.5, 1.5).
                pos3.x = col - 0.5f;
                pos3.y = row - 0.5f;
                // False keeps the local values instead of preserving world position.
                itemObj.transform.SetParent(_holder, false);
                itemObj.transform.localPosition = pos3;
                itemObj.SetActive(true);

                CornerItemView cornerview = new CornerItemView(itemID, itemObj);
                _cornerItemViews.Add(p, cornerview);
            }
        }
    }

}
