/*
 * Lays out a plank's nine-slice border sprites over its rowSpan by colSpan cells, placing one
 * slice per cell at local position (col, row). The edge and center templates are hidden first. The
 * first cell of each kind then activates the template itself, and later cells of that kind get
 * clones, so a template's active flag marks it as used. Each corner reuses its single sprite.
 */
using UnityEngine;

public class PlankGridSlices : MonoBehaviour
{
    PlankModel _plankModel;
    [SerializeField]
    GameObject _leftTopSprite;
    [SerializeField]
    GameObject _rightTopSprite;
    [SerializeField]
    GameObject _middleTopSprite;
    [SerializeField]
    GameObject _LeftMiddleSprite;
    [SerializeField]
    GameObject _centerSprite;
    [SerializeField]
    GameObject _rightMiddleSprite;
    [SerializeField]
    GameObject _leftBottomSprite;
    [SerializeField]
    GameObject _middleBottomSprite;
    [SerializeField]
    GameObject _rightBottomSprite;
	
    public void InitView(PlankModel plankModel)
    {
        _plankModel = plankModel;

        //左上格子
        _leftTopSprite.transform.localPosition = new Vector3(-0.5f * (_plankModel.colSpan - 1), 0.5f * (_plankModel.rowSpan - 1));
        //右上格子
        _rightTopSprite.transform.localPosition = new Vector3(0.5f * (_plankModel.colSpan - 1), 0.5f * (_plankModel.rowSpan - 1));
        //左下格子
        _leftBottomSprite.transform.localPosition = new Vector3(-0.5f * (_plankModel.colSpan - 1), -0.5f * (_plankModel.rowSpan - 1));
        //右下格子
        _rightBottomSprite.transform.localPosition = new Vector3(0.5f * (_plankModel.colSpan - 1), -0.5f * (_plankModel.rowSpan - 1));

        // Hiding the templates lets their active flag show whether a template has already been
        // placed.
        _middleTopSprite.gameObject.SetActive(false);
        _middleBottomSprite.gameObject.SetActive(false);
        _LeftMiddleSprite.gameObject.SetActive(false);
        _rightMiddleSprite.gameObject.SetActive(false);
        // The center template is optional; without it, inner cells get no slice.
        if(_centerSprite != null)
        {
            _centerSprite.gameObject.SetActive(false);
        }

        for (int row = 0; row < _plankModel.rowSpan; row ++)
        {
            for (int col = 0; col < _plankModel.colSpan; col ++)
            {
                GameObject go = CreateNewSpriteSlice(row, col);
                if(go == null)
                {
                    continue;
                }
                // Clones come back with no parent, so each slice is attached here and reset to
                // unit scale.
                go.transform.parent = this.transform;
                go.transform.localScale = Vector3.one;
                // For each corner cell the loop reaches, this replaces the centered placement set
                // earlier; with colSpan 3 and rowSpan 2, the top right corner moves from (1, 0.5)
                // to (2, 1).
                go.transform.localPosition = new Vector3(col, row);
            }
        }
    }

    /// <summary>
    /// Corners are checked before edges, so with a single row the first cell takes the bottom left
    /// corner and the last cell takes the top right one.
    /// </summary>
    GameObject CreateNewSpriteSlice(int row, int col)
    {
        //左下角格子
        if (row == 0 && col == 0)
        {
            return _leftBottomSprite;
        }
        //右上角格子
        if (row == _plankModel.rowSpan - 1&& col == _plankModel.colSpan - 1)
        {
            return _rightTopSprite;
        }
        //右下角格子
        if (row == 0 && col == _plankModel.colSpan - 1)
        {
            return _rightBottomSprite;
        }
        //左上角格子
        if (col == 0 && row == _plankModel.rowSpan - 1)
        {
            return _leftTopSprite;
        }
        //底部
        if (row == 0)
        {
            // The first bottom-edge cell uses the template and each later one gets a clone; for
            // example, colSpan 4 places the template at column 1 and a clone at column 2.
            if(_middleBottomSprite.gameObject.activeSelf)
            {
                return GameObject.Instantiate(_middleBottomSprite);
            }
            _middleBottomSprite.gameObject.SetActive(true);
            return _middleBottomSprite;
        }
        //顶部
        if (row == _plankModel.rowSpan - 1)
        {
            if(_middleTopSprite.gameObject.activeSelf)
            {
                return GameObject.Instantiate(_middleTopSprite);
            }
            _middleTopSprite.gameObject.SetActive(true);
            return _middleTopSprite;
        }
        //左边
        if (col == 0)
        {
            if(_LeftMiddleSprite.gameObject.activeSelf)
            {
                return GameObject.Instantiate(_LeftMiddleSprite);
            }
            _LeftMiddleSprite.gameObject.SetActive(true);
            return _LeftMiddleSprite;
        }
        //右边
        if (col == _plankModel.colSpan - 1)
        {
            if(_rightMiddleSprite.gameObject.activeSelf)
            {
                return GameObject.Instantiate(_rightMiddleSprite);
            }
            _rightMiddleSprite.gameObject.SetActive(true);
            return _rightMiddleSprite;
        }
        //中间普通格子
        if(_centerSprite == null)
        {
            // With no center template, null makes the caller skip this cell.
            return null;
        }
        if(_centerSprite.gameObject.activeSelf)
        {
            return GameObject.Instantiate(_centerSprite);
        }
        _centerSprite.gameObject.SetActive(true);
        return _centerSprite;
    }
}
