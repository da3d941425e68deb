/*
 * Records a match-grid play session as a timeline and serializes it for upload, and can download
 * and rebuild a recorded session for replay. StartTrackGamePlay resets the session; TrackGridState
 * then captures packed per-cell snapshots, and the Track*Operation methods log player actions.
 * Snapshots and operations share one incrementing round counter, so their roundIds interleave into
 * a single ordering. UploadGamePlayTrack converts both lists to JSON through GetJSONData and stops
 * tracking. GetReplayDataFromServer fetches a stored session, and ParseJSONData refills the same
 * lists, which the replay accessors and GetRoundTimeStamp read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// One grid snapshot. State holds one packed 64-bit word per cell at index row * MAX_COL + col; for
/// example, row 2, col 3 is index 27 of 108. The array is sized once from the static MAX_ROW and
/// MAX_COL, so changing those at runtime does not resize existing items.
/// </summary>
[Serializable]
public class GridStateItem
{
    public GridStateItem()
    {
    }
    public int roundId;
    /// <summary>
    /// Milliseconds-style offset from the session start timestamp, not an absolute time.
    /// </summary>
    public long time;
    public ulong[] State = new ulong[MAX_ROW * MAX_COL];

    public List<CollectionItem> collection = new List<CollectionItem>();

    public List<TargetItem> targets = new List<TargetItem>();

    /// <summary>
    /// Flattened swap candidates: each swappable pair adds two entries (active cell, then passive
    /// cell), each stored as Key = column, Value = row. Count is therefore twice the number of
    /// pairs.
    /// </summary>
    public List<KeyValuePair<int,int>> swapable = new List<KeyValuePair<int, int>>();
    public static int MAX_ROW = 9;

    public static int MAX_COL = 12;
}

/// <summary>
/// One player action. OperType is 1 for a swap, 2 for a prop use and 3 for a shuffle; fields that
/// don't apply to a type keep their defaults (for example, r2/c2 stay 0 for props).
/// </summary>
[Serializable]
public class OperationItem
{
    public int  OperType;
    public int  r1;
    public int  c1;
    public int  r2;
    public int  c2;
    public bool success;
    public int roundId;
    public PropsType propIdx;
    public long time;
}

public class GamePlayTracker : MonoBehaviour
{
    private string _replayListUrl = "http://replay.example/playback.do/list";
    private string _replayDataUrl = "http://replay.example/playback.do/snapshot";

    public bool active = false;
    private int _roundId = 0;
    private long _startTimeStamp = 0;
    private bool _bTracking = false;
    private MTJSONObject _replayListJObj = null;
    private MTJSONObject _replayDataJObj = null;
    /// <summary>
    /// Filled either by live tracking or by ParseJSONData; both paths clear it first, so one list
    /// never mixes a live session with a downloaded one.
    /// </summary>
    private List<GridStateItem> _gridStateList = new List<GridStateItem>();
    private List<OperationItem> _operationList = new List<OperationItem>();
    private int _gridRangeRow = 0;
    private int _gridRangeCol = 0;

    /// <summary>
    /// Top-left of the active range from the most recent TrackGridState call; swap coordinates are
    /// made relative to it, so a snapshot should be taken before swaps are tracked.
    /// </summary>
    private int _startRow = 0;

    private int _startCol = 0;
    private GameResult _result;

    [HideInInspector]
    public int groudId = 0;
    [HideInInspector]
    public int seedId = 0;
    public static GamePlayTracker Instance
    {
        get { return SingleObject.Get<GamePlayTracker>(); }
    }

    int CurrentLevel
    {
        get { return GameManager.Instance.currLevel; }
    }

    int UserLevel
    {
        get { return GameManager.Instance.User.CurrMaxLevel; }
    }

    public MTJSONObject ReplayListJObj
    {
        get { return _replayListJObj; }
    }

    public MTJSONObject ReplayDataJObj
    {
        get { return _replayDataJObj; }
    }

    public List<GridStateItem> ReplayDataGridState
    {
        get { return _gridStateList; }
    }

    public List<OperationItem> ReplayDataOperation
    {
        get { return _operationList; }
    }

    public int GridRangeRow
    {
        get { return _gridRangeRow; }
    }

    public int GridRangeCol
    {
        get { return _gridRangeCol; }
    }

    public GameResult Result
    {
        get { return _result; }
    }

    /// <summary>
    /// Resets every per-session counter and list and sizes the elimination grids from the current
    /// level's grid range. Must run before TrackEliminate/TrackSideEliminate, which index those
    /// arrays without a null check.
    /// </summary>
    public void StartTrackGamePlay()
    {
        if (!active)
            return;

        _roundId = 0;
        _startTimeStamp =
            (long)TimeUtil.GetUTCTimestamp(false);
        _bTracking = true;
        _gridStateList.Clear();
        _operationList.Clear();

        groudId = GameConfig.Instance.groupID;

        _exchangeRecord.Clear();

        _rowSpan = LevelController.Current.level.currentGrid.range.rowSpan; 
        _colSpan = LevelController.Current.level.currentGrid.range.colSpan;

        // Both elimination grids start at -1 for every cell, then enabled cells are set to 0, so
        // -1 marks a cell that is absent or disabled at level start.
        _eliminateRecord = new int[_rowSpan, _colSpan];

        _sideEliminateRecord = new int[_rowSpan, _colSpan];

        for (int i = 0; i < _rowSpan; ++i)
        {
            for (int j = 0; j < _colSpan; ++j)
            {
                _eliminateRecord[i, j] = -1;
                _sideEliminateRecord[i, j] = -1;
            }
        }

        List<List<CellModel>> cells 
            = LevelController.Current.level.currentGrid.cells;
        // The outer index of cells is treated as the row, matching how TrackGridState reads
        // cells[row][col]; cells outside the range span would overflow the arrays.
        for (int i = 0; i < cells.Count; ++i)
        {
            List<CellModel> col = cells[i];
            for (int j = 0; j < col.Count; ++j)
            {
                if (col[j] != null && col[j].enable)
                {
                    _eliminateRecord[i, j] = 0;
                    _sideEliminateRecord[i, j] = 0;
                }
            }
        }

        _suffleNum = 0;
        _failedOperation = 0;
        _usePropsNum = 0;
        _movesMax = LevelController.Current.level.moves;
    }

    /// <summary>
    /// Captures one packed snapshot of the active grid area plus collections, targets and swap
    /// candidates, and appends it under a new roundId. Does nothing unless tracking has started and
    /// a grid is given.
    /// </summary>
    public void TrackGridState
    (GridModel grid, LevelModel level)
    {
        if (!active)
            return;

        if (_bTracking && grid != null)
        {
            _gridRangeRow = grid.activeRange.rowSpan;
            _gridRangeCol = grid.activeRange.colSpan;

            List<List<CellModel>> cells = grid.cells;
            GridStateItem item = new GridStateItem();

            _roundId++;
            item.roundId = _roundId;

            // Iterates only the active range; each stored index is relative to the active range's
            // minimum row/column, so the snapshot is cropped to the visible area.
            for (int i = 0; i < _gridRangeRow; ++i)
            {
                for (int j = 0; j < _gridRangeCol; ++j)
                {
                    _startRow = grid.activeRange.minRow;
                    _startCol = grid.activeRange.minCol;

                    var position = cells[_startRow + i][_startCol + j];

                    // An empty cell writes 0 at an index offset by the full grid range instead of
                    // the active range; since State starts zeroed, the net effect for that slot is
                    // no change.
                    if (position == null)
                    {
                        int row = i + grid.range.minRow;
                        int col = j + grid.range.minCol;
                        item.State[row * GridStateItem.MAX_COL + col] = 0;
                        continue;
                    }

                    int _row = position.pos.row - _startRow;
                    int _col = position.pos.col - _startCol;

                    // Bit layout of the packed cell word: bit 0 = cell exists, bits 1-2 =
                    // collection kind, bit 3 = conveyor, from bit 4 = ice layer hp, from bit 6 =
                    // pretzel hp, from bit 8 = element type, from bit 16 = color, from bit 20 = hp
                    // or subtype, from bit 24 = container hp, bit 27 = chain, from bit 28 = ice
                    // block hp. Fields are ORed in, so values wider than their slot overlap the
                    // next field.
                    ulong pos = 0;
 
                    pos |= 1;
 
                    // Collected items are skipped, so the collection bits only reflect pending
                    // collectibles; types other than the three listed leave bits 1-2 at 0.
                    if (position.HasCollection() && 
                        !position.collectionModel.isCollected)
                    {
                        switch (position.collectionModel.type)
                        {
                            case CollectionType.ToyUnicorn:
                                pos |= (((ulong)1) << 1);
                                break;
                            case CollectionType.Mice:
                                pos |= (((ulong)2) << 1);
                                break;
                            case CollectionType.Antique:
                                pos |= (((ulong)3) << 1);
                                break;
                        }
                    }

                    if (position.HasConveyor())
                        pos |= (((ulong)1) << 3);

                    if (position.HasAddition())
                    {
                        AdditionModel addition = position.addition;

                        // Example: an ice layer with hp 2 sets bits 5 (2 << 4 = 32), giving 33
                        // together with the existence bit.
                        if (addition.IsIceLayer)
                            pos |= (((ulong)addition.hp) << 4);
                    }

                    if (position.HasObstacle())
                    {
                        ObstacleModel obstacle = position.obstacle;
                        if (obstacle.type == ObstacleType.Pretzel)
                            pos |= ((ulong)obstacle.hp << 6);
                        else if (obstacle.type == ObstacleType.IceBlock)
                            pos |= ((ulong)obstacle.hp << 28);
                        else if (obstacle.type == ObstacleType.Chain)
                            pos |= ((ulong)1 << 27);
                        else if (obstacle.type == ObstacleType.Container)
                            pos |= ((ulong)obstacle.hp << 24);
                    }

                    if (position.HasElement())
                    {
                        ulong _type = 0;

                        // Element types strictly between 0 and FireWork are stored as their
                        // numeric value, FireWork is stored explicitly, and every other value (0,
                        // negative or above FireWork) contributes 0 to the type field.
                        if ((int)position.element.type > 0
                        &&  (int)position.element.type < (int)ElementType.FireWork)
                        {
                            _type = (ulong)((int)position.element.type);
                        }
                        else if (position.element.type == ElementType.FireWork)
                            _type = ((ulong)ElementType.FireWork);

                        pos |= _type << 8;

                        ulong _color = (ulong)position.element.color;
                        if (_color > 0)
                            pos |= _color << 16;

                        ulong _subType = (ulong)position.element.subType;

                        // These box-like and firework elements store their hit points at bit 20;
                        // all other elements store a non-zero subType there instead, so the
                        // meaning of bits 20+ depends on the element type.
                        if (position.element.type == ElementType.AntiqueBox
                            || position.element.type == ElementType.Waffle
                            || position.element.type == ElementType.Stone
                            || position.element.type == ElementType.MiceBox
                            || position.element.type == ElementType.FireWork)
                            pos |= ((ulong)position.element.hp << 20);
                        else if (_subType > 0)
                        {
                            pos |= _subType << 20;
                        }
                    }  

                    item.State[_row * GridStateItem.MAX_COL + _col] = pos; 
                }
            }

            // Snapshot time is relative to the StartTrackGamePlay timestamp, in the same unit
            // TimeUtil returns.
            long nowTime = 
                (long)TimeUtil.GetUTCTimestamp(false);
            item.time = nowTime - _startTimeStamp;

            //-------------track collection-----------------------------------
            List<CollectionModel> collectionModels = grid.collections;
            // Collections are copied from the whole grid, not only the active range, with their
            // original absolute row/col.
            for (int i = 0; i < collectionModels.Count; ++i)
            {
                CollectionModel collection = collectionModels[i];
                CollectionItem collectionItem = new CollectionItem();
                collectionItem.row = collection.row;
                collectionItem.col = collection.col;
                collectionItem.rowSpan = collection.rowSpan;
                collectionItem.colSpan = collection.colSpan;
                collectionItem.type = (int)collection.type;
                item.collection.Add(collectionItem);
            }

            //-------------track targets--------------------------------------
            if (level != null && level.targets != null)
            {
                // Target progress (required vs eliminated) is copied each snapshot, so the last
                // snapshot carries the final counts that UploadGamePlayTrack reports.
                for (int i = 0; i < level.targets.Count; ++i)
                {
                    TargetItem target = new TargetItem();
                    TargetModel t = level.targets[i];
                    target.type = t.type;
                    target.subType = t.subType;
                    target.color = t.color;
                    target.numReq = t.numReq;
                    target.numElim = t.numElim;
                    item.targets.Add(target);
                }

                // The level's seed is taken only when the level and its targets are present;
                // otherwise seedId keeps its previous value.
                seedId = level.seedId;
            }

            //------------track swapable-------------------------------------
            List<SwapablePair> list = Engine.Instance.GetAllSwapablePairs(grid.activeRange);
            // A null pair list leaves swapable empty rather than failing; the serialized swNum is
            // then 0.
            if (list != null)
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    KeyValuePair<int, int> pair1 
                        = new KeyValuePair<int, int>(list[i].activeCell.col,list[i].activeCell.row);
                    KeyValuePair<int, int> pair2 
                        = new KeyValuePair<int, int>(list[i].passiveCell.col, list[i].passiveCell.row);
                    item.swapable.Add(pair1);
                    item.swapable.Add(pair2);
                }
            }

            _gridStateList.Add(item);
        }
    }

    /// <summary>
    /// Logs a swap attempt. Coordinates are stored relative to the last snapshot's active-range
    /// origin, for example row 5 with _startRow 2 becomes r1 = 3. Successful swaps also add both
    /// cells to the exchange record in absolute coordinates; failed ones only increment the failure
    /// counter.
    /// </summary>
    public void TrackExchangeOperation
    (int r1,int c1,int r2,int c2,bool success)
    {
        if (!active)
            return;

        if (_bTracking)
        {
            OperationItem item = new OperationItem();

            item.OperType = 1;
            _roundId++;
            item.roundId = _roundId;

            item.r1 = r1 - _startRow;
            item.c1 = c1 - _startCol;
            item.r2 = r2 - _startRow;
            item.c2 = c2 - _startCol;
            item.success = success;

            long nowTime = 
                (long)TimeUtil.GetUTCTimestamp(false);
            item.time = nowTime - _startTimeStamp;

            _operationList.Add(item);

            if (success)
            {
                TrackExchangeRecord(_roundId, r1, c1);
                TrackExchangeRecord(_roundId, r2, c2);
            }
            else
            {
                _failedOperation++;
            }
        }
    }

    /// <summary>
    /// Logs a prop use with the row/col exactly as given, without the active-range offset that
    /// swaps get.
    /// </summary>
    public void TrackUsePropOperation
    (PropsType type,int row,int col)
    {
        if (!active)
            return;

        if (_bTracking)
        {
            OperationItem item = new OperationItem();

            item.OperType = 2;
            _roundId++;
            item.roundId = _roundId;

            item.propIdx = type;
            item.r1 = row;
            item.c1 = col;

            long nowTime = 
                (long)TimeUtil.GetUTCTimestamp(false);
            item.time = nowTime - _startTimeStamp;

            _operationList.Add(item);

            _usePropsNum++;
        }
    }

    /// <summary>
    /// Logs a shuffle as an operation with no coordinates and counts it for the summary string.
    /// </summary>
    public void TrackShuffle()
    {
        if (!active)
            return;

        if (_bTracking)
        {
            OperationItem item = new OperationItem();

            item.OperType = 3;
            _roundId++;
            item.roundId = _roundId;

            long nowTime = 
                (long)TimeUtil.GetUTCTimestamp(false);
            item.time = nowTime - _startTimeStamp;

            _operationList.Add(item);

            _suffleNum++;
        }
    }

    /// <summary>
    /// Ends tracking and sends the session once; the flag is cleared first, so a repeated call does
    /// nothing until StartTrackGamePlay runs again.
    /// </summary>
    public void UploadGamePlayTrack(GameResult result = GameResult.Pass)
    {
        if (!active)
            return;

        if (_bTracking)
        {
            _bTracking = false;

            MTJSONObject obj = GetJSONData(result);

            long playTime =
                (long)TimeUtil.GetUTCTimestamp(false)
                - _startTimeStamp;

            // The elapsed time is divided by 1000 before being sent alongside the JSON payload.
            playTime = playTime / 1000;



            // Requires at least one snapshot since the session started; with an empty list this
            // index is -1 and the access throws.
            GridStateItem last = _gridStateList[_gridStateList.Count - 1];
            if (result == GameResult.Pass)
            {
                // Builds a summary such as "1(3/5 ; 2/2 ; )(1)" for a pass with targets 3 of 5 and
                // 2 of 2 eliminated and one shuffle; a failure starts with "0".
                _target = "1";
            }
            else
            {
                _target = "0";
            }       

            _target += "(";

            for (int i = 0; i < last.targets.Count; ++i)
            {
                _target += last.targets[i].numElim.ToString();
                _target += "/";
                _target += last.targets[i].numReq.ToString();
                _target += " ; ";
            }
            _target += ")";

            _target += "(";
            _target += _suffleNum.ToString();
            _target += ")";

            (Tracker.Instance as QuabeRex.MTTracker)
                .Track("playback", CurrentLevel,
                       obj.ToString(), playTime.ToString());
        }
    }

    /// <summary>
    /// Checks the active flag and returns; no file is written here.
    /// </summary>
    public void SaveGamePlayTrackToFile(GameResult result = GameResult.Pass)
    {
        if (!active)
            return;
    }

    /// <summary>
    /// Serializes the session into a dictionary with short keys. Snapshots and operations go under
    /// numbered keys ("gridState0", "operation0", ...), and ParseJSONData reads them back by
    /// counting up from 0 until a key is missing.
    /// </summary>
    public MTJSONObject GetJSONData(GameResult result = GameResult.Pass)
    {
        MTJSONObject jsonObj = MTJSONObject.CreateDict();
        jsonObj.Add("row", this._gridRangeRow);
        jsonObj.Add("col", this._gridRangeCol);
        jsonObj.Add("r", (int)result);
        jsonObj.Add("g", this.groudId);
        jsonObj.Add("s", this.seedId);
        //----------------------------====GridStateDict
        MTJSONObject gridStateDict = MTJSONObject.CreateDict();

        for (int i = 0; i < _gridStateList.Count; ++i)
        {
            MTJSONObject gridState = MTJSONObject.CreateDict();
            GridStateItem item = _gridStateList[i];

            gridState.Add("r", item.roundId);
            gridState.Add("t", item.time);

            // Each 64-bit cell word becomes 8 bytes: the low 32 bits first in big-endian order
            // (bytes 0-3), then the high 32 bits in little-endian order (bytes 4-7). ParseJSONData
            // reverses exactly this mixed order, so both sides must change together.
            byte[] arr = new byte[item.State.Length * 8];
            for (int j = 0; j < item.State.Length; ++j)
            {
                // The masks select one byte each; for example, the value 0x0102 yields bytes
                // 0,0,1,2 in slots 0-3 and zeros in slots 4-7.
                arr[j * 8] = (byte)((item.State[j] & 4278190080u) >> 24);
                arr[j * 8 + 1] = (byte)((item.State[j] & 16711680u) >> 16);
                arr[j * 8 + 2] = (byte)((item.State[j] & 65280u) >> 8);
                arr[j * 8 + 3] = (byte)(item.State[j] & 255u);
                arr[j * 8 + 4] = (byte)((item.State[j] & 1095216660480u) >> 32);
                arr[j * 8 + 5] = (byte)((item.State[j] & 280375465082880u) >> 40);
                arr[j * 8 + 6] = (byte)((item.State[j] & 71776119061217280u) >> 48);
                arr[j * 8 + 7] = (byte)((item.State[j] & 18374686479671623680u) >> 56);
            }

            string s = Convert.ToBase64String(arr);
            gridState.Add("state", s);

            for (int j = 0; j < item.collection.Count; ++j)
            {
                CollectionItem collection = item.collection[j];
                MTJSONObject obj = MTJSONObject.CreateDict();
                obj.Add("r", collection.row);
                obj.Add("c", collection.col);
                obj.Add("rs", collection.rowSpan);
                obj.Add("cs", collection.colSpan);
                obj.Add("t", collection.type);
                gridState.Add("collect" + j.ToString(), obj);

            }

            for (int j = 0; j < item.targets.Count; ++j)
            {
                TargetItem target = item.targets[j];
                MTJSONObject obj = MTJSONObject.CreateDict();
                obj.Add("t", (int)target.type);
                obj.Add("st", target.subType);
                obj.Add("c", (int)target.color);
                obj.Add("nr", target.numReq);
                obj.Add("ne", target.numElim);
                gridState.Add("ta" + j.ToString(), obj);
            }

            // swapable already holds two entries per pair, and each entry becomes two ints, so the
            // array length is entries * 2; the loop copies two entries (four ints) per step of j
            // += 2.
            int[] swArr = new int[item.swapable.Count * 2];
            for (int j = 0; j < item.swapable.Count; j += 2)
            {
                // Example: entries (c0,r0),(c1,r1) at j = 0 fill slots 0-3 as c0,r0,c1,r1.
                swArr[j*2]     = item.swapable[j].Key;
                swArr[j*2 + 1] = item.swapable[j].Value; 
                swArr[j*2 + 2] = item.swapable[j + 1].Key;
                swArr[j*2 + 3] = item.swapable[j + 1].Value;
            }

            // swNum is the entry count, not the pair count; the parser caps it by half the stored
            // int count, which equals the same number.
            gridState.Add("swNum", item.swapable.Count);
            gridState.UnsafelyAdd("swData", swArr);

            gridStateDict.Add("gridState" + i.ToString(), gridState);
        }
        //----------------------------=====OperationDict
        MTJSONObject operationDict = MTJSONObject.CreateDict();

        for (int i = 0; i < _operationList.Count; ++i)
        {
            MTJSONObject operation = MTJSONObject.CreateDict();
            OperationItem item = _operationList[i];

            operation.Add("OperType", item.OperType);
            operation.Add("r1", item.r1);
            operation.Add("c1", item.c1);
            operation.Add("r2", item.r2);
            operation.Add("c2", item.c2);
            operation.Add("success", item.success);
            operation.Add("r", item.roundId);
            operation.Add("p", (int)item.propIdx);
            operation.Add("t", item.time);

            operationDict.Add("operation" + i.ToString(), operation);
        }
        jsonObj.Add("gridStateDict", gridStateDict);
        jsonObj.Add("operationDict", operationDict);

        return jsonObj;
    }

    /// <summary>
    /// Rebuilds the snapshot and operation lists from the downloaded data, discarding any live
    /// session data. It expects the first element of the response to carry a "snapshot" value,
    /// which is turned back into a string and parsed again.
    /// </summary>
    public void ParseJSONData()
    {
        if (_replayDataJObj == null)
            return;

        _gridStateList.Clear();
        _operationList.Clear();

        MTJSONObject snapshotObj = _replayDataJObj.Get(0).Get("snapshot");
        MTJSONObject jsonObj = MTJSON.Deserialize(snapshotObj.ToString(),true);

        MTJSONObject gridStateDict = jsonObj.Get("gridStateDict");

        _gridRangeRow = jsonObj.Get("row").i;
        _gridRangeCol = jsonObj.Get("col").i;
        _result = (GameResult)jsonObj.Get("r").i;

        // Group and seed are optional in stored data; when absent, the current values of groudId
        // and seedId are kept.
        if (jsonObj.Get("g") != null)
            groudId = jsonObj.Get("g").i;

        if (jsonObj.Get("s") != null)
            seedId = jsonObj.Get("s").i;

        // Reads gridState0, gridState1, ... and stops at the first missing index, so a gap in
        // numbering drops every later snapshot.
        for (int i = 0; ; ++i)
        {
            MTJSONObject gridState = MTJSONObject.CreateDict();
            // The dictionary created above is replaced by TryGetValue's out value; it only serves
            // as a placeholder.
            if (!gridStateDict.dict.TryGetValue("gridState" + i.ToString(), out gridState))
                break;

            GridStateItem gridStateItem = new GridStateItem();
            gridStateItem.roundId = gridState.Get("r").i;
            gridStateItem.time = gridState.Get("t").i;

            byte[] arr = Convert.FromBase64String(gridState.Get("state").ToString());

            // Only as many whole 8-byte groups as both the stored data and the 108-slot State
            // allow are decoded; extra bytes are ignored and missing cells stay 0.
            int stateCount = Math.Min(gridStateItem.State.Length, arr.Length / 8);
            for (int j = 0; j < stateCount; ++j)
            {
                // Inverse of the packing in GetJSONData: bytes 0-3 rebuild the low 32 bits in
                // big-endian order, and bytes 4-7 rebuild the high 32 bits in little-endian order.
                gridStateItem.State[j]
                    = (((ulong)arr[j * 8 + 0]) << 24) 
                    + (((ulong)arr[j * 8 + 1]) << 16)
                    + (((ulong)arr[j * 8 + 2]) << 8)  
                    + (((ulong)arr[j * 8 + 3]) << 0)
                    + (((ulong)arr[j * 8 + 4]) << 32)
                    + (((ulong)arr[j * 8 + 5]) << 40)
                    + (((ulong)arr[j * 8 + 6]) << 48)
                    + (((ulong)arr[j * 8 + 7]) << 56);
            }

            int collectIndex = 0;

            while (true)
            {
                MTJSONObject collection = MTJSONObject.CreateDict();
                if (!gridState.dict.TryGetValue("collect" + collectIndex.ToString(), out collection))
                    break;

                CollectionItem collectionItem = new CollectionItem();
                collectionItem.row = collection.Get("r").i;
                collectionItem.col = collection.Get("c").i;
                collectionItem.rowSpan = collection.Get("rs").i;
                collectionItem.colSpan = collection.Get("cs").i;
                collectionItem.type = collection.Get("t").i;

                gridStateItem.collection.Add(collectionItem);

                collectIndex++;
            }

            int targetIndex = 0;

            while (true)
            {
                MTJSONObject target = MTJSONObject.CreateDict();
                if (!gridState.dict.TryGetValue("ta" + targetIndex.ToString(), out target))
                    break;

                TargetItem targetItem = new TargetItem();

                targetItem.type = (ItemType)target.Get("t").i;
                targetItem.subType = target.Get("st").i;
                targetItem.color = (ElementColor)target.Get("c").i;
                targetItem.numReq = target.Get("nr").i;
                targetItem.numElim = target.Get("ne").i;

                gridStateItem.targets.Add(targetItem);

                targetIndex++;
            }

            // The entry count is trusted only up to what swData actually holds; a missing or short
            // swData reduces num, possibly to 0, so no out-of-range read occurs.
            int num = gridState.Get("swNum").i;
            List<MTJSONObject> arr2 = null;
            if (num > 0)
            {
                MTJSONObject swData = gridState.Get("swData");
                arr2 = swData != null ? swData.list : null;
                num = arr2 != null ? Math.Min(num, arr2.Count / 2) : 0;
            }
            if (num > 0)
            {
                int[] intSwArr = new int[num * 2];
                // Each step reads one entry (column, row) back from two consecutive ints,
                // reproducing the flattened pair list exactly as tracked.
                for (int j = 0; j < num; ++j)
                {
                    intSwArr[j*2]   = arr2[j*2].i;
                    intSwArr[j*2+1] = arr2[j*2+1].i;
  
                    gridStateItem.swapable.Add
                        (new KeyValuePair<int, int>(intSwArr[j * 2], intSwArr[j * 2 + 1]));
                }
            }


            _gridStateList.Add(gridStateItem);
        }

        MTJSONObject operationDict = jsonObj.Get("operationDict");

        // Operations are read by consecutive index in the same way as snapshots, ending at the
        // first missing "operationN" key.
        for (int i = 0; ;++i)
        {
            MTJSONObject operation = MTJSONObject.CreateDict();
            if (!operationDict.dict.TryGetValue("operation" + i.ToString(), out operation))
                break;
     
            OperationItem opItem = new OperationItem();

            opItem.OperType = operation.Get("OperType").i;
            opItem.r1 = operation.Get("r1").i;
            opItem.r2 = operation.Get("r2").i;
            opItem.c1 = operation.Get("c1").i;
            opItem.c2 = operation.Get("c2").i;
            opItem.success = operation.Get("success").b;
            opItem.roundId = operation.Get("r").i;
            opItem.propIdx = (PropsType)operation.Get("p").i;
            opItem.time = operation.Get("t").i;

            _operationList.Add(opItem);
        }
    }

    /// <summary>
    /// Sends a blocking form request and stores the parsed list in ReplayListJObj. On timeout or
    /// error it logs and leaves the list null, since it was reset at the start.
    /// </summary>
    public void GetReplayListFromServer(string uid)
    {
        _replayListJObj = null;

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("uid", uid);
        wwwForm.AddField("app", "YOUR_APP_ID");

        WWW www = new WWW(_replayListUrl, wwwForm);

        long t = TimeUtil.GetUTCTimestamp(false);

        // Busy-waits on the calling thread until the request finishes or the timestamp difference
        // exceeds 2000, so a slow server freezes the frame for up to that long.
        while (!www.isDone)
        {
            double nt = TimeUtil.GetUTCTimestamp();
            if (nt - t > 2000.0f)
            {
                print("can not get replaylist: " + uid);
                return;
            }
        }

        if (!string.IsNullOrEmpty(www.error))
        {
            print("Error RequestReplayList: " + www.error);
            return;
        }


        string s = www.text;

        _replayListJObj = MTJSON.Deserialize(s,true);
    }

    /// <summary>
    /// Fetches one recorded session by its timestamp and immediately parses it into the replay
    /// lists. ReplayDataJObj is null after a timeout or error, and ParseJSONData then returns
    /// without changing the lists.
    /// </summary>
    public void GetReplayDataFromServer(string uid,int timeStamp)
    {
        _replayDataJObj = null;

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("uid", uid);
        wwwForm.AddField("app", "YOUR_APP_ID");
        wwwForm.AddField("time", timeStamp);

        WWW www = new WWW(_replayDataUrl, wwwForm);

        long t = TimeUtil.GetUTCTimestamp(false);

        while (!www.isDone)
        {
            double nt = TimeUtil.GetUTCTimestamp();
            if (nt - t > 2000.0f)
            {
                print("can not get replay data: " + uid + " " + timeStamp);
                return;
            }
        }

        if (!string.IsNullOrEmpty(www.error))
        {
            print("Error RequestReplayList: " + www.error);
            return;
        }

        string s = www.text;

        _replayDataJObj = MTJSON.Deserialize(s,true);

        ParseJSONData();
    }

    /// <summary>
    /// Time spent in a round, taken as the difference from the previous roundId; for example, round
    /// 3 at 5200 and round 2 at 4000 give 1200. Rounds 1 and below return 0.
    /// </summary>
    public long GetRoundTime(int roundIndex)
    {
        if (roundIndex > 1)
        {
            return GetRoundTimeStamp(roundIndex) 
                - GetRoundTimeStamp(roundIndex - 1);
        }
            
        return 0;
    }

    /// <summary>
    /// Because snapshots and operations share one round counter, a roundId is looked up first among
    /// snapshots and then among operations. An unknown roundId returns 0, which also makes
    /// GetRoundTime's difference misleading for such gaps.
    /// </summary>
    public long GetRoundTimeStamp(int roundIndex)
    {
        for (int i = 0; i < _gridStateList.Count; ++i)
        {
            if (_gridStateList[i].roundId == roundIndex)
            {
                return _gridStateList[i].time;
            }
        }

        for (int i = 0; i < _operationList.Count; ++i)
        {
            if (_operationList[i].roundId == roundIndex)
            {
                return _operationList[i].time;
            }
        }

        return 0;
    }

    //记录交换次序
    List<Vector2> _exchangeRecord = new List<Vector2>();

    /// <summary>
    /// Appends the cell in absolute grid coordinates (x = row, y = col); the round argument is not
    /// stored.
    /// </summary>
    public void TrackExchangeRecord(int round, int row, int col)
    {
        if (!active)
            return;

        _exchangeRecord.Add(new Vector2(row, col));
    }

    int[,] _eliminateRecord;

    int _rowSpan;

    int _colSpan;

    int[,] _sideEliminateRecord;

    /// <summary>
    /// Counts an elimination at an absolute cell. It requires StartTrackGamePlay to have allocated
    /// the grid, and the counts are not gated by the tracking flag, only by active.
    /// </summary>
    public void TrackEliminate(int row,int col)
    {
        if (!active)
            return;

        _eliminateRecord[row, col]++;
    }

    /// <summary>
    /// Same counting as TrackEliminate, kept in a separate grid for side eliminations.
    /// </summary>
    public void TrackSideEliminate(int row, int col)
    {
        if (!active)
            return;

        _sideEliminateRecord[row, col]++;
    }

    /// <summary>
    /// Elapsed time since StartTrackGamePlay; before the first start, _startTimeStamp is 0, so this
    /// returns the raw current timestamp.
    /// </summary>
    public long GetGameTimeFromLevelBegin()
    {
        long nowTime =
            (long)TimeUtil.GetUTCTimestamp(false);

        return nowTime - _startTimeStamp;
    }

    public int GetShuffleNum()
    {
        return _suffleNum;
    }

    public int GetFailedOperation()
    {
        return _failedOperation;
    }

    public int GetUsePropsNum()
    {
        return _usePropsNum;
    }

    /// <summary>
    /// Move limit read from the level at StartTrackGamePlay, not updated during play.
    /// </summary>
    public int GetMaxMoves()
    {
        return _movesMax;
    }

    int _version;

    string _target;

    int _suffleNum;

    int _failedOperation;

    int _usePropsNum;

    int _movesMax;

    /// <summary>
    /// Set by UseStartProp and never cleared by StartTrackGamePlay, so it stays true for later
    /// sessions on the same tracker.
    /// </summary>
    private bool _useStartProp = false;

    public void UseStartProp()
    {
        _useStartProp = true;
    }

    public bool GetUseStartProp()
    {
        return _useStartProp;
    }
}
