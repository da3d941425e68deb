/*
 * Keeps the level editor's active tool (draw, copy and paste, delete, layers, grid size) and turns
 * brush strokes on the grid into recorded changes that can be undone and redone. A stroke runs
 * OnBrushStart, then OnBrushing for each cell or border touched, then OnBrushEnd. Each touched
 * spot is snapshotted as JSON before and after its change into _changedCellDatas, and
 * EndCurrentOperation packs that list into one OperationData on a static history list walked by
 * _historyPointer. Undo replays the before snapshots and Redo the after ones, while the grid-size
 * tool stores removed and added cells split by a null entry. Static dictionaries hold
 * per-property-type show and lock flags that the layers panel edits.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Utils;

namespace LevelEditor
{
    /// <summary>
    /// A scene component that registers itself as Current in Start. The history, saved marker and
    /// property flags are static, so they outlive this instance.
    /// </summary>
    public class OperationManager : MonoBehaviour
    {
        /// <summary>
        /// Null until Start has run, and null again after OnDestroy.
        /// </summary>
        public static OperationManager Current
        {
            get { return _current; }
        }

        #region Public Fields

        /// <summary>
        /// OnOperationButtonClick matches each button by reference to pick an OperationType, and
        /// the tool buttons are recoloured to mark the active one.
        /// </summary>
        public Button buttonUndo;
        public Button buttonRedo;
        public Button buttonCopy;
        public Button buttonDelete;
        public Button buttonSetGrid;
        public Button buttonLayers;
        public Button buttonDraw;

        #endregion

        #region Private Fields

        private static OperationManager _current;
        /// <summary>
        /// The held brush: the item being drawn, the cell copied for pasting, or empty. When it
        /// carries an LECellBorder child, brushing edits borders instead of cells.
        /// </summary>
        [SerializeField] private LECellView _currCellView;
        /// <summary>
        /// The button currently shown highlighted; null when no tool button is active.
        /// </summary>
        private Button _operationButton;

        /// <summary>
        /// Per property type, whether that layer is shown. Filled once in Start with true for every
        /// type and set back to true by Reset.
        /// </summary>
        private static Dictionary<Type, bool> _showPropertyInfos = null;
        /// <summary>
        /// Per property type, whether that layer is locked; every type starts as false.
        /// </summary>
        private static Dictionary<Type, bool> _lockPropertyInfos = null;

        private static List<OperationData> _historyData = new List<OperationData>();              // 操作历史栈
        /// <summary>
        /// Index of the entry most recently applied. It is -1 when nothing is applied, so Undo
        /// stops there and Redo moves to index 0.
        /// </summary>
        private static int _historyPointer = -1;
        private OperationType _operationType;
        /// <summary>
        /// Keys are "row_col" (in border coordinates for borders) for spots already handled in the
        /// current stroke, so each spot is changed once per stroke. The value is the last index of
        /// _changedCellDatas at that moment, which for a drawn cell is its after snapshot. Cleared
        /// in OnBrushEnd.
        /// </summary>
        private Dictionary<string, int> _brushedCells = new Dictionary<string, int>();
        private List<MTJSONObject> _changedCellDatas = new List<MTJSONObject>();            // 一次拖拽操作，被修改的格子数据
        /// <summary>
        /// The history entry that was current at the last save, compared by reference in
        /// gridChanged; null when the save happened with nothing applied.
        /// </summary>
        private static OperationData _opDataOnGridSaved = null;
        /// <summary>
        /// True once a cell has been picked in Copy mode, so that later strokes paste it.
        /// </summary>
        private bool _isPaste = false;

        /// <summary>
        /// Read through the controller on every access, so it follows whatever grid is loaded.
        /// </summary>
        private LEGridModel _gridModel
        {
            get { return LevelEditorController.current.grid.model; }
        }

        private LEGrid _gridView
        {
            get { return LevelEditorController.current.grid; }
        }

        /// <summary>
        /// The cell where the current stroke began. In Copy mode, OnBrushEnd compares it with the
        /// end cell to tell a single click from a drag.
        /// </summary>
        private int _startRow, _startCol;

        #endregion

        #region Class Defines

        /// <summary>
        /// One undo step. For SetGrid, cellDatas holds snapshots of removed cells and borders, then
        /// a null entry, then snapshots of added cells, each as a single entry rather than a pair.
        /// </summary>
        private class OperationData
        {
            public OperationType type;
            // 正向操作时，cellDatas中的item总是成对出现：第一个是该格的原始数据，一个是操作之后的数据，以此实现反向（undo）操作
            public MTJSONObject[] cellDatas;
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// True when the applied history entry is a different object from the one current at the
        /// last save. Example: save with the pointer at entry 2 and undo once; the pointer is now
        /// 1, a different object, so the result is true, and a redo back returns false. With the
        /// pointer at -1, the grid counts as changed only if the save happened while some entry was
        /// applied. An empty history reports false.
        /// </summary>
        public bool gridChanged
        {
            get
            {
                if (_historyData.Count == 0)
                    return false;

                if (_historyPointer < 0)
                    return _opDataOnGridSaved != null;
                else
                    return _historyData[_historyPointer] != _opDataOnGridSaved;
            }
        }

        /// <summary>
        /// Needs the property dictionaries built in Start. Clears history and shows and unlocks
        /// every property type. It then passes a null button, so the tool becomes None, the held
        /// brush and details panel are cleared and any highlight is removed.
        /// </summary>
        public void Reset()
        {
            ResetHistoryData();

            Type[] propertyTypes = LECellViewManager.Current.GetAllPropertyTypes();
            for (int i = 0, iMax = propertyTypes.Length; i < iMax; ++i)
            {
                Type type = propertyTypes[i];
                _showPropertyInfos[type] = true;
                _lockPropertyInfos[type] = false;
            }

            OnOperationButtonClick(null);
        }

        /// <summary>
        /// Only records the start cell; the model stays untouched until OnBrushing.
        /// </summary>
        public void OnBrushStart(int row, int col)
        {
            _startRow = row;
            _startCol = col;
        }

        /// <summary>
        /// Called for each touched cell during a stroke. rowNum and colNum are fractional grid
        /// positions used only for borders, and row and col are the cell under the pointer. dir and
        /// isOut go to drawn cells so that direction-aware properties can follow the drag.
        /// </summary>
        public void OnBrushing(float rowNum, float colNum, int row, int col, Direction dir, bool isOut)
        {
            int index = 0;
            // A border brush edits the edges between cells; any other brush edits whole cells.
            LECellBorder cellBorderComponent = _currCellView.GetComponentInChildren<LECellBorder>();
            if (cellBorderComponent != null)
            {
                // Borders live on a doubled grid where cell (r, c) sits at (2r, 2c), so odd
                // coordinates fall between cells. Rounding the fractional row picks the nearest
                // horizontal edge: rowNum 2.4 gives fRow 2 and borderRow 3, which lies between
                // rows 1 and 2, that is (3-1)/2 and (3+1)/2.
                int fRow = Mathf.RoundToInt(rowNum);
                int fCol = Mathf.RoundToInt(colNum);
                int borderRow = 0, borderCol = 0;
                bool hasCell = false;
                // A horizontal border has an odd row and an even column; a vertical border has an
                // even row and an odd column.
                if (!cellBorderComponent.isVertical)
                {
                    borderRow = fRow * 2 - 1;
                    borderCol = col * 2;
                    hasCell = _gridView.HasVisibleCell((borderRow + 1) / 2, col) || _gridView.HasVisibleCell((borderRow - 1) / 2, col);
                }
                else
                {
                    borderRow = row * 2;
                    borderCol = fCol * 2 - 1;
                    hasCell = _gridView.HasVisibleCell(row, (borderCol + 1) / 2) || _gridView.HasVisibleCell(row, (borderCol - 1) / 2);
                }

                // A border is only toggled where at least one adjoining cell is visible.
                if (hasCell)
                {
                    // Each border is toggled once per stroke, so dragging back over it does not
                    // flip it again. The before snapshot is taken first, then the model changes,
                    // then the after snapshot, keeping the pair order that Undo and Redo rely on.
                    if (!_brushedCells.TryGetValue(borderRow + "_" + borderCol, out index))
                    {
                        AddChangedCellBorderData(borderRow, borderCol);

                        if (_gridModel.HasCellBorder(borderRow, borderCol))
                            _gridModel.DeleteCellBorder(borderRow, borderCol);
                        else
                            _gridModel.AddCellBorder(borderRow, borderCol);
                        AddChangedCellBorderData(borderRow, borderCol);
                        _brushedCells.Add(borderRow + "_" + borderCol, _changedCellDatas.Count - 1);
                    }
                }
                else
                {
                    // With no visible cell on either side, an existing border is removed directly
                    // and nothing is added to _changedCellDatas.
                    if (_gridModel.HasCellBorder(borderRow, borderCol))
                        _gridModel.DeleteCellBorder(borderRow, borderCol);
                }
            }
            else
            {
                // Touching a spot with no cell ends the call without marking it.
                LECellView cellView = _gridView.GetCell(row, col);

                if (cellView == null)
                    return;

                // A cell already handled in this stroke is not redrawn. In Draw mode its
                // direction-aware properties are updated from the drag instead.
                if (_brushedCells.TryGetValue(row + "_" + col, out index))
                {
                    if (_operationType == OperationType.Draw && _currCellView.HasEditableProperty())
                    {
                        LECellProperty[] properties = _currCellView.GetProperties();
                        bool shouldUpdate = false;
                        for (int i = 0, iMax = properties.Length; i < iMax; ++i)
                        {
                            Type type = properties[i].GetType();
                            LECellProperty property = cellView.GetProperty(type);
                            // UpdateDirection is called for every property found on the target
                            // cell, because the && chain tests shouldUpdate only after that call.
                            if (property != null && property.UpdateDirection(dir, isOut) && !shouldUpdate)
                                shouldUpdate = true;
                        }

                        // Overwrites the cell's after snapshot at the stored index instead of
                        // adding a new pair.
                        if (shouldUpdate)
                            UpdateChangedCellDataAt(cellView, index);
                    }
                }
                else
                {
                    // Each case snapshots the cell before and after its change, so the entries
                    // stay paired.
                    switch (_operationType)
                    {
                        case OperationType.Copy:
                            // Pastes only after a cell has been picked; before that, a stroke in
                            // Copy mode records nothing.
                            if (_isPaste && _currCellView.HasEditableProperty())
                            {
                                AddChangedCellData(cellView);
                                cellView.CopyFrom(_currCellView);
                                AddChangedCellData(cellView);
                            }
                            break;
                        case OperationType.Draw:
                            if (_currCellView.HasEditableProperty())
                            {
                                AddChangedCellData(cellView);
                                cellView.DrawFrom(_currCellView, dir);
                                AddChangedCellData(cellView);
                            }
                            break;
                        case OperationType.Delete:
                            if (cellView.HasEditableProperty())
                            {
                                AddChangedCellData(cellView);
                                cellView.RemoveAllProperties(false, false, cellView.isDisable);
                                AddChangedCellData(cellView);
                            }
                            break;
                    }
                    // Marks the cell even if no case changed it, so it is skipped for the rest of
                    // the stroke.
                    _brushedCells.Add(row + "_" + col, _changedCellDatas.Count - 1);
                }
            }
        }

        /// <summary>
        /// Commits the stroke. A stroke that changed something becomes one history entry, followed
        /// by a separate Validate entry when grid validation returns changed cells, so fully
        /// undoing such a stroke takes two Undo calls.
        /// </summary>
        public void OnBrushEnd(int row, int col)
        {
            if (_changedCellDatas.Count > 0)
            {
                EndCurrentOperation();

                MTJSONObject[] validateCellDatas = _gridView.Validate();
                if (validateCellDatas != null && validateCellDatas.Length > 0)
                {
                    // EndCurrentOperation stamps the entry with _operationType, so that is set to
                    // Validate for this entry and restored afterwards. Undo and Redo replay the
                    // returned array as before/after pairs.
                    OperationType tmpOperationType = _operationType;
                    _operationType = OperationType.Validate;
                    _changedCellDatas.AddRange(validateCellDatas);
                    EndCurrentOperation();
                    _operationType = tmpOperationType;
                }

                // Runs as a coroutine, so cell directions may refresh over later frames rather
                // than before this method returns.
                StartCoroutine(_gridView.UpdateAllCellDirections());

                // After a stroke with a disable brush, the disable layer and every layer type no
                // longer present in the grid are shown and unlocked again.
                if (_currCellView.HasProperty<LEDisable>())
                {
                    Type[] propertyTypes = LECellViewManager.Current.GetAllPropertyTypes();
                    Type disableType = typeof(LEDisable);
                    for (int i = 0, iMax = propertyTypes.Length; i < iMax; ++i)
                    {
                        Type propertyType = propertyTypes[i];
                        if (propertyType == disableType || !_gridView.HasProperty(propertyType))
                        {
                            _showPropertyInfos[propertyType] = true;
                            _lockPropertyInfos[propertyType] = false;
                        }
                    }
                }
            }
            else // 格子没有变化，但执行了操作，说明只选中了一个格子
            {
                // A Copy-mode click that changed nothing picks up the clicked cell. The pick
                // happens only when the stroke ends on its start cell; later strokes then paste
                // it.
                if (_operationType == OperationType.Copy && !_isPaste)
                {
                    if (row == _startRow && col == _startCol)
                    {
                        LECellView cellView = _gridView.GetCell(row, col);
                        if (cellView != null)
                        {
                            _currCellView.CopyFrom(cellView, false, true);
                            string title = string.Format("Cell({0}, {1})", row, col);
                            SetCurrCellInfoView(false, true, title);

                            _isPaste = true;
                        }
                    }
                }
            }

            // Always cleared, so the next stroke can touch the same spots again.
            _brushedCells.Clear();
        }

        /// <summary>
        /// Undo and Redo act on the history without changing the current tool. Choosing the active
        /// tool again only matters in Copy paste mode, where it drops the held cell and goes back
        /// to picking. Choosing a new tool leaves paste mode, then either loads the selected draw
        /// item for Draw or clears the held brush and shows that tool's panel.
        /// </summary>
        public void DoOperation(OperationType type)
        {
            if (type == OperationType.Undo)
            {
                Undo();
                return;
            }

            if (type == OperationType.Redo)
            {
                Redo();
                return;
            }

            if (_operationType == type)
            {
                if (_operationType == OperationType.Copy && _isPaste)
                {
                    _isPaste = false;
                    _currCellView.Clear();
                    SetCurrCellInfoView(false, true);
                }

                return;
            }

            _isPaste = false;
            _operationType = type;

            if (_operationType == OperationType.Draw)
            {
                DrawItem(LevelEditorController.current.mainUI.selectedDrawCell);
            }
            else
            {
                _currCellView.Clear();

                switch (_operationType)
                {
                    case OperationType.Layers:
                    case OperationType.Delete:
                        SetLayersInfoView();
                        break;

                    case OperationType.Copy: // 设置为粘贴状态
                        SetCurrCellInfoView();
                        break;

                    case OperationType.SetGrid:
                        SetSetGridInfoView();
                        break;

                    default:
                        ClearInfoView();
                        break;
                }
            }
        }

        /// <summary>
        /// A type missing from the dictionary counts as hidden.
        /// </summary>
        public bool IsPropertyVisible(Type propertyType)
        {
            bool isVisible = false;
            if (_showPropertyInfos.TryGetValue(propertyType, out isVisible))
                return isVisible;

            return false;
        }

        /// <summary>
        /// A type missing from the dictionary counts as unlocked.
        /// </summary>
        public bool IsPropertyLocked(Type propertyType)
        {
            bool isLocked = false;
            if (_lockPropertyInfos.TryGetValue(propertyType, out isLocked))
                return isLocked;

            return false;
        }

        /// <summary>
        /// An unknown type is not editable, because it is not visible.
        /// </summary>
        public bool IsPropertyEditable(Type propertyType)
        {
            return IsPropertyVisible(propertyType) && !IsPropertyLocked(propertyType);
        }

        /// <summary>
        /// In Draw mode this copies the chosen item into the held brush and gives both the source
        /// and the copy a teleporter id one above the grid's current highest; null clears the
        /// brush. Outside Draw mode it only switches to the Draw tool, which calls back here with
        /// the main UI's selected draw cell rather than view.
        /// </summary>
        public void DrawItem(LECellView view)
        {
            if (_operationType == OperationType.Draw)
            {
                if (view != null)
                {
                    _currCellView.CopyFrom(view, true);
                    AdjustCellViewAfterDraw(view);
                    AdjustCellViewAfterDraw(_currCellView);
                }
                else
                {
                    _currCellView.Clear();
                }

                SetCurrCellInfoView(true);
            }
            else
            {
                OnOperationButtonClick(buttonDraw);
            }
        }

        /// <summary>
        /// Any argument that is not one of the buttons, including null, becomes None with no
        /// button. The highlight moves only when the tool has actually become type and the button
        /// differs, so Undo and Redo clicks, which leave the tool unchanged, never take it. The old
        /// button returns to the darker grey and the new one gets the lighter grey.
        /// </summary>
        public void OnOperationButtonClick(Button target)
        {
            OperationType type = OperationType.None;
            if (target == buttonUndo)
            {
                type = OperationType.Undo;
            }
            else if (target == buttonRedo)
            {
                type = OperationType.Redo;
            }
            else if (target == buttonLayers)
            {
                type = OperationType.Layers;
            }
            else if (target == buttonDraw)
            {
                type = OperationType.Draw;
            }
            else if (target == buttonCopy)
            {
                type = OperationType.Copy;
            }
            else if (target == buttonDelete)
            {
                type = OperationType.Delete;
            }
            else if (target == buttonSetGrid)
            {
                type = OperationType.SetGrid;
            }
            else
            {
                target = null;
            }

            DoOperation(type);

            if (_operationType == type && _operationButton != target)
            {
                if (_operationButton != null)
                    _operationButton.gameObject.GetComponent<Image>().color = new Color32(121, 121, 121, 255);

                _operationButton = target;

                if (_operationButton != null)
                    _operationButton.gameObject.GetComponent<Image>().color = new Color32(228, 228, 228, 255);
            }
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Registers as Current and subscribes to grid load and save events. The property
        /// dictionaries are built only if still null, so a later instance keeps the existing flags.
        /// </summary>
        void Start()
        {
            OperationManager._current = this;

            LevelEditorController.levelModel.GridInitStart += OnGridInitStart;
            LevelEditorController.levelModel.GridSaved += OnGridSaved;

            InitShowPropertyInfos();
            InitLockPropertyInfos();
        }

        /// <summary>
        /// Unsubscribes so the level model stops calling into this destroyed component.
        /// </summary>
        void OnDestroy()
        {
            OperationManager._current = null;

            LevelEditorController.levelModel.GridInitStart -= OnGridInitStart;
            LevelEditorController.levelModel.GridSaved -= OnGridSaved;
        }

        private void ResetHistoryData()
        {
            _historyData.Clear();
            _historyPointer = -1;
        }

        /// <summary>
        /// Loading a new grid starts with an empty history and default layer flags.
        /// </summary>
        private void OnGridInitStart(LEGridModel gridModel)
        {
            Reset();
        }

        /// <summary>
        /// Marks the applied entry as the saved state that gridChanged compares against.
        /// </summary>
        private void OnGridSaved(LEGridModel gridModel)
        {
            if (_historyData.Count > 0 && _historyPointer >= 0)
            {
                _opDataOnGridSaved = _historyData[_historyPointer];
            }
            else
            {
                _opDataOnGridSaved = null;
            }
        }

        /// <summary>
        /// A null cell adds a null entry, which SetGrid uses as the separator between removed and
        /// added cells.
        /// </summary>
        private void AddChangedCellData(LECellView cellView)
        {
            // 防止修改field字段外调，将引用加进list
            if (cellView == null)
                _changedCellDatas.Add(null);
            else
                _changedCellDatas.Add(cellView.Serialize(null, true));
        }

        /// <summary>
        /// Appends a fresh snapshot, moves it into index and drops the tail, so the list length and
        /// the pairing are unchanged. Example: with 4 entries and index 1, the new snapshot lands
        /// at index 4, is copied to index 1, and the list is back to 4 entries.
        /// </summary>
        private void UpdateChangedCellDataAt(LECellView cellView, int index)
        {
            AddChangedCellData(cellView);
            int length = _changedCellDatas.Count;
            _changedCellDatas[index] = _changedCellDatas[length - 1];
            _changedCellDatas.RemoveAt(length - 1);
        }

        /// <summary>
        /// Snapshots the border at a doubled-grid position. The model's object is cloned so that
        /// later edits do not alter the snapshot, and a missing border becomes a new dictionary.
        /// The type, row and col keys let Undo and Redo route it to the border methods, and a
        /// snapshot holding only those three keys is replayed as no border.
        /// </summary>
        private void AddChangedCellBorderData(int row, int col)
        {
            MTJSONObject jsonObject = _gridModel.GetCellBorder(row, col);
            if (jsonObject == null)
            {
                jsonObject = MTJSONObject.CreateDict();
            }
            else
            {
                jsonObject = jsonObject.Clone();
            }

            jsonObject.Add("type", "LECellBorder");
            jsonObject.Add("row", row);
            jsonObject.Add("col", col);

            _changedCellDatas.Add(jsonObject);
        }

        /// <summary>
        /// Same in-place replacement as UpdateChangedCellDataAt, but for a border snapshot.
        /// </summary>
        private void UpdateChangedCellBorderDataAt(int row, int col, int index)
        {
            AddChangedCellBorderData(row, col);
            int length = _changedCellDatas.Count;
            _changedCellDatas[index] = _changedCellDatas[length - 1];
            _changedCellDatas.RemoveAt(length - 1);
        }

        /// <summary>
        /// Drops every entry above the pointer, which discards the redo steps, then appends the
        /// collected snapshots as a new entry and points at it. Example: 5 entries with the pointer
        /// at 2 removes indices 4 and 3, then adds the new entry at index 3. The working list is
        /// cleared for the next operation.
        /// </summary>
        private void EndCurrentOperation()
        {
            if (_historyPointer >= -1)
            {
                for (int i = _historyData.Count - 1; _historyPointer < i; --i)
                    _historyData.RemoveAt(i);
            }

            OperationData opData = new OperationData();
            opData.type = _operationType;
            opData.cellDatas = _changedCellDatas.ToArray();
            _historyData.Add(opData);
            _historyPointer = _historyData.Count - 1;

            _changedCellDatas.Clear();
        }

        /// <summary>
        /// Reverts the entry at the pointer and steps the pointer back; does nothing when the
        /// pointer is -1.
        /// </summary>
        private void Undo()
        {
            if (_historyPointer >= 0 && _historyPointer < _historyData.Count)
            {
                OperationData opData = _historyData[_historyPointer];
                switch (opData.type)
                {
                    case OperationType.Draw:
                    case OperationType.Copy:
                    case OperationType.Delete:
                    case OperationType.Validate:
                        // Even indices hold the before snapshots, so restoring them reverts the
                        // change.
                        for (int i = 0, iMax = opData.cellDatas.Length; i < iMax; i += 2)
                        {
                            MTJSONObject cellJson = opData.cellDatas[i];
                            int row = cellJson["row"].i;
                            int col = cellJson["col"].i;

                            string cellType = cellJson.GetString("type", string.Empty);

                            if(cellType == "LECellBorder")
                            {
                                // More than the three tag keys means a border existed before the
                                // change, so it is restored; otherwise it was absent and is
                                // deleted.
                                if (cellJson.count > 3)
                                {
                                    _gridModel.AddCellBorder(row, col, cellJson);
                                }
                                else
                                    _gridModel.DeleteCellBorder(row, col);
                            }
                            else
                            {
                                // The cell is restored in place from its snapshot, so a cell must
                                // exist at that row and col.
                                LECellView cellView = _gridView.GetCell(row, col);
                                cellView.Deserialize(cellJson);
                            }
                        }
                        break;

                    // Undoing a resize re-adds every removed cell and border listed before the
                    // null separator, then deletes each added cell listed after it, and lays out
                    // the grid again.
                    case OperationType.SetGrid:
                        int addStartIndex = 0;
                        for (int i = 0, iMax = opData.cellDatas.Length; i < iMax; ++i)
                        {
                            MTJSONObject cellJson = opData.cellDatas[i];
                            if (cellJson != null)
                            {
                                int row = cellJson["row"].i;
                                int col = cellJson["col"].i;

                                string cellType = cellJson.GetString("type", string.Empty);

                                if (cellType == "LECellBorder")
                                {
                                    _gridModel.AddCellBorder(row, col, cellJson);
                                }
                                else
                                {
                                    LECellModel cellModel = new LECellModel();

                                    // Works on a clone, so the stored snapshot keeps its row and
                                    // col for later redo and undo.
                                    cellJson = cellJson.Clone();
                                    cellJson.Remove("row");
                                    cellJson.Remove("col");
                                    cellModel.Init(row, col, cellJson);
                                    _gridModel.AddCell(cellModel);
                                }
                            }
                            else
                            {
                                // The first null marks where the added cells begin.
                                addStartIndex = i;
                                break;
                            }
                        }

                        for (int i = addStartIndex + 1, iMax = opData.cellDatas.Length; i < iMax; ++i)
                        {
                            MTJSONObject cellJson = opData.cellDatas[i];
                            _gridModel.DeleteCell(cellJson["row"].i, cellJson["col"].i);
                        }

                        _gridView.InitSizeAndPosition();
                        break;
                }

                _historyPointer--;
            }
        }

        /// <summary>
        /// Moves the pointer forward and reapplies that entry; does nothing when the pointer is
        /// already at the last entry.
        /// </summary>
        private void Redo()
        {
            if (_historyPointer >= -1 && _historyPointer < _historyData.Count - 1)
            {
                _historyPointer++;
                OperationData opData = _historyData[_historyPointer];
                switch (opData.type)
                {
                    case OperationType.Draw:
                    case OperationType.Copy:
                    case OperationType.Delete:
                    case OperationType.Validate:
                        // Odd indices hold the after snapshots.
                        for (int i = 1, iMax = opData.cellDatas.Length; i < iMax; i += 2)
                        {
                            MTJSONObject cellJson = opData.cellDatas[i];
                            int row = cellJson["row"].i;
                            int col = cellJson["col"].i;

                            string cellType = cellJson.GetString("type", string.Empty);

                            if(cellType == "LECellBorder")
                            {
                                // A border snapshot with only its three tag keys means the border
                                // was absent after the change.
                                if (cellJson.count > 3)
                                {
                                    _gridModel.AddCellBorder(row, col, cellJson);
                                }
                                else
                                    _gridModel.DeleteCellBorder(row, col);
                            }
                            else
                            {
                                LECellView cellView = _gridView.GetCell(row, col);
                                cellView.Deserialize(cellJson);
                            }
                        }
                        break;

                    // Redoing a resize deletes the cells and borders listed before the null
                    // separator and re-adds the cells listed after it.
                    case OperationType.SetGrid:
                        int addStartIndex = 0;
                        for (int i = 0, iMax = opData.cellDatas.Length; i < iMax; ++i)
                        {
                            MTJSONObject cellJson = opData.cellDatas[i];
                            if (cellJson != null)
                            {
                                int row = cellJson["row"].i;
                                int col = cellJson["col"].i;
                                string cellType = cellJson.GetString("type", string.Empty);
                                if (cellType == "LECellBorder")
                                    _gridModel.DeleteCellBorder(row, col);
                                else
                                _gridModel.DeleteCell(row, col);
                            }
                            else
                            {
                                addStartIndex = i;
                                break;
                            }
                        }

                        for (int i = addStartIndex + 1, iMax = opData.cellDatas.Length; i < iMax; ++i)
                        {
                            MTJSONObject cellJson = opData.cellDatas[i];

                            LECellModel cellModel = new LECellModel();
                            // Cloned before row and col are removed, leaving the stored snapshot
                            // intact.
                            cellJson = cellJson.Clone();
                            int row = cellJson["row"].i;
                            int col = cellJson["col"].i;
                            cellJson.Remove("row");
                            cellJson.Remove("col");
                            cellModel.Init(row, col, cellJson);
                            _gridModel.AddCell(cellModel);
                        }

                        _gridView.InitSizeAndPosition();
                        break;
                }
            }
        }
        #endregion

        #region Property Info

        /// <summary>
        /// Runs only while the static dictionary is null, so the flags survive a new instance;
        /// every known property type starts visible.
        /// </summary>
        private void InitShowPropertyInfos()
        {
            if (_showPropertyInfos == null)
            {
                Type[] propertyTypes = LECellViewManager.Current.GetAllPropertyTypes();
                _showPropertyInfos = new Dictionary<Type, bool>(propertyTypes.Length);
                for (int i = 0, iMax = propertyTypes.Length; i < iMax; ++i)
                {
                    _showPropertyInfos.Add(propertyTypes[i], true);
                }
            }
        }

        /// <summary>
        /// Every known property type starts unlocked.
        /// </summary>
        private void InitLockPropertyInfos()
        {
            if (_lockPropertyInfos == null)
            {
                Type[] propertyTypes = LECellViewManager.Current.GetAllPropertyTypes();
                _lockPropertyInfos = new Dictionary<Type, bool>(propertyTypes.Length);
                for (int i = 0, iMax = propertyTypes.Length; i < iMax; ++i)
                {
                    _lockPropertyInfos.Add(propertyTypes[i], false);
                }
            }
        }

        #endregion

        #region Operation View

        private void ClearInfoView()
        {
            LevelEditorController.current.mainUI.SetDetailsContent(null);
        }

        /// <summary>
        /// Builds the details panel for Layers and Delete: a title from the tool name, then one row
        /// per property type used in the grid with its visible and locked toggles. Every used type
        /// must be in both dictionaries, because the Dictionary indexer throws for a missing key.
        /// </summary>
        private void SetLayersInfoView()
        {
            List<RectTransform> viewList = new List<RectTransform>();
            RectTransform titleTrans = (RectTransform)PropertyViewManager.Current.CreatePropertyTitleView(_operationType.ToString()).transform;
            viewList.Add(titleTrans);

            if (_gridView != null)
            {
                Type[] usedPropertyTypes = _gridView.GetUsedPropertyTypes();
                int arrayLenth = usedPropertyTypes.Length;
                string[] usedPropertyNames = new string[arrayLenth];
                bool[] isVisibles = new bool[arrayLenth];
                bool[] isLockeds = new bool[arrayLenth];
                for (int i = 0; i < arrayLenth; ++i)
                {
                    Type type = usedPropertyTypes[i];
                    usedPropertyNames[i] = LECellViewManager.Current.GetPropertyName(type);
                    isVisibles[i] = _showPropertyInfos[type];
                    isLockeds[i] = _lockPropertyInfos[type];
                }

                // The toggle callbacks receive the display name and map it back to a type. Showing
                // or hiding also updates the grid, while locking only changes the flag that
                // IsPropertyLocked reads.
                Action<string, bool> onShowChanged = (name, isOn) =>
                {
                    Type type = LECellViewManager.Current.GetPropertyType(name);
                    _showPropertyInfos[type] = isOn;

                    _gridView.SetPropertyVisible(type, isOn);
                };

                Action<string, bool> onLockChanged = (name, isOn) =>
                {
                    Type type = LECellViewManager.Current.GetPropertyType(name);
                    _lockPropertyInfos[type] = isOn;
                };

                PropertyLayersView layersView = PropertyViewManager.Current.CreateLayersView(usedPropertyNames, isVisibles, isLockeds, onShowChanged, onLockChanged);
                viewList.Add(layersView.transform as RectTransform);
            }

            LevelEditorController.current.mainUI.SetDetailsContent(viewList.ToArray());
        }

        /// <summary>
        /// Lists the held brush's properties, with an optional title inserted at the top.
        /// </summary>
        private void SetCurrCellInfoView(bool showHiddenProperties = false, bool showLockedProperties = true, string title = null)
        {
            List<RectTransform> viewList = _currCellView.GetPropertyInfoView(showHiddenProperties, showLockedProperties);

            if (!string.IsNullOrEmpty(title))
            {
                RectTransform titleView = (RectTransform)PropertyViewManager.Current.CreatePropertyTitleView(title).transform;
                viewList.Insert(0, titleView);
            }

            LevelEditorController.current.mainUI.SetDetailsContent(viewList.ToArray());
        }

        /// <summary>
        /// Builds the resize panel: Rows and Cols inputs, prefilled from the grid's spans (or 9 and
        /// 12 when there is no model), plus a Set Size button.
        /// </summary>
        private void SetSetGridInfoView()
        {
            List<RectTransform> viewList = new List<RectTransform>();
            RectTransform titleTrans = (RectTransform)PropertyViewManager.Current.CreatePropertyTitleView(_operationType.ToString()).transform;
            viewList.Add(titleTrans);

            string[] labels = new[] { "Rows", "Cols" };
            int[] values = new[] { 9, 12 };
            if (_gridModel != null)
            {
                values[0] = _gridModel.rowSpan;
                values[1] = _gridModel.colSpan;
            }
            PropertyInputView[] inputs = new PropertyInputView[labels.Length];
            for (int i = 0, iMax = labels.Length; i < iMax; ++i)
            {
                PropertyInputView inputView = PropertyViewManager.Current.CreateInputView();
                inputView.SetView(labels[i], values[i].ToString(), true);
                viewList.Add((RectTransform)inputView.transform);
                inputs[i] = inputView;
            }

            PropertyButtonView button = PropertyViewManager.Current.CreateButtonView();
            // Rejects rows outside 1 to 9 and columns outside 1 to 12 with an alert. The resize
            // keeps the grid's starting row and column (rowMin, colMin). Removed cells are
            // snapshotted before deletion, followed by their borders, a null separator and
            // snapshots of the added cells, in the order that Undo and Redo read them for SetGrid.
            Action onButtonClick = () =>
            {
                if (_gridModel == null)
                    return;

                int rowSpan = inputs[0].numberValue;
                int colSpan = inputs[1].numberValue;
                if (rowSpan < 1 || rowSpan > 9)
                {
                    LEAlertPanel.current.Show(string.Format("The Row Number must be in [1, {0}].", 9));
                    return;
                }

                if (colSpan < 1 || colSpan > 12)
                {
                    LEAlertPanel.current.Show(string.Format("The Col Number must be in [1, {0}].", 12));
                    return;
                }

                int rowBegin = _gridModel.rowMin;
                int colBegin = _gridModel.colMin;
                LECellModel[] removedCells = _gridModel.GetCellsNotInRange(rowBegin, colBegin, rowSpan, colSpan);
                LECellModel[] newCells = _gridModel.AddGrid(rowBegin, colBegin, rowSpan, colSpan);
                // When the size leaves no cell removed or added, no entry is recorded and the
                // panel stays open.
                if (removedCells.Length > 0 || newCells.Length > 0)
                {
                    for (int i = 0, iMax = removedCells.Length; i < iMax; ++i)
                    {
                        LECellModel cellModel = removedCells[i];
                        LECellView cellView = _gridView.GetCell(cellModel);
                        AddChangedCellData(cellView);
                        _gridModel.DeleteCell(cellModel.row, cellModel.col);
                    }

                    // Pairs of row and column offsets for the four neighbours: up, down, left and
                    // right.
                    int[] offsets = new[] { -1, 0, 1, 0, 0, -1, 0, 1 };

                    for (int i = 0, iMax = removedCells.Length; i < iMax; ++i)
                    {
                        int rRow = removedCells[i].row;
                        int rCol = removedCells[i].col;

                        for (int j = 0, jMax = offsets.Length; j < jMax; j += 2)
                        {
                            int offsetRow = offsets[j];
                            int offsetCol = offsets[j + 1];

                            // The border between the removed cell and that neighbour, in doubled
                            // coordinates. Example: removed cell (3, 5) with offset (-1, 0) checks
                            // border (5, 10) and the cell at (2, 5).
                            int borderRow = rRow * 2 + offsetRow;
                            int borderCol = rCol * 2 + offsetCol;

                            if (!_gridModel.HasCellBorder(borderRow, borderCol))
                                continue;

                            
                            // The border is removed only if the neighbour on its other side has no
                            // visible cell, so borders that still touch a remaining cell stay.
                            if (!_gridView.HasVisibleCell(rRow + offsetRow, rCol + offsetCol))
                            {
                                AddChangedCellBorderData(borderRow, borderCol);
                                _gridModel.DeleteCellBorder(borderRow, borderCol);
                            }
                        }
                    }

                    AddChangedCellData(null);

                    for (int i = 0, iMax = newCells.Length; i < iMax; ++i)
                    {
                        LECellModel cellModel = newCells[i];
                        LECellView cellView = _gridView.GetCell(cellModel);
                        AddChangedCellData(cellView);
                    }

                    EndCurrentOperation();

                    _gridView.InitSizeAndPosition();

                    LevelEditorController.current.mainUI.HideDetails();
                }
            };
            button.SetView("Set Size", onButtonClick);
            RectTransform buttonTrans = (RectTransform)button.transform;
            viewList.Add(buttonTrans);

            LevelEditorController.current.mainUI.SetDetailsContent(viewList.ToArray());
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Gives view a teleporter id one above the grid's current highest, for example 4 when the
        /// highest is 3.
        /// </summary>
        private void AdjustCellViewAfterDraw(LECellView view)
        {
            int maxTeleporterId = _gridView.GetMaxTeleporterId();
            view.AdjustTeleporterId(maxTeleporterId + 1);
           
        }
        #endregion
    }
}
