/*
 * Dims the board while a prop is being aimed: a grey tile is laid over each cell a prop may
 * target, half-cell strips light positions just outside the grid edges, and quarter-corner sprites
 * round the outlines. Init hides the templates, then builds tile clones, edge strips, a pool of
 * corner sprites and two stencil materials. One of the Show overloads then activates tiles and
 * strips, and UpdateCornor places corners from the resulting pattern. Show only turns things on,
 * so Hide is what clears tiles, strips and corners between uses. Tiles are indexed directly by
 * grid row and column, and strips by the row or column they sit beside.
 */
using QuabeRex;
using QuabeRex.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GridMaskForUseProp : MonoBehaviour
{
    #region 实例化时需要的对象等--参数

    // 角落圆角阴影的对象对应的sprite
    [SerializeField] private SpriteRenderer roundRectQuarterCornerObj = null;

    // 遮罩材质
    [SerializeField] private Material _maskMat = null;

    // 每个格子对应的对象,一定开始是隐藏的
    [SerializeField] private GameObject _tileGameObj = null;

    // 暗格子的贴图
    [SerializeField] private Texture2D _maskTexture = null;

    #endregion

    #region 复杂变量

    // 角落圆角阴影的对象对应的材质--挖孔
    private Material _cornerObjWriteMask;

    // 角落圆角阴影的对象对应的材质--不遮罩
    private Material _cornerObjClearMask;

    // 角落阴影对象对象池
    private LinkedList<SpriteRenderer> _poolForCornerObjs;

    /// <summary>
    /// Row count of the grid range; it sizes _tiles and the left and right strip arrays, and
    /// GetOutCellActive reads row _rowSpan as the top strip.
    /// </summary>
    private int _rowSpan;

    /// <summary>
    /// Column count of the grid range; it sizes _tiles and the top and bottom strip arrays, and
    /// GetOutCellActive reads column _colSpan as the right strip.
    /// </summary>
    private int _colSpan;

    // 灰格子对应的GameObject记录
    private GameObject[,] _tiles;

    // 地板外部同方向发亮的一连串格子（如果是边界+2）
    private GameObject[] _outTilesLeft;
    private GameObject[] _outTilesRight;
    private GameObject[] _outTilesTop;
    private GameObject[] _outTilesBottom;


    #endregion

    #region 初始化

    /// <summary>
    /// Order matters here. The templates are hidden before any cloning, so every clone starts
    /// inactive, and the tile sprite is set before CreateTile runs, so every clone carries it.
    /// </summary>
    public void Init(GridModel gridModel)
    {
        //初始化两个矩形外边角的材质
        _cornerObjWriteMask = Instantiate(_maskMat);
        _cornerObjClearMask = Instantiate(_maskMat);
        // The write corner material uses the red-carpet stencil value and the clear one uses 0;
        // ShowCornor is given one of these two.
        _cornerObjWriteMask.SetFloat("_StencilRef", GridMask.MASK_REDCARPET_MASK);
        _cornerObjWriteMask.name = "cornerObjWriteMask";
        _cornerObjClearMask.SetFloat("_StencilRef", 0);
        _cornerObjClearMask.name = "cornerObjClearMask";

        //初始化角落的展示缓存
        _poolForCornerObjs = new LinkedList<SpriteRenderer> ();

        //隐藏灰格子对象
        _tileGameObj.SetActive(false);
        roundRectQuarterCornerObj.gameObject.SetActive(false);

        //初始化20个角落阴影对象 以保证最基本的角落处理
        for (int i = 0; i < 20; i++)
        {
            SpriteRenderer cornerObj = Instantiate(roundRectQuarterCornerObj);
            transform.AddChild(cornerObj.transform, false);
            _poolForCornerObjs.AddLast(cornerObj);
        }


        // 遍历记录有效和无效的格子
        _rowSpan = gridModel.range.rowSpan;
        _colSpan = gridModel.range.colSpan;
        _tiles = new GameObject[_rowSpan, _colSpan];
        
        // 创建和地板大小一致的灰色cell覆盖物
        Sprite sprite = Sprite.Create(_maskTexture, new Rect(GridMask.MASK_FLAG + 1, GridMask.MASK_FLAG + 1, 100f, 100f), new Vector2(0.5f, 0.5f));
        _tileGameObj.GetComponent<SpriteRenderer>().sprite = sprite;

        GridRange range = gridModel.range;
        // Tiles are built up front only for visible cells; Show creates the others on demand. All
        // of them stay hidden until Show.
        for (int i = range.minRow; i <= range.maxRow; i++)
        {
            for (int j = range.minCol; j <= range.maxCol; j++)
            {
                if (gridModel.IsVisibleAt(i, j))
                {

                    CreateTile(i, j);
                }
            }
        }
        

        //设置数组长度
        _outTilesLeft = new GameObject[_rowSpan];
        _outTilesRight = new GameObject[_rowSpan];
        _outTilesTop = new GameObject[_colSpan];
        _outTilesBottom = new GameObject[_colSpan];
        // 初始化每个边界外的两条外边格子
        for (int i = range.minRow; i <= range.maxRow; i++)
        {
            CreateOutTile(i, range.minCol - 1, Direction.Left);
            CreateOutTile(i, range.maxCol + 1, Direction.Right);
        }
        for (int i = range.minCol; i <= range.maxCol; i++)
        {
            CreateOutTile(range.minRow - 1, i, Direction.Down);
            CreateOutTile(range.maxRow + 1, i, Direction.Up);
        }
    }


    #endregion

    #region 展示和消失

    // 接口 专门为Cheff 前行捷径道具准备 传入传出路径
    public void Show(List<GridPosition> highlightPoses)
    {
        // Copies the list into a new set, because the set overload removes entries as it matches
        // them.
        HashSet<GridPosition> highlightPosesSet = new HashSet<GridPosition>(highlightPoses);
        Show(highlightPosesSet);
    }

    #region inner

    /// <summary>
    /// Each grid cell found in the set is lit, creating its tile if none exists, and is then
    /// removed from the set. Whatever remains must lie on one of the four outer strips, or an error
    /// is logged. The caller's set is left holding only those leftover positions.
    /// </summary>
    public void Show(HashSet<GridPosition> highlightPosesSet)
    {
        GridModel gridModel = LevelController.Current.currGridView.model;
        GridRange range = gridModel.range;

        // 遍历地格子
        for (int i = range.minRow; i <= range.maxRow; i++)
        {
            for (int j = range.minCol; j <= range.maxCol; j++)
            {
                CellModel model = gridModel.GetActiveCellAt(i, j);
                GridPosition pos = new GridPosition(i, j);
                if (highlightPosesSet.Contains(pos))
                {
                    if (_tiles[i, j] == null)
                    {
                        CreateTile(i, j);
                    }
                    _tiles[i, j].SetActive(true);
                    highlightPosesSet.Remove(pos);
                }
            }
        }

        if (highlightPosesSet.Count > 0)
        {
            foreach (var pos in highlightPosesSet)
            {
                if (pos.row == range.minRow - 1)
                {
                    if (_outTilesBottom[pos.col] == null)
                    {
                        CreateOutTile(pos.row, pos.col, Direction.Down);
                    }
                    _outTilesBottom[pos.col].SetActive(true);
                }
                else if (pos.row == range.maxRow + 1)
                {
                    if (_outTilesTop[pos.col] == null)
                    {
                        CreateOutTile(pos.row, pos.col, Direction.Up);
                    }
                    _outTilesTop[pos.col].SetActive(true);
                }
                else if (pos.col == range.minCol - 1)
                {
                    if (_outTilesLeft[pos.row] == null)
                    {
                        CreateOutTile(pos.row, pos.col, Direction.Left);
                    }
                    _outTilesLeft[pos.row].SetActive(true);
                }
                else if (pos.col == range.maxCol + 1)
                {
                    if (_outTilesRight[pos.row] == null)
                    {
                        CreateOutTile(pos.row, pos.col, Direction.Right);
                    }
                    _outTilesRight[pos.row].SetActive(true);
                }
                else
                {
                    MTDebug.LogError(string.Format("试图创建错误格子遮罩：row : {0}, col : {1}", pos.row, pos.col));
                }
            }
        }

        // 处理所有内角
        UpdateCornor();
    }

    #endregion

    // 其他道具准备 适用于传送门 和 胡椒
    public void Show(PropsType prop)
    {
        GridModel gridModel = LevelController.Current.currGridView.model;
        GridRange range = gridModel.range;

        // 遍历格子
        for (int i = range.minRow; i <= range.maxRow; i++)
        {
            for (int j = range.minCol; j <= range.maxCol; j++)
            {
                CellModel model = gridModel.GetActiveCellAt(i, j);
                if (prop == PropsType.Glove)
                {
                    if (model != null && model.CanUseProp(prop) && gridModel.IsVisibleAt(i, j) && model.HasCellCanSwapByGlove())
                    {
                        if (_tiles[i, j] == null)
                        {
                            CreateTile(i, j);
                        }
                        _tiles[i, j].SetActive(true);
                    }
                }
                else if (gridModel.HasPlankAtPos(i, j) || model != null && model.CanUseProp(prop) && gridModel.IsVisibleAt(i, j))
                {
                    if (_tiles[i, j] == null)
                    {
                        CreateTile(i, j);
                    }
                    _tiles[i, j].SetActive(true);
                }
            }
        }

        // 根据tile状态，决策周围四个角是否需要画圆角（只模拟最外层4个角）
        UpdateCornor();
    }

    //更新角落圆角阴影处理
    private void UpdateCornor()
    {
        for (int i = 0; i < _rowSpan; i++)
        {
            for (int j = 0; j < _colSpan; j++)
            {
                GameObject gameObj = _tiles[i, j];
                // 如果是灰格子
                if (gameObj != null && gameObj.activeSelf)
                {
                    // 右上角
                    bool showCorner = (!GetTileActive(i, j - 1)) && (!GetTileActive(i - 1, j)) && (!GetOutCellActive(i - 1, j)) && (!GetOutCellActive(i, j - 1));
                    if (showCorner) ShowCornor(_cornerObjClearMask, Direction.LeftDown, i, j);

					// 右下角
					showCorner = (!GetTileActive(i, j - 1)) && (!GetTileActive(i + 1, j)) && (!GetOutCellActive(i + 1, j)) && (!GetOutCellActive(i, j - 1));
                    if (showCorner) ShowCornor(_cornerObjClearMask, Direction.LeftUp, i, j);

					// 左下角
					showCorner = (!GetTileActive(i, j + 1)) && (!GetTileActive(i + 1, j)) && (!GetOutCellActive(i + 1, j)) && (!GetOutCellActive(i, j + 1));
					if (showCorner) ShowCornor(_cornerObjClearMask, Direction.RightUp, i, j);

                    // 左上角
                    showCorner = (!GetTileActive(i, j + 1)) && (!GetTileActive(i - 1, j)) && (!GetOutCellActive(i - 1, j)) && (!GetOutCellActive(i, j + 1));
                    if (showCorner) ShowCornor(_cornerObjClearMask, Direction.RightDown, i, j);
                }
                else // 如果是不可见格子
                {
                    // 右上角
                    bool showCorner = GetTileActive(i - 1, j - 1) && GetTileActive(i, j - 1) && GetTileActive(i - 1, j);
					if (showCorner) ShowCornor(_cornerObjWriteMask, Direction.LeftDown, i, j);

					// 右下角
					showCorner = GetTileActive(i + 1, j - 1) && GetTileActive(i, j - 1) && GetTileActive(i + 1, j);
					if (showCorner) ShowCornor(_cornerObjWriteMask, Direction.LeftUp, i, j);

					// 左下角
					showCorner = GetTileActive(i + 1, j + 1) && GetTileActive(i, j + 1) && GetTileActive(i + 1, j);
					if (showCorner) ShowCornor(_cornerObjWriteMask, Direction.RightUp, i, j);

					// 左上角
					showCorner = GetTileActive(i - 1, j + 1) && GetTileActive(i, j + 1) && GetTileActive(i - 1, j);
					if (showCorner) ShowCornor(_cornerObjWriteMask, Direction.RightDown, i, j);
				}
            }
        }
    }

    // 好像有点多余，但是比较好管理 可以优化性能who care
    private bool GetTileActive(int row, int col)
    {
        if (row < 0 || col < 0 || row > _rowSpan - 1 || col > _colSpan - 1)
        {
            return false;
        }
        return _tiles[row, col] != null && _tiles[row, col].activeSelf;
    }

    /// <summary>
    /// Maps a position one step outside the grid to its strip: row -1 is the bottom strip, row
    /// _rowSpan the top, column -1 the left and column _colSpan the right. Any other position reads
    /// as dark, and rows are tested before columns.
    /// </summary>
    private bool GetOutCellActive(int row, int col)
    {
        if (row == -1)
        {
            return _outTilesBottom[col] != null && _outTilesBottom[col].activeSelf;
        }
        if (row == _rowSpan)
        {
            return _outTilesTop[col] != null && _outTilesTop[col].activeSelf;
        }
        if (col == -1)
        {
            return _outTilesLeft[row] != null && _outTilesLeft[row].activeSelf;
        }
        if (col == _colSpan)
        {
            return _outTilesRight[row] != null && _outTilesRight[row].activeSelf;
        }
        return false;
    }

    /// <summary>
    /// Tiles and strips are only deactivated, so the next Show reuses them.
    /// </summary>
    public void Hide()
    {
        // 关闭格子灰色
        GameObject gameObj;
        foreach (var gameObject in _tiles)
        {
            gameObj = gameObject;
            if(gameObj != null)
                gameObj.gameObject.SetActive(false);
        }

        // 关闭外框
        for (int i = 0; i < _outTilesLeft.Length; i++)
        {
            if (_outTilesLeft[i] != null)
            {
                _outTilesLeft[i].SetActive(false);
            }
        }
        for (int i = 0; i < _outTilesRight.Length; i++)
        {
            if (_outTilesRight[i] != null)
            {
                _outTilesRight[i].SetActive(false);
            }
        }
        for (int i = 0; i < _outTilesBottom.Length; i++)
        {
            if (_outTilesBottom[i] != null)
            {
                _outTilesBottom[i].SetActive(false);
            }
        }
        for (int i = 0; i < _outTilesTop.Length; i++)
        {
            if (_outTilesTop[i] != null)
            {
                _outTilesTop[i].SetActive(false);
            }
        }

        // 关闭角落
        for (LinkedListNode<SpriteRenderer> iter = _poolForCornerObjs.First; iter != null; iter = iter.Next)
        {
            if (iter.Value == null || !iter.Value.gameObject.activeSelf)
                break;
            iter.Value.gameObject.SetActive(false);
        }
    }

    #endregion


    #region 创建灰色格子

    //根据tile坐标创建
    private void CreateTile(int row, int col)
    {

        int add = ((row + col) % 2) * 15;
        GameObject tile = Instantiate(_tileGameObj);
        Transform tileTransform = tile.transform;
        tileTransform.localPosition = new Vector3(col, row, 0);

        transform.AddChild(tileTransform, false);
        _tiles[row, col] = tile;
    }

    //根据方向，row, col创建外部格子
    private void CreateOutTile(int row, int col, Direction dir)
    {
        GameObject outTile = Instantiate(_tileGameObj);
        Transform outTileTransform = outTile.transform;
        transform.AddChild(outTileTransform, false);

        switch (dir)
        {
            case Direction.Left:
                _outTilesLeft[row] = outTile;
                outTileTransform.localPosition = new Vector3(col + 0.25f, row, 0);
                outTileTransform.localScale = new Vector3(0.5f, 1, 1);
                break;
            case Direction.Right:
                _outTilesRight[row] = outTile;
                outTileTransform.localPosition = new Vector3(col - 0.25f, row, 0);
                outTileTransform.localScale = new Vector3(0.5f, 1, 1);
                break;
            case Direction.Up:
                _outTilesTop[col] = outTile;
                outTileTransform.localPosition = new Vector3(col, row - 0.25f, 0);
                outTileTransform.localScale = new Vector3(1, 0.5f, 1);
                break;
            case Direction.Down:
                _outTilesBottom[col] = outTile;
                outTileTransform.localPosition = new Vector3(col, row + 0.25f, 0);
                outTileTransform.localScale = new Vector3(1, 0.5f, 1);
                break;
            default:
                MTDebug.LogError("Error Direction ： " + dir);
                break;
        }
    }

    // 展示角落阴影的地方
    private void ShowCornor(Material mat, Direction dir, int row, int col)
    {
        float rotateEular = 0;
        // 挖孔地 0.5f - 圆角边长/2  不挖孔 0.5fhe - 圆角边长/2 - 格子贴图边缘宽度/2
        float off = (1 - roundRectQuarterCornerObj.transform.localScale.x) * 0.5f + ((mat == _cornerObjClearMask) ? 1 : -1) * (_tileGameObj.transform.localScale.x - 1) * 0.5f; ;
        Vector3 offPos = new Vector3(-off, off, 0);

        // Each direction gets its sign pair and a rotation in 90-degree steps; any other
        // direction, including LeftUp, keeps (-off, off) with no rotation.
        switch (dir)
        {
            case Direction.RightUp:
                offPos = new Vector3(off, off, 0);
                rotateEular = 270;
                break;
            case Direction.RightDown:
                offPos = new Vector3(off, -off, 0);
                rotateEular = 180;
                break;
            case Direction.LeftDown:
                offPos = new Vector3(-off, -off, 0);
                rotateEular = 90;
                break;
        }

        // Active corners sit at the front of the pool, so an active last entry means every corner
        // is in use and a new one is added.
        if (_poolForCornerObjs.Last == null || _poolForCornerObjs.Last.Value.gameObject.activeSelf)
        {
            SpriteRenderer cornerObj = Instantiate(roundRectQuarterCornerObj);
            transform.AddChild(cornerObj.transform, false);
            _poolForCornerObjs.AddLast(cornerObj);
        }

        SpriteRenderer corner = _poolForCornerObjs.Last.Value;
        corner.transform.eulerAngles = new Vector3(0, 0, rotateEular);
        // A Z of -0.1 places the corner in front of the tiles, which sit at Z 0.
        corner.transform.localPosition = new Vector3(col, row, -0.1f) + offPos;
        corner.sharedMaterial = mat;
        corner.gameObject.SetActive(true);

        // Moving the used corner to the front keeps the active prefix that Hide relies on.
        _poolForCornerObjs.RemoveLast();
        _poolForCornerObjs.AddFirst(corner);
    }
    #endregion
}
