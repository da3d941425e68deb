/*
 * Edits a level board inside the Unity editor and turns it into level JSON. Entry i of grids pairs
 * with child i of boardLayer, whose children are that grid's cells in row-major order, so child
 * index = row * colSpan + col. Grids are added empty or from a GridConfig, and are resized through
 * the model's new* fields by ChangeGridSize. GetJSONData first runs CheckGridPos to snap cells
 * back into that order, then writes one seed holding each grid with its cells, collections,
 * borders and non-default settings.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System.Linq;
using QuabeRex.Utils;

namespace EditorTool
{
	public class EditorBoardConfig : MonoBehaviour
	{
		/// <summary>
		/// Index i must match child i of boardLayer, since the methods look both up by the same
		/// index.
		/// </summary>
		public List<EditorGridModel> grids;
		public List<GridConfig> gridModels;
		public Transform boardLayer;
		public Transform borderLayer;
		
		void OnEnable()
		{
			Init();
		}
		
		/// <summary>
		/// Does nothing when boardLayer is unassigned.
		/// </summary>
		public void Reset()
		{
			if (boardLayer != null)
			{
				removeChildObject(boardLayer);
				
				if (borderLayer == null)
				{
					// The clone is made after boardLayer was emptied, so it starts without cells,
					// and it is emptied again below anyway.
					borderLayer = Object.Instantiate(boardLayer);
					borderLayer.name = "BorderLayer";
					borderLayer.SetParent(boardLayer.parent);
				}
				removeChildObject(borderLayer);
				
				grids = new List<EditorGridModel>();
				gridModels = new List<GridConfig>();
			}
		}
		
		public void Init()
		{
			// Both lists are created only when grids is null; otherwise the existing lists are
			// emptied in place.
			if (grids == null)
			{
				grids = new List<EditorGridModel>();
				gridModels = new List<GridConfig>();
			}

			// Unlike Reset, this leaves borderLayer alone and expects boardLayer to be assigned.
			removeChildObject(boardLayer);
			grids.Clear();
			gridModels.Clear();
		}
		
		public void AddGrid()
		{
			// The new grid goes below and right of every existing one: grids at (0,0) 9x9 and
			// (9,0) 5x9 give startRow max(9,14)=14 and startCol 9, so a 9x9 grid at (14,9).
			int startRow = 0;
			int startCol = 0;
			int rowSpan = 9;
			int colSpan = 9;
			
			for (int i = 0; i < grids.Count; ++i)
			{
				startRow = System.Math.Max(startRow, grids[i].startRow + grids[i].rowSpan);
				startCol = System.Math.Max(startCol, grids[i].startCol + grids[i].colSpan);
			}
			
			AddGrid(startRow, startCol, rowSpan, colSpan);
		}
		
		public EditorGridModel AddGrid(int startRow, int startCol, int rowSpan, int colSpan)
		{
			EditorGridModel model = new EditorGridModel();
			model.startRow = startRow;
			model.startCol = startCol;
			model.rowSpan = rowSpan;
			model.colSpan = colSpan;
			
			// The new* fields start equal to the current ones, so ChangeGridSize changes nothing
			// until they are edited.
			model.newStartRow = startRow;
			model.newStartCol = startCol;
			model.newRowSpan = rowSpan;
			model.newColSpan = colSpan;
			
			grids.Add(model);
			addObject(boardLayer, "Assets/Editor/Prefabs/GridLayer.prefab");
			
			// Using grids.Count - 1 as the child index assumes boardLayer had one child per grid
			// before this call.
			InitGridCells(grids.Count - 1);

			model.AdjustBorders(this, null, 0);
			
			return model;
		}
		
		public void AddGrid(GridConfig grid)
		{
			// Copies the per-grid limits and camera settings, then fills the already laid-out
			// cells from the config rows and puts each collection on its cell.
			EditorGridModel model = AddGrid(grid.startRow, grid.startCol, grid.rowSpan, grid.colSpan);
			model.nozzleMaxIn = grid.maxActiveBubbleNum;
            model.flyMobMaxIn = grid.maxActiveFlyMobNum;
			model.maxHoneyNum = grid.maxHoneyNum;

			model.cameraRowCount = grid.cameraRowCount;
			model.cameraColCount = grid.cameraColCount;
			model.cameraMoveSequenceLevelBegin = grid.cameraMoveSequenceLevelBegin;
			model.cameraTrackType = grid.cameraTrackType;
			model.backLines = grid.backLines;
			
			// The grid just added is the last child of boardLayer.
			Transform parent = boardLayer.GetChild(boardLayer.childCount - 1);
			model.AdjustBorders(this, grid, 0);
			
			for(int i = 0; i < grid.rowSpan; i++)
			{
				List<CellConfig> cellLine = grid.cells[i];

				for(int j = 0; j < grid.colSpan; j++)
				{
					CellConfig cell = cellLine[j];
					
					// Row-major lookup, e.g. colSpan 9, row 2, col 3 gives child 21.
					Transform ch = parent.GetChild(i * grid.colSpan + j);
					EditorCellConfig ec = ch.gameObject.GetComponent<EditorCellConfig>();
					EditorCellView ev = ch.gameObject.GetComponent<EditorCellView>();
						
					// A null cell config leaves the cell as laid out.
					if(ec != null && cell != null)
					{
						ec.Parse(cell.GetJsonData().dict);
						ec.row = i;
						ec.col = j;
						ev.FreshView();
					}
				}
			}

			for(int i = 0; i < grid.collections.Count; i++)
			{
				CollectionConfig collection = grid.collections[i];
				
				int row = collection.row;
				int col = collection.col;
				// Same row-major lookup, with no null check on the component, so each collection
				// must sit on a cell that has EditorCellConfig.
				Transform ch = parent.GetChild(row * grid.colSpan + col);

				EditorCellConfig ec = ch.gameObject.GetComponent<EditorCellConfig>();
				EditorCellView ev = ch.gameObject.GetComponent<EditorCellView>();

				ec.ParseCollection(collection.GetJsonData().dict);
				ev.FreshView();
			}
		}
		
		public void DeleteGrid(int index)
		{
			// The model and the layer child are removed at the same index so the two stay aligned,
			// and later grids shift down by one.
			grids.RemoveAt(index);
			
			Transform trans = boardLayer.GetChild(index);
			if (trans != null)
			{
				removeObject(trans);
			}
		}
		
		private void InitGridCells(int index)
		{
			Transform trans = boardLayer.GetChild(index);
			EditorGridModel model = grids[index];
			
			// The layer sits at the grid origin, x being column and y row, and each cell from
			// addObject is placed at local (col, row) in row-major order.
			trans.localPosition = new Vector3(model.startCol, model.startRow, 0);
			
			for (int i = 0; i < model.rowSpan; ++i)
			{
				for (int j = 0; j < model.colSpan; ++j)
				{
					GameObject cell = addObject(trans, "Assets/Editor/Prefabs/CellView.prefab");
					cell.transform.localPosition = new Vector3(j, i, 0);
				}
			}
		}
		
		public void SetBorders(int index, bool add)
		{
			grids[index].SetBorders(this, add);
		}
		
		public void RemoveAllBorders(int index)
		{
			grids[index].AdjustBorders(this, null, -1);
		}
		
		public void ChangeGridSize(int index)
		{
			Transform trans = boardLayer.GetChild(index);
			EditorGridModel model = grids[index];
			
			model.AdjustBorders(this, null, 0);

			// Expects the layer to hold exactly rowSpan * colSpan cells, because a surplus child
			// would index past the last row.
			List<List<Transform>> currentCells = new List<List<Transform>>();

			for (int i = 0; i < model.rowSpan; ++i)
			{
				List<Transform> linelist = new List<Transform>();
				currentCells.Add(linelist);
				for (int j = 0; j < model.colSpan; ++j)
				{
					linelist.Add(null);
				}
			}

			for (int i = 0; i < trans.childCount; ++i)
			{
				// Child i maps row-major, e.g. with colSpan 9 child 20 is row 2, col 2.
				int rowNum = (int)Mathf.Floor(i / model.colSpan);
				int colNum = (int)Mathf.Floor(i % model.colSpan);
				
				Transform child = trans.GetChild(i);
				currentCells[rowNum][colNum] = child;
			}

			List<List<Transform>> newCells = new List<List<Transform>>();
			
			for (int i = 0; i < model.newRowSpan; ++i)
			{
				List<Transform> linelist = new List<Transform>();
				newCells.Add(linelist);
				for (int j = 0; j < model.newColSpan; ++j)
				{
					// Cells inside both the old and the new bounds are reused and nulled in
					// currentCells, so the cleanup pass keeps them.
					if (i < model.rowSpan && j < model.colSpan)
					{
						//Get old
						Transform cell = currentCells[i][j];
						currentCells[i][j] = null;
						cell.localPosition = new Vector3(j, i, 0);
						linelist.Add(cell);
					}
					else
					{
						//Add new
						GameObject cell = addObject(trans, "Assets/Editor/Prefabs/CellView.prefab");
						linelist.Add(cell.transform);
						// New cells are detached here and reattached in the fit pass together with
						// the reused ones.
						cell.transform.SetParent(null);
					}
				}
			}

			//clear extra cells
			for (int i = 0; i < model.rowSpan; ++i)
			{
				for (int j = 0; j < model.colSpan; ++j)
				{
					removeObject(currentCells[i][j]);
				}
			}

			//fit new cells
			for (int i = 0; i < model.newRowSpan; ++i)
			{
				for (int j = 0; j < model.newColSpan; ++j)
				{
					Transform cell = newCells[i][j];
					// worldPositionStays false keeps local coordinates, which are then set to
					// (col, row).
					cell.SetParent(trans, false);
					cell.localPosition = new Vector3(j, i, 0);
				}
			}

			
			trans.localPosition = new Vector3(model.newStartCol, model.newStartRow, 0);

			// Only now do the current fields take the new values, since the loops above read the
			// old spans.
			model.rowSpan = model.newRowSpan;
			model.colSpan = model.newColSpan;
			model.startRow = model.newStartRow;
			model.startCol = model.newStartCol;

		}

		public GameObject addObject(Transform parent, string url)
		{

			return null;
		}
		
		private void removeObject(Transform remove)
		{
			if (remove != null)
			{

				// Detaching first makes parent.childCount drop at once, which matters in play mode
				// where Destroy only takes effect at frame end; outside play mode DestroyImmediate
				// is used.
				remove.SetParent(null);
				if (Application.isPlaying)
				{
					Object.Destroy(remove.gameObject);
				}
				else
				{
					Object.DestroyImmediate(remove.gameObject);
				}
			}
		}
		
		private void removeChildObject(Transform parent)
		{
			// Walks from the last child down, because each removal detaches a child and shifts the
			// indices above it.
			for (int i = parent.childCount - 1; i >= 0; --i)
			{
				removeObject(parent.GetChild(i));
			}
		}
		
		public MTJSONObject GetJSONData(MTJSONObject generator = null, MTJSONObject collR= null)
		{
			// Runs first so cells are snapped and row-major before they are written in child
			// order.
			CheckGridPos();
			
			MTJSONObject data = MTJSONObject.CreateDict();
			
			MTJSONObject seeds = MTJSONObject.CreateList();
			data.Add("seeds", seeds);
			
			MTJSONObject seed = MTJSONObject.CreateDict();
			seeds.Add(seed);
			
			// This local list shadows the grids field, hence this.grids below.
			MTJSONObject grids = MTJSONObject.CreateList();
			seed.Add("grids", grids);
			
			if(generator != null)
			{
				// The seed receives each key of generator and then each key of collR, next to
				// grids.
				foreach(KeyValuePair<string, MTJSONObject> kvp in generator.dict)
				{
					string key = kvp.Key;
					MTJSONObject val = kvp.Value;
					seed.Add(key, val);
				}
			}

			if (collR != null)
			{
				foreach (KeyValuePair<string, MTJSONObject> kvp in collR.dict)
				{
					string key = kvp.Key;
					MTJSONObject val = kvp.Value;
					seed.Add(key, val);
				}
			}

			if (boardLayer != null)
			{
				// Loops over layer children but reads this.grids[i], so the list needs at least as
				// many entries as boardLayer has children.
				for (int i = 0; i < boardLayer.childCount; ++i)
				{
					MTJSONObject grid = MTJSONObject.CreateDict();
					grids.Add(grid);
					
					MTJSONObject collectionsJson = MTJSONObject.CreateList();
					grid.Add("collections", collectionsJson);

					EditorGridModel model = this.grids[i];
					// Ids are 1-based, so the first grid gets id 1.
					grid.Add("id", i + 1);
					grid.Add("startRow", model.startRow);						
					grid.Add("startCol", model.startCol);
					grid.Add("rowSpan", model.rowSpan);
					grid.Add("colSpan", model.colSpan);

					// Optional settings are written only when they differ from their unset value,
					// e.g. cameraRowCount is skipped when 0 or equal to
					// GameConfig.DEFAULT_MAX_VISIBLE_ROWS.
					if (model.nozzleMaxIn > 0)
					{
						grid.Add("maxActiveBubbleNum",model.nozzleMaxIn);
					}

                    if (model.flyMobMaxIn > 0)
                    {
                        grid.Add("maxActiveFlyMobNum", model.flyMobMaxIn);
                    }

					if (model.cameraRowCount > 0 && model.cameraRowCount != GameConfig.DEFAULT_MAX_VISIBLE_ROWS)
					{
						grid.Add("cameraRowCount", model.cameraRowCount);
					}

					if (model.cameraColCount > 0 && model.cameraColCount != GameConfig.DEFAULT_MAX_VISIBLE_COLS)
					{
						grid.Add("cameraColCount", model.cameraColCount);
					}

					if (model.maxHoneyNum > 0)
					{
						grid.Add("maxHoneyNum", model.maxHoneyNum);
					}

					if (!string.IsNullOrEmpty(model.cameraMoveSequenceLevelBegin))
					{
						grid.Add("cameraMoveSequenceLevelBegin", model.cameraMoveSequenceLevelBegin);
					}

					if (model.cameraTrackType != CameraTrackType.None)
					{
						grid.Add("cameraTrackType",(int)model.cameraTrackType);
					}

					if (model.backLines > 0)
					{
						grid.Add("backLines", model.backLines);
					}

					// Borders become a dict keyed by row, then by column, both as strings, so row
					// 3, col 5 goes under borders["3"]["5"], and only enabled entries are written.
					if(model.borders != null && model.borders.Count > 0)
					{
						MTJSONObject borders = MTJSONObject.CreateDict();
						foreach(KeyValuePair<int, Dictionary<int, EditorBorderConfig>> kvpRow in model.borders)
						{
							foreach(KeyValuePair<int, EditorBorderConfig> kvpCol in kvpRow.Value)
							{
								if(kvpCol.Value != null)
								{
									if(kvpCol.Value.enable)
									{
										string rs = kvpRow.Key.ToString();
										string cs = kvpCol.Key.ToString();

										MTJSONObject border = MTJSONObject.CreateDict();
										kvpCol.Value.borderConfig.Serialize(border);

										if(!borders.dict.ContainsKey(rs))
										{
											borders.Add(rs, MTJSONObject.CreateDict());
										}

										borders[rs].Set(cs, border);
									}
								}
							}
						}

						
						// The dict is left out when no border is enabled.
						if(borders.dict.Count > 0)
							grid.Add("borders", borders);
					}

					MTJSONObject cells = MTJSONObject.CreateList();
					grid.Add("cells", cells);

					Transform trans = boardLayer.GetChild(i);
					// Cells are written in child order, which CheckGridPos made row-major, and a
					// child without EditorCellConfig writes null so later cells keep their
					// positions.
					for (int j = 0; j < trans.childCount; ++j)
					{
						Transform ch = trans.GetChild(j);
						EditorCellConfig cof = ch.GetComponent<EditorCellConfig>();
						if (cof != null)
						{
							cells.Add(cof.GetJsonData());
							
							//Collection
							MTJSONObject col = cof.GetCollectionJSONData();
							// Collections are gathered from the cells into the grid's own
							// collections list.
							if(col != null)
							{
								collectionsJson.Add(col);
							}
						}
						else
						{
							//no data error
							cells.Add((object)null);
						}
					}
				}
			}
			
			return data;
		}
		
		/// <summary>
		/// For each grid, rounds each cell's local position to whole numbers, places it in a
		/// rowSpan by colSpan table, then reorders siblings row-major and rewrites each
		/// EditorCellConfig's row and col. A cell out of range or on a taken slot goes to errorList
		/// and is left out of the reordering. Returns true in every case.
		/// </summary>
		public bool CheckGridPos()
		{
			List<string> errorList = new List<string>();
			
			for(int cc = 0; cc < boardLayer.childCount; cc++)
			{
				Transform parent = boardLayer.GetChild(cc);
				EditorGridModel model = grids[cc];
				
				//create a array save cells
				List<List<Transform>> relist = new List<List<Transform>>();
				for(int i = 0; i < model.rowSpan; i++)
				{
					List<Transform> linelist = new List<Transform>();
					relist.Add(linelist);
					for(int j = 0; j < model.colSpan; j++)
					{
						linelist.Add(null);
					}
				}
				
				//recalc cell config
				for(int i = 0; i < parent.childCount; i++)
				{
					Transform child = parent.GetChild(i);
					
					float row = child.localPosition.y;
					float col = child.localPosition.x;
					
					// Example: local position (2.98, 1.02) rounds to col 3, row 1.
					int rowNum = (int)System.Math.Round(row);
					int colNum = (int)System.Math.Round(col);
					
					child.localPosition = new Vector3(colNum, rowNum, 0);
					// The position is already grid-relative, since the layer sits at the grid origin.
					
					if(	rowNum >= 0 && colNum >= 0 && 
					   rowNum < model.rowSpan && colNum < model.colSpan && 
					   relist[rowNum][colNum] == null
					   )
					{
						relist[rowNum][colNum] = child;
					}
					else
					{
						//record wrong config
						errorList.Add("layer1:" + rowNum + "," + colNum);
					}
				}
				
				//reSort child
				int siblingIndex = 0;
				for(int i = 0; i < relist.Count; i++)
				{
					List<Transform> linelist = relist[i];
					for(int j = 0; j < linelist.Count; j++)
					{
						Transform cell = linelist[j];
						if(cell != null)
						{
							// Placed cells take sibling indices 0, 1, 2 and so on in row-major
							// order, which pushes any unplaced child behind them.
							cell.SetSiblingIndex(siblingIndex);
							siblingIndex++;
							
							//recalc cell rows and cols
							EditorCellConfig ec = cell.gameObject.GetComponent<EditorCellConfig>();
							ec.row = i;
							ec.col = j;
						}
					}
				}
			}

			return true;
		}
		
	}
}
