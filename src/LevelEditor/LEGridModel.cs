/*
 * Keeps the level editor's grid as cell models keyed by "row_col" strings, tracks the bounding box
 * of occupied cells, and writes it back into a JSON level object. Init reads the spans and cells
 * from that object and builds one model per position. AddCell and DeleteCell keep the bounds,
 * spans and empty-row and empty-column sets consistent, raising RangeChanged only when a bound
 * moves and then CellAdded or CellDeleted. Save serializes each cell through its view into a flat
 * row-major list based at the minimum corner and shifts border keys to match. The collection
 * queries read the JSON cell list, so they reflect the last Init or Save rather than live edits.
 */
using System.Collections.Generic;
using UnityEngine;

using QuabeRex.Utils;

namespace LevelEditor
{
	public class LEGridModel
	{
		public const int MAX_ROWS = 9;

		public const int MAX_COLS = 12;

		/// <summary>
		/// The level JSON that this model reads in Init and writes into in place during Save and
		/// the border methods.
		/// </summary>
		private MTJSONObject _data;

		/// <summary>
		/// Inclusive bounds of occupied cells in editor coordinates, which can go below zero. When
		/// there are no cells the max is -1 and the span is 0.
		/// </summary>
		private int _rowMin;

		private int _colMin;

		private int _rowMax;

		private int _colMax;

		private int _rowSpan;

		private int _colSpan;

		private int _possibleContainerTargetCount;

		/// <summary>
		/// Set by the private bound and span setters only when a value actually changes. AddCell
		/// and DeleteCell read it once after all updates, raise a single RangeChanged, and clear
		/// it.
		/// </summary>
		private bool _isRangeChanged;

		/// <summary>
		/// Key is row and column joined by an underscore, for example "2_5". Every add, lookup and
		/// delete builds the key this way.
		/// </summary>
		private Dictionary<string, LECellModel> _cells;

		/// <summary>
		/// Rows inside the bounds whose last cell was deleted. DeleteCell uses this set to move a
		/// bound past several empty rows at once; _emptyCols does the same for columns.
		/// </summary>
		private HashSet<int> _emptyRows;

		private HashSet<int> _emptyCols;

		public delegate void OnCellAction(LECellModel cellModel);

		public delegate void OnRangeChanged(GridRange newRange);

		public event LEGridModel.OnCellAction CellAdded;
		public event LEGridModel.OnCellAction CellDeleted;
		public event LEGridModel.OnRangeChanged RangeChanged;

		public MTJSONObject data
		{
			get
			{
				return _data;
			}
		}

		public int rowMin
		{
			get
			{
				return _rowMin;
			}
			// Assigning the current value leaves _isRangeChanged untouched, so repeated
			// assignments do not cause extra RangeChanged events.
			private set
			{
				if (value != _rowMin)
				{
					_rowMin = value;
					_isRangeChanged = true;
				}
			}
		}
		public int colMin
		{
			get
			{
				return _colMin;
			}
			private set
			{
				if (value != _colMin)
				{
					_colMin = value;
					_isRangeChanged = true;
				}
			}
		}
		public int rowMax
		{
			get
			{
				return _rowMax;
			}
			private set
			{
				if (value != _rowMax)
				{
					_rowMax = value;
					_isRangeChanged = true;
				}
			}
		}
		public int colMax
		{
			get
			{
				return _colMax;
			}
			private set
			{
				if (value != _colMax)
				{
					_colMax = value;
					_isRangeChanged = true;
				}
			}
		}
		public int rowSpan
		{
			get
			{
				return _rowSpan;
			}
			private set
			{
				if (value != _rowSpan)
				{
					_rowSpan = value;
					_isRangeChanged = true;
				}
			}
		}
		public int colSpan
		{
			get
			{
				return _colSpan;
			}
			private set
			{
				if (value != _colSpan)
				{
					_colSpan = value;
					_isRangeChanged = true;
				}
			}
		}
		public int possibleContainerTargetCount
		{
			get
			{
				return _possibleContainerTargetCount;
			}
			set
			{
				_possibleContainerTargetCount = value;
			}
		}

		public void UpdatePossibleContainerTargetCount()
		{
			// Only lowers the stored count to the number of container obstacles on the
			// controller's grid. It never raises it.
			int maxContainerTargetCount = LevelEditorController.current.grid.GetObstacleCount(ObstacleType.Container, 1);
			if (_possibleContainerTargetCount > maxContainerTargetCount)
			{
				_possibleContainerTargetCount = maxContainerTargetCount;
			}
		}

		public void Save()
		{
			// Border rows with no columns are pruned first, so the key shifting below does not
			// copy them.
			ValidateBordersData();

			// The start is always written as 0 because cell indices and border keys are rebased to
			// the minimum corner below.
			_data.Set("id", 1, true);
			_data.Set("startRow", 0, true);
			_data.Set("startCol", 0, true);
			_data.Set("rowSpan", _rowSpan, true);
			_data.Set("colSpan", _colSpan, true);
			// A count of zero or less removes the key instead of writing 0. A positive count is
			// clamped before it is stored.
			if (_possibleContainerTargetCount > 0)
			{
				UpdatePossibleContainerTargetCount();
				_data.Set("possibleContainerTargetCount", _possibleContainerTargetCount, true);
			}
			else
			{
				_data.Remove("possibleContainerTargetCount");
			}

			bool checkIfArrowDownAll = true;

			MTJSONObject cells = _data["cells"];
			if (cells == null || cells.isList == false)
			{
				cells = MTJSONObject.CreateList();
				_data.Add("cells", cells);
			}
			else
			{
				cells.list.Clear();
			}

			// Pads the list so every index exists, e.g. 3 rows by 4 columns gives 12 null slots.
			// Positions with no cell model stay null.
			for (int i = 0, cnt = _rowSpan * _colSpan; i < cnt; ++i)
			{
				cells.Add(null);
			}

			LEGrid leGrid = LevelEditorController.current.grid;
			Dictionary<string, LECellModel>.Enumerator cellsEtor = _cells.GetEnumerator();
			while (cellsEtor.MoveNext())
			{
				LECellModel cellModel = cellsEtor.Current.Value;
				LECellView cellView = leGrid.GetCell(cellModel);
				// Writes the view's current state into the model's data before that data is placed
				// in the list.
				cellView.Serialize(cellModel.data, false);

				// Rebases to the minimum corner. For example, with _rowMin 1, _colMin 2 and
				// _colSpan 4, the cell at (2,3) goes to index 1*4+1 = 5. Disabled views are stored
				// as null.
				int row = cellModel.row - _rowMin;
				int col = cellModel.col - _colMin;
				cells[row * _colSpan + col] = (cellView.isDisable == true) ? null : cellModel.data;

				// Cells without an LEDirection property do not affect the check. The first
				// direction other than Down switches it off for the rest of the loop.
				if (checkIfArrowDownAll == true)
				{
					LEDirection direction = cellView.GetProperty<LEDirection>();
					if (direction != null && direction.direction != Direction.Down)
					{
						checkIfArrowDownAll = false;
					}
				}
			}

			// When every cell that has a direction points down, or no cell has one, the
			// "direction" key is dropped from each stored cell.
			if (checkIfArrowDownAll == true)
			{
				for (int i = 0, cnt = _rowSpan * _colSpan; i < cnt; ++i)
				{
					if (cells[i] != null)
					{
						cells[i].Remove("direction");
					}
				}
			}

			// Border keys use doubled coordinates, so a shift of one cell changes a key by 2. For
			// example, with _rowMin 1, row key "5" becomes "3". If _colMin is 0, each row's column
			// dictionary is carried over unchanged.
			if (_rowMin != 0 || _colMin != 0)
			{
				MTJSONObject borders = _data["borders"];
				if (borders != null)
				{
					MTJSONObject newBorders = MTJSONObject.CreateDict();
					foreach (var rowKey in borders.dict)
					{
						int newRowKey = int.Parse(rowKey.Key) - _rowMin * 2;
						if (_colMin == 0)
						{
							newBorders.Add(newRowKey.ToString(), rowKey.Value);
							continue;
						}

						MTJSONObject newCols = MTJSONObject.CreateDict();
						newBorders.Add(newRowKey.ToString(), newCols);
						foreach (var colKey in rowKey.Value.dict)
						{
							int newColKey = int.Parse(colKey.Key) - _colMin * 2;
							newCols.Add(newColKey.ToString(), colKey.Value);
						}
					}

					_data.Set("borders", newBorders, true);
				}
			}
		}

		public bool HasCollection()
		{
			// Scans the JSON cell list rather than _cells and returns true at the first non-null
			// cell that has a "collection" entry.
			List<MTJSONObject> cells = _data["cells"].list;
			for (int i = 0, iMax = cells.Count; i < iMax; ++i)
			{
				MTJSONObject cellData = cells[i];
				if (cellData != null && cellData["collection"] != null)
				{ return true; }
			}

			return false;
		}

		public CollectionType GetFirstCollectionType()
		{
			// Cells are checked in row-major order. The result is None when no cell holds a
			// collection.
			List<MTJSONObject> cells = _data["cells"].list;
			for (int i = 0, iMax = cells.Count; i < iMax; ++i)
			{
				MTJSONObject cellData = cells[i];
				if (cellData != null && cellData["collection"] != null)
				{
					return (CollectionType)cellData["collection"]["type"].i;
				}
			}

			return CollectionType.None;
		}

		public Dictionary<string, int> GetCollectionInfo(bool rand = true, bool steady = true)
		{
			Dictionary<string, int> countByType = new Dictionary<string, int>();

			List<MTJSONObject> cells = _data["cells"].list;
			for (int i = 0, iMax = cells.Count; i < iMax; ++i)
			{
				MTJSONObject cellData = cells[i];
				if (cellData != null)
				{
					MTJSONObject collectionData = cellData["collection"];
					if (collectionData != null)
					{
						// An occurrence of 1 marks a steady collection and any other value a
						// random one. The rand and steady flags choose which kinds are counted.
						bool isSteady = (collectionData["occurrence"].i == 1);
						if (isSteady == true)
						{
							if (steady == false)
							{ continue; }
						}
						else if (rand == false)
						{ continue; }

						CollectionType type = (CollectionType)collectionData["type"].i;
						int rowSpan = collectionData["rowSpan"].i;
						int colSpan = collectionData["colSpan"].i;
						string key = null;
						// The larger span is put first, so a 1x2 and a 2x1 collection of the same
						// type share a key such as "<type>_2_1". The type part is the enum's name.
						if (rowSpan >= colSpan)
						{ key = type + "_" + rowSpan + "_" + colSpan; }
						else
						{ key = type + "_" + colSpan + "_" + rowSpan; }

						int count;
						if (countByType.TryGetValue(key, out count) == true)
						{
							countByType[key] = count + 1;
						}
						else
						{
							countByType.Add(key, 1);
						}
					}
				}
			}

			return countByType;
		}

		public List<MTJSONObject> GetCollections(bool rand = true, bool steady = true)
		{
			List<MTJSONObject> list = new List<MTJSONObject>();

			List<MTJSONObject> cells = _data["cells"].list;
			for (int i = 0, iMax = cells.Count; i < iMax; ++i)
			{
				MTJSONObject cellData = cells[i];
				if (cellData != null)
				{
					MTJSONObject collectionData = cellData["collection"];
					if (collectionData != null)
					{
						bool isSteady = (collectionData["occurrence"].i == 1);
						if (isSteady == true)
						{
							if (steady == false)
							{ continue; }
						}
						else if (rand == false)
						{ continue; }

						// Clones are returned, so callers can edit them without changing the level
						// data.
						list.Add(collectionData.Clone());
					}
				}
			}

			return list;
		}

		public Dictionary<string, List<MTJSONObject>> GetClassifiedCollections(bool rand = true, bool steady = true)
		{
			Dictionary<string, List<MTJSONObject>> dic = new Dictionary<string, List<MTJSONObject>>();

			List<MTJSONObject> cells = _data["cells"].list;
			// Uses the colSpan stored in the JSON, which is the saved grid width and not the live
			// _colSpan.
			int colSpan = _data["colSpan"].i;
			for (int i = 0, iMax = cells.Count; i < iMax; ++i)
			{
				MTJSONObject cellData = cells[i];
				if (cellData != null)
				{
					MTJSONObject collectionData = cellData["collection"];
					if (collectionData != null)
					{
						bool isSteady = (collectionData["occurrence"].i == 1);
						if (isSteady == true)
						{
							if (steady == false)
							{ continue; }
						}
						else if (rand == false)
						{ continue; }

						CollectionType type = (CollectionType)collectionData["type"].i;
						int rowSpan = collectionData["rowSpan"].i;
						int colSpan2 = collectionData["colSpan"].i;
						string key = null;
						if (rowSpan >= colSpan2)
						{ key = type + "_" + rowSpan + "_" + colSpan2; }
						else
						{ key = type + "_" + colSpan2 + "_" + rowSpan; }

						List<MTJSONObject> list;
						if (dic.TryGetValue(key, out list) == false)
						{
							list = new List<MTJSONObject>();
							dic.Add(key, list);
						}

						collectionData = collectionData.Clone();
						
						// Derives the position from the flat index. For example, with colSpan 4,
						// index 9 gives row 2 and col 1, relative to the saved grid.
						collectionData.Add("row", i / colSpan);
						collectionData.Add("col", i % colSpan);
						list.Add(collectionData);
					}
				}
			}

			return dic;
		}

		public void Reset()
		{
			// Bounds go to the empty state (max -1, span 0) and the collections are dropped. Event
			// subscribers are kept.
			_data = null;
			_rowMin = _colMin = 0;
			_rowMax = _colMax = -1;
			_rowSpan = _colSpan = 0;
			_isRangeChanged = false;
			_cells = null;
			_emptyRows = null;
			_emptyCols = null;
		}

		public void Init(MTJSONObject data)
		{
			Reset();

			_data = data;

			// A missing span key leaves that span at 0 and a negative value is clamped to 0. The
			// bounds are set directly through the fields, so Init raises no RangeChanged.
			if (_data["rowSpan"] != null)
			{ _rowSpan = Mathf.Max(0, data["rowSpan"].i); }
			if (_data["colSpan"] != null)
			{ _colSpan = Mathf.Max(0, data["colSpan"].i); }
			if (_data["possibleContainerTargetCount"] != null)
			{ _possibleContainerTargetCount = Mathf.Max(0, data["possibleContainerTargetCount"].i); }
			_rowMax = _rowSpan - 1;
			_colMax = _colSpan - 1;

			// Without a cell list, every position gets a model with null data.
			if (_data["cells"] == null)
			{
				_cells = new Dictionary<string, LECellModel>();
				for (int row = 0; row < _rowSpan; ++row)
				{
					for (int col = 0; col < _colSpan; ++col)
					{
						string key = row + "_" + col;
						LECellModel cellModel = new LECellModel();
						cellModel.Init(row, col, null);
						_cells.Add(key, cellModel);
					}
				}
			}
			else
			{
				_cells = new Dictionary<string, LECellModel>();
				// The list is read row-major and must hold at least rowSpan*colSpan entries.
				List<MTJSONObject> cells = _data["cells"].list;
				for (int row = 0; row < _rowSpan; ++row)
				{
					for (int col = 0; col < _colSpan; ++col)
					{
						MTJSONObject cellData = cells[row * colSpan + col];
						// A null entry becomes data with "enable" set to false, so an absent cell
						// is still modelled, as disabled.
						if (cellData == null)
						{
							cellData = MTJSONObject.CreateDict();
							cellData.Add("enable", false);
						}

						string key = row + "_" + col;
						LECellModel cellModel = new LECellModel();
						cellModel.Init(row, col, cellData);
						_cells.Add(key, cellModel);
					}
				}
			}

			_emptyRows = new HashSet<int>();
			_emptyCols = new HashSet<int>();
		}

		/// <summary>
		/// Positions that are already occupied are skipped, so the array holds only new cells. Each
		/// added cell can raise its own RangeChanged.
		/// </summary>
		public LECellModel[] AddGrid(int rowStart, int colStart, int rowSpan, int colSpan)
		{
			List<LECellModel> list = new List<LECellModel>();
			int rowStop = rowStart + rowSpan;
			int colStop = colStart + colSpan;
			for (int row = rowStart; row < rowStop; ++row)
			{
				for (int col = colStart; col < colStop; ++col)
				{
					LECellModel cellModel = AddCell(row, col);
					if (cellModel != null)
					{ list.Add(cellModel); }
				}
			}

			return list.ToArray();
		}

		public LECellModel[] GetCellsNotInRange(int rowStart, int colStart, int rowSpan, int colSpan)
		{
			List<LECellModel> list = new List<LECellModel>();
			int rowStop = rowStart + rowSpan;
			int colStop = colStart + colSpan;
			Dictionary<string, LECellModel>.Enumerator etor = _cells.GetEnumerator();
			while (etor.MoveNext() == true)
			{
				LECellModel model = etor.Current.Value;
				// Selects cells outside the half-open rectangle of rows rowStart to
				// rowStart+rowSpan and columns colStart to colStart+colSpan.
				if (model.row < rowStart || model.row >= rowStop || model.col < colStart || model.col >= colStop)
				{
					list.Add(model);
				}
			}

			return list.ToArray();
		}

		public bool HasCell(int row, int col)
		{
			return (GetCell(row, col) == null) ? false : true;
		}

		public LECellModel GetCell(int row, int col)
		{
			string key = row + "_" + col;
			LECellModel cellModel = null;
			_cells.TryGetValue(key, out cellModel);

			return cellModel;
		}

		public LECellModel AddCell(int row, int col)
		{
			// Returns null when the position is taken. Otherwise it creates a model with null data
			// and adds it through the overload below.
			string key = row + "_" + col;
			if (_cells.ContainsKey(key) == true)
			{ return null; }

			LECellModel cellModel = new LECellModel();
			cellModel.Init(row, col, null);
			return AddCell(cellModel);
		}

		public LECellModel AddCell(LECellModel cell)
		{
			int row = cell.row;
			int col = cell.col;
			string key = row + "_" + col;

			if (_cells.ContainsKey(key) == true)
			{ return null; }

			// A row or column that gains a cell is dropped from the empty sets, so a later delete
			// cannot move a bound past it.
			_cells.Add(key, cell);

			// 새 행을 검사
			if (_emptyRows.Contains(row) == true)
			{
				_emptyRows.Remove(row);
			}
			// 새 열을 검사
			if (_emptyCols.Contains(col) == true)
			{
				_emptyCols.Remove(col);
			}

			// 범위를 갱신
			if (_cells.Count > 1)
			{
				// When other cells exist, a bound moves only if the new cell lies outside it. Min
				// never exceeds max here, so a value cannot be both below min and above max.
				if (row < _rowMin)
				{ rowMin = row; }
				else if (row > _rowMax)
				{ rowMax = row; }
				if (col < _colMin)
				{ colMin = col; }
				else if (col > _colMax)
				{ colMax = col; }
			}
			else
			{
				// The first cell in an empty grid makes the range that single cell, e.g. (4,7)
				// gives both spans 1.
				rowMax = rowMin = row;
				colMax = colMin = col;
			}

			// For example, rowMin 2 and rowMax 5 give a rowSpan of 4.
			rowSpan = _rowMax - _rowMin + 1;
			colSpan = _colMax - _colMin + 1;

			// Raised once, after all bounds and spans are final and before CellAdded.
			if (_isRangeChanged == true)
			{
				if (RangeChanged != null)
				{ RangeChanged(new GridRange(_rowMin, _colMin, _rowSpan, _colSpan)); }
				_isRangeChanged = false;
			}

			if (CellAdded != null)
			{ CellAdded(cell); }

			return cell;
		}

		public LECellModel DeleteCell(int row, int col)
		{
			string key = row + "_" + col;
			LECellModel cellModel = null;
			// Returns null for a position that has no cell.
			_cells.TryGetValue(key, out cellModel);
			if (cellModel == null)
			{ return null; }

			_cells.Remove(key);

			// 범위를 갱신
			if (_cells.Count > 0)
			{
				// 행을 검사
				int colTemp = _colMin;
				// Scans the deleted cell's row across the current column bounds. If no cell
				// remains in that row, the row is marked empty.
				for (; colTemp <= _colMax; ++colTemp)
				{
					key = row + "_" + colTemp;
					if (_cells.ContainsKey(key) == true)
					{ break; }
				}
				if (colTemp > _colMax)
				{ _emptyRows.Add(row); }

				// _rowMin과 _rowMax가 비었는지 검사
				while (_emptyRows.Contains(_rowMin) == true)
				{
					// Moves the bound inward past consecutive empty rows. For example, with rows 0
					// and 1 empty and rowMin 0, rowMin becomes 2. Rows that fall outside the range
					// leave the set.
					_emptyRows.Remove(_rowMin);
					++rowMin;
				}
				while (_emptyRows.Contains(_rowMax) == true)
				{
					_emptyRows.Remove(_rowMax);
					--rowMax;
				}

				// 열을 검사
				int rowTemp = _rowMin;
				// This column scan uses the row bounds already shrunk above, which is enough
				// because the rows outside them are empty.
				for (; rowTemp <= _rowMax; ++rowTemp)
				{
					key = rowTemp + "_" + col;
					if (_cells.ContainsKey(key) == true)
					{ break; }
				}
				if (rowTemp > _rowMax)
				{ _emptyCols.Add(col); }

				// _colMin과 _colMax가 비었는지 검사
				while (_emptyCols.Contains(_colMin) == true)
				{
					_emptyCols.Remove(_colMin);
					++colMin;
				}
				while (_emptyCols.Contains(_colMax) == true)
				{
					_emptyCols.Remove(_colMax);
					--colMax;
				}

				// Spans are recomputed after both axes shrink, so one RangeChanged covers every
				// change.
				rowSpan = _rowMax - _rowMin + 1;
				colSpan = _colMax - _colMin + 1;
			}
			else
			{
				// Deleting the last cell returns the bounds to the empty state that Reset sets.
				colMin = rowMin = 0;
				colMax = rowMax = -1;
				colSpan = rowSpan = 0;
			}

			if (_isRangeChanged == true)
			{
				if (RangeChanged != null)
				{ RangeChanged(new GridRange(_rowMin, _colMin, _rowSpan, _colSpan)); }
				_isRangeChanged = false;
			}

			if (CellDeleted != null)
			{ CellDeleted(cellModel); }

			return cellModel;
		}

		public bool HasCellBorder(int row, int col)
		{
			// Borders are stored as a nested dictionary: the row key, then the column key, both
			// decimal strings.
			MTJSONObject border = _data["borders"];
			if (border != null)
			{
				MTJSONObject row2 = border[row.ToString()];
				if (row2 != null)
				{ return (row2[col.ToString()] != null); }
			}

			return false;
		}

		public MTJSONObject GetCellBorder(int row, int col)
		{
			if (HasCellBorder(row, col) == false)
			{ return null; }

			return _data["borders"][row.ToString()][col.ToString()];
		}

		public MTJSONObject AddCellBorder(int row, int col, bool isSteady = true, int hp = 0)
		{
			// Returns null when the border already exists. The row and "borders" dictionaries are
			// created when missing.
			if (HasCellBorder(row, col) == true)
			{ return null; }

			MTJSONObject border = _data["borders"];
			if (border == null)
			{
				border = MTJSONObject.CreateDict();
				_data.Add("borders", border);
			}

			MTJSONObject row2 = border[row.ToString()];
			if (row2 == null)
			{
				row2 = MTJSONObject.CreateDict();
				border.Add(row.ToString(), row2);
			}

			MTJSONObject data = MTJSONObject.CreateDict();
			data.Add("isSteady", isSteady);
			// hp is stored only for borders that are not steady.
			if (isSteady == false)
			{ data.Add("hp", hp); }

			row2.Add(col.ToString(), data);

			// The grid view is updated after the JSON, with the same data object.
			LevelEditorController.current.grid.AddCellBorder(row, col, data);

			return data;
		}

		public MTJSONObject AddCellBorder(int row, int col, MTJSONObject data)
		{
			// A missing "isSteady" counts as true and a missing "hp" as 0. A new object is built,
			// not the one passed in.
			bool isSteady = data.GetBool("isSteady", true);
			int hp = data.GetInt("hp", 0);

			return AddCellBorder(row, col, isSteady, hp);
		}

		public MTJSONObject DeleteCellBorder(int row, int col)
		{
			if (HasCellBorder(row, col) == false)
			{ return null; }

			MTJSONObject data = _data["borders"][row.ToString()][col.ToString()];
			// Only the column entry is removed, which can leave an empty row dictionary.
			// ValidateBordersData removes those during Save.
			_data["borders"][row.ToString()].Remove(col.ToString());

			LevelEditorController.current.grid.DeleteCellBorder(row, col);

			return data;
		}

		public void OnLevelPatternChanged(LELevelPattern newPattern)
		{

		}

		private void ValidateBordersData()
		{
			// Keys are collected first and removed after the loop, not during enumeration. If no
			// rows remain, the whole "borders" key is removed.
			MTJSONObject border = _data["borders"];
			if (border != null)
			{
				List<string> nullKeys = new List<string>();
				foreach (var row in border.dict)
				{
					if (row.Value.count == 0)
					{ nullKeys.Add(row.Key); }
				}

				for (int i = 0, iMax = nullKeys.Count; i < iMax; ++i)
				{ border.Remove(nullKeys[i]); }

				if (border.count == 0)
				{ _data.Remove("borders"); }
			}
		}
	}
}
