/*
 * Models one puzzle board and the small coordinate types it uses. GridModel.Create runs Init,
 * whose order matters: camera info sets activeRange, borders and cells are built, water info is
 * read, then conveyor belts, collections and bubble nozzles follow, and ResetStreams last links
 * cells into flow chains from heads to tails. Borders live in a dictionary keyed by doubled
 * coordinates, so cell (r, c) sits at (2r, 2c) and its edges sit at odd offsets. Doors,
 * lawnmowers, planks and telephones are kept in sorted linked lists that later calls consume one
 * hit at a time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using QuabeRex;
using QuabeRex.Utils;


/// 1x1 规格的网格坐标（M*N）
public struct GridPosition {
	/// 网格行（0 - M）
	public int row;
	/// 网格列（0 - N）
	public int col;

	public GridPosition(int r, int c) {
		this.row = r;
		this.col = c;
	}

	/// <summary>
	/// Returns a fresh (-1, -1) on every read, which lies outside any range whose minimum row and
	/// column are 0 or more.
	/// </summary>
	public static GridPosition invalid {
		get {
			return new GridPosition(-1, -1);
		}
	}

	public GridPosition Add(int deltaR, int deltaC) {
		return new GridPosition(this.row + deltaR, this.col + deltaC);
	}

	/// <summary>
	/// Manhattan distance: from (1, 2) to (4, 0) it is 3 + 2 = 5.
	/// </summary>
	public int DistanceTo(int r, int c) {
		return Mathf.Abs(this.row - r) + Mathf.Abs(this.col - c);
	}

	public override string ToString() {
		return string.Format("[GridPosition:({0},{1})]", row, col);
	}
	public override bool Equals(object obj) {
        return obj is GridPosition && this == (GridPosition)obj;
	}
	/// <summary>
	/// Shifting col before the XOR keeps (r, c) and (c, r) from always colliding, as plain row ^
	/// col would make them; for example (1, 2) hashes to 9 and (2, 1) to 6.
	/// </summary>
	public override int GetHashCode() {
        return row.GetHashCode() ^ (col.GetHashCode() << 2);
	}
	public static bool operator ==(GridPosition a, GridPosition b) {
		return a.row == b.row && a.col == b.col;
    }
	public static bool operator !=(GridPosition a, GridPosition b) {
        return a.row != b.row || a.col != b.col;
    }
}

/// 1x1 规格的网格尺寸（M*N）
public struct GridSize {
	/// M
	public int rowSpan;
	/// N
	public int colSpan;
	public GridSize(int rows, int cols) {
		this.rowSpan = rows;
		this.colSpan = cols;
	}
	public override string ToString() {
        return string.Format("[GridSize:({0},{1})]", rowSpan, colSpan);
	}
	public override bool Equals(object obj) {
        return obj is GridSize && this == (GridSize)obj;
    }
	public override int GetHashCode() {
        return rowSpan.GetHashCode() ^ (colSpan.GetHashCode() << 2);
    }
	public static bool operator ==(GridSize a, GridSize b) {
		return a.rowSpan == b.rowSpan && a.colSpan == b.colSpan;
    }
	public static bool operator !=(GridSize a, GridSize b) {
        return a.rowSpan != b.rowSpan || a.colSpan != b.colSpan;
    }
	public static GridSize zero {
		get {
			return new GridSize(0, 0);
		}
	}
	public static GridSize foursquare {
		get {
			return new GridSize(2, 2);
		}
	}
}

/// 1x1 规格的多格范围（桌面的一个区域）
public struct GridRange {
	public int minRow;
	public int minCol;
	public int rowSpan;
	public int colSpan;

	public GridRange(int minR, int minC, int rSpan, int cSpan) {
		this.minRow = minR;
		this.minCol = minC;
		this.rowSpan = rSpan;
		this.colSpan = cSpan;
	}

	/// <summary>
	/// maxRow is inclusive and derived, and its setter keeps minRow and changes rowSpan. Example:
	/// minRow 2 with rowSpan 3 gives maxRow 4, and setting maxRow to 6 makes rowSpan 5.
	/// </summary>
	public int maxRow {
		get {
			return minRow + rowSpan - 1;
		}
		set {
			rowSpan = value + 1 - minRow;
		}
	}
	public int maxCol {
		get {
			return minCol + colSpan - 1;
		}
		set {
			colSpan = value + 1 - minCol;
		}
	}
	public override string ToString() {
		return string.Format("[GridRange:({0},{1}), ({2},{3})]", minRow, minCol, maxRow, maxCol);
	}
	/// <summary>
	/// Bounds are inclusive on both ends.
	/// </summary>
	public bool Contains(int row, int col) {
		return row >= minRow && row <= maxRow && col >= minCol && col <= maxCol;
	}
	public bool Contains(GridPosition pos) {
		return Contains(pos.row, pos.col);
	}
	/// <summary>
	/// True when other lies wholly inside this range, edges included.
	/// </summary>
	public bool Contains(GridRange other) {
		return minRow <= other.minRow && maxRow >= other.maxRow && minCol <= other.minCol && maxCol >= other.maxCol;
	}
	/// <summary>
	/// Returns the overlap of two ranges, or invalid when they share no cell. Example: 3×3 ranges
	/// at (0, 0) and (2, 2) meet only in the single cell (2, 2).
	/// </summary>
	public GridRange intersection(GridRange other) {
		int r1 = Mathf.Max(this.minRow , other.minRow);
		int c1 = Mathf.Max(this.minCol , other.minCol);
		int r2 = Mathf.Min(this.maxRow , other.maxRow);
		int c2 = Mathf.Min(this.maxCol , other.maxCol);
		if (r1 <= r2 && c1 <= c2) {
			return Get(r1, c1, r2, c2);
		}
		return invalid;
	}
	/// <summary>
	/// Validity means only being unequal to the invalid marker. A range with zero or negative spans
	/// still counts as valid.
	/// </summary>
	public bool isValid() {
		return this != invalid;
	}
	public static GridRange invalid {
		get {
			// Get(-1, -1, 0, 0) yields minRow -1, minCol -1 and spans 2 × 2, and isValid compares
			// against exactly those four values.
			return Get(-1, -1, 0, 0);
		}
	}
	public static GridRange Get(int minR, int minC, GridSize size) {
		return new GridRange(minR, minC, size.rowSpan, size.colSpan);
	}
	/// <summary>
	/// Takes inclusive corners: Get(1, 2, 3, 2) gives spans 3 and 1.
	/// </summary>
	public static GridRange Get(int minR, int minC, int maxR, int maxC) {
		return new GridRange(minR, minC, maxR - minR + 1, maxC - minC + 1);
	}
	/// <summary>
	/// Corners may come in any order: (5, 1) and (2, 3) give minimum (2, 1) with spans 4 and 3.
	/// </summary>
	public static GridRange Get(GridPosition pos1, GridPosition pos2) {
		int r = Mathf.Min(pos1.row, pos2.row);
		int c = Mathf.Min(pos1.col, pos2.col);
		int rSpan = Mathf.Abs(pos2.row - pos1.row) + 1;
		int cSpan = Mathf.Abs(pos2.col - pos1.col) + 1;
		return new GridRange(r, c, rSpan, cSpan);
	}
	public override bool Equals(object obj) {
		return obj is GridRange && this == (GridRange)obj;
	}
	public override int GetHashCode() {
        return this.minRow.GetHashCode() ^ this.rowSpan.GetHashCode() << 2 ^ this.minCol.GetHashCode() >> 2 ^ this.colSpan >> 1;
	}
	public static bool operator ==(GridRange a, GridRange b) {
		return a.minRow == b.minRow && a.minCol == b.minCol && a.rowSpan == b.rowSpan && a.colSpan == b.colSpan;
    }
	public static bool operator !=(GridRange a, GridRange b) {
		return a.minRow != b.minRow || a.minCol != b.minCol || a.rowSpan != b.rowSpan || a.colSpan != b.colSpan;
    }
}

/// <summary>
/// Owns the cell matrix and every board-wide structure. Build it only through Create, because the
/// private constructor leaves cells, borders and streams unset.
/// </summary>
public class GridModel {
			
    public int id;       // id = 0; main grid, else = battle grid id floor
	
    public WaterModel water = new WaterModel();

    /// <summary>
    /// range is the whole board. activeRange is the part shown by the current camera segment, and
    /// IsActiveCell and GetActiveCellAt look only inside it.
    /// </summary>
    public GridRange range;
    public GridRange activeRange;

    /// <summary>
    /// Indexed as cells[row][col]. Disabled or missing cells are stored as null, so readers must
    /// check for null.
    /// </summary>
    public List<List<CellModel>> cells;
    /// <summary>
    /// heads and tails hold the first and last cells of each flow chain. ResetStreams clears and
    /// rebuilds them.
    /// </summary>
    public List<CellModel> heads;
    public List<CellModel> tails;
    public List<CellModel> generators;
    public List<CellModel> exits;

    /// <summary>
    /// Each entry pairs a door with its remaining hit count, ordered by ascending subType.
    /// </summary>
    public LinkedList<KeyValuePair<ElementModel, int>> doorsSorted = new LinkedList<KeyValuePair<ElementModel, int>>();
    /// <summary>
    /// Per color, lawnmowers with their remaining hit counts, ordered by subType. A color key is
    /// removed once its list empties.
    /// </summary>
    public Dictionary<ElementColor, LinkedList<KeyValuePair<ElementModel, int>>> lawnmowersSorted = new Dictionary<ElementColor, LinkedList<KeyValuePair<ElementModel, int>>>();
    /// <summary>
    /// Per plank TargetID, planks with their remaining capacity, ordered by Index. A key is removed
    /// once its list empties.
    /// </summary>
    public Dictionary<string, LinkedList<KeyValuePair<PlankModel, int>>> planksSorted = new Dictionary<string, LinkedList<KeyValuePair<PlankModel, int>>>();
    public List<ElementModel> pillowModels = new List<ElementModel>();
    /// <summary>
    /// Remaining collect count per pillow bag. A bag missing here is dropped by ClearFullPillowBag.
    /// </summary>
    public Dictionary<ElementModel, int> pillowModelTargetNums = new Dictionary<ElementModel, int>();
    public LinkedList<ElementModel> telephoneSorted = new LinkedList<ElementModel>();

    public List<CollectionModel> collections;
    public List<ConveyorBelt> conveyorBelts;
    public List<OutBubbleNozzleModel> outBubbleNozzles;
    public ElementModel ship;

    /// <summary>
    /// Keyed first by the doubled row coordinate and then by the doubled column coordinate;
    /// GetBorder shows how a cell side maps to a key pair.
    /// </summary>
    public Dictionary<int, Dictionary<int, BorderModel>> borders;

    // 攀爬者容灰
    public List<CellModel> climbers;

    /// <summary>
    /// Holds the generator cells only when some cell's raw direction is neither zero nor down.
    /// Otherwise it stays empty, which turns off showFans and the extra feed paths that depend on
    /// it.
    /// </summary>
    private List<CellModel> _fans = new List<CellModel>();
    public bool showFans {
        get {
            return _fans != null && _fans.Count > 0;
        }
    }
    public List<CellModel> fans {
        get {
            return _fans;
        }
    }

    /// <summary>
    /// Node of telephoneSorted for the one telephone made hittable; null until one is chosen.
    /// </summary>
    public LinkedListNode<ElementModel> telephoneCurrent;

    /// <summary>
    /// Keyed by the odd id of each teleporter pair; see GetPortalByTeleId.
    /// </summary>
    private Dictionary<int, Portal> _portals = new Dictionary<int, Portal>();
    /// <summary>
    /// Unlike _portals, this map is keyed by the raw id with no odd/even pairing.
    /// </summary>
    private Dictionary<int, Portal> _conveyorPortals = new Dictionary<int, Portal>();    // 皮带传送点

    public ToyTrainModel trainModel;

    public CornerItemGridModel cornerModel;

    private GridModel() {

    }

    public static GridModel Create(GridConfig conf) {

        GridModel g = new GridModel();
        g.Init(conf);

        return g;

    }

    // attributes

    public int rowSpan {
        get { return range.rowSpan; }
    }

    public int colSpan {
        get { return range.colSpan; }
    }

    public int maxActiveBubbleNum {
        get { return _conf.maxActiveBubbleNum; }
    }

    public int maxActiveFlyMobNum {
        get { return _conf.maxActiveFlyMobNum; }
    }

    public int maxHoneyNum {
        get { return _conf.maxHoneyNum; }
    }

    public int cameraRowCount {
        get { return _conf.cameraRowCount; }
    }
    public int cameraColCount {
        get { return _conf.cameraColCount; }
    }
    public int[] cameraSequenceLevelBegin {
        get { return cameraInfo.cameraSequenceLevelBegin; }
    }
    public CameraTrackType cameraTrackType {
        get { return _conf.cameraTrackType; }
    }

    public Dictionary<int, GridCameraPointConfig> cameraTargets {
        get {
            return _conf.gridTargets;
        }
    }

    private int[] _cameraTrackingPath;

    private GridConfig _conf;

    public CameraTrackPath cameraInfo;

    /// <summary>
    /// Order matters. InitCells reads activeRange through GetActiveCellAt, so camera info must come
    /// first. Streams are built last because they need cells and, through the fan feed check,
    /// borders.
    /// </summary>
    private void Init(GridConfig conf) {
        _conf = conf;

        id = conf.id;
        range = new GridRange(conf.startRow, conf.startCol, conf.rowSpan, conf.colSpan);
        // Placeholder only; InitCameraInfo overwrites it with the first camera segment's range.
        activeRange = new GridRange(0, 0, 0, 0);

        InitCameraInfo();
        InitBorders();
        InitCells();
        cameraInfo.InitWaterInfo(this); 

        InitConveyorBelts();
        InitCollections(this.cells);
        InitOutBubbleNozzles();
        ResetStreams(this.range);
    }

    private void InitCameraInfo() {
        cameraInfo = new CameraTrackPath();
        cameraInfo.InitPoints(this);
        cameraInfo.InitCameraSequenceLevelBegin(_conf.cameraMoveSequenceLevelBegin);

        // The first segment's cell range stays the active area until the camera moves.
        activeRange = cameraInfo.GetFirstSegment().cellRangeBelongToThisPoint;
        DebugRanges();
    }

    /// <summary>
    /// Each belt re-evaluates its active state against this model, so this must run after
    /// activeRange changes.
    /// </summary>
    private void RefreshConveyorBelts() {
        if (conveyorBelts == null || conveyorBelts.Count == 0) { return; }
        foreach (ConveyorBelt belt in conveyorBelts) {
            if (belt == null) continue;
            belt.RefreshActive(this);
        }
    }

    public void OnCameraMoveFinished() {
        RefreshConveyorBelts();
        DebugRanges();
    }

    #region random collections

    /// <summary>
    /// Replaces every collection whose occurrence is Possible with a random subset chosen per type
    /// and size; other collections stay in place. If the shuffle fails, it falls back to the preset
    /// positions when given, or else to the last attempted pick.
    /// </summary>
    public void SetRandomCollection(CollectRandomConfig randColl) {
        if (randColl == null || randColl.confList.Count == 0) {
            return;
        }
        if (collections == null || collections.Count == 0) {
            return;
        }

        // for result
        var preferDict = new Dictionary<string, int>();       // type_rowspan_colspan -> amount
        List<CollectRandomConfigUnit> confList = randColl.confList;
        for (int i = 0, cnt = confList.Count; i < cnt; ++i) {
            CollectionType type = confList[i].type;
            int rowSpan = confList[i].rowSpan;
            int colSpan = confList[i].colSpan;
            int amount = confList[i].numInConf;
            string key = CollectionConfig.GetKeyByTypeAndSpan(type, rowSpan, colSpan);
            // Sizes are normalised as for the existing collections below. Duplicate keys in the
            // random config, a 1×2 and a 2×1 entry of one type among them, throw here, since Add
            // rejects an existing key.
            preferDict.Add(key, amount);
        }

        // for raw data
        var existDict = new Dictionary<string, List<CollectionModel>>();       // type_rowspan_colspan -> CollectionModel list
        // Walking backwards keeps RemoveAt from shifting entries not yet visited.
        for (int i = collections.Count - 1; i >= 0; --i) {
            CollectionModel coll = collections[i];
            if (coll.occurrence != OccurrenceType.Possible) {
                continue;
            }
            CollectionType type = coll.type;
            // Long side first, so a 1×2 and a 2×1 collection of one type share a key such as
            // type_2_1.
            int rowSpan = Mathf.Max(coll.rowSpan, coll.colSpan);
            int colSpan = Mathf.Min(coll.rowSpan, coll.colSpan);
            string key = type + "_" + rowSpan + "_" + colSpan;
            if (!existDict.ContainsKey(key)) {
                existDict.Add(key, new List<CollectionModel>());
            }
            existDict[key].Add(coll);
            collections.RemoveAt(i);
        }

        // shuffle
        List<CollectionModel> result;
        if (ShuffleCollection(preferDict, existDict, out result)) {
            collections.AddRange(result);
        } else if (randColl.presetCollR != null && randColl.presetCollR.Count > 0) {
            foreach (var kv in existDict) {
                var list = kv.Value;
                for (int i = 0, cnt = list.Count; i < cnt; ++i) {
                    var pos = new GridPosition(list[i].row, list[i].col);
                    if (randColl.presetCollR.Contains(pos)) {
                        collections.Add(list[i]);
                    }
                }
            }
        } else {
            // Without presets, the last pick from the first strategy is used, even though it
            // failed the overlap check.
            collections.AddRange(result);
        }
    }

    /// <summary>
    /// Keeps one random collection per camera target. Each collection is grouped under the first
    /// target whose cell range contains its anchor cell. If any target ends up with none, the
    /// method logs and leaves collections unchanged.
    /// </summary>
    public void SetRandomCollectionByViewport() {
        if (collections.Count == 0) {
            return;
        }
        var posDict = new Dictionary<int, List<CollectionModel>>();
        for (int i = 0; i < collections.Count; ++i) {
            CollectionModel coll = collections[i];
            foreach (var kv in cameraTargets) {
                if (kv.Value.cellRangeBelongToThisPoint.Contains(coll.row, coll.col)) {
                    if (!posDict.ContainsKey(kv.Key)) {
                        posDict.Add(kv.Key, new List<CollectionModel>());
                    }
                    posDict[kv.Key].Add(coll);
                    break;
                }
            }
        }
        if (posDict.Count != cameraTargets.Count) {
            MTDebug.LogError("[GridModel] SetRandomCollectionByViewport, posDict.Count = " + posDict.Count + ", cameraTargets.Count = " + cameraTargets.Count);
            return;
        }
        collections = new List<CollectionModel>();
        foreach (var kv in posDict) {
            MTExtension.RandomShuffle(kv.Value);
            collections.Add(kv.Value[0]);
        }
    }

    /// <summary>
    /// Stamps each collection onto every cell of its rowSpan × colSpan footprint from its anchor,
    /// so the footprint cells must exist and be non-null.
    /// </summary>
    public void ResetCellCollections() {
        for (int i = 0; i < collections.Count; ++i) {
            var coll = collections[i];
            var row = coll.row;
            var col = coll.col;

            int rSpan = coll.rowSpan;
            int cSpan = coll.colSpan;
            for (int r = 0; r < rSpan; ++r) {
                for (int c = 0; c < cSpan; ++c) {
                    CellModel cellModel = cells[r + row][c + col];
                    cellModel.collectionModel = coll;
                }
            }
        }
    }

    // preferDict : type_rowspan_colspan -> amount
    // existDict  : type_rowspan_colspan -> CollectionModel list
    bool ShuffleCollection(Dictionary<string, int> preferDict, Dictionary<string, List<CollectionModel>> existDict, 
        out List<CollectionModel> result) {

        //  filter preferDict, if amount in preferDict > actual amount in existDict, set amount in preferDict as actual amount 
        var sb = new StringBuilder();
        // Keys are copied first because preferDict changes inside the loop. Amounts above the
        // available count are clamped and keys with no possible collection are dropped, so the
        // existDict lookups below find every key.
        var keys = new List<string>(preferDict.Keys);
        for (int i = 0, cnt = keys.Count; i < cnt; ++i) {
            string key = keys[i];
            int amount = preferDict[key];
            List<CollectionModel> list;
            if (existDict.TryGetValue(key, out list)) {
                if (amount > list.Count) {
                    preferDict[key] = list.Count;
                    sb.AppendFormat("Random collection({0})'s amount({1}/{2}) is too big.\n", key, amount, list.Count);
                }
            } else {
                preferDict.Remove(key);
            }
        }
        if (sb.Length > 0) {
            MTDebug.LogError(sb.ToString());
        }

        //  shuffle collections in greedy way
        List<CollectionModel> lastRet = null;
        var usedList = new List<CollectionModel>();
        // First strategy, up to 50 tries: shuffle every candidate list, take the first n of each
        // preferred key, and accept when no two picked rectangles overlap.
        for (int j = 0; j < 50; ++j) {
            usedList.Clear();
            foreach (var kv in existDict) {
                var list = kv.Value;
                if (list.Count > 1) {
                    list.RandomShuffle();
                }
            }

            // first, shuffle collections of type in preference
            foreach (var kv in preferDict) {
                string type = kv.Key;
                int num = kv.Value;
                List<CollectionModel> candidateList = existDict[type];
                if (num >= candidateList.Count) {
                    usedList.AddRange(candidateList);
                } else {
                    for (int i = 0; i < num; ++i) {
                        usedList.Add(candidateList[i]);
                    }
                }
            }

            // verify collection collision
            if (CheckCollectionCollision(usedList)) {
                result = usedList;
                return true;
            }
            // Kept for the case where everything fails. It is the same list object that each try
            // clears and refills, so it holds the final try.
            lastRet = usedList;
        }

        // if first method fail, use second method
        var typeList = new List<string>();
        // Expands the counts into one entry per wanted collection, so {A: 2, B: 1} becomes A, A,
        // B; that order is reshuffled on each try.
        foreach (var kv in preferDict) {
            for (int i = 0, cnt = kv.Value; i < cnt; ++i) {
                typeList.Add(kv.Key);
            }
        }
        var retList = new List<CollectionModel>();
        var availableR = new HashSet<CollectionModel>();
        var intersectList = new List<CollectionModel>();
        // Second strategy, up to 50 tries: pick greedily in the shuffled type order, take the
        // first still-available candidate, then strike every candidate that overlaps it.
        for (int j = 0; j < 50; ++j) {
            retList.Clear();
            availableR.Clear();
            typeList.RandomShuffle();
            // shuffle collections in exists
            foreach (var kv in existDict) {
                var list = kv.Value;
                if (list.Count > 1) {
                    list.RandomShuffle();
                }
                for (int i = 0, cnt = list.Count; i < cnt; ++i) {
                    availableR.Add(list[i]);
                }
            }
            // random pick collection
            for (int i = 0, cnt = typeList.Count; i < cnt; ++i) {
                string type = typeList[i];
                List<CollectionModel> existList = existDict[type];
                CollectionModel curColl = null;
                for (int z = 0, maxZ = existList.Count; z < maxZ; ++z) {
                    if (availableR.Contains(existList[z])) {
                        curColl = existList[z];
                        retList.Add(curColl);
                        availableR.Remove(curColl);
                        break;
                    }
                }
                // col collision detection
                if (curColl != null) {
                    intersectList.Clear();
                    var it = availableR.GetEnumerator();
                    // Rect takes x, y, width and height, so columns map to x and rows to y.
                    // Unity's Overlaps test is strict, so collections that only share an edge
                    // don't count as overlapping.
                    Rect rect = new Rect(curColl.col, curColl.row, curColl.colSpan, curColl.rowSpan);
                    while (it.MoveNext()) {
                        var otherColl = it.Current;
                        Rect otherRect = new Rect(otherColl.col, otherColl.row, otherColl.colSpan, otherColl.rowSpan);
                        if (rect.Overlaps(otherRect)) {
                            intersectList.Add(otherColl);
                        }
                    }
                    for (int z = 0, cntZ = intersectList.Count; z < cntZ; ++z) {
                        availableR.Remove(intersectList[z]);
                    }
                } else {
                    // A type with no candidate left ends this try, and the count check below then
                    // rejects it.
                    break;
                }
            }
            if (retList.Count == typeList.Count) {
                result = retList;
                return true;
            }
        }

        // all failed
        MTDebug.LogError("Random collections failed.");
        result = lastRet;
        return false;
    }

    /// <summary>
    /// Pairwise test over the picked collections. Returns true when none overlap, which includes an
    /// empty or single-item list.
    /// </summary>
    bool CheckCollectionCollision(List<CollectionModel> colls) {
        for (int i = 0, cnt = colls.Count - 1; i < cnt; ++i) {
            Rect rect1 = new Rect(colls[i].col, colls[i].row, colls[i].colSpan, colls[i].rowSpan);
            for (int j = i + 1, cntJ = colls.Count; j < cntJ; ++j) {
                Rect rect2 = new Rect(colls[j].col, colls[j].row, colls[j].colSpan, colls[j].rowSpan);
                if (rect1.Overlaps(rect2)) {
                    return false;
                }
            }
        }
        return true;
    }

    #endregion

    #region cell predication

    public bool IsActiveCell(CellModel curModel) {
        if (curModel == null) {
            return false;
        }
        return IsActiveCell(curModel.row, curModel.col);
    }

    //clear addition cell flag
    public void CleanAddition(CellModel curModel) {
        // The list is cleared first, so after the call cleanCollections holds only the collections
        // finished by this cell. Each one also counts toward the level targets as a Collection of
        // its type, and the score added is 0.
        _cleanCollections.Clear();
        for (int i = 0; i < collections.Count; i++) {
            CollectionModel inModel = collections[i];
            bool isClean = inModel.CleanAddition(curModel);
            if (isClean) {
                int addScore = 0;
                LevelTopBar.Current.AddScore(addScore);

                LevelController.Current.level.TryAddElimItemToTargets(ItemType.Collection, (int)inModel.type, ElementColor.None);

                _cleanCollections.Add(inModel);
            }
        }
    }
    List<CollectionModel> _cleanCollections = new List<CollectionModel>(); 
    public List<CollectionModel> cleanCollections {
        get {
            return _cleanCollections;
        }
    }
    #endregion  

    #region border methods

    /// <summary>
    /// Maps a cell side to its border key in doubled coordinates. Example: cell (3, 4) gives Up (7,
    /// 8), Down (5, 8), Left (6, 7) and Right (6, 9), so Up is the side toward the next higher row.
    /// Other directions return null.
    /// </summary>
    public BorderModel GetBorder(int row, int col, Direction dir) {
        switch (dir) {
            case Direction.Up:
                return GetBorder(row * 2 + 1, col * 2);
            case Direction.Down:
                return GetBorder(row * 2 - 1, col * 2);
            case Direction.Left:
                return GetBorder(row * 2, col * 2 - 1);
            case Direction.Right:
                return GetBorder(row * 2, col * 2 + 1);
        }
        return null;
    }

    public BorderModel GetBorder(int key1, int key2) {
        if (borders.ContainsKey(key1) && borders[key1].ContainsKey(key2)) {
            return borders[key1][key2];
        }
        return null;
    }

    /// <summary>
    /// Returns true when an existing border was replaced and false when a new one was added.
    /// </summary>
    public bool SetBorder(int key1, int key2, BorderModel model) {
        if (!borders.ContainsKey(key1)) {
            borders.Add(key1, new Dictionary<int, BorderModel>());
        }
        if (borders[key1].ContainsKey(key2)) {
            borders[key1][key2] = model;
            return true;
        }
        borders[key1].Add(key2, model);
        return false;
    }

    public bool RemoveBorder(int key1, int key2) {
        // An inner map emptied by this removal is dropped along with the border.
        if (borders.ContainsKey(key1) && borders[key1].Remove(key2)) {
            if (borders[key1].Count == 0) {
                borders.Remove(key1);
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// 获取arrow相关的Border，如果有外描边则type1为true，否则为Border
    /// </summary>
    /// <returns>The rect borders.</returns>
    /// <param name="minRow">Minimum row.</param>
    /// <param name="maxRow">Max row.</param>
    /// <param name="minCol">Minimum col.</param>
    /// <param name="maxCol">Max col.</param>
    /// <param name="hasOutSide">If set to <c>true</c> has out side.</param>
    public List<BorderModel> GetRectBorders(int minRow, int maxRow, int minCol, int maxCol, bool hasOutSide) {
        // The first pass collects the edges between columns in each row, and the second pass the
        // edges between rows in each column. Example: columns 1 to 3 give odd column keys 3 and 5,
        // or 1, 3, 5 and 7 when hasOutSide adds the outer edges.
        List<BorderModel> rets = new List<BorderModel>();
        for (int i = minRow; i <= maxRow; i++) {
            for (int j = minCol * 2 + (hasOutSide ? -1 : 1); j < maxCol * 2 + (hasOutSide ? 1 : -1) + 1; j += 2) {
                BorderModel border = GetBorder(i * 2, j);
                if (border != null) {
                    rets.Add(border);
                }
            }
        }
        for (int j = minCol; j <= maxCol; j++) {
            for (int i = minRow * 2 + (hasOutSide ? -1 : 1); i < maxRow * 2 + (hasOutSide ? 1 : -1) + 1; i += 2) {
                BorderModel border = GetBorder(i, j * 2);
                if (border != null) {
                    rets.Add(border);
                }
            }
        }
        return rets;
    }

    public List<BorderModel> GetRectBorders(List<CellModel> cells, bool hasOutSide = false) {
        // Fewer than two cells yield an empty list; otherwise the cells' bounding box is used.
        if (cells == null || cells.Count < 2) { return new List<BorderModel>(0); }
        int minRow = cells[0].row;
        int maxRow = cells[0].row;
        int minCol = cells[0].col;
        int maxCol = cells[0].col;
        for (int i = 1, cnt = cells.Count; i < cnt; ++i) {
            minRow = Math.Min(cells[i].row, minRow);
            maxRow = Math.Max(cells[i].row, maxRow);
            minCol = Math.Min(cells[i].col, minCol);
            maxCol = Math.Max(cells[i].col, maxCol);
        }
        return GetRectBorders(minRow, maxRow, minCol, maxCol, hasOutSide);
    }


    /// <summary>
    /// row and col are step offsets from the base cell, expected in -1..1, and (0, 0) returns
    /// false. A straight step is blocked by the one border between the two cells. A diagonal step
    /// is blocked only when both L-shaped routes are blocked. The row-neighbour route crosses
    /// (2·baseRow+row, 2·baseCol) and then (2·(baseRow+row), 2·baseCol+col). The column-neighbour
    /// route crosses (2·baseRow, 2·baseCol+col) and then (2·baseRow+row, 2·(baseCol+col)).
    /// </summary>
    public bool IsBorderBlock(int baseRow, int baseCol, int row, int col) {
        if (Mathf.Abs(row) == 1) {

            if (Mathf.Abs(col) == 1) {

                // The row route is blocked at its first edge, so the diagonal is blocked if the
                // column route has either of its two borders.
                if (GetBorder(baseRow * 2 + row, baseCol * 2) != null) {
                    return GetBorder(baseRow * 2, baseCol * 2 + col) != null || GetBorder(baseRow * 2 + row, (baseCol + col) * 2) != null;
                }

                // The column route is blocked at its second edge while the row route's first edge
                // is open, so the row route's second edge decides.
                if (GetBorder(baseRow * 2 + row, (baseCol + col) * 2) != null) {
                    return GetBorder((baseRow + row) * 2, baseCol * 2 + col) != null;
                }

                // The column route is blocked at its first edge, so again the row route's second
                // edge decides.
                if (GetBorder(baseRow * 2, baseCol * 2 + col) != null) {
                    return GetBorder((baseRow + row) * 2, baseCol * 2 + col) != null;
                }

            } else {

                return GetBorder(baseRow * 2 + row, baseCol * 2) != null;

            }

        } else if (Mathf.Abs(col) == 1) {

            return GetBorder(baseRow * 2, baseCol * 2 + col) != null;

        }
        return false;
    }

    public bool IsBorderBlock(int baseRow, int baseCol, Direction dir) {
        // dirToV2 gives x as the column step and y as the row step, hence the swapped arguments.
        Vector2 dirV2 = DirectionUtil.dirToV2(dir);
        return IsBorderBlock(baseRow, baseCol, (int)dirV2.y, (int)dirV2.x);
    }

    public bool IsBorderBlock(CellModel baseCell, bool dir) {
        if (baseCell != null) {
            // dir true checks the side the cell flows toward; false checks the side it receives
            // from.
            if (dir) {
                return IsBorderBlock(baseCell.row, baseCell.col, (int)baseCell.direction.y, (int)baseCell.direction.x);
            } else {
                return IsBorderBlock(baseCell.row, baseCell.col, -(int)baseCell.direction.y, -(int)baseCell.direction.x);
            }
        }
        return false;
    }

    public bool IsBorderBlock(CellModel baseCell, int row, int col) {
        if (baseCell != null) {
            return IsBorderBlock(baseCell.row, baseCell.col, row, col);
        }
        return false;
    }

    public bool IsBorderBlock(CellModel cell1, CellModel cell2) {
        if (cell1 != null && cell2 != null) {
            // Across a portal pair the cells aren't neighbours, so each end's own flow edge is
            // checked instead: the entry toward its outflow and the exit toward its inflow.
            if (TwoCellLinkedByPortal(cell1, cell2)) {
                return IsBorderBlock(cell1, cell1.isInTeleporter) || IsBorderBlock(cell2, cell2.isInTeleporter);                
            } else {
                return IsBorderBlock(cell1.row, cell1.col, cell2.row - cell1.row, cell2.col - cell1.col);
            }
        }
        return false;
    }

    public bool isBorderBlockDirect(CellModel cell1, CellModel cell2) {
        if (cell1 != null && cell2 != null) {
            // Same as the plain neighbour check, without the portal handling.
            return IsBorderBlock(cell1.row, cell1.col, cell2.row - cell1.row, cell2.col - cell1.col);
        }
        return false;
    }
		
    #endregion

    public bool IsActiveCell(int row, int col) {
        // A cell must lie in range and also in activeRange.
        if (!IsValidCell(row, col)) {
            return false;
        }
        return activeRange.Contains(row, col);
    }

    public bool IsValidCell(int row, int col) {
        return range.Contains(row, col);
    }

    public bool IsValidCell(CellModel cell) {
        if (cell != null) {
            return IsValidCell(cell.row, cell.col);
        }
        return false;
    }
	
    public CellModel this [int row, int col] {
        get { return GetCellAt(row, col); }
    }

    public CellModel GetCellAt(GridPosition pos) {
        return GetCellAt(pos.row, pos.col);
    }

    public CellModel GetCellAt(int row, int col) {
        // Null both outside range and for disabled cells, which InitCells stores as null.
        if (IsValidCell(row, col)) {
            return cells[row][col];
        }
        return null;
    }

    public CellModel GetActiveCellAt(int row, int col) {
        if (IsActiveCell(row, col)) {
            return cells[row][col];
        }
        return null;
    }

    public CellModel GetCellByDirection(int row, int col, Vector2 direction) {
        return GetCellAt(row + (int)direction.y, col + (int)direction.x);
    }

    public CellModel GetActiveCellByDirection(int row, int col, Vector2 direction) {
        return GetActiveCellAt(row + (int)direction.y, col + (int)direction.x);
    }

    public CellModel GetCellThroughShafts(CellModel shaftCell, Vector2 direction, List<CellModel> canBeCrossedCells) {

        // Walks from shaftCell in direction while each cell is enabled and is a shaft or
        // crossable, adding each one to canBeCrossedCells. Returns the first cell that stops the
        // walk, which is null past the board.
        CellModel peekCell = shaftCell;
        while (peekCell != null && peekCell.enable && (peekCell.isShaft || peekCell.couldBeCross)) {
            canBeCrossedCells.Add(peekCell);
            peekCell = GetCellByDirection(peekCell.row, peekCell.col, direction);
        }

        return peekCell;

    }

    public bool IsVisibleAt(int row, int col) {
        CellModel cell = GetCellAt(row, col);
        // Missing, disabled and shaft cells count as not visible.
        if (cell == null || !cell.enable || cell.isShaft) {
            return false;
        }
        return true;
    }

    public bool IsVisibleAt(int row, int col, Vector2 direction) {
        // For a diagonal, both orthogonal neighbours must be visible: direction x 1, y 1 checks
        // (row+1, col) and (row, col+1). A zero direction tests the cell itself.
        int sum = 0, num = 0;
        if (direction.y != 0) {
            sum++;
            if (IsVisibleAt(row + (int)direction.y, col)) {
                num++;
            }
        }
        if (direction.x != 0) {
            sum++;
            if (IsVisibleAt(row, col + (int)direction.x)) {
                num++;
            }
        }
        if (sum == 0) {
            return IsVisibleAt(row, col);
        }
        return num == sum;
    }

    public bool HasVisibleAngle(int row, int col) {
        Vector2[] directions = { DirectionUtil.dirToV2(Direction.RightUp),
                DirectionUtil.dirToV2(Direction.LeftUp),
                DirectionUtil.dirToV2(Direction.RightDown),
                DirectionUtil.dirToV2(Direction.LeftDown)
            };
        // True when any of the four diagonals has both of its orthogonal neighbours visible.
        for (int i = 0; i < directions.Length; i++) {
            if (IsVisibleAt(row, col, directions[i])) {
                return true;
            }
        }    
        return false;
    }

    // teleport
    public Portal GetPortalByCell(CellModel cell) {
        if (cell == null || !cell.isTeleporter) {
            return null;
        }
        // Ids fold to the odd id of the pair, so ids 5 and 6 both map to key 5. The indexer needs
        // the portal created by InitCells, and a missing key throws.
        int teleId = cell.teleporterId, teleKey;
        teleKey = ((teleId & 1) == 1) ? teleId : (teleId - 1);
        return _portals[teleKey];
    }
    private bool TwoCellLinkedByPortal(CellModel cell1, CellModel cell2) {
        // True only when the two cells are the two ends of one portal, in either order.
        Portal pl = GetPortalByCell(cell1);
        if (pl != null) {
            if (pl.teleIn == cell1) {
                return pl.teleOut == cell2;
            } else {
                return pl.teleIn == cell2;
            }
        }
        return false;
    }

    public Portal GetPortalByTeleId(int teleId) {
        // Creates the portal on first request, so the in and out cells of a pair, read in any
        // order, fill one Portal.
        int teleKey = ((teleId & 1) == 1) ? teleId : (teleId - 1);
        if (!_portals.ContainsKey(teleKey)) {
            _portals[teleKey] = new Portal(teleKey);
        }
        return _portals[teleKey];
    }

    public Dictionary<int, Portal> portals {
        get {
            return _portals;
        }
    }

    public Portal GetConveyPortalByTeleId(int teleId) {
        // Conveyor portals are keyed by the raw id, so the in and out ends of a conveyor link must
        // carry the same id.
        if (!_conveyorPortals.ContainsKey(teleId)) {
            _conveyorPortals[teleId] = new Portal(teleId);
        }
        return _conveyorPortals[teleId];
    }
    public Dictionary<int, Portal> conveyPortals {
        get {
            return _conveyorPortals;
        }
    }

    // 更新当前水位  init 为true 的时候重置水位偏移
    public void UpdateWater(bool init) {
        // Scroll-type cameras reset the water only on init.
        if (!init && cameraInfo.IsScrollType) {
            return;
        }
        // Restores the target's stored level and clears the offset; UpdateWaterLevel then rebuilds
        // fill state and streams for that target.
        GridCameraPointConfig targetPoint = cameraTargets[cameraInfo.curCameraTarget];
        targetPoint.RecoverWaterLevel();
        water.ResetWaterOffset(0);
        water.SetWaterLevel(targetPoint.waterLevel);
        UpdateWaterLevel();
    }

    // 更新cell的正负方向
    public void UpdateCellIsFill(int id) {
        GridCameraPointConfig targetPoint = cameraTargets[id];
        // Rows below waterLevel are filled and get their raw direction reversed, while other rows
        // keep it. Example: waterLevel 3 fills the target's rows up to row 2.
        for (int i = targetPoint.cellRangeBelongToThisPoint.minRow; i <= targetPoint.cellRangeBelongToThisPoint.maxRow; ++i) {
            bool isFill = i < targetPoint.waterLevel;
            for (int j = targetPoint.cellRangeBelongToThisPoint.minCol; j <= targetPoint.cellRangeBelongToThisPoint.maxCol; ++j) {
                CellModel cell = cells[i][j];
                if (cell != null) {
                    cell.isFill = isFill;
                    cell.direction = cell.isFill ? cell.rawDirection * -1f : cell.rawDirection;
                }
            }
        }
    }

    // streaming

    private void UpdateStreaming(GridRange range) {

        // Chains are rebuilt from scratch. They start first from each enabled generator in range
        // not yet on a chain, then from the cells left unlinked. The checks and side links run on
        // the finished chains.
        heads.Clear();
        tails.Clear();

        for (int i = 0; i < generators.Count; ++i) {
            CellModel generator = generators[i];
            // A generator with no direction can't start a chain and is switched off. Generators
            // outside range keep their previous enable state.
            if (generator.direction == Vector2.zero) {
                generator.generatorEnable = false;
                continue;
            }
            if (!range.Contains(generator.pos)) {
                continue;
            }
            generator.generatorEnable = true;
            if (generator.root == null) {
                CreateStreamingFromHead(generator, range);
            }
        }

        InitStreamingsForUnlinkedCells(range);
        CheckDirection();
        UpdateSidePrevs();
        ConnectHeadForFanEffect();

        GeneratorCheck();

    }

    public void GeneratorCheck() {
        // Only logs, for a zero direction, an exit teleporter on a generator, or a generator that
        // did not end up as a chain head.
        for (int i = 0; i < generators.Count; i++) {
            CellModel generator = generators[i];
            if (generator == null) {
                continue;
            }
            if (generator.direction == Vector2.zero) {
                MTDebug.LogError("生成点没有配置方向：" + generator.pos);
            }

            if (generator.isOutTeleporter) {
                MTDebug.LogError("生成点有传送门出口：" + generator.pos);
            }

            if (heads != null && !heads.Contains(generator)) {
                MTDebug.LogError("生成点不是链路头节点：" + generator.pos + Singleton<GameManager>.Instance.currLevel);
            }

        }
    }
    private void ConnectHeadForFanEffect() {
        // For each head that isn't an enabled generator, every cell that could feed it records the
        // head in affectedNextHeadCells. Nothing runs unless showFans is on.
        if (!showFans) { return; }
        foreach (var head in heads) {
            if (head == null) continue;
            if (head.HasGenerator() && head.generatorEnable) continue;
            var list = GetAllPossibleDropOrSlideInCells(head);
            foreach (var cell in list) {
                if (cell == null) continue;
                cell.affectedNextHeadCells.Add(head);
            }
        }
    }

    private void CheckDirection() {
        // Only logs. It scans each column in range from maxRow down to row 0.
        for (int col = range.minCol; col <= range.maxCol; col++)
        {
            for (int row = range.maxRow; row >= 0; row--)
            {
                CellModel cell = cells[row][col];
                if (cell != null && cell.available && cell.direction == Vector2.zero)
                {
                    MTDebug.LogError("cell derection is zero:" + cell.pos.ToString());
                }
            }
        }
    }

    public void InitPosWeights() {

        // Numbers every chain from its tail backwards: the tail gets 0, its prev 1, and so on, so
        // a larger posWeight means farther upstream. Movable elements then derive their own
        // weights from their cell.
        for (int i = 0; i < tails.Count; i++) {
            CellModel cell = tails[i];
            int weightResult = 0;
            while (cell != null) {
                cell.posWeight = weightResult++;
                ElementModel ele = cell.element;
                if (ele != null && ele.isMovable) {
                    ele.InitMinPosWeights(cell);
                }
                cell = cell.prev;
            }
        }
    }

    private void InitBorders() {
        // Copies each configured border through SetBorder, keeping the config's doubled-coordinate
        // keys.
        borders = new Dictionary<int, Dictionary<int, BorderModel>>();
        foreach (int key1 in _conf.borders.Keys) {
            var subBorders = _conf.borders[key1];
            foreach (int key2 in subBorders.Keys) {
                BorderConfig borderConf = subBorders[key2];
                BorderModel border = new BorderModel(key1, key2, borderConf);
                SetBorder(key1, key2, border);
            }
        }
    }

    private void InitCells() {

        // Builds rows in order so cells[r][c] matches the row and column, with disabled configs as
        // null placeholders. Large elements, curtains and planks are gathered at their anchor cell
        // and spread over their footprint only after all cells exist.
        List<ElementModel> largeElements = new List<ElementModel>();
        List<CellModel> curtainedCells = new List<CellModel>();
        List<PlankModel> planks = new List<PlankModel>();

        // inits here
        exits = new List<CellModel>();
        _portals = new Dictionary<int, Portal>();
        generators = new List<CellModel>();
        cells = new List<List<CellModel>>(rowSpan);
        climbers = new List<CellModel>();

        // Generator cells, kept as _fans only when some cell turns.
        List<CellModel> fans = new List<CellModel>();
        bool hasTurn = false;
        // regular cells
        List<ElementModel> jellyElements = new List<ElementModel>();
        for (int r = 0; r < rowSpan; r++) {
            List<CellModel> list = new List<CellModel>(colSpan);
            for (int c = 0; c < colSpan; c++) {
                CellConfig cellConf = _conf.cells[r][c];
                if (cellConf == null || !cellConf.enable) {
                    list.Add(null);
                    continue;
                }
                CellModel cellModel = new CellModel(r, c, cellConf);

                // curtain
                if (cellModel.HasCurtain) {
                    curtainedCells.Add(cellModel);
                }
                // plank
                if (cellModel.HasPlank) {
                    planks.Add(cellModel.Plank);
                    TryAddPlankToList(cellModel);
                }

                // Empty cells get hasSoundFlag. The other branch registers the element in the
                // sorted lists and special slots.
                if (!cellModel.HasElement()) {
                    cellModel.hasSoundFlag = true;
                } else {
                    // door
                    TryAddDoorToList(cellModel.element);
                    // telephone
                    TryAddTelephoneToList(cellModel.element);
                    // pillow bag
                    TryAddOnePillowBag(cellModel.element);
                    // lawnmower
                    TryAddLawnmowerToList(cellModel.element);
                    // hold large elements
                    if (cellModel.element.isRanged) {
                        largeElements.Add(cellModel.element);
                    }
                    // 有鸡翅的果冻
                    if (cellModel.element.IsJellyOrMarkedJelly && (int)cellModel.element.color < 8) {
                        jellyElements.Add(cellModel.element);
                    }
                    if (cellModel.element.type == ElementType.Fairy) {
                        // Only one ship is kept, so a later element of this type overwrites it.
                        ship = cellModel.element;
                    } else if (cellModel.element.type == ElementType.Climber) {
                        climbers.Add(cellModel);
                    } else if (cellModel.element.type == ElementType.CottonCandy || cellModel.element.type == ElementType.CottonCandyCreator) {
                        // Each such element creates a new corner model, so the last one created is
                        // kept.
                        cornerModel = new CornerItemGridModel(new FoamCornerItemChecker(this));
                    }
                }

                // generator
                if (cellModel.HasGenerator()) {
                    generators.Add(cellModel);
                    if (cellModel.direction == Vector2.zero) {
                        MTDebug.LogError("生成点没有配置方向:" + cellModel.pos);
                    }
                }

                // exit
                if (cellModel.isExit) {
                    exits.Add(cellModel);
                }

                // teleporter
                if (cellModel.isTeleporter) {
                    // Both ends of a pair land on one Portal because GetPortalByTeleId folds their
                    // ids to the same key.
                    Portal pl = GetPortalByTeleId(cellModel.teleporterId);
                    if (cellModel.isInTeleporter) {
                        pl.teleIn = cellModel;
                    } else {
                        pl.teleOut = cellModel;
                    }
                }

                // conveyor
                InitConveyorPortal(cellModel);

                // fan
                list.Add(cellModel);
                // Any raw direction other than zero or straight down marks the board as turning.
                if (cellModel.rawDirection != Vector2.zero && cellModel.rawDirection != Vector2.down) {
                    hasTurn = true;
                }
                if (fans != null && cellModel.HasGenerator()) {
                    fans.Add(cellModel);
                }
            }
            cells.Add(list);
        }

        // set large cells
        for (int i = 0; i < largeElements.Count; i++) {
            // Writes the large element into every cell of its footprint and stops those cells from
            // receiving. A different element already in a non-anchor cell is logged and replaced.
            // Footprint cells must exist.
            for (int j = 0; j < largeElements[i].rowSpan; j++) {
                for (int h = 0; h < largeElements[i].colSpan; h++) {

                    CellModel cellModel = cells[j + largeElements[i].row][h + largeElements[i].col];
                    if ((j != 0 || h != 0) && cellModel.element != null) {
                        MTDebug.LogError("[GridModel InitCells] largeElement = " + largeElements[i].ToString() + 
                            ", replaceElement = " + cellModel.element.ToString());
                    }

                    cellModel.element = largeElements[i];
                    cellModel.ForbidToReceive();
                }
            }
        }

        // set curtains
        for (int i = 0; i < curtainedCells.Count; i++) {
            // Curtains cover a fixed 3×3 block from their anchor. Holes there are logged and
            // skipped; overlaps are logged and then overwritten.
            for (int j = 0; j < 3; j++) {
                for (int h = 0; h < 3; h++) {

                    if (j == 0 && h == 0) continue;

                    CellModel cellModel = cells[j + curtainedCells[i].row][h + curtainedCells[i].col];
                    if (cellModel == null) {  
                        MTDebug.LogError("[GridModel InitCells] curtain placed on holes");
                    } else {
                        if (cellModel.HasCurtain) {
                            MTDebug.LogError("[GridModel InitCells] curtain overlap:" + cellModel.pos.ToString());
                        }
                    }

                    if (cellModel != null) {
                        cellModel.Curtain = curtainedCells[i].Curtain;
                    }
                }
            }
        }

        // set planks
        for (int i = 0; i < planks.Count; ++i) {
            // Planks spread over their spans. Holes are skipped silently; overlaps are logged and
            // overwritten.
            for (int j = 0; j < planks[i].rowSpan; j++) {
                for (int h = 0; h < planks[i].colSpan; h++) {
                    if (j == 0 && h == 0) continue;
                    CellModel cellModel = cells[j + planks[i].row][h + planks[i].col];
                    if (cellModel == null) {
                        continue;
                    }
                    if (cellModel.HasPlank) {
                        MTDebug.LogError("[GridModel InitCells] plank overlap:" + cellModel.pos.ToString());
                    }
                    cellModel.Plank = planks[i];
                }
            }
        }

        // 初始化第一个“电话点赞”
        if (telephoneSorted != null && telephoneSorted.Count > 0) {
            // Picks the first telephone whose cell has no dead lock and makes it the only hittable
            // one, since TryAddTelephoneToList made them all invincible.
            FoundNextVaildTelephone();
            if (telephoneCurrent != null && telephoneCurrent.Value != null) {
                telephoneCurrent.Value.isInvincible = false;
            }
        }

        heads = new List<CellModel>();
        tails = new List<CellModel>();

        // train
        trainModel = new ToyTrainModel(this);

        // 打转方向相关计算
        if (hasTurn && fans.Count > 0) {
            // Otherwise _fans keeps its empty list and showFans stays false.
            _fans = fans;
        }

        // Needs the cells just built and the activeRange already set by InitCameraInfo.
        InitRandomContainer();

        TimeLimitedDecorActivityController timeLimitedActCtl = Singleton<ActivityManager>.Instance.
            GetController<TimeLimitedDecorActivityController>(ActivityType.TimeLimitedDecor, false);
        if (null != timeLimitedActCtl && timeLimitedActCtl.IsCanGetAwardsInLevel(Singleton<GameManager>.Instance.CurrLevelStatus)) {
            // Marks up to the configured count of randomly chosen qualifying jellies, fewer when
            // the board has fewer.
            int count = Mathf.Min(TimeLimitedDecorActivityCommonConf.Instance.initialInspirationElemCount, jellyElements.Count);
            jellyElements.RandomShuffle();
            for (int i = 0; i < count; ++i) {
                jellyElements[i].hasInspiration = true;
            }
        }
    }

    // 只有一个的时候直接随机，多个的时候是按这个数量不重复添加
    private void InitRandomContainer() {
        List<CellModel> randmConList = new List<CellModel>();
        List<CellModel> conList      = new List<CellModel>();
        for (int r = 0; r < rowSpan; r++) {
            for (int c = 0; c < colSpan; c++) {
                CellModel cellModel = GetActiveCellAt(r, c);

                if (cellModel != null && cellModel.HasRandomContainer()) {
                    randmConList.Add(cellModel);
                }

                if (cellModel != null && cellModel.HasContainer()) {
                    conList.Add(cellModel);
                }
            }
        }

        // After shuffling, the first possibleContainerTargetCount random containers keep their
        // hidden element and the rest lose it. Example: 5 random containers with a count of 2
        // leave 3 emptied, and a count of 0 empties all of them.
        randmConList.RandomShuffle();
        int possibleContainerTargetCount = _conf.possibleContainerTargetCount;
        for (int i = possibleContainerTargetCount; i < randmConList.Count; ++i) {
            randmConList[i].SetContainerHiddedElement(null);
        }

        for (int i = 0; i < conList.Count; ++i) {
            // Any container left without a hidden element gets a new colourless jelly placed at
            // the container's position.
            if (conList[i].obstacle.hidenElement == null) {
                ElementModel jellyEle = new ElementModel(ElementType.Jelly, 0, ElementColor.None, 1, 1, 1, ElementColor.None, ElementColor.None, 
                    0, 0, Direction.None);
                jellyEle.SetPosition(conList[i].obstacle.row, conList[i].obstacle.col);
                
                conList[i].SetContainerHiddedElement(jellyEle);
            }
        }
    }

    // door

    void TryAddDoorToList(ElementModel elementModel) {
        if (elementModel == null || elementModel.type != ElementType.Door) {
            return;
        }

        // Inserts before the first door with a larger subType, so equal subTypes keep insertion
        // order. The stored count starts at the door's hp.
        LinkedListNode<KeyValuePair<ElementModel, int>> data = doorsSorted.First;
        for (; data != null; data = data.Next) {
            if (elementModel.subType < data.Value.Key.subType) {
                doorsSorted.AddBefore(data, new KeyValuePair<ElementModel, int>(elementModel, elementModel.hp));
                return;
            }
        }
                
        doorsSorted.AddLast(new KeyValuePair<ElementModel, int>(elementModel, elementModel.hp));
    }

    public ElementModel GetDoor() {
        if (doorsSorted.Count == 0) {
            return null;
        }
        // Takes the first door whose cell has no dead lock, spends one count, and drops the entry
        // at zero. Example: a door with hp 2 is returned by two calls and then leaves the list.
        // Returns null when every door is locked.
        LinkedListNode<KeyValuePair<ElementModel, int>> data = doorsSorted.First;
        for (; data != null; data = data.Next) {
            CellModel cell = GetCellAt(data.Value.Key.row, data.Value.Key.col);
            if (cell.HasDeadLock == false) {
                break;
            }
        }
        if (data == null) return null;

        data.Value = new KeyValuePair<ElementModel, int>(data.Value.Key, data.Value.Value - 1);     
        if (data.Value.Value == 0) {
            doorsSorted.Remove(data);
        }           
        return data.Value.Key;
    }

    public void UseSpoonOnDoor(ElementModel elementModel) {
        // Removes the door's entry outright. Breaking right after keeps the enumeration from
        // continuing over a changed list.
        foreach (KeyValuePair<ElementModel, int> data in doorsSorted) {
            if (data.Key == elementModel) {
                doorsSorted.Remove(data);
                break;
            }
        }
    }

    // telephone

    void TryAddTelephoneToList(ElementModel elementModel) {
        if (elementModel == null || elementModel.type != ElementType.Telephone) {
            return;
        }

        // Every telephone starts invincible; only telephoneCurrent is later made hittable.
        elementModel.isInvincible = true;

        LinkedListNode<ElementModel> data = telephoneSorted.First;
        for (; data != null; data = data.Next) {
            if (elementModel.subType < data.Value.subType) {
                telephoneSorted.AddBefore(data, elementModel);
                return;
            }
        }

        telephoneSorted.AddLast(elementModel);
    }

    public bool IsCurrentTelephone(ElementModel elementModel) {
        return elementModel != null && telephoneCurrent != null && telephoneCurrent.Value == elementModel;
    }

    //提前调用
    public ElementModel GetCurrentTelephone() {
        if(telephoneCurrent == null)
            return null;
        return telephoneCurrent.Value;
    }

    public void NextTelephone() {
        // A dead current telephone is removed only after advancing, so its node's Next is still
        // usable for the search.
        ElementModel removeModel = null;
        if(telephoneCurrent != null && telephoneCurrent.Value != null && telephoneCurrent.Value.isDead) {
            removeModel = telephoneCurrent.Value;
        }
        // With no current telephone, the first usable one is picked and made hittable. With one or
        // no usable telephones the current one stays as it is.
        if (telephoneCurrent == null) {
            FoundNextVaildTelephone();
            if (telephoneCurrent != null) {
                telephoneCurrent.Value.isInvincible = false;
            }
        } else if ( VaildTelephoneNum() > 1 ) {
            // 如果这次交互之前当前的电话点赞没有死，它先变无敌再找下一个电话，如果找的是它自己，则应转为非无敌
            var oldOne = telephoneCurrent;
            if ( !telephoneCurrent.Value.isDead ) {
                telephoneCurrent.Value.isInvincible = true;
            }
            FoundNextVaildTelephone();
            if ( telephoneCurrent != oldOne ) {
                // 找到的点赞和交互前不是同一个，(若没有找到合适点赞，默认第一个继续)
                telephoneCurrent.Value.isInvincible = false;
            }
        }

        if (removeModel != null) {
            telephoneSorted.Remove(removeModel);
        }

    }

    void FoundNextVaildTelephone() {
        // Steps cyclically to the next telephone, wrapping to First, and keeps stepping past cells
        // with a dead lock. It stops on returning to the starting node, or after more tries than
        // there are telephones, in which case the old node is restored. Requires telephoneSorted
        // to be non-empty.
        var old = telephoneCurrent;
        if (telephoneCurrent == null || telephoneCurrent.Next == null) {
            telephoneCurrent = telephoneSorted.First;
        } else {
            telephoneCurrent = telephoneCurrent.Next;
        }
        int tryFoundTimes = 0;
        CellModel cell = GetCellAt(telephoneCurrent.Value.row, telephoneCurrent.Value.col);
        while (cell.HasDeadLock) {  // 电话在冰层里，顶顺序优先级后移
            if (telephoneCurrent.Next == null) {
                telephoneCurrent = telephoneSorted.First;
            } else {
                telephoneCurrent = telephoneCurrent.Next;
            }
            if (telephoneCurrent == old) break;
            tryFoundTimes++;
            if (tryFoundTimes > telephoneSorted.Count) {  // 全部都找过了退出循环
                telephoneCurrent = old;
                break;
            }
            cell = GetCellAt(telephoneCurrent.Value.row, telephoneCurrent.Value.col);
        }
    }

    public int VaildTelephoneNum() {
        // Counts telephones whose cell has no dead lock, so each telephone's cell must exist.
        if ( telephoneSorted == null ) return 0;
        int num = 0;
        var data = telephoneSorted.First;
        CellModel cell = null;
        for ( ; data != null; data = data.Next ) {
            cell = GetCellAt(data.Value.row, data.Value.col);
            if ( !cell.HasDeadLock ) num++;
        }
        return num;
    }

    // lawnmower

    void TryAddLawnmowerToList(ElementModel elementModel) {
        if (elementModel == null || elementModel.type != ElementType.Lawnmower) {
            return;
        }

        // A list is created per color on first use and ordered by subType, like the door list.
        LinkedList<KeyValuePair<ElementModel, int>> colorList = null;
        if (!lawnmowersSorted.TryGetValue(elementModel.color, out colorList)) {
            colorList = new LinkedList<KeyValuePair<ElementModel, int>>();
            lawnmowersSorted.Add(elementModel.color, colorList);
        }

        LinkedListNode<KeyValuePair<ElementModel, int>> data = colorList.First;
        for (; data != null; data = data.Next) {
            if (elementModel.subType < data.Value.Key.subType) {
                colorList.AddBefore(data, new KeyValuePair<ElementModel, int>(elementModel, elementModel.hp));
                return;
            }
        }

        colorList.AddLast(new KeyValuePair<ElementModel, int>(elementModel, elementModel.hp));
    }

    public ElementModel GetLawnmower(ElementColor color) {
        LinkedList<KeyValuePair<ElementModel, int>> colorList = null;
        if (!lawnmowersSorted.TryGetValue(color, out colorList)) {
            return null;
        }
        // A color key is expected to hold a non-empty list, since emptied lists are removed below.
        // Locked lawnmowers are skipped, and null means every one of that color is locked.
        LinkedListNode<KeyValuePair<ElementModel, int>> data = colorList.First;
        CellModel cell = GetCellAt(data.Value.Key.row, data.Value.Key.col);
        while (cell.HasDeadLock) {
            data = data.Next;
            if (data == null) return null;
            cell = GetCellAt(data.Value.Key.row, data.Value.Key.col);
        }
        data.Value = new KeyValuePair<ElementModel, int>(data.Value.Key, data.Value.Value - 1);
        if (data.Value.Value == 0) {
            colorList.Remove(data);
            if (colorList.Count == 0) {
                lawnmowersSorted.Remove(color);
            }
        }
        return data.Value.Key;
    }

    public void UseSpoonOnLawnmower(ElementModel elementModel) {
        // Returns right after removal, since both the list and the dictionary changed during
        // enumeration.
        foreach (LinkedList<KeyValuePair<ElementModel, int>> colorList in lawnmowersSorted.Values) {
            foreach (KeyValuePair<ElementModel, int> data in colorList) {
                if (data.Key == elementModel) {
                    colorList.Remove(data);
                    if (colorList.Count == 0) {
                        lawnmowersSorted.Remove(elementModel.color);
                    }
                    return;
                }
            }
        }
    }

    // 根据割草机model得到剩余的hp
    public int GetRemainLawnmowerHp(ElementModel elementModel) {
        // Returns the remaining count, or 0 when the lawnmower is not listed.
        if (lawnmowersSorted == null || lawnmowersSorted.Count == 0) {
            return 0;
        }
        foreach (LinkedList<KeyValuePair<ElementModel, int>> colorList in lawnmowersSorted.Values) {
            foreach (KeyValuePair<ElementModel, int> data in colorList) {
                if (data.Key == elementModel) {
                    return data.Value;
                }
            }
        }
        return 0;
    }

    public bool HasSpecifiedLawnmower(ElementColor color) {
        foreach (ElementColor key in lawnmowersSorted.Keys) {
            if (key == color) {
                return true;
            }
        }
        return false;
    }

    // plank

    void TryAddPlankToList(CellModel cellModel) {
        
        // Only the cell flagged isCellInPlankLeftCornor registers the plank, so each plank enters
        // its TargetID list once, ordered by Index, with its capacity as the count.
        if (cellModel != null && cellModel.isCellInPlankLeftCornor) {

            PlankModel plankModel = cellModel.Plank;

            LinkedList<KeyValuePair<PlankModel, int>> orderList = null;
            if (!planksSorted.TryGetValue(plankModel.TargetID, out orderList)) {
                orderList = new LinkedList<KeyValuePair<PlankModel, int>>();
                planksSorted.Add(plankModel.TargetID, orderList);
            }

            LinkedListNode<KeyValuePair<PlankModel, int>> data = orderList.First;
            for (; data != null; data = data.Next) {
                if (plankModel.Index < data.Value.Key.Index) {
                    orderList.AddBefore(data, new KeyValuePair<PlankModel, int>(plankModel, plankModel.Capacity));
                    return;
                }
            }

            orderList.AddLast(new KeyValuePair<PlankModel, int>(plankModel, plankModel.Capacity));
        }

    }

    public PlankModel GetPlank(ElementModel element, bool isAutoRemove) {
        // Looks up the list for the element's ID and returns its first plank. With isAutoRemove,
        // one capacity is spent and the plank is dropped at zero, and its key goes when the list
        // empties. The plank is returned even when it was just removed.
        LinkedList<KeyValuePair<PlankModel, int>> orderList = null;
        if (!planksSorted.TryGetValue(PlankModel.GetElementID(element), out orderList)) {
            return null;
        }

        LinkedListNode<KeyValuePair<PlankModel, int>> data = orderList.First;
        if (isAutoRemove) {
            data.Value = new KeyValuePair<PlankModel, int>(data.Value.Key, data.Value.Value - 1);
            if (data.Value.Value == 0) {
                orderList.RemoveFirst();

                if (orderList.Count == 0) {
                    planksSorted.Remove(PlankModel.GetElementID(element));
                }
            }
        }
        return data.Value.Key;
    }

    public PlankModel GetPlank(int row, int col) {

        // Linear search over all listed planks for one covering the cell; used-up planks are no
        // longer found.
        foreach (LinkedList<KeyValuePair<PlankModel, int>> orderList in planksSorted.Values) {
            foreach (KeyValuePair<PlankModel, int> data in orderList) {
                PlankModel plankModel = data.Key;
                if (plankModel.IsCoverPos(row, col)) {
                    return plankModel;
                }
            }
        }

        return null;
    }

    public void UseSpoonOnPlank(PlankModel plank) {

        foreach (LinkedList<KeyValuePair<PlankModel, int>> orderList in planksSorted.Values) {
            foreach (KeyValuePair<PlankModel, int> data in orderList) {
                string id = data.Key.TargetID;
                if (data.Key == plank) {
                    orderList.Remove(data);
                    if (orderList.Count == 0) {
                        planksSorted.Remove(id);
                    }
                    return;
                }
            }
        }
    }

    public bool HasSpecifiedPlank(ElementModel element) {
        // Marked and baked jellies are also looked up with the ID a plain jelly gets: the type is
        // swapped for the call and restored right after, which briefly changes the shared element.
        foreach (string key in planksSorted.Keys) {
            PlankModel plank = GetPlank(element, false);
            if (plank != null && key == plank.TargetID) {
                return true;
            }
            if (element != null && element.isMarkedJelly) {
                element.type = ElementType.Jelly;
                plank = GetPlank(element, false);
                element.type = ElementType.MarkedJelly;
                if (plank != null && key == plank.TargetID) {
                    return true;
                }
            }
		    //添加对烤焦果冻判定
            if (element != null && element.type == ElementType.BakeEventElement) {
                element.type = ElementType.Jelly;
				plank = GetPlank(element, false);
                element.type = ElementType.BakeEventElement;
                if (plank != null && key == plank.TargetID) {
                    return true;
                }

            }
        }
        return false;
    }

    public bool HasPlankAtPos(int row, int col) {
        return GetPlank(row, col) != null;
    }


    private bool TryAddOnePillowBag(ElementModel element) {
        // Registers a bag once, with its targetNum as the remaining count; a repeat of the same
        // element returns false.
        if (element == null || element.type != ElementType.PillowBag) {
            return false;
        }

        if (pillowModelTargetNums.ContainsKey(element)) {
            return false;
        }

        pillowModels.Add(element);
        pillowModelTargetNums.Add(element, element.targetNum);
        return true;
    }

    public bool CanBeCollectByPillowBag(ElementModel pillowBagModel, ElementModel element) {
        // Counts a collect when the element's color matches either target color. The count is
        // decremented without a floor and is cleaned up only by ClearFullPillowBag.
        if (pillowBagModel == null || element == null) {
            return false;
        }
        if(!pillowModelTargetNums.ContainsKey(pillowBagModel)) {
            return false ;
        }
        if( pillowBagModel.targetColor != element.color && pillowBagModel.targetColor2 != element.color ) {
            return false;
        }
        pillowModelTargetNums[pillowBagModel]--; 
        return true;
    }

    public void ClearFullPillowBag(){
        // Runs backwards so RemoveAt doesn't shift entries not yet checked. Bags with no count
        // entry are dropped as well.
        int count = pillowModels.Count;
        for (int i = count-1; i >= 0; i--) {
            if (pillowModelTargetNums.ContainsKey (pillowModels [i])) {
                if (pillowModelTargetNums [pillowModels [i]] <= 0) {
                    pillowModelTargetNums.Remove (pillowModels [i]);
                    pillowModels.RemoveAt (i);
                }
            } else {
                pillowModels.RemoveAt (i);
            }

        }
    }

    public ElementModel GetBelowPillowBag(int row, int col) {
        // Matches a cell exactly two rows past the bag's row and within its column span.
        for (int i = 0; i < pillowModels.Count; i++) {
            for (int k = pillowModels [i].col; k < pillowModels [i].col + pillowModels [i].colSpan; k++) {
                if(row == pillowModels [i].row +2  && col == k) {
                    return pillowModels [i];   
                }

            }
        }
        return null;
    }

    public void RemovePillowBag(ElementModel pillowBagModel){
        if (pillowModelTargetNums.ContainsKey (pillowBagModel)) {
            pillowModelTargetNums.Remove (pillowBagModel);
            pillowModels.Remove(pillowBagModel);
        }
    }


    private void InitConveyorPortal(CellModel cell) {
        // Registers conveyor teleport ends by their raw ids; one cell can be both an in end and an
        // out end.
        if (cell.HasConveyor() && cell.conveyor.HasTele) {
            if (cell.conveyor.isTeleIn) {
                Portal conveyPortal = GetConveyPortalByTeleId(cell.conveyor.teleInId);
                conveyPortal.teleIn = cell;
            }
            if (cell.conveyor.isTeleOut) {
                Portal conveyPortal = GetConveyPortalByTeleId(cell.conveyor.teleOutId);
                conveyPortal.teleOut = cell;
            }
        }
    }

    private void InitConveyorBelts() {
        // A cell whose conveyor id is negative starts a new belt, and CreateConveyorBeltFrom
        // stamps the id on every cell it walks, so later cells of that belt are skipped. Belts are
        // numbered 0, 1, 2 in scan order.
        int beltId = 0;
        for (int row = 0; row < rowSpan; row++) {
            for (int col = 0; col < colSpan; col++) {
                CellModel cell = cells[row][col];
                if (cell != null && cell.available && cell.HasConveyor()) {

                    if (cell.conveyor.id < 0) {
                        if (conveyorBelts == null) {
                            conveyorBelts = new List<ConveyorBelt>();
                        }
                        conveyorBelts.Add(CreateConveyorBeltFrom(cell, beltId++));
                    }

                    if (cell.conveyor.HasTele) {

                        // A teleport end gets isLowered when its neighbour along dir also carries
                        // a conveyor. For an in end that is the outflow side; for an out end it is
                        // the side it is entered from.
                        Vector2 dir = Vector2.zero;

                        if (cell.conveyor.isTeleIn) {
                            dir = cell.conveyor.outDirection;
                        } else if (cell.conveyor.isTeleOut) {
                            dir = -1 * cell.conveyor.inDirection;
                        }

                        CellModel teleCell = GetCellByDirection(row, col, dir);
                        if (teleCell != null && teleCell.available && teleCell.HasConveyor()) {
                            cell.conveyor.isLowered = true;
                        }
                    }

                }
            }
        }

        RefreshConveyorBelts();
    }

    private ConveyorBelt CreateConveyorBeltFrom(CellModel starter, int id) {
        // Follows outDirection, or the conveyor portal from an in end, until the walk comes back
        // to the starter. The belt must close into a loop, and more than 1000 cells throws.
        ConveyorBelt belt = new ConveyorBelt();
        CellModel temp = starter;
        do {
            temp.conveyor.id = id;
            belt.conveyorCells.Add(temp);
            temp = GetNextConveyorCell(temp);
            if (belt.conveyorCells.Count > 1000) {
                throw new Exception("infinite loop in creating conveyorBelt " + starter.pos.ToString());
            }
        } while (temp != starter);

        if (belt.conveyorCells.Count < 2) {
            MTDebug.LogError("Wrong conveyor belt at " + belt.conveyorCells[0].pos);
        }
        return belt;
    }

    private CellModel GetNextConveyorCell(CellModel cell) {
        CellModel nextCell = null;

        if (cell.conveyor.isTeleIn) {
            Portal conveyPortal = GetConveyPortalByTeleId(cell.conveyor.teleInId);
            nextCell = conveyPortal.teleOut;
        } else {
            nextCell = GetCellByDirection(cell.row, cell.col, cell.conveyor.outDirection);
        }
        return nextCell;
    }

    private void InitStreamingsForUnlinkedCells(GridRange range) {
        // Any available cell still on no chain either starts its own chain when it has a
        // direction, or is collected for the second pass.
        List<CellModel> neverPointedCells = new List<CellModel>();
        for (int j = range.minCol; j <= range.maxCol; j++)
        {
            for (int i = range.maxRow; i >= 0; i--)
            {
                // _cells from generator to exit
                CellModel cell = cells[i][j];
                if (cell == null || !cell.available)
                {
                    continue;
                }

                if (cell.prev == null && cell.next == null) {
                    if (cell.direction == Vector2.zero) {
                        neverPointedCells.Add(cell);
                    } else {
                        CreateStreamingFromHead(cell, range);
                    }
                } 

            }
        }

        // 对于那些完全没人指向它的cell，假设他是指向自己的，然后从自己重新生成出一条链子，它方向朝上或朝下
        for (int i = 0; i < neverPointedCells.Count; ++i) {
            CellModel cell = neverPointedCells[i];

            // An earlier chain from this loop may already have linked it.
            if (cell.prev != null || cell.next != null) {
                continue;
            }
            // Filled cells point up and other cells point down.
            cell.direction = cell.isFill ? Vector2.up : Vector2.down;
            CreateStreamingFromHead(cell, range);
        }

    }

    private void CreateStreamingFromHead(CellModel headCell, GridRange range)
    {
        // Walks from headCell along cell directions, linking each step with prev and SetNext,
        // until a step is refused, and the last linked cell becomes a tail. A step is refused at
        // the board end or a disabled next, on a fill mismatch, on opposite directions outside a
        // teleporter, at a generator facing elsewhere, or on a lost conflict.
        AddHead(headCell);
        CellModel cell = headCell;
        cell.root = headCell;

        Vector2 direction;
        CellModel next;
        while (cell != null && cell.enable)
        {
            direction = cell.direction;
            next = null;

            //cell从哪进入传送门，就从传送门那一边出来，而不是无视传送门另一边的门
            if (cell.isInTeleporter) {
                Portal thePortal = GetPortalByCell(cell);
                next = thePortal.teleOut;
            }
            else {
                next = GetCellByDirection(cell.row, cell.col, direction);
            }
           

            // 到终点了
            if (next == null || !next.enable)
            {
                AddTail(cell);
                break;
            }

            // 对于传送门，shaft，crooked这样的非一般平路类型，要特殊判断next的状态，而不仅是判断目标的next
            List<CellModel> canBeCrossedCells = new List<CellModel>();

            // Shafts and crossable cells are jumped over in the same direction. The cells passed
            // are kept so SetNext can record them, and the landing cell stores the entry direction
            // when its own raw direction differs.
            if (next.isShaft || cell.couldBeCross) {
                canBeCrossedCells.Add(next);
                next = GetCellThroughShafts(next, direction, canBeCrossedCells);
                if (next == null || !next.enable) {
                    AddTail(cell);
                    break;
                }
                // 这就是传送门那一侧的方向 = 入传送门的方向

                if (next.rawDirection != Vector2.zero && next.rawDirection != direction) {
                    next.inDirection = direction;
                }
            }

            
            
            // 对于传送门等特殊点，此处不太适用与是否有管道冲突问题了，放过去先
            if (cell.isFill != next.isFill)
            {
                AddTail(cell);
                break;
            }

            // A dot of -1 means the unit directions are opposite, for example (0, -1) into (0, 1),
            // so the flow cannot continue.
            if (!cell.isInTeleporter && Vector2.Dot(cell.direction, next.direction) == -1)
            {
                AddTail(cell);
                break;
            }

            if (next.HasGenerator() && next.direction != direction) {
                AddTail(cell);
                break;
            }

            // next already has a prev from another chain, and HandleStreamConflict decides whether
            // this chain takes it.
            if (next.prev != null && !HandleStreamConflict(cell, next, range))
            {
                break;
            }

            // A cell with no direction of its own inherits the incoming one.
            if(next.direction == Vector2.zero){
                next.ChangeDirection(new Vector2(cell.direction.x, cell.direction.y));
            }
			next.prev = cell;//对于传送门出入口，正确的prev就是入口！不能是平时默认的cell！
            cell.SetNext(next, canBeCrossedCells);

            // next started a chain of its own earlier; it now sits inside this one, so it stops
            // being a head.
            if (next.root != null && heads.Contains(next))
            {
                heads.Remove(next);
            }
            next.root = headCell.root;

            cell = next;
        }
    }



    bool HandleStreamConflict(CellModel cell, CellModel next, GridRange range)
    {
        // Returns true when the caller should go on linking cell to next, as when next's prev is
        // already cell. If next's old prev flows another way and isn't its matched teleporter,
        // that prev is cut off as a tail. next then joins this chain when it flows like cell or is
        // cell's matched teleporter, and otherwise restarts as its own head. An old prev flowing
        // the same way keeps next. Whenever false is returned, cell becomes a tail.
        string reason;
        bool quit = false;
        CellModel alienCell = next.prev;
        if (alienCell == cell)
        {
            quit = true;
            reason = "AlreadyChained!?";
        }
        else if (alienCell.direction != next.direction && !alienCell.IsMatchedTeleporter(next))
        {
            alienCell.SetNext(null, null);
            next.prev = null;
            AddTail(alienCell);
            if (next.direction == cell.direction || (cell.IsMatchedTeleporter(next)))
            {
                quit = true;
                reason = "Override";
            }
            else
            {
                CreateStreamingFromHead(next, range);
                reason = "Shared by both!";
            }
        }
        else
        {
            reason = "Keep original";
        }

        if (!quit)
        {
            AddTail(cell);
        }
        return quit;
    }

    private void AddHead(CellModel headCell) {
        // Duplicates are ignored, so a cell is a head at most once.
        if (headCell == null || heads.Contains(headCell)) {
            return;
        }

        heads.Add(headCell);
    }

    private void AddTail(CellModel tailCell)
    {
        if (tailCell == null || tails.Contains(tailCell))
        {
            return;
        }

        tails.Add(tailCell);
    }

    /// <summary>
    /// Crossing a flow direction with these z axes gives its two perpendiculars in the board plane.
    /// </summary>
    Vector3 vleft = new Vector3(0, 0, -1), vright = new Vector3(0, 0, 1);
    private void UpdateSidePrevs()
    {
        for (int j = 0; j < colSpan; j++)
        {
            for (int i = 0; i < rowSpan; i++)
            {
                CellModel cell = this[i, j];
                if (cell == null || !cell.available)
                {
                    continue;
                }

                if (cell.direction == Vector2.zero)
                {
                    MTDebug.LogError("seriously!? zero direction found");
                }

                // 上下左右方向中的一对上下的相对位置的pipe，它们的direction是相对的
                // 但不是根本不可能流动，而是"侧向"流动的可能，这种可能性会在每次更新流动路径时更新
                // 会更新cell.sidePrevs列表来代表当前帮助cell的一组侧向prev(最多2个，即左侧和右侧）
                Vector3 d3 = new Vector2(cell.direction.x, cell.direction.y);
                // Example: direction (0, -1) crossed with (0, 0, -1) gives (1, 0), so left is one
                // column up and right, from (0, 0, 1), is one column down.
                Vector2 left = Vector3.Cross(d3, vleft);
                Vector2 right = Vector3.Cross(d3, vright);
                FindSidePrev(cell, left, "left");
                FindSidePrev(cell, right, "right");
            }
        }
    }

    private void FindSidePrev(CellModel cell, Vector2 direction, string info)
    {
        // Adds the neighbour at direction as a side prev when it is available, isn't already the
        // prev, and flows straight back toward cell, which is a dot of -1.
        CellModel peek = this[cell.row + (int)direction.y, cell.col + (int)direction.x];
        if (peek == null || !peek.available)
        {
            return;
        }

        if (cell.prev != null && cell.prev == peek)
        {
            return;
        }

        if (Vector2.Dot(peek.direction, direction) != -1)
        {
            return;
        }

        if (cell.sidePrevs == null)
        {
            cell.sidePrevs = new List<CellModel>();
        }
        cell.sidePrevs.Add(peek);
    }

    // collection
    private void InitCollections(List<List<CellModel>> cells)
    {
        // One CollectionModel per configured collection, in config order.
        collections = new List<CollectionModel>(_conf.collections.Count);
        for (int i = 0; i < _conf.collections.Count; i++)
        {
            CollectionConfig conf = _conf.collections[i];
            CollectionModel model = CollectionModel.Create(conf, cells);
            collections.Add(model);
        }
    }

    // out bubble
    private void InitOutBubbleNozzles()
    {
        outBubbleNozzles = new List<OutBubbleNozzleModel>(_conf.outBubbleNozzles.Count);
        for (int i = 0; i < _conf.outBubbleNozzles.Count; i++)
        {
            OutBubbleNozzleConfig outBubbleNozzleConf = _conf.outBubbleNozzles[i];
            outBubbleNozzles.Add(new OutBubbleNozzleModel(outBubbleNozzleConf));
        }
    }

    #region events
    // Events

    // 更新当前水位
    public void UpdateWaterLevel() {
        // Skipped for scroll-type cameras. Otherwise it stores the current level, refills the
        // current target's cells, rebuilds streams only inside that target's range, and refreshes
        // the water view.
        if (cameraInfo.IsScrollType) {
            return;
        }
        cameraInfo.UpdateWaterLevel(cameraTargets[cameraInfo.curCameraTarget].index, water.CurrentWaterLevel);
        UpdateCellIsFill(cameraInfo.curCameraTarget);
        ResetStreams(cameraTargets[cameraInfo.curCameraTarget].cellRangeBelongToThisPoint);
        LevelController.Current.currGridView.UpdateWaterView(cameraInfo.curCameraTarget);
    }

    
    // 改变球方向
    public void OnFairyMoveDone() {
        // Streams are rebuilt over the whole board.
        ResetStreams(range);
    }

    private void ResetStreams(GridRange range) {

        // Every cell in range drops its old links first, because the builders only start from
        // cells with no root or no links, so stale links would block the rebuild.
        for (int i = range.minRow; i <= range.maxRow; i++) {
            for (int j = range.minCol; j <= range.maxCol; j++) {
                CellModel cellModel = cells[i][j];
                if (cellModel != null) {
                    cellModel.ResetStreamData();
                }
            }
        }

        UpdateStreaming(range);
        // Position weights depend on the new tails, so they are recomputed after every rebuild.
        InitPosWeights();
    }
    #endregion

    public void DebugRanges()
    {
    }

    public List<CellModel> GetSortedBombs() {
        List<CellModel> bombs = new List<CellModel>();
        for (int i = range.minRow; i <= range.maxRow; i++) {
            for (int j = range.minCol; j <= range.maxCol; j++) {

                CellModel cell = cells[i][j];

                if (cell != null && cell.HasElement()) {
                    if (cell.element.type == ElementType.Bomb) {
                        bombs.Add(cell);
                    }
                }
            }
        }

        // Bombs in range, highest cell weight first.
        bombs.Sort(delegate(CellModel p1, CellModel p2) {
            return p2.weight - p1.weight;
        });

        return bombs;
    }

    public bool HasAnyTriggerableElement() {
        // True at the first triggerable bomb cell in range with no obstacle, no closed curtain and
        // no plank.
        for (int i = range.minRow; i <= range.maxRow; i++) {
            for (int j = range.minCol; j <= range.maxCol; j++) {

                CellModel cell = cells[i][j];

                if (cell != null && cell.HasTriggerableBomb() && !cell.HasObstacle()) {
                    if (!cell.HasCurtain || cell.Curtain.isOpen) {  // 如果同时有冰+其他障碍，单其他障碍可以被触发则有视为有
                        if (!cell.HasPlank) {   // 有蜂蜜也不算
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// 获取当前关卡所有蘑菇
    /// </summary>
    /// <returns></returns>
    public List<ElementModel> GetAllLittleMushroomModels() {
        // Only mushrooms with a subType above 0 are collected.
        List<ElementModel> candidates = new List<ElementModel>();
        for (int i = range.minRow; i <= range.maxRow; i++) {
            for (int j = range.minCol; j <= range.maxCol; j++) {

                CellModel cell = cells[i][j];

                if (cell != null && cell.HasElement()) {
                    if (cell.element.type == ElementType.Mushroom && cell.element.subType > 0) {
                        candidates.Add(cell.element);
                    }
                }
            }
        }
        return candidates;
    }

    /// <summary>
    /// 计算targetCell会受到哪些候选cell的影响
    /// </summary>
    /// <returns>The all possible drop slide in.</returns>
    /// <param name="targetCell">Target cell.</param>
    public List<CellModel> GetAllPossibleDropOrSlideInCells(CellModel targetCell) {
        List<CellModel> resultList = new List<CellModel>();

        //正常情况是链的入水口是前节点
        if (targetCell.prev != null && !IsBorderBlock(targetCell, false) && !IsBorderBlock(targetCell.prev, true)) {
            resultList.Add(targetCell.prev);
        }

        if (!showFans) { return resultList; }

        //火焰打转情况下有副入水口
        if (targetCell.sidePrevs != null) {
            for (int i = 0; i < targetCell.sidePrevs.Count; i++) {
                if (!IsBorderBlock(targetCell, targetCell.sidePrevs[i])) {
                    resultList.Add(targetCell.sidePrevs[i]);
                }
            }
        }

        //链尾被堵住后会有滑入情况
        int dirX = (int)targetCell.direction.x;
        int dirY = (int)targetCell.direction.y;
        if (dirX == 0 && dirY == 0) {
            return resultList;
        }

        CellModel slideInCell_1 = null;
        CellModel slideInCell_2 = null;

        // Slide-ins come from the two cells diagonally behind the target. Example: direction (0,
        // -1) checks row + 1 at col - 1 and col + 1, while a sideways direction checks the column
        // behind at row - 1 and row + 1. Only active cells count.
        if (dirX == 0) {
            slideInCell_1 = GetActiveCellAt(targetCell.row - dirY, targetCell.col - 1);
            slideInCell_2 = GetActiveCellAt(targetCell.row - dirY, targetCell.col + 1);
        }
        else {
            slideInCell_1 = GetActiveCellAt(targetCell.row - 1, targetCell.col - dirX);
            slideInCell_2 = GetActiveCellAt(targetCell.row + 1, targetCell.col - dirX);
        }

        if (slideInCell_1 != null && targetCell.HasValidDirectionTobeSlideBy(slideInCell_1) && !IsBorderBlock(targetCell, slideInCell_1)) {
            resultList.Add(slideInCell_1);
        }

        if (slideInCell_2 != null && targetCell.HasValidDirectionTobeSlideBy(slideInCell_2) && !IsBorderBlock(targetCell, slideInCell_2)) {
            resultList.Add(slideInCell_2);
        }

        return resultList;
    }

}
