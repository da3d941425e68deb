/*
 * Builds and tracks the on-screen views for one level grid from its GridModel, and maps model
 * objects back to those views. Awake creates the lookup collections and a hidden debug holder.
 * Start then walks the model in a fixed order, creating tiles, borders, items, conveyors,
 * collections, portals, exits and helper controllers, and parents each under a per-layer holder
 * whose z comes from GetHolder. Views are kept in per-kind dictionaries keyed by their models, and
 * the Add methods replace any existing entry. An integer light-road map built at start lets power
 * supplies light lamps through path searches. Collections are keyed by "row_col" strings, which a
 * move may suffix with "_temp" until they are folded back.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Utils;
using Spine.Unity;

/// <summary>
/// Start reads _model directly, so model must be assigned before Unity runs Start on this
/// component.
/// </summary>
public class Grid : MonoBehaviour
{
    public const int Z_CELL_COUNT = 100000;
    /// <summary>
    /// TILE_WIDTH, TILE_HEIGHT and TILE_PIXELS_PER_UNIT drive CreateTile's atlas slicing, so one
    /// 100-pixel tile spans one world unit. ELEMENT_Z_SHADOW is the local z of light-road sprites.
    /// </summary>
    public const int TILE_WIDTH = 100;
    public const int TILE_HEIGHT = 100;
    public const int TILE_PIXELS_PER_UNIT = 100;
    public  const float ELEMENT_Z_SHADOW = -0.1f;
    public const float ELEMENT_Z_TOP = -0.9f;
    public const float CONVEYOR_PIXELS_PER_UNIT = 164f;

    /// <summary>
    /// Atlas that CreateTile slices into checkerboard tile sprites. It must be assigned before
    /// Start.
    /// </summary>
    public Texture2D tilesTexture;

    public Material defaultSprite;

    /// <summary>
    /// Set by InitCells when a power supply or lamp element is created. InitLampeRoads and both
    /// LightRoad overloads do nothing while it is false.
    /// </summary>
    private bool _hasLampe = false;
    private RedCarpetSmoothGrid _redCarpetSmoothGrid;
    private GridToyTrain _toyTrain;
    private CornerItemGrid _cornerItemGrid;
    private ChainController _chainController;

    /// <summary>
    /// Filled by InitScapes with one line animation per adjacent pair of same-subType buttons. The
    /// first position in the key is the cell with the smaller row or column.
    /// </summary>
    public Dictionary<KeyValuePair<GridPosition, GridPosition>, SkeletonAnimation> buttonLines;

    public RedCarpetSmoothGrid redCarpetSmoothGrid { get { return _redCarpetSmoothGrid; } }
    public GridToyTrain toyTrain { get { return _toyTrain; } }
    public CornerItemGrid cornerItemGrid { get { return _cornerItemGrid; } }
    public ChainController chainController { get { return _chainController; } }

    Dictionary<string, Transform> gridHolders = new Dictionary<string, Transform>();

    /// <summary>
    /// Lazily filled by GetHolder, with one child Transform per GridHolderType.
    /// </summary>
    Dictionary<GridHolderType, Transform> _gridHolders = new Dictionary<GridHolderType, Transform>();

    /// <summary>
    /// InitCells clears and refills this list and _lampeList. Every path search below starts from
    /// or ends at these power supply models.
    /// </summary>
    List<ElementModel> _powerSupplyList = new List<ElementModel>();
    List<ElementModel> _lampeList = new List<ElementModel>();

    /// <summary>
    /// Built by InitLampeRoads with one inner list per row of the model range. At build time it
    /// holds 1 at power supplies and 0 elsewhere. LightRoad later writes 0, 1 or another value, and
    /// CheckRoadLight folds 2 back to 1. Every AStarSearch call in this class runs on this map.
    /// </summary>
    List<List<int>> _lightRoadMap = new List<List<int>>();

    Transform _debugGuidesHolder;

    List<BookTargetData> _bookTargetDataList = new List<BookTargetData>();

    /// <summary>
    /// Exit cells collected during InitCells and turned into positioned views by InitExit.
    /// </summary>
    List<CellModel> _exits;
    Dictionary<BorderModel, BorderView> _borders;
    /// <summary>
    /// Continuous border prefabs keyed by the (c, r) half-cell point built in
    /// AddBorderView_continuous. A present key means that point already has a prefab, so it is not
    /// created twice.
    /// </summary>
    Dictionary<Vector2, GameObject> _bordersDict;
    Dictionary<CellModel, JamView> _jams;
    Dictionary<RoadNodeModel, RoadNodeView> _roadNodeViews;
    Dictionary<DyeRug, DyeRugView> _dyeRugs;

    //真正的根容器
    Transform CreateHolder(string name, float z)
    {
        // A fresh empty GameObject is parented with worldPositionStays false. The z passed in
        // therefore becomes its local offset from the grid.
        Transform holder = new GameObject().transform;
        holder.SetParent(transform, false);
        holder.localScale = Vector3.one;
        holder.localPosition = new Vector3(0, 0, z);
        holder.name = name;

        return holder;
    }

    public Transform GetHolder(GridHolderType hType)
    {
        Transform holder = null;
        if (_gridHolders.TryGetValue(hType, out holder))
        {
            return holder;
        }

        // Holders are created on first request. Local z is minus the enum value, so a type with
        // value 5 gets z -5, and larger enum values sit further toward -z.
        float z = -1f * (int)hType;
        holder = CreateHolder(hType + "_Holder", z);
        _gridHolders.Add(hType, holder);

        return holder;       
    }
    
    public void SetBetweenItemTopAndEffect(Transform item)
    {
        // Keeps x and y and sets world z to 0.01 above the GridEffects holder's world z.
        // GetZBetweenItemTopAndEffect returns the same value for callers that place objects
        // themselves. Both calls create the GridEffects holder if it does not exist yet.
        item.transform.position = new Vector3(item.transform.position.x, item.transform.position.y, ( GetHolder(GridHolderType.GridEffects).position.z + 0.01f));
    }

    public float GetZBetweenItemTopAndEffect()
    {
        return GetHolder(GridHolderType.GridEffects).position.z + 0.01f;
    }

    GridModel _model;
    public GridModel model
    {
        get
        {
            return _model;
        }
        set
        {
            _model = value;
        }
    }

    BoxCollider2D _collider;
    /// <summary>
    /// new hides the inherited Component.collider member. This property only stores whatever
    /// BoxCollider2D is assigned to it.
    /// </summary>
    public new BoxCollider2D collider
    {
        get
        {
            return _collider;
        }
        set
        {
            _collider = value;
        }
    }

    private QuabeRex.TouchSimulator _toucher;
    public QuabeRex.TouchSimulator toucher
    {
        get
        {
            return _toucher;
        }
        set
        {
            _toucher = value;
        }
    }

    /// <summary>
    /// Every ItemView keyed by its model. Elements, additions, obstacles and bubble nozzles all
    /// share this map, which the typed getters below rely on.
    /// </summary>
    Dictionary<ItemModel, ItemView> _items;
    public Dictionary<ItemModel, ItemView> items
    {
        get
        {
            return _items;
        }
    }

    public BorderView GetBorderView(BorderModel model)
    {
        // Returns null for a null model, before any border view was added, for an unknown model,
        // or for a model mapped to a null view.
        if (model == null || _borders == null)
        {
            return null;
        }
        return _borders.ContainsKey(model) ? _borders[model] : null;
    }

    public bool RemoveBorderView(BorderModel model, bool destory)
    {
        BorderView view = GetBorderView(model);
        if (view == null)
        {
            return false;
        }
        _borders.Remove(model);
        // With destory true the view's GameObject is destroyed as well. With false the view is
        // only unmapped and stays with the caller.
        if (destory)
        {
            GameObject.Destroy(view.gameObject);
        }
        return true;
    }

    public bool AddBorderView(BorderModel model, BorderView view)
    {
        if (model == null)
        {
            return false;
        }
        // Any existing view for this model is removed and destroyed first, so adding again
        // replaces the old view.
        RemoveBorderView(model, true);

        if (_borders == null)
        {
            _borders = new Dictionary<BorderModel, BorderView>();
        }       
        _borders.Add(model, view);

        if (view != null)
        {
            // A null view is still recorded for the model, but nothing is parented.
            GetHolder(GridHolderType.Borders).AddChild(view.transform);
        }
        return true;
    }

    public bool AddBorderView_continuous(BorderModel model)
    {
        int col = model.key1;
        int row = model.key2;

        // key1 is used as the column and key2 as the row. key2's parity picks the orientation. For
        // an even key2 the two end points are (col, key2 - 1) and (col, key2 + 1). For an odd key2
        // they are (col - 1, key2) and (col + 1, key2). Example: key1 3, key2 4 gives (3, 3) and
        // (3, 5).
        bool col_1 = row % 2 == 0;
        int c1 = 0;
        int c2 = 0;
        int r1 = 0;
        int r2 = 0;

        //如果是col+1/2水平墙
        if (col_1)
        {
            c1 = col;
            c2 = col;
            r1 = row - 1;
            r2 = row + 1;
        }
        else
        {
            r1 = row;
            r2 = row;
            c1 = col - 1;
            c2 = col + 1;
        }

        if (_bordersDict == null) 
        {
            _bordersDict = new Dictionary<Vector2, GameObject>();
        }
        Vector2[] cellPos = { new Vector2(c1, r1), new Vector2(c2, r2) };   //左下、右上格子坐标
        for (int i = 0; i < cellPos.Length; i++) 
        {
            int c = (int)cellPos[i].x;
            int r = (int)cellPos[i].y;
            
            Vector2 cellKey = new Vector2(c, r);
            // Each end point is built once, and borders that share an end point reuse it. A failed
            // load leaves the key absent, so a later border touching the same point tries again.
            if (!_bordersDict.ContainsKey(cellKey)) 
            {
                // c and r are passed in that order to GetBorderContinuousName's row and col
                // parameters.
                string resName = GetBorderContinuousName(c, r);
                if (resName == "0000")//快速剔除
                {
                    continue;
                }
                string res = "Level/Border/border_" + resName;
                
                GameObject borderItem = AssetUtility.InstantiatePrefab(res, true);
                if (borderItem != null)
                {
                    borderItem.name = "border_" + c + "_" + r;
                    float bScale = 0.61f;
                    // Coordinates are in half-cell steps, and r drives x while c drives y. The
                    // point (3, 5) lands at local (2.5, 1.5).
                    borderItem.transform.localPosition = new Vector3(r * 0.5f, c * 0.5f, 0f);
                    borderItem.transform.localScale = new Vector3(bScale, bScale, 1f);
                    borderItem.transform.localEulerAngles = new Vector3(0f, 0f, 0f);

                    GetHolder(GridHolderType.Borders).AddChild(borderItem.transform);

                    _bordersDict.Add(cellKey, borderItem);
                }
                else
                {
                    MTDebug.LogError("can not find border resource: " + res);
                }
            }
        }
    
        return true;
    }

    Dictionary<Vector2, int> _borderCellCheck = new Dictionary<Vector2, int>();

    /// <summary>
    /// Stores GridViewport.IsCellValid of the current GridCamera as 1 or 0, so that the four corner
    /// lookups can be summed. Entries are kept for the grid's lifetime once computed.
    /// </summary>
    int IsCellValidCache(int row, int col) 
    {
        Vector2 cellKey = new Vector2(row, col);
        int isValid = 0;
        if (_borderCellCheck.ContainsKey(cellKey))
        {
            isValid = _borderCellCheck[cellKey];
        }
        else 
        {
            GridViewport mViewport = GridCamera.current.viewport;
            isValid = mViewport.IsCellValid(row, col) ? 1 : 0; 
            _borderCellCheck.Add(cellKey, isValid);
        }
        return isValid;
    }

    string GetBorderContinuousName(int row, int col)
    {
        // Converts half-cell coordinates to cell indices with Convert.ToInt32, which rounds halves
        // to even. Row 3 gives (3+1)*0.5 = 2. Row 4 gives 2.5, which rounds to 2. Row 6 gives 3.5,
        // which rounds to 4.
        int y = Convert.ToInt32( (row + 1) * 0.5f);
        int x = Convert.ToInt32( (col + 1) * 0.5f);
        
        // These are the four cells meeting at this corner: (y, x), (y, x-1), (y-1, x-1) and (y-1,
        // x).
        int leftUp = IsCellValidCache(y, x);
        int rightUp = IsCellValidCache(y, x - 1);
        int rightDown = IsCellValidCache(y - 1, x - 1);
        int leftDown = IsCellValidCache(y - 1, x);
        
        // With exactly one valid cell the corner returns "0000" early. With none, every digit
        // below needs two valid cells, so the result is also "0000" and the caller skips it.
        int no_border = leftUp + rightUp + rightDown + leftDown;
        if (no_border == 1) 
        {
            return "0000";
        }

        Dictionary<int, Dictionary<int, BorderModel>> mborders = _model.borders;
        // Builds four digits. Each is 1 when both cells on that side are valid and _model.borders
        // has an entry next to the corner, checked in order at (row+1, col), (row, col+1), (row-1,
        // col) and (row, col-1). Example: row 3, col 5 with all cells valid and only borders[4][5]
        // and borders[3][4] present gives "1001".
        string resName = "";
        if (leftUp == 1 && rightUp == 1 && mborders.ContainsKey(row + 1) && mborders[row + 1].ContainsKey(col))
        {
            resName = resName + "1";
        }
        else 
        {
            resName = resName + "0";
        }

        if (leftUp == 1 && leftDown == 1 && mborders.ContainsKey(row) && mborders[row].ContainsKey(col + 1))
        {
            resName = resName + "1";
        }
        else
        {
            resName = resName + "0";
        }

        if (leftDown == 1 && rightDown == 1 && mborders.ContainsKey(row - 1) && mborders[row - 1].ContainsKey(col))
        {
            resName = resName + "1";
        }
        else
        {
            resName = resName + "0";
        }

        if (rightUp == 1 && rightDown == 1 && mborders.ContainsKey(row) && mborders[row].ContainsKey(col - 1))
        {
            resName = resName + "1";
        }
        else
        {
            resName = resName + "0";
        }
        return resName;
    }

    public ConveyorView GetConveyorView(GridPosition pos)
    {
        // Only the main conveyor of each cell is mapped here. The under-piece that
        // InitConveyorView adds is not.
        if (_conveyors.ContainsKey(pos)) 
        {
            return _conveyors[pos];    
        }
        return null;
    }

    public JamView GetJamView(CellModel model)
    {
        if (model == null || _jams == null)
        {
            return null;
        }
        return _jams.ContainsKey(model) ? _jams[model] : null;
    }

    public bool RemoveJamView(CellModel model, bool destory)
    {
        JamView view = GetJamView(model);
        if (view == null)
        {
            return false;
        }
        _jams.Remove(model);
        if (destory)
        {
            GameObject.Destroy(view.gameObject);
        }
        return true;
    }

    public bool AddJamView(CellModel model, JamView view)
    {
        if (model == null)
        {
            return false;
        }
        // Replaces any existing jam view for the cell and destroys the old GameObject.
        RemoveJamView(model, true);

        if (_jams == null)
        {
            _jams = new Dictionary<CellModel, JamView>();
        }
        _jams.Add(model, view);

        if (view != null)
        {
            // A null view keeps its map entry but is not parented under the Jams holder.
            GetHolder(GridHolderType.Jams).AddChild(view.transform);
        }
        return true;
    }

    public RoadNodeView GetRoadNodeView(RoadNodeModel model)
    {
        if (model == null || _roadNodeViews == null)
        {
            return null;
        }
        return _roadNodeViews.ContainsKey(model) ? _roadNodeViews[model] : null;
    }

    public bool RemoveRoadNodeView(RoadNodeModel model, bool destory)
    {
        RoadNodeView view = GetRoadNodeView(model);
        if (view == null)
        {
            return false;
        }
        _roadNodeViews.Remove(model);
        if (destory)
        {
            GameObject.Destroy(view.gameObject);
        }
        return true;
    }

    public bool AddRoadNodeView(RoadNodeView view)
    {
        // view must be non-null because its model is read before any check. The model becomes the
        // key, and an existing view for it is destroyed.
        RoadNodeModel model = view.model;
        if (model == null)
        {
            return false;
        }
        RemoveRoadNodeView(model, true);

        if (_roadNodeViews == null)
        {
            _roadNodeViews = new Dictionary<RoadNodeModel, RoadNodeView>();
        }
        _roadNodeViews.Add(model, view);

        if (view != null)
        {
            // Road node views go under the Road holder so that their z follows that layer.
            GetHolder(GridHolderType.Road).AddChild(view.transform);
        }
        return true;
    }

    public DyeRugView GetDyeRugView(DyeRug model)
    {
        if (model == null || _dyeRugs == null)
        {
            return null;
        }
        return _dyeRugs.ContainsKey(model) ? _dyeRugs[model] : null;
    }

    public bool RemoveDyeRug(DyeRug model, bool destory)
    {
        DyeRugView view = GetDyeRugView(model);
        if (view == null)
        {
            return false;
        }
        _dyeRugs.Remove(model);
        if (destory)
        {
            GameObject.Destroy(view.gameObject);
        }
        return true;
    }

    public bool AddDyeRugView(DyeRugView view)
    {
        // view must be non-null because its model is read first. An existing dye rug view for the
        // same model is destroyed before the new one is stored.
        DyeRug model = view.model;
        if (model == null)
        {
            return false;
        }
        RemoveDyeRug(model, true);

        if (_dyeRugs == null)
        {
            _dyeRugs = new Dictionary<DyeRug, DyeRugView>();
        }
        _dyeRugs.Add(model, view);

        if (view != null)
        {
            GetHolder(GridHolderType.DyeRug).AddChild(view.transform);
        }
        return true;
    }

    /// <summary>
    /// Created lazily by AddCurtain. InitCells registers one view per curtain, taken from the
    /// curtain's left-corner cell.
    /// </summary>
    public Dictionary<CurtainModel, CurtainView> curtains;

    private void AddCurtain(CurtainModel model, CurtainView view)
    {
        if (curtains == null)
        {
            curtains = new Dictionary<CurtainModel, CurtainView>();
        }
        // Dictionary.Add throws if the same curtain model is added twice.
        curtains.Add(model, view);
        GetHolder(GridHolderType.Curtains).AddChild(view.transform);
    }

    public CurtainView GetCurtain(CurtainModel curtainModel)
    {
        if (curtainModel == null)
        {
            return null;
        }
        if (curtains == null)
        {
            return null;
        }
        CurtainView value = null;
        // TryGetValue leaves value null when the curtain has no view.
        curtains.TryGetValue(curtainModel, out value);
        return value;
    }

    public void ShakeCurtain(CellModel cellModel)
    {
        if (cellModel == null)
        {
            return;
        }
        CurtainView curtainView = GetCurtain(cellModel.Curtain);
        if (curtainView == null)
        {
            return;
        }
        // The shake direction depends on the column that was hit. A cell one column right of the
        // curtain's col passes true, and any other cell passes false. Example: curtain at col 4
        // and cell at col 5 gives Shake(true). A cell at col 4 gives Shake(false).
        if (cellModel.col == curtainView.model.col + 1)
        {
            curtainView.Shake(true);
        }
        else
        {
            curtainView.Shake(false);
        }
    }

    public Dictionary<PlankModel, PlankView> planks;

    private void AddPlank(PlankModel model, PlankView view)
    {
        if (planks == null)
        {
            planks = new Dictionary<PlankModel, PlankView>();
        }
        // A plank whose TargetID and Index match an existing one is rejected with an error log.
        // Its view is then neither mapped nor parented under the Planks holder.
        if (!CheckRepeatPlank(model)) { return; }
        planks.Add(model, view);
        GetHolder(GridHolderType.Planks).AddChild(view.transform);
    }

    private bool CheckRepeatPlank(PlankModel plank)
    {
        if(planks == null) { return true; }

        // Linear scan over the planks already added. Returns true only when the (TargetID, Index)
        // pair is new.
        foreach(var kv in planks)
        {
            if(kv.Key.TargetID == plank.TargetID)
            {
                if(kv.Key.Index == plank.Index)
                {
                    MTDebug.LogError("重复的装修区域， TargetID : " + plank.TargetID + ", index : " + plank.Index);
                    return false;
                }
            }
        }
        return true;
    }

    public PlankView GetPlank(PlankModel plankModel)
    {
        if (plankModel == null)
        {
            return null;
        }
        if (planks == null)
        {
            return null;
        }
        PlankView value = null;
        planks.TryGetValue(plankModel, out value);
        return value;
    }

    public Element GetElement(ElementModel model)
    {
        if (model == null)
        {
            return null;
        }
        // Each typed getter looks the model up in the shared _items map and casts with as. A view
        // of another type therefore gives null rather than an exception.
        return _items.ContainsKey(model) ? _items[model] as Element : null;
    }

    public Addition GetAddition(AdditionModel model)
    {
        if (model == null)
        {
            return null;
        }
        return _items.ContainsKey(model) ? _items[model] as Addition : null;
    }

    public Obstacle GetObstacle(ObstacleModel model)
    {
        if (model == null)
        {
            return null;
        }
        return _items.ContainsKey(model) ? _items[model] as Obstacle : null;
    }
    
    //获取来回走车
    public ElementFairy GetShip()
    {
        // Returns null when the model has no ship or the ship's view is not an ElementFairy.
        if(this.model.ship == null)
        {
            return null;
        }

        return this.GetElement(this.model.ship) as ElementFairy;
    }

    public OutBubbleNozzle GetOutBubbleNozzle(OutBubbleNozzleModel model)
    {
        // model must not be null, because Dictionary.ContainsKey throws on a null key.
        return _items.ContainsKey(model) ? _items[model] as OutBubbleNozzle : null;
    }

    public OutBubbleNozzle GetOutBubbleNozzle(int row, int col)
    {
        List<OutBubbleNozzleModel> nozzles = _model.outBubbleNozzles;
        // Linear scan of the model's nozzle list, where the first nozzle at (row, col) wins.
        // Returns null when none sits there or its view was never added.
        for (int i = 0; i < nozzles.Count; i++)
        {
            if (nozzles[i].row == row && nozzles[i].col == col) 
            {
                return GetOutBubbleNozzle(nozzles[i]);
            }
        }
        return null;
    }

    void Awake()
    {
        // The debug holder starts inactive, which makes DrawStreaming and DrawArrow return early
        // unless something activates it before they run.
        GameObject debugGuides = new GameObject("DebugGuides");
        debugGuides.SetActive(false);
        _debugGuidesHolder = debugGuides.transform;
        _debugGuidesHolder.SetPositionZ(-0.9999f);
        GetHolder(GridHolderType.Guides).AddChild(_debugGuidesHolder);
        // These collections must exist before Start, because InitCells, InitCollections and
        // InitExit write into them. Unity runs Awake before Start.
        _items = new Dictionary<ItemModel, ItemView>();
        _collections = new Dictionary<string, Collection>();
        _exits = new List<CellModel>();
    }

	void Start () 
    {
        // The order matters. InitCells creates the tiles and item views and fills the power
        // supply, lamp and exit lists that InitLampeRoads and InitExit read. InitPlankMaskRange
        // runs last because it scales views that InitCells and InitCollections created.
        InitBorders();

        InitCells();
        InitLampeRoads();
        InitScapes();

        InitCollections();

        InitOutBubbleNozzles();

        InitTeleporters();

        InitExit();

        // UpdateWaterView is called once for each camera target id in the model.
        foreach (var pair in model.cameraTargets) 
        {
            UpdateWaterView(pair.Key);
        }

        InitCornerItems();
        InitChains();
        InitToyTrain();

        InitPlankMaskRange();
    }

    private void InitPlankMaskRange()
    {
        // Does nothing when InitCells added no planks.
        if(this.planks == null || this.planks.Count == 0)
        {
            return;
        }

        foreach(var plankView in this.planks)
        {
            var plank = plankView.Key;
            int colStart = plank.col;
            int rowStart = plank.row;
            int col_span = plank.colSpan;
            int row_span = plank.rowSpan;

            // Covers each plank's rectangle, starting at (row, col) and spanning rowSpan rows and
            // colSpan columns. A plank at col 2, row 1 with colSpan 3 and rowSpan 2 visits columns
            // 2 to 4 and rows 1 to 2, six cells in total.
            for (int c = colStart; c < colStart + col_span; c++)
            {
                for (int r = rowStart; r < rowStart + row_span; r++)
                {
                    var cellModel = _model.GetCellAt(r, c);
                    if (cellModel == null)
                    {
                        continue;
                    }

                    // Each layer of the cell gets ScaleForPlank(false). A missing view logs an
                    // error and continues to the next cell, so the layers after it in that cell
                    // are not scaled.
                    if (cellModel.HasAddition())
                    {
                        if(!items.ContainsKey(cellModel.addition))
                        {
                            MTDebug.LogError(string.Format("[Grid.InitPlankMaskRange]The addition view has not exist in items! row[{0}], col[{1}]", r, c));
                            continue;
                        }
                        var view = items[cellModel.addition];
                        view.ScaleForPlank(false);
                    }
                    if (cellModel.HasElement())
                    {
                        if(!items.ContainsKey(cellModel.element))
                        {
                            MTDebug.LogError(string.Format("[Grid.InitPlankMaskRange]The element view has not exist in items! row[{0}], col[{1}]", r, c));
                            continue;
                        }
                        var view = items[cellModel.element];
                        view.ScaleForPlank(false);
                    }
                    if(cellModel.HasObstacle())
                    {
                        if (!items.ContainsKey(cellModel.obstacle))
                        {
                            // InitCells creates no view for obstacles of type Chain. A cell with a
                            // chain is therefore skipped without an error log.
                            if(cellModel.HasChain())
                            {                                
                                continue;
                            }
                            MTDebug.LogError(string.Format("[Grid.InitPlankMaskRange]The obstacle view has not exist in items! row[{0}], col[{1}]", r, c));
                            continue;
                        }
                        var view = items[cellModel.obstacle];
                        view.ScaleForPlank(false);
                    }
                    if(cellModel.HasCollection())
                    {
                        // Collections live in _collections rather than _items, so they are found
                        // through GetCollection. That lookup prefers a _temp entry.
                        var collection = this.GetCollection(cellModel.collectionModel);
                        if(collection == null)
                        {
                            MTDebug.LogError(string.Format("[Grid.InitPlankMaskRange]The collection view has not exist in items! row[{0}], col[{1}]", r, c));
                            continue;
                        }
                        collection.ScaleForPlank(false);
                    }
                }
            }
        }
    }
    
    // border
    void InitBorders() 
    {
        // Walks every border in the nested model dictionary and builds the shared corner prefabs.
        // No BorderView is registered in _borders by this path.
        Dictionary<int, Dictionary<int, BorderModel>>.Enumerator enumerator = _model.borders.GetEnumerator();
        while (enumerator.MoveNext()) 
        {
            Dictionary<int, BorderModel>.Enumerator borders = enumerator.Current.Value.GetEnumerator();
            while (borders.MoveNext()) 
            {
                AddBorderView_continuous(borders.Current.Value);
            }
        }
    }

    // cell
    List<FanView> _fans = new List<FanView>();

    /// <summary>
    /// Reads the model flag on each access. TryShowAllFans shows the fan views InitCells created,
    /// and none exist when the flag was off.
    /// </summary>
    public bool showFans { get { return model.showFans; } }
    public void TryShowAllFans() 
    {
        if (!showFans) { return; }
        foreach (FanView view in _fans) 
        {
            view.Show();
        }
    }

    void InitCells()
    {
        // Resets the lamp flag and lists so that their contents come only from this pass.
        _hasLampe = false;
        _powerSupplyList.Clear();
        _lampeList.Clear();

        GridRange range = _model.range;
        // Walks the model range inclusively. Positions the model reports as not visible get no
        // tile and no views.
        for (int row = range.minRow; row <= range.maxRow; row++)
        {
            for (int col = range.minCol; col <= range.maxCol; col++)
            {
                //不在视野中
                if(!_model.IsVisibleAt(row, col) )
                {
                    //视野外，但面向视野内
                    if(_model.HasVisibleAngle(row, col))
                    {

                    }
                    continue;
                }

                CreateTile(row, col);

                // The cell is used without a null check, so every visible position must have a
                // cell.
                CellModel cell = _model.GetCellAt(row, col);

                DrawStreaming(cell);

                if (cell.HasAddition())
                {
                    Addition add = AssetUtility.CreateAddition(cell.addition, true);                    
                    this.AddItem(add);
                }

                // An element covering several cells is created once. The GetElement check skips
                // cells whose element already has a view.
                if (cell.HasElement() && GetElement(cell.element) == null)
                {
                    // The second argument is true when the element is not flagged IsGridUnMasked
                    // and its range is not inside the current camera viewport.
                    Element ele = AssetUtility.CreateElement(cell.element, (!cell.element.IsGridUnMasked && !GridCamera.current.viewport.IsIn(cell.element.range)));
                    this.AddItem(ele);

                    // Power supplies and lamps set _hasLampe, which enables the light-road map
                    // built next in Start. Books add a BookTargetData that starts with nothing
                    // collected.
                    if (cell.element.type == ElementType.PowerSupply) 
                    {
                        _powerSupplyList.Add(cell.element);
                        _hasLampe = true;
                    }
                    else if (cell.element.type == ElementType.Lampe) 
                    {
                        _lampeList.Add(cell.element);
                        _hasLampe = true;
                    }
                    else if (cell.element.type == ElementType.Book)
                    {
                        BookTargetData data = new BookTargetData();
                        data.beCollected = false;
                        data.color = cell.element.targetColor;
                        data.numRequire = cell.element.targetNum;
                        data.numCollected = 0;
                        data.model = cell.element;
                        _bookTargetDataList.Add(data);
                    }
                }
                
                // Chain obstacles get no view here and are left to ChainController, which
                // InitChains builds later from the same model.
                if (cell.HasObstacle() && cell.obstacle.type != ObstacleType.Chain)
                {
                    this.AddItem(AssetUtility.CreateObstacle(cell.obstacle, !GridCamera.current.viewport.IsIn( cell.obstacle.range )));
                }

                if(cell.HasConveyor() )
                {
                    this.InitConveyorView(cell.conveyor);
                }

                if (cell.HasRoadNode())
                {
                    this.AddRoadNodeView(AssetUtility.CreateRoadNodeView(cell.roadNodeModel));
                }

                if (cell.HasDyeRug())
                {
                    AddDyeRugView(AssetUtility.CreateDyeRug(cell.dyeRug, true));
                }
                
                if (cell.isExit)
                {
                    _exits.Add(cell);
                }

                if (cell.hasJam)
                {
                    AddJamView(cell, AssetUtility.CreateJamView(cell, true));
                }

                // Curtains and planks span several cells but are created only at their left-corner
                // cell, so each gets one view. Each adjusts its z against this grid before being
                // stored.
                if (cell.isCellInCurtainLeftCornor)
                {
                    var curtain = AssetUtility.CreateCurtain(cell.Curtain);
                    curtain.AdjustZOrder(this);
                    this.AddCurtain(cell.Curtain, curtain);
                }
                
                if (cell.isCellInPlankLeftCornor)
                {
                    var plank = AssetUtility.CreatePlank(cell.Plank);
                    plank.AdjustZOrder(this);

                    this.AddPlank(cell.Plank, plank);


                    // Places the plank's capacity text at the plank's centre column, 0.38 below
                    // its centre row, at z -9. Example: col 2, colSpan 3, row 1, rowSpan 2 gives x
                    // = 2 + 1.5 - 0.5 = 3 and y = 1 + 1 - 0.88 = 1.12.
                    var targetNumPos = new Vector3(cell.Plank.col + (cell.Plank.colSpan*0.5f) - 0.5f, cell.Plank.row + (cell.Plank.rowSpan*0.5f) - 0.88f, -9.0f);
                    GameObject obj = LevelController.Current.uiEffectContainer.ShowUI(cell.Plank.Capacity.ToString(), LevelController.Current.uiEffectContainer.canvasDefault_1, "Level/GridText/PlankTargetNumText", targetNumPos);
                    if (obj == null)
                    {
                        MTDebug.LogError("[Grid.InitCells] Plank's Target Num Text careted faild!");
                    }
                    else
                    {
                        var component = obj.GetComponent<LevelPlankTargetNumView>();
                        if (component != null)
                        {
                            // The text view is bound to the plank's Index and TargetID, the same
                            // pair CheckRepeatPlank uses to tell planks apart.
                            component.InitTarget(cell.Plank.Index, cell.Plank.TargetID);
                        }
                    }
                }
            }
        }
        
        // Fan views come from the model's fan list, not from the cell loop, and are created only
        // when showFans is on.
        if (model.showFans) 
        {
            foreach (CellModel cell in model.fans)
            {
                FanView view = AssetUtility.CreateFanView(cell);
                _fans.Add(view);
            }
        }
    }

    public void CollectNormalElement(ElementColor color, int num) 
    {
    }    

    public void InitLampeRoads() 
    {
        // Builds the map only when InitCells found a power supply or lamp. Otherwise the map stays
        // empty.
        if (!_hasLampe) { return; }
        GridRange range = _model.range;
        _lightRoadMap.Clear();
        for (int row = range.minRow; row <= range.maxRow; row++)
        {
            // One list per row, starting from minRow. An entry is 0 for a missing, disabled, shaft
            // or empty cell and for a lamp, and 1 for a power supply.
            List<int> line = new List<int>();
            for (int col = range.minCol; col <= range.maxCol; col++)
            {
                CellModel cell = _model.GetCellAt(row, col);
                if(cell == null || !cell.enable || cell.isShaft || cell.element == null) 
                {
                    line.Add(0);
                    continue;
                }
                // Finds the tile that CreateTile named Tile{row}_{col}. LightRoad later searches
                // the same tile for a child named LightRoad.
                Transform view = GetHolder(GridHolderType.Tiles).Find("Tile" + row + "_" + col);
                if (cell.element.type == ElementType.PowerSupply || cell.element.type == ElementType.Lampe)
                {
                    if (cell.element.type == ElementType.PowerSupply) 
                    {
                        line.Add(1);
                    }
                    else 
                    {
                        line.Add(0);
                    }                   
                }
                else 
                {
                    // Every other element cell gets a hidden, masked road sprite at half scale and
                    // shadow z under its tile, and starts at 0 in the map.
                    line.Add(0);
                    GameObject go = AssetUtility.CreateLightRoad();
                    LevelController.Current.gridMask.MaskGameObject(go);
                    go.transform.SetParent(view);
                    go.transform.localScale = new Vector3(0.5f, 0.5f, 1);
                    go.transform.localPosition = new Vector3(0, 0, ELEMENT_Z_SHADOW);
                    go.SetActive(false);
                }
            }
            _lightRoadMap.Add(line);
        }
    }

    public bool CheckLinkWithPower(List<CellModel> matchCell)
    {
        // A match of fewer than three cells never counts. Otherwise returns true as soon as any
        // matched cell without an obstacle has a path on _lightRoadMap to any power supply without
        // an obstacle. A fresh search runs for each pair, so the cost is matches times supplies
        // searches.
        if (matchCell == null || matchCell.Count < 3) { return false; }
        for (int i = 0; i < matchCell.Count; i++)
        {
            int row = matchCell[i].row;
            int col = matchCell[i].col;
            CellModel cell = _model.GetCellAt(row, col);
            if(cell.HasObstacle()) { continue; }
            for (int j = 0; j < _powerSupplyList.Count; j++)
            {
                int pRow = _powerSupplyList[j].row;
                int pCol = _powerSupplyList[j].col;
                CellModel pCell = _model.GetCellAt(pRow, pCol);
                if (pCell.HasObstacle()) { continue; }
                PathFind pAstar = new PathFind();
                pAstar.AStarSearch(_lightRoadMap, row, col, pRow, pCol);
                // A positive astarPathCount is taken as a found path.
                if (pAstar.astarPathCount > 0)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool CheckLinkWithPower(List<ElementModel> matchCell)
    {
        // Same check as the CellModel overload, reading row and col from the element models
        // instead.
        if (matchCell == null || matchCell.Count < 3) { return false; }
        for (int i = 0; i < matchCell.Count; i++)
        {
            int row = matchCell[i].row;
            int col = matchCell[i].col;
            CellModel cell = _model.GetCellAt(row, col);
            if (cell.HasObstacle()) { continue; }
            for (int j = 0; j < _powerSupplyList.Count; j++)
            {
                int pRow = _powerSupplyList[j].row;
                int pCol = _powerSupplyList[j].col;
                CellModel pCell = _model.GetCellAt(pRow, pCol);
                if (pCell.HasObstacle()) { continue; }
                PathFind pAstar = new PathFind();
                pAstar.AStarSearch(_lightRoadMap, row, col, pRow, pCol);
                if (pAstar.astarPathCount > 0)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool CheckLinkWithPower(int row, int col) {
        // Single-cell form used by the unlight passes. Returns true when a path reaches any
        // unobstructed power supply. The start cell's own obstacle is not checked here.
        for (int i = 0; i < _powerSupplyList.Count; i++)
        {
            int pRow = _powerSupplyList[i].row;
            int pCol = _powerSupplyList[i].col;
            CellModel pCell = _model.GetCellAt(pRow, pCol);
            if (pCell.HasObstacle()) { continue; }
            PathFind pAstar = new PathFind();
            pAstar.AStarSearch(_lightRoadMap, row, col, pRow, pCol);
            if (pAstar.astarPathCount > 0)
            {
                return true;
            }            
        }
        return false;
    }

    public void LightRoad(ElementModel element, bool light, int value = 1)
    {
        // Does nothing for a null element or when the level has no lamps or power supplies.
        if (_hasLampe && element != null) { LightRoad(element.row, element.col, light, value); }        
    }

    public void LightRoad(int row, int col, bool light, int value = 1)
    {
        if (_hasLampe) 
        {
            // Only tiles that received a road sprite in InitLampeRoads change. Power supply, lamp
            // and empty cells keep their map values. The map is indexed by raw row and col, which
            // matches the list positions from InitLampeRoads when the range starts at row 0 and
            // column 0.
            Transform view = GetHolder(GridHolderType.Tiles).Find("Tile" + row + "_" + col);
            Transform lightRoad = view.Find("LightRoad");
            if (lightRoad != null) 
            {
                // Only value 1 toggles the road sprite, while other values change the map entry
                // alone. The entry becomes value when lit and 0 when unlit. For example,
                // LightRoad(r, c, true, 2) stores 2 and leaves the sprite untouched.
                if (value == 1) 
                {
                    lightRoad.gameObject.SetActive(light);
                }
                _lightRoadMap[row][col] = light ? value : 0;
            }           
        }        
    }

    public void UnLightAllUnlinkedRoad() 
    {
        // Sets to 0, and hides, every cell marked 1 that no longer reaches a power supply. Each
        // check reads the map as it stands at that moment, so entries cleared earlier in the pass
        // can cut off later cells.
        for (int i = 0; i < _lightRoadMap.Count; i++)
        {
            for (int j = 0; j < _lightRoadMap[i].Count; j++)
            {
                if (_lightRoadMap[i][j] == 1) 
                {
                    if (!CheckLinkWithPower(i, j)) 
                    {
                        LightRoad(i, j, false, 1);
                    }
                }
            }
        }
    }

    public void CheckLightRoadLinked() 
    {
        
        for (int i = 0; i < _lampeList.Count; i++)
        {
            // Skips lamps already showing the Lampe_on skin and lamps covered by an obstacle.
            if (GetElement(_lampeList[i]).GetAnimSkin() == "Lampe_on") { continue; }
            int row = _lampeList[i].row;
            int col = _lampeList[i].col;
            CellModel cell = _model.GetCellAt(row, col);
            if (cell.HasObstacle()) { continue; }
            // Collects every successful search from this lamp to an unobstructed power supply.
            List<PathFind> pList = new List<PathFind>();
            for (int j = 0; j < _powerSupplyList.Count; j++)
            {
                int pRow = _powerSupplyList[j].row;
                int pCol = _powerSupplyList[j].col;
                CellModel pCell = _model.GetCellAt(pRow, pCol);
                if (pCell.HasObstacle()) { continue; }
                PathFind pAstar = new PathFind();
                pAstar.AStarSearch(_lightRoadMap, row, col, pRow, pCol);
                if (pAstar.astarPathCount > 0)
                {
                    pList.Add(pAstar);
                }
            }
            // Picks the shortest path by astarPathCount, and the first one wins ties. Starting at
            // 99 means only counts below 99 can be chosen. Example: paths of 5 and 3 choose the
            // second.
            int dis = 99;
            int index = -1;
            for (int j = 0; j < pList.Count; j++)
            {
                if (pList[j].astarPathCount < dis) 
                {
                    index = j;
                    dis = pList[j].astarPathCount;
                }
            }
            if (index >= 0) 
            {
                // Turns the lamp on, then unlights every element cell on the chosen path, which
                // sets those map entries to 0 and hides their sprites. It also reports one lamp to
                // the level targets.
                GetElement(_lampeList[i]).SetAnimSkin("Lampe_on");
                PathFind pathFind = pList[index];
                for (int j = 0; j < pathFind.astarPathList.Count; j++)
                {
                    int r = pathFind.astarPathList[j].x;
                    int c = pathFind.astarPathList[j].y;
                    CellModel pureCell = _model.GetCellAt(r, c);
                    LightRoad(pureCell.element, false);
                }
                LevelController.Current.level.TryAddElimItemToTargets(ItemType.Element, (int)ElementType.Lampe, ElementColor.None);
                //灯亮后，将未连接路清除
                UnLightAllUnlinkedRoad();
            }
        }
    }

    /// <summary>
    /// NonSerialized keeps Unity from saving this dictionary with the component.
    /// </summary>
    [System.NonSerialized]
    public Dictionary<int, Transform> waterViews = new Dictionary<int, Transform>();
            
    // scape
    void InitScapes()
    {
        buttonLines = new Dictionary<KeyValuePair<GridPosition, GridPosition>, SkeletonAnimation>();
        // Only the cell above (row+1) and the cell to the right (col+1) are checked, so each
        // adjacent button pair is joined once and its key stays unique for Dictionary.Add.
        GridPosition[] posOffsets = { new GridPosition(1, 0), new GridPosition(0, 1) };
        float lineScale = 0.8f;
        GridRange range = _model.range;
        for (int row = range.minRow; row <= range.maxRow; row++)
        {
            for (int col = range.minCol; col <= range.maxCol; col++)
            {
                CellModel cell = _model.GetCellAt(row, col);
                if (cell == null || !cell.HasElement() || !cell.element.isButton) { continue; }
                for (int i = 0; i < posOffsets.Length; i++)
                {
                    CellModel cell2 = _model.GetCellAt(row + posOffsets[i].row, col + posOffsets[i].col);
                    if (cell2 == null) { continue; }
                    if (cell2.HasElement() && cell2.element.isButton && cell2.element.subType == cell.element.subType)
                    {
                        GameObject line = AssetUtility.CreateButtonLine();
                        SkeletonAnimation lineAnim = line.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
                        line.transform.SetParent(GetHolder(GridHolderType.Elements));
                        // The line sits at the midpoint of the two cells, at z 0.1 in the Elements
                        // holder. Buttons at (2,3) and (3,3) put it at x 3, y 2.5 and rotate it 90
                        // degrees because the rows differ.
                        float posRow = (cell2.row + cell.row) * 0.5f;
                        float posCol = (cell2.col + cell.col) * 0.5f;
                        line.transform.localPosition = new Vector3(posCol, posRow, 0.1f);
                        line.transform.localScale = new Vector3(lineScale, lineScale, 0);
                        if (cell.row - cell2.row != 0)
                        {
                            line.transform.Rotate(0f, 0f, 90f);
                        }
                        KeyValuePair<GridPosition, GridPosition> key = new KeyValuePair<GridPosition, GridPosition>(cell.pos, cell2.pos);
                        buttonLines.Add(key, lineAnim);                        
                    }
                }
            }
        }
    }

    void InitCollections() 
    {
        for (int i = 0; i < _model.collections.Count; i++)
        {
            // Builds a view for each collection in the model's list, keyed by its starting cell.
            CreateCollection(_model.collections[i]);
        }
    }
    
    void InitOutBubbleNozzles()
    {
        List<OutBubbleNozzleModel> nozzles = _model.outBubbleNozzles;
 
        for (int i = 0; i < nozzles.Count; i++)
        {
            OutBubbleNozzleModel nozzle = nozzles[i];
            OutBubbleNozzle view = AssetUtility.CreateOutBubbleNozzle(nozzle, false);
            this.AddItem(view);

            // When the current grid's camera has a preview, nozzles start hidden but are still in
            // _items.
            if (LevelController.Current.level.currentGrid.cameraInfo.HasPreview)
            {
                view.gameObject.SetActive(false);
            }
        }
    }

    //location地图装修完成后，刷新格子的显示属性
    public void RereshAllCells()
    {
        // Walks item views that are active in the hierarchy and enables or disables each one's
        // skeleton animation, depending on whether it lies in LevelController's visibility range.
        // Fairy destinations, lollipops, fairies and bubble nozzles are left as they are.
        Dictionary<ItemModel, ItemView>.Enumerator itemEnumerator = _items.GetEnumerator();
        while (itemEnumerator.MoveNext())
        {
            ItemView view = itemEnumerator.Current.Value;
            if (view != null && view.gameObject != null && view.gameObject.activeInHierarchy)
            {
                if (view is Element)
                {
                    Element element = view as Element;
                    ElementModel model = element.element;
                    if (model == null) continue;
                    if (model.type == ElementType.FairyDestination || model.type == ElementType.Lollipop || model.type == ElementType.Fairy)
                    {
                        continue;
                    }
                }

                if (view is OutBubbleNozzle)
                {
                    continue;
                }

                //在玩家视野范围内，开启动画，反之则禁用
                UpdateVisibilityBaseOnPosition(view.anim);
            }
        }

        if (_borders != null)
        {
            Dictionary<BorderModel, BorderView>.Enumerator borderEnumerator = _borders.GetEnumerator();
            while (borderEnumerator.MoveNext())
            {
                ItemView borderView = itemEnumerator.Current.Value;
                if (borderView != null && borderView.gameObject != null && borderView.gameObject.activeInHierarchy)
                {
                    UpdateVisibilityBaseOnPosition(borderView.anim);
                }
            }
        }

        if (_jams != null) 
        {
            // Jam views get the same visibility treatment as the items, and dye rug views follow.
            foreach (KeyValuePair<CellModel, JamView> pair in _jams)
            {
                JamView view = pair.Value;
                if (view != null && view.gameObject != null && view.gameObject.activeInHierarchy)
                {
                    UpdateVisibilityBaseOnPosition(view.anim);
                }
            }
        }

        if (_dyeRugs != null)
        {
            foreach (KeyValuePair<DyeRug, DyeRugView> pair in _dyeRugs)
            {
                DyeRugView view = pair.Value;
                if (view != null && view.gameObject != null && view.gameObject.activeInHierarchy)
                {
                    UpdateVisibilityBaseOnPosition(view.anim);
                }
            }
        }
    }
    
    // 关闭玩家视野范围外的动画
    private void UpdateVisibilityBaseOnPosition(SkeletonAnimation anim) 
    {
        if (anim == null)
        {
            return;
        }

        // Uses the animation's world position against LevelController.visibilityRange. Views
        // without a SkeletonAnimation are ignored.
        Vector3 pos = anim.transform.position;
        bool isInRange = LevelController.Current.visibilityRange.Contains(pos);
                
        anim.enabled = isInRange;
    }

    void InitTeleporters()
    {
        Dictionary<int, Portal> portals = _model.portals;
        foreach (KeyValuePair<int, Portal> pair in portals)
        {
            Portal portal = pair.Value;
            // Each portal needs both ends. A portal with a missing end is logged with its id and
            // known positions and skipped, so neither end gets a view.
            if (portal.teleIn == null || portal.teleOut == null)
            {
                string inPos = portal.teleIn != null ? portal.teleIn.pos.ToString() : "null";
                string outPos = portal.teleOut != null ? portal.teleOut.pos.ToString() : "null";
                MTDebug.LogErrorFormat("Invalid Portal id:{0} in:{1} out:{2}", portal.id, inPos, outPos);
                continue;
            }
            // Both ends are created under the OutElements holder. The views are not stored, so
            // nothing here looks them up later.
            Transform teleView = AssetUtility.CreatePortal(portal.teleIn).transform;
            GetHolder(GridHolderType.OutElements).AddChild(teleView);
            teleView = AssetUtility.CreatePortal(portal.teleOut).transform;
            GetHolder(GridHolderType.OutElements).AddChild(teleView);
        }
    }

    void InitExit()
    {
        if (_exits != null)
        {
            for (int i = 0; i < _exits.Count; i++)
            {
                CellModel exitModel = _exits[i];

                //创建出口，但不设位置
                Transform view = AssetUtility.CreateExit(exitModel).transform;
                GetHolder(GridHolderType.OutElements).AddChild(view);

                // Offsets the exit half a cell from its cell toward its direction and turns it.
                // Down gives angle 0 and y -0.5, up gives 180 and y +0.5, left gives 270 and x
                // -0.5, and right gives 90 and x +0.5. Example: an exit at row 0, col 3 facing
                // down sits at local (3, -0.5). Any other direction leaves it at the cell centre
                // with angle 0.
                Vector2 exitDireciton = exitModel.direction;

                float offest1 = 0.5f;
                float offest2 = 0.5f;
                float angle = 0f;
                float offY = 0f;
                if (exitDireciton == Vector2.down)
                {
                    offY = -offest2;
                    angle = 0f;
                }
                else if (exitDireciton == Vector2.up)
                {
                    offY = offest2;
                    angle = 180f;
                }

                float offX = 0f;
                if (exitDireciton == Vector2.left)
                {
                    offX = -offest1;
                    angle = 270f;
                }
                else if (exitDireciton == Vector2.right)
                {
                    offX = offest1;
                    angle = 90f;
                }
                view.localPosition = new Vector3(exitModel.col + offX, exitModel.row + offY, 0f);
                view.localEulerAngles = new Vector3(0f, 0f, angle);
            }
        }
    }

    void CreateTile(int row, int col)
    {
        // Picks atlas index 0 or 15 by the parity of row + col, which gives a checkerboard. The
        // atlas has a 3-pixel margin and 4-pixel gaps between 100-pixel tiles. Index 15 maps to
        // column 15/4 = 3 and row 15%4 = 3, so x = y = 3 + 3 * 104 = 315. Index 0 sits at (3, 3).
        int tileIndex1 = (row + col) % 2 * 15;
        Rect tileRect = new Rect(0, 0, TILE_WIDTH, TILE_HEIGHT);
        tileRect.x = 3 + tileIndex1 / 4 * (TILE_WIDTH + 4);
        tileRect.y = 3 + tileIndex1 % 4 * (TILE_HEIGHT + 4);
        Vector2 pivot = new Vector2(0.5f, 0.5f);
        // At 100 pixels per unit, one tile is one world unit, which matches the one-unit cell
        // spacing used for all positions here.
        Sprite tileSprite = Sprite.Create(tilesTexture, tileRect, pivot, TILE_PIXELS_PER_UNIT);

        GameObject tileObj = new GameObject("Tile" + row + "_" + col);
        SpriteRenderer spriteRenderer = tileObj.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = tileSprite;

        Transform tile = tileObj.transform;
        // Tiles sit at x = col, y = row. Their name Tile{row}_{col} is what InitLampeRoads and
        // LightRoad search for.
        tile.localPosition = new Vector3(col, row, 0);
        GetHolder(GridHolderType.Tiles).AddChild(tile);
        LevelController.Current.gridMask.MaskGameObject(tileObj);
    }

    public void UpdateWaterView(int id)
    {
    }

    public void AddItem(ItemView view)
    {
        // Views are registered only by their model. Parenting and z are left to the view's own
        // setup.
        AddItemToMap(view);
    }

    public void DestroyItem(ItemView view, bool putInPool = true)
    {
        if(view == null || view.gameObject == null) 
        {
            return;
        }
        
        // OnRecycled runs while the view is still in _items, before RemoveFromMap drops it.
        view.OnRecycled();

        RemoveFromMap(view);
        
        // A view carrying its own PooledObj component only triggers an error log, and destruction
        // continues.
        if(view.GetComponent<PooledObj>() != null)
        {
            MTDebug.LogError("柳俊错误：GridItemView不允许直接被缓存：" + view.name);
        }

        // With pooling, pooledObj goes back to the pool, and the view's GameObject is destroyed
        // separately when it is a different object. Without pooling, the view's GameObject is
        // destroyed outright.
        if (putInPool)
        {
            AssetUtility.PoolDestroy(view.pooledObj);

            if (view.pooledObj != view.gameObject)
            {
                GameObject.Destroy(view.gameObject);
            }
        }
        else
        {
            GameObject.Destroy(view.gameObject);
        }
    }

    public void AddItemToMap(ItemView view)
    {
        // Dictionary.Add throws when the model already has a view, so DestroyItem or RemoveFromMap
        // must run first to replace one.
        _items.Add(view.model, view);
    }

    public void RemoveFromMap(ItemView view)
    {
        if (view == null)
        {
            return;
        }
        // A view with no model was never keyed, so there is nothing to remove.
        if(view.model == null)
        {
            return;
        }

        if (_items.ContainsKey(view.model))
        {
            _items.Remove(view.model);
        }
    }

    void DestroyCollection(CollectionModel model)
    {
        // Goes through GetCollection, so a _temp entry is preferred. The map entry itself is left
        // in _collections.
        Collection collection = GetCollection(model);
        if (collection != null)
        {
            GameObject.Destroy(collection);
        }
    }

    void OnDestroy()
    {
        // When the grid goes away, item and jam GameObjects are returned to ObjectPool.
        if (items != null)
        {
            foreach (KeyValuePair<ItemModel, ItemView> pair in items)
            {
                ItemView item = pair.Value;
                if (item != null)
                {
                    ObjectPool.PoolDestroy(item.gameObject);
                }
            }
        }
        if (_jams != null)
        {
            foreach (KeyValuePair<CellModel, JamView> pair in _jams)
            {
                JamView jam = pair.Value;
                if (jam != null)
                {
                    ObjectPool.PoolDestroy(jam.gameObject);
                }
            }
        }
    }
        
    /// <summary>
    /// Collection views keyed by "row_col". A collection moved onto an occupied cell goes under
    /// "row_col_temp" until RefreshMovedCollections folds it back.
    /// </summary>
    Dictionary<string, Collection> _collections;

    //collections  
    
    public Collection GetCollection(CollectionModel model)
    {
        // The _temp key is checked first, so while two collections share a cell this returns the
        // one moved in.
        string key_origin = model.row + "_" + model.col + "_temp";
        if (_collections.ContainsKey(key_origin)) 
        {
            return _collections[key_origin];
        }
        key_origin = model.row + "_" + model.col;
        if (_collections.ContainsKey(key_origin))
        {
            return _collections[key_origin];
        }
        return null;
    }

    void CreateCollection(CollectionModel model)
    {
        string resource = model.GetResource();
        string cellKey = model.row + "_" + model.col;
        string folder = "Collections/";
        // Antique collections load from Elements/, and all other types load from Collections/.
        if (model.type == CollectionType.Antique) 
        {
            folder = "Elements/";
        }

        float specialScale = 1f;

        if(model.type == CollectionType.ToyUnicorn)
        {
            int maxRowCol = System.Math.Max(model.rowSpan, model.colSpan);
            int minRowCol = System.Math.Min(model.rowSpan, model.colSpan);

            // For ToyUnicorn, the resource suffix and scale come from the ratio of the longer span
            // to the shorter, matched within 0.01. A ratio of 1 gives 1x1 and scale 0.2 * colSpan.
            // A ratio of 2 gives 1x2 and 0.5 * shorter span. A ratio of 1.5 gives 2x3 and 0.25 *
            // shorter span. A ratio of 4/3 gives 3x4 and scale 1. Example: rowSpan 3, colSpan 2
            // gives 1.5, so 2x3 at scale 0.5. Any other ratio keeps the plain resource at scale 1.
            float r_c = (float)maxRowCol / minRowCol;
            float delta = 0.01f;
            float rc_1 = 1f;
            float rc_2 = 2f;
            float rc_3 = 1.5f;
            float rc_4 = (1f / 0.75f);

            if (r_c > rc_1 - delta && r_c < rc_1 + delta)
            {
                resource = resource + "1x1";
                specialScale = 0.2f * model.colSpan;
            }
            else if (r_c > rc_2 - delta && r_c < rc_2 + delta)
            {
                resource = resource + "1x2";
                specialScale = 0.5f * minRowCol;
            }
            else if (r_c > rc_3 - delta && r_c < rc_3 + delta)
            {
                resource = resource + "2x3";
                specialScale = 0.25f * minRowCol;
            }
            else if (r_c > rc_4 - delta && r_c < rc_4 + delta)
            {
                resource = resource + "3x4";
            }
        }

        GameObject obj = AssetUtility.CreateCollection(folder + resource);
        obj.name = resource + "." + cellKey;
        Transform trans = obj.transform;
        // offsetX and offsetY divide the spans to give the scale of non-unicorn prefabs. The
        // defaults are 1 and 2, with 3 for ducks and 1.63 for mice and antiques. Antiques also
        // start hidden.
        float offsetX = 1f;
        float offsetY = 2f;
        if (model.type == CollectionType.ToyDuck)
        {
            offsetX = 3f;
            offsetY = 3f;
        }
        else if(model.type == CollectionType.ToyUnicorn)
        {
            offsetX = specialScale;
            offsetY = specialScale;
        }
        else if (model.type == CollectionType.Mice) 
        {
            offsetX = 1.63f;
            offsetY = 1.63f;
        }
        else if(model.type == CollectionType.Antique)
        {
            offsetX = 1.63f;
            offsetY = 1.63f;

            obj.SetActive(false);
        }

        float z = 0f;
        if (model.type == CollectionType.Mice) 
        {
            z = 0.2f;
        }

        Vector2 dir = model.dir;
        // Unicorns use a uniform scale and sit at the centre of their span in both orientations.
        if(model.type == CollectionType.ToyUnicorn)
        {
            if (dir == Vector2.left || dir == Vector2.right)
            {
                trans.localScale = new Vector3(specialScale, specialScale, 1f);
                trans.localPosition = new Vector3(model.col + model.colSpan * 0.5f - 0.5f, model.row + model.rowSpan * 0.5f - 0.5f, z);
            }
            else
            {
                trans.localScale = new Vector3(specialScale, specialScale, 1f);
                trans.localPosition = new Vector3(model.col + model.colSpan * 0.5f - 0.5f, model.row + model.rowSpan * 0.5f - 0.5f, z);
            }
        }
        else
        {
            // Other collections scale each axis by span over offset, swapping the row and column
            // spans when facing left or right to match the 90-degree turn applied below. The
            // position reduces to the span centre, col + colSpan * 0.5 - 0.5. Example: facing up,
            // colSpan 2, rowSpan 4 and default offsets give scale (2, 2), x = col + 0.5 and y =
            // row + 1.5.
            if (dir == Vector2.left || dir == Vector2.right)
            {
                trans.localScale = new Vector3(model.rowSpan / offsetX, model.colSpan / offsetY, 1f);
                trans.localPosition = new Vector3(model.col + (model.colSpan / offsetY) * (offsetY * 0.5f) - 0.5f, model.row + (model.rowSpan / offsetX) * (offsetX * 0.5f) - 0.5f, z);
            }
            else
            {
                trans.localScale = new Vector3(model.colSpan / offsetX, model.rowSpan / offsetY, 1f);
                trans.localPosition = new Vector3(model.col + (model.colSpan / offsetX) * (offsetX * 0.5f) - 0.5f, model.row + (model.rowSpan / offsetY) * (offsetY * 0.5f) - 0.5f, z);
            }
        }

        // Left turns 90, right -90 and down 180. Up or any other direction stays at 0.
        int rotationZ = 0;
        if (dir == Vector2.left)
        {
            rotationZ = 90;
        }
        else if (dir == Vector2.right)
        {
            rotationZ = -90;
        }
        else if (dir == Vector2.down)
        {
            rotationZ = 180;
        }
        trans.localRotation = Quaternion.Euler(0f, 0f, rotationZ);        
        GetHolder(GridHolderType.Conveyors).AddChild(trans);
        Collection collection = obj.AddComponent<Collection>();
        collection.model = model;

        // Registered under the plain cell key. Dictionary.Add throws if another collection already
        // holds that key.
        _collections.Add(cellKey, collection);
        
        // Mice are hidden after registration and antiques were hidden earlier. Both stay in the
        // map.
        if (model.type == CollectionType.Mice) 
        {
            obj.SetActive(false);
        }
    }

    /// <summary>
    /// Created by the first InitConveyorView call, so it stays null in a grid without conveyors.
    /// </summary>
    Dictionary<GridPosition, ConveyorView> _conveyors;
    void InitConveyorView(Conveyor cModel)
    {
        string resource = Conveyor.GetConveyorViewResource(cModel.isTurn);
        string cellKey = cModel.pos.row + "_" + cModel.pos.col;
       
        // The fourth argument is true only for turning conveyors that are not clockwise.
        GameObject obj = AssetUtility.CreateConveyor(resource, cModel.pos, cModel.outDirection, (cModel.isTurn && !cModel.isClockWise), cModel.isLowered);
        obj.name = resource + "." + cellKey;
        ConveyorView view = obj.AddComponent<ConveyorView>();
        view.model = cModel;
        Transform parent = GetHolder(GridHolderType.Conveyors);
        parent.AddChild(obj.transform);
        if (_conveyors == null) 
        {
            _conveyors = new Dictionary<GridPosition, ConveyorView>();
        }
        _conveyors.Add(cModel.pos, view);

        // A lowered tele-in conveyor also gets a straight, lowered piece on the next cell in its
        // out direction, named with _under. That piece is parented but not kept in _conveyors, and
        // the next cell must exist.
        if (cModel.isTeleIn && cModel.isLowered)
        {
            resource = Conveyor.GetConveyorViewResource(false);
            CellModel outCell = _model.GetCellByDirection(cModel.pos.row, cModel.pos.col, cModel.outDirection);
            Vector2 direction = cModel.outDirection;            
            GameObject obj2 = AssetUtility.CreateConveyor(resource, outCell.pos, direction, false, true);
            obj2.name = resource + "_under" + outCell.row + "_" + outCell.col;
            parent.AddChild(obj2.transform);
        }
    }

    public void ResetItemZOrder(ItemView view)
    {
        view.AdjustZOrder(this);
    }

    public float GetZOrder(int row, int col)
    {
        // Orders cells row by row from the top of the active range. The index is (maxRow - row) *
        // colSpan + (col - minCol), multiplied by GridZInterval. Example: minCol 0, maxRow 8,
        // colSpan 9, row 7, col 2 gives 1 * 9 + 2 = 11 intervals, while row 8, col 0 gives 0.
        return LevelController.Current.GridZInterval * ((_model.activeRange.maxRow - row) * _model.activeRange.colSpan + col - _model.activeRange.minCol);
    }

    public void ResetElementZOrders()
    {
        int minRow = _model.activeRange.minRow;
        int maxRow = _model.activeRange.maxRow;
        int minCol = _model.activeRange.minCol;
        int maxCol = _model.activeRange.maxCol;
        // Walks the active range from the top row down and left to right, asking each element view
        // to recompute its z. An empty cell gives a null element model, which GetElement turns
        // into null.
        for (int row = maxRow; row >= minRow; row--)
        {
            for (int col = minCol; col <= maxCol; col++)
            {
                CellModel cellModel = _model.GetActiveCellAt(row, col);
                if (cellModel != null)
                {
                    Element element = GetElement(cellModel.element);
                    if (element != null)
                    {
                        element.AdjustZOrder(this);
                    }
                }
            }
        }
    }
    
    //for collection move

    public void RemoveCollection(string key)
    {
        // Takes the full key, including any _temp suffix. The Collection object itself is not
        // destroyed.
        _collections.Remove(key);
    }

    public void TryRemoveMouseCollection(CollectionModel model) 
    {
        // Removes at most one entry: the _temp key if it is present, otherwise the plain key for
        // the model's current row and col.
        string key_origin = model.row + "_" + model.col + "_temp";
        if (_collections.ContainsKey(key_origin))
        {
            _collections.Remove(key_origin);
            return;
        }
        else 
        {
            key_origin = model.row + "_" + model.col;
            if (_collections.ContainsKey(key_origin))
            {
                _collections.Remove(key_origin);                
                return;
            }
        }
    }

    public void MoveCollection(CollectionModel model, int originRow, int originCol, int replaceRow, int replaceCol)
    {
        // Moves the entry under the origin key to the target key. If the target key is taken, the
        // moved entry goes under the _temp key instead. The model's row and col and the GameObject
        // name follow the new key. Nothing happens when the origin key is absent, including when
        // the collection is itself stored under a _temp key.
        string cellkey_origin = originRow + "_" + originCol;
        
        //改变Map状态
        List<string> removes = new List<string>();
        if (_collections.ContainsKey(cellkey_origin))
        {
            Collection value = _collections[cellkey_origin];
            _collections.Remove(cellkey_origin);
            string cellKey = replaceRow + "_" + replaceCol;
            if (_collections.ContainsKey(cellKey))
            {
                cellKey = cellKey + "_temp";
            }

            //add new in map
            _collections.Add(cellKey, value);

            removes.Add(cellkey_origin);

            value.model.row = replaceRow;
            value.model.col = replaceCol;

            // The name uses the resource of the model passed in, not of value.model.
            string resource = model.GetResource();
            value.name = resource + "." + cellKey;
        }

        //清除原来map状态
        for (int i = 0; i < removes.Count; i++) 
        {
            _collections.Remove(removes[i]);
        }        
    }
    
    //鼠标前移动状态，拖动放下
    public void RefreshMovedCollections()
    {
        // Changes are gathered first and applied after the loop, because changing _collections
        // while enumerating its Keys throws.
        List<string> removes = new List<string>();
        Dictionary<string, Collection> adds = new Dictionary<string, Collection>();
        foreach (string collectionKey in _collections.Keys) 
        {
            // For each _temp key, the plain key's entry, if any, is dropped from the map without
            // being destroyed. The temp collection then takes over the plain key and is renamed.
            // Example: with 3_4 and 3_4_temp present, only 3_4 remains, holding the collection
            // from 3_4_temp.
            if(collectionKey.Contains("_temp") ) 
            {
                string cellkey_origin = collectionKey.Substring(0, collectionKey.Length - "_temp".Length);
                if (_collections.ContainsKey(cellkey_origin)) 
                {
                    removes.Add(cellkey_origin);
                }
                removes.Add(collectionKey);               
                adds.Add(cellkey_origin, _collections[collectionKey]);
            }
        }
        //清除map中那些坐标模糊的对象
        for (int i = 0; i < removes.Count; i++)
        {
            _collections.Remove(removes[i]);
        }
        //更新map中那些坐标模糊的对象
        foreach (var item in adds) 
        {
            CollectionModel model = adds[item.Key].model;
            string resource = model.GetResource();
            adds[item.Key].name = resource + "." + item.Key;

            _collections.Add(item.Key, item.Value);
        }
    }

    //Cottoncandy
    void InitCornerItems()
    {
        // The corner grid is created only for cotton candy corner models, and its views are then
        // refreshed over the whole active range at once.
        if (_model.cornerModel != null && _model.cornerModel.itemChecker.BundleType() == ElementType.CottonCandy)
        {
            _cornerItemGrid = new CornerItemGrid(GetHolder(GridHolderType.Foams), _model.cornerModel);
            UpdateCornerItemViews(_model.activeRange);
        }
    }

    void InitChains() 
    {
        // The chain controller is created for every grid. It receives the model and the Obstacles
        // holder, covering the Chain obstacles that InitCells skipped.
        _chainController = new ChainController();
        _chainController.Init(_model, GetHolder(GridHolderType.Obstacles));
    }

    void InitToyTrain() 
    {
        if (!model.trainModel.IsActive())
        {
            return;
        }

        // The train object is hidden from the hierarchy window and not parented to the grid.
        // GridToyTrain receives the model through Init.
        GameObject toyTrainGO = new GameObject("ToyTrain");
        toyTrainGO.hideFlags = HideFlags.HideInHierarchy;

        _toyTrain = toyTrainGO.AddComponent<GridToyTrain>();
        _toyTrain.Init(model.trainModel);
    }

    public void UpdateCornerItemViews(GridRange range)
    {
        // Refreshes the corner model data for the range first, then the views. It relies on
        // _cornerItemGrid from InitCornerItems.
        if (_model.cornerModel != null)
        {
            _model.cornerModel.Refresh(range);
            _cornerItemGrid.RefreshViews(range);
        }
    }

    // Update is called once per frame
    public void Update()
    {

    }
    
    void DrawStreaming(CellModel cell)
    {
        if (!_debugGuidesHolder.gameObject.activeSelf)
        {
            return;
        }

        // Debug-only drawing of a cell's flow path: a generator marker, an arrow from the previous
        // cell, and a tail marker where the path ends.
        int row = cell.row;
        int col = cell.col;
        Vector2 direct = cell.direction;

        if (cell.HasGenerator())
        {
            GameObject debugObj = AssetUtility.InstantiatePrefab("Level/Grid/Debug/genPoint", true);
            Transform debugView = debugObj.transform;
            // The generator marker sits on the cell when the path ends here. Otherwise it sits
            // half a cell against the flow direction.
            if (cell.next == null)
            {
                debugView.position = new Vector3(col, row, 0f);
            }
            else
            {
                debugView.position = new Vector3(col - direct.x * 0.5f, row - direct.y * 0.5f, 0f);
            }
            _debugGuidesHolder.AddChild(debugView);
        }

        if (cell.prev != null)
        {
            // The arrow is drawn halfway out of the previous cell along its direction. A generator
            // with no previous cell gets an arrow 0.2 back from its own cell.
            DrawArrow(cell.prev.row, cell.prev.col, cell.prev.direction, 0.5f);
        }
        else if (cell.HasGenerator())
        {
            DrawArrow(cell.row, cell.col, direct, -0.2f);
        }
        if (cell.next == null)
        {
            // The tail marker sits half a cell past the cell along its direction.
            GameObject debugObj = AssetUtility.InstantiatePrefab("Level/Grid/Debug/tailPoint", true);
            Transform debugView = debugObj.transform;
            debugView.position = new Vector3(col + direct.x * 0.5f, row + direct.y * 0.5f, 0f);
            _debugGuidesHolder.AddChild(debugView);
        }
    }

    void DrawArrow(int row, int col, Vector2 direction, float offset)
    {
        if (!_debugGuidesHolder.gameObject.activeSelf)
        {
            return;
        }

        if (direction == Vector2.zero)
        {
            return;
        }

        float posX = col;
        float posY = row;
        float angle = 0f;
        // Vertical directions shift y by offset and give angle 90 + y * 90, so up is 180 and down
        // is 0. Horizontal directions shift x and give x * 90, so right is 90 and left is -90. Any
        // other non-zero direction draws at the cell centre with angle 0.
        if (direction == Vector2.up || direction == Vector2.down)
        {
            posX = col;
            posY = row + direction.y * offset;
            angle = 90f + direction.y * 90f;
        }
        else if (direction == Vector2.left || direction == Vector2.right)
        {
            posX = col + direction.x * offset;
            posY = row;
            angle = direction.x * 90f;
        }
        GameObject debugObj = AssetUtility.InstantiatePrefab("Level/Grid/Debug/arrow", true);
        Transform debugView = debugObj.transform;
        debugView.position = new Vector3(posX, posY, 0f);
        debugView.eulerAngles = new Vector3(0f, 0f, angle);
        _debugGuidesHolder.AddChild(debugView);
    }

    //将所有已经点亮的还原
    public void CheckRoadLight()
    {
        // First folds every 2 back to 1. Then it lights each 1 that reaches a power supply and
        // unlights each 1 that does not, using value 1 so that the road sprites follow the map.
        for (int i = 0; i < _lightRoadMap.Count; i++)
        {
            for (int j = 0; j < _lightRoadMap[i].Count; j++)
            {
                if (_lightRoadMap[i][j] == 2)
                {
                    _lightRoadMap[i][j] = 1;
                }
            }
        }
        //未连接的可消除元素
        for (int i = 0; i < _lightRoadMap.Count; i++)
        {
            for (int j = 0; j < _lightRoadMap[i].Count; j++)
            {
                if (_lightRoadMap[i][j] == 1)
                {
                    if (!CheckLinkWithPower(i, j))
                    {
                        LightRoad(i, j, false, 1);
                    }
                    else
                    {
                        LightRoad(i, j, true, 1);
                    }
                }
            }
        }
    }
}
