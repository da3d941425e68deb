using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Utils;

namespace LevelEditor
{
    /// <summary>
    /// The level editor's board view: one LECellView per cell of the grid model (cell (row, col) at
    /// local (col, row)), the cell borders on the doubled border grid, and the start flags of the
    /// collections. It follows the model's added and deleted cells and rebuilds itself whenever the
    /// level model opens a grid.
    /// </summary>
    public class LEGrid : MonoBehaviour
    {
        /// <summary>The sheet of checkered tiles the cells cut their backgrounds from.</summary>
        public Texture2D tilesTexture;

        private LEGridModel _model;

        private Transform _cellsRoot;

        private Dictionary<string, LECellView> _cells = new Dictionary<string, LECellView>();

        private Dictionary<string, LECellBorder> _borders = new Dictionary<string, LECellBorder>();

        private Dictionary<string, GameObject> _collectionStartFlags = new Dictionary<string, GameObject>();

        private bool _isBrushing;

        private int _brushRow;

        private int _brushCol;

        /// <summary>How many cells hold each property type.</summary>
        private Dictionary<Type, int> _propertyCounts = new Dictionary<Type, int>();

        /// <summary>Size of one cell: the largest grid the editor allows fills the grid rect.</summary>
        private float _cellScale = 1f;

        public LEGridModel model
        {
            get { return _model; }
        }

        void Start()
        {
            LevelEditorController.levelModel.GridInitEnd += Init;
        }

        /// <summary>
        /// The brush: a press inside the grid's screen rect starts a stroke on the cell under it,
        /// each move onto another cell leaves the last one (its out direction) and enters the new
        /// one (its in direction) in the direction moved, and the release ends the stroke.
        /// </summary>
        void Update()
        {
            if (_model == null || OperationManager.Current == null || Camera.main == null)
            {
                return;
            }
            if (Input.GetMouseButtonDown(0) && LevelEditorController.current.gridScreenRect.Contains(Input.mousePosition))
            {
                Vector2 pos = PointerGridPosition();
                _brushRow = Mathf.FloorToInt(pos.y);
                _brushCol = Mathf.FloorToInt(pos.x);
                _isBrushing = true;
                OperationManager.Current.OnBrushStart(_brushRow, _brushCol);
                OperationManager.Current.OnBrushing(pos.y, pos.x, _brushRow, _brushCol, Direction.None, false);
            }
            else if (_isBrushing && Input.GetMouseButton(0))
            {
                Vector2 pos = PointerGridPosition();
                int row = Mathf.FloorToInt(pos.y);
                int col = Mathf.FloorToInt(pos.x);
                if (row != _brushRow || col != _brushCol)
                {
                    Direction dir = StepDirection(row - _brushRow, col - _brushCol);
                    OperationManager.Current.OnBrushing(pos.y, pos.x, _brushRow, _brushCol, dir, true);
                    _brushRow = row;
                    _brushCol = col;
                    OperationManager.Current.OnBrushing(pos.y, pos.x, row, col, dir, false);
                }
            }
            if (_isBrushing && Input.GetMouseButtonUp(0))
            {
                _isBrushing = false;
                OperationManager.Current.OnBrushEnd(_brushRow, _brushCol);
            }
        }

        void OnDestroy()
        {
            if (LevelEditorController.levelModel != null)
            {
                LevelEditorController.levelModel.GridInitEnd -= Init;
            }
        }

        public void Init(LEGridModel gridModel)
        {
            Reset();
            _model = gridModel;
            if (_model == null)
            {
                return;
            }
            _model.CellAdded += OnCellAdded;
            _model.CellDeleted += OnCellDeleted;

            for (int row = _model.rowMin; row <= _model.rowMax; ++row)
            {
                for (int col = _model.colMin; col <= _model.colMax; ++col)
                {
                    LECellModel cellModel = _model.GetCell(row, col);
                    if (cellModel != null)
                    {
                        OnCellAdded(cellModel);
                    }
                }
            }

            MTJSONObject borders = _model.data["borders"];
            if (borders != null && borders.dict != null)
            {
                foreach (var rowKv in borders.dict)
                {
                    foreach (var colKv in rowKv.Value.dict)
                    {
                        AddCellBorder(int.Parse(rowKv.Key), int.Parse(colKv.Key), colKv.Value);
                    }
                }
            }

            InitScaleRange();
            InitSizeAndPosition();
        }

        public void Reset()
        {
            if (_model != null)
            {
                _model.CellAdded -= OnCellAdded;
                _model.CellDeleted -= OnCellDeleted;
                _model = null;
            }
            foreach (var kv in _cells)
            {
                Destroy(kv.Value.gameObject);
            }
            _cells.Clear();
            foreach (var kv in _borders)
            {
                Destroy(kv.Value.gameObject);
            }
            _borders.Clear();
            foreach (var kv in _collectionStartFlags)
            {
                Destroy(kv.Value);
            }
            _collectionStartFlags.Clear();
            _propertyCounts.Clear();
        }

        /// <summary>The cell size at which the largest grid the editor allows fits the grid rect.</summary>
        public void InitScaleRange()
        {
            Rect rect = LevelEditorController.current.gridCameraRect;
            _cellScale = Mathf.Min(rect.width / LEGridModel.MAX_COLS, rect.height / LEGridModel.MAX_ROWS);
        }

        /// <summary>Cells keep one size whatever the grid's size; the model's range is centred in the grid rect.</summary>
        public void InitSizeAndPosition()
        {
            if (_model == null || _model.rowSpan == 0 || _model.colSpan == 0)
            {
                return;
            }
            Rect rect = LevelEditorController.current.gridCameraRect;
            float scale = _cellScale;
            transform.localScale = new Vector3(scale, scale, 1f);
            Vector3 center = new Vector3(_model.colMin + (_model.colSpan - 1) * 0.5f, _model.rowMin + (_model.rowSpan - 1) * 0.5f, 0f);
            Vector3 pos = transform.position;
            pos.x = rect.center.x - center.x * scale;
            pos.y = rect.center.y - center.y * scale;
            transform.position = pos;
        }

        public LECellView GetCell(int row, int col)
        {
            LECellView cellView = null;
            _cells.TryGetValue(row + "_" + col, out cellView);
            return cellView;
        }

        public LECellView GetCell(LECellModel cellModel)
        {
            return GetCell(cellModel.row, cellModel.col);
        }

        public bool HasVisibleCell(int row, int col)
        {
            LECellView cellView = GetCell(row, col);
            return cellView != null && cellView.isVisible;
        }

        public bool HasProperty(Type propertyType)
        {
            int count;
            return _propertyCounts.TryGetValue(propertyType, out count) && count > 0;
        }

        /// <summary>The property types on the grid, in the cell manager's layer order.</summary>
        public Type[] GetUsedPropertyTypes()
        {
            var used = new List<Type>();
            Type[] types = LECellViewManager.Current.GetAllPropertyTypes();
            for (int i = 0, imax = types.Length; i < imax; ++i)
            {
                if (HasProperty(types[i]))
                {
                    used.Add(types[i]);
                }
            }
            return used.ToArray();
        }

        public void SetPropertyVisible(Type propertyType, bool visible)
        {
            foreach (var kv in _cells)
            {
                kv.Value.SetPropertyVisible(propertyType, visible);
            }
        }

        public void OnPropertyAddToCell(LECellProperty property, LECellView cellView)
        {
            if (!_cells.ContainsValue(cellView))
            {
                return;
            }
            Type type = property.GetType();
            int count;
            _propertyCounts.TryGetValue(type, out count);
            _propertyCounts[type] = count + 1;
        }

        public void OnPropertyRemoveFromCell(LECellProperty property, LECellView cellView)
        {
            Type type = property.GetType();
            int count;
            if (_cells.ContainsValue(cellView) && _propertyCounts.TryGetValue(type, out count))
            {
                _propertyCounts[type] = count - 1;
            }
        }

        /// <summary>Obstacles of this type and subtype on the grid.</summary>
        public int GetObstacleCount(ObstacleType type, int subType)
        {
            int count = 0;
            foreach (var kv in _cells)
            {
                LEObstacle obstacle = kv.Value.GetProperty<LEObstacle>();
                if (obstacle != null && obstacle.obstacleType == type && obstacle.subType == subType)
                {
                    count++;
                }
            }
            return count;
        }

        public int GetMaxTeleporterId()
        {
            int maxId = 0;
            foreach (var kv in _cells)
            {
                LETeleporter teleporter = kv.Value.GetProperty<LETeleporter>();
                if (teleporter != null && teleporter.id > maxId)
                {
                    maxId = teleporter.id;
                }
            }
            return maxId;
        }

        /// <summary>
        /// Lets every property whose dependencies are missing add them, and returns the changed
        /// cells as pairs of cell data before and after, as the operation history keeps them.
        /// </summary>
        public MTJSONObject[] Validate()
        {
            var changed = new List<MTJSONObject>();
            foreach (var kv in _cells)
            {
                LECellView cellView = kv.Value;
                LECellProperty[] properties = cellView.GetProperties(true, true);
                for (int i = 0, imax = properties.Length; i < imax; ++i)
                {
                    if (!properties[i].CheckDependencies())
                    {
                        changed.Add(cellView.Serialize(null, true));
                        properties[i].ValidateDependencies();
                        changed.Add(cellView.Serialize(null, true));
                    }
                }
            }
            return changed.ToArray();
        }

        /// <summary>
        /// Waits a frame for removed properties to be gone, then gives each cell the direction of
        /// its direction property, or Down, the default that saved levels leave out.
        /// </summary>
        public IEnumerator UpdateAllCellDirections()
        {
            yield return null;
            foreach (var kv in _cells)
            {
                LECellView cellView = kv.Value;
                if (cellView == null || cellView.isBeingDestroyed)
                {
                    continue;
                }
                Direction assigned = cellView.assignedDirection;
                cellView.direction = assigned != Direction.None ? assigned : Direction.Down;
            }
        }

        /// <summary>Borders sit on the doubled grid: an odd column index is a vertical border between two cells of a row.</summary>
        public void AddCellBorder(int row, int col, MTJSONObject data)
        {
            string key = row + "_" + col;
            LECellBorder border = null;
            if (!_borders.TryGetValue(key, out border))
            {
                var borderObj = new GameObject("CellBorder_" + key);
                borderObj.transform.SetParent(cellsRoot, false);
                borderObj.transform.localPosition = new Vector3(col * 0.5f, row * 0.5f, LECellViewManager.Current.GetTopMostPropertyZOrder() - 1);
                border = borderObj.AddComponent<LECellBorder>();
                _borders.Add(key, border);
            }
            border.Deserialize(data, col % 2 != 0);
        }

        public void DeleteCellBorder(int row, int col)
        {
            string key = row + "_" + col;
            LECellBorder border = null;
            if (_borders.TryGetValue(key, out border))
            {
                _borders.Remove(key);
                Destroy(border.gameObject);
            }
        }

        /// <summary>Marks the cells a collection starts on, with its occurrence.</summary>
        public void AddCollectionStartFlag(int row, int col, int rowSpan, int colSpan, int occurrence)
        {
            string key = row + "_" + col;
            GameObject flag = null;
            if (!_collectionStartFlags.TryGetValue(key, out flag))
            {
                flag = new GameObject("CollectionStartFlag_" + key);
                flag.AddComponent<TextMesh>();
                flag.transform.SetParent(cellsRoot, false);
                _collectionStartFlags.Add(key, flag);
            }
            flag.transform.localPosition = new Vector3(col + (colSpan - 1) * 0.5f, row + (rowSpan - 1) * 0.5f, LECellViewManager.Current.GetTopMostPropertyZOrder() - 1);
            flag.GetComponent<TextMesh>().text = ((OccurrenceType)occurrence).ToString();
        }

        public void DeleteCollectionStartFlag(int row, int col)
        {
            string key = row + "_" + col;
            GameObject flag = null;
            if (_collectionStartFlags.TryGetValue(key, out flag))
            {
                _collectionStartFlags.Remove(key);
                Destroy(flag);
            }
        }

        /// <summary>The snapshot shows the level only: the editor's flags are hidden while it is taken.</summary>
        public void OnTakePhotoStart()
        {
            SetCollectionStartFlagsActive(false);
        }

        public void OnTakePhotoEnd()
        {
            SetCollectionStartFlagsActive(true);
        }

        private void SetCollectionStartFlagsActive(bool active)
        {
            foreach (var kv in _collectionStartFlags)
            {
                kv.Value.SetActive(active);
            }
        }

        /// <summary>The cells hang under a plain transform, so they are board cells, not UI copies.</summary>
        private Transform cellsRoot
        {
            get
            {
                if (_cellsRoot == null)
                {
                    _cellsRoot = new GameObject("Cells").transform;
                    _cellsRoot.SetParent(transform, false);
                }
                return _cellsRoot;
            }
        }

        /// <summary>The pointer on the grid with grid lines at whole numbers: cell (row, col) spans [col, col+1) x [row, row+1).</summary>
        private Vector2 PointerGridPosition()
        {
            Vector3 world = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector3 local = cellsRoot.InverseTransformPoint(world);
            return new Vector2(local.x + 0.5f, local.y + 0.5f);
        }

        /// <summary>The main direction of a step between cells; rows grow upward.</summary>
        private static Direction StepDirection(int rowStep, int colStep)
        {
            if (Mathf.Abs(rowStep) >= Mathf.Abs(colStep))
            {
                return rowStep > 0 ? Direction.Up : Direction.Down;
            }
            return colStep > 0 ? Direction.Right : Direction.Left;
        }

        private void OnCellAdded(LECellModel cellModel)
        {
            var cellObj = new GameObject(cellModel.row + "_" + cellModel.col);
            cellObj.transform.SetParent(cellsRoot, false);
            cellObj.transform.localPosition = new Vector3(cellModel.col, cellModel.row, 0f);
            var cellView = cellObj.AddComponent<LECellView>();
            cellView.model = cellModel;
            _cells[cellModel.row + "_" + cellModel.col] = cellView;
        }

        private void OnCellDeleted(LECellModel cellModel)
        {
            string key = cellModel.row + "_" + cellModel.col;
            LECellView cellView = null;
            if (_cells.TryGetValue(key, out cellView))
            {
                cellView.Clear();
                _cells.Remove(key);
                Destroy(cellView.gameObject);
            }
        }
    }
}
