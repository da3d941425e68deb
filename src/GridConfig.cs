/*
 * Describes one grid of a level: its position and size, per-cell settings, borders, collections,
 * bubble nozzles and camera points, plus caps and camera options read from JSON. The JSON
 * constructor reads scalars and the top-level collections first, then walks the flat cells list,
 * adding collections declared inside cells, deriving a nozzle from each cell's nozzle setting and
 * gathering camera points; if no cell names a camera target it adds a centred default. GetJsonData
 * writes neither nozzles nor camera points, which are rebuilt from cells on the next load.
 * ChangeSize and GetCell treat null or out-of-range cells as fresh default CellConfig objects.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

public class GridConfig
{
	public int id;
	public int startRow;
	public int startCol;
	public int rowSpan;
	public int colSpan;
    public List<CollectionConfig> collections;
    public List<OutBubbleNozzleConfig> outBubbleNozzles;
    public int maxActiveBubbleNum;
    public int maxActiveFlyMobNum;
    public int cameraRowCount;
    public int cameraColCount;
    public int maxHoneyNum;
	public string cameraMoveSequenceLevelBegin = string.Empty;
	public CameraTrackType cameraTrackType = CameraTrackType.None;
	public int backLines = 0;
    public int possibleContainerTargetCount = 0;
    public List<List<CellConfig>> cells;
	/// <summary>
	/// The outer key is the connectType read from the borders JSON and the inner key the numeric
	/// key under it, both converted from string keys with Convert.ToInt32.
	/// </summary>
	public Dictionary<int, Dictionary<int, BorderConfig>> borders;

    // IdForCamera->GridCameraPoint
	public Dictionary<int, GridCameraPointConfig> gridTargets;	

	public GridConfig()
	{
		id = 0;
		startRow = 0;
		startCol = 0;
		rowSpan = 0;
		colSpan = 0;
		collections = new List<CollectionConfig>();
        outBubbleNozzles = new List<OutBubbleNozzleConfig>();
        maxActiveBubbleNum = 0;
        maxActiveFlyMobNum = 0;
        cameraRowCount = 0;
        cameraColCount = 0;
        maxHoneyNum = 0;
		cameraMoveSequenceLevelBegin = string.Empty;
		cameraTrackType = CameraTrackType.None;
		backLines = 0;
        possibleContainerTargetCount = 0;
		cells = new List<List<CellConfig>>();
		borders = new Dictionary<int, Dictionary<int, BorderConfig>>();
		gridTargets = new Dictionary<int, GridCameraPointConfig>();
	}

	/// <summary>
	/// The keys id, startRow, startCol, rowSpan, colSpan and cells are read without checks and
	/// throw when absent; cameraRowCount and cameraColCount fall back to the GameConfig defaults,
	/// the rest to zero, empty or None.
	/// </summary>
	public GridConfig(Dictionary<string, MTJSONObject> json)
	{
        id = json["id"].i;
		startRow = json["startRow"].i;
		startCol = json["startCol"].i;
		rowSpan = json["rowSpan"].i;
		colSpan = json["colSpan"].i;
        gridTargets = new Dictionary<int, GridCameraPointConfig>();

		// Top-level collections are loaded before the cells loop, so collections declared inside
		// cells are appended to them rather than replaced.
		ParseCollection(json);

        outBubbleNozzles = new List<OutBubbleNozzleConfig>();

		if (json.ContainsKey ("maxActiveBubbleNum"))
		{
            maxActiveBubbleNum = json ["maxActiveBubbleNum"].i;
		}

        if (json.ContainsKey("maxActiveFlyMobNum"))
        {
            maxActiveFlyMobNum = json["maxActiveFlyMobNum"].i;
        }

        if (json.ContainsKey("cameraRowCount"))
        {
            cameraRowCount = json["cameraRowCount"].i;
        }
        else
        {
            cameraRowCount = GameConfig.DEFAULT_MAX_VISIBLE_ROWS;
        }

        if (json.ContainsKey("cameraColCount"))
        {
            cameraColCount = json["cameraColCount"].i;
        }
        else
        {
            cameraColCount = GameConfig.DEFAULT_MAX_VISIBLE_COLS;
        }

        if (json.ContainsKey("possibleContainerTargetCount"))
        {
            possibleContainerTargetCount = json["possibleContainerTargetCount"].i;
        }
        else
        {
            possibleContainerTargetCount = 0;
        }

        if (json.ContainsKey("maxHoneyNum"))
        {
            maxHoneyNum = json["maxHoneyNum"].i;
        }

		if (json.ContainsKey ("cameraMoveSequenceLevelBegin"))
		{
			cameraMoveSequenceLevelBegin = json["cameraMoveSequenceLevelBegin"].s;
		}

		if (json.ContainsKey ("cameraTrackType"))
		{
			cameraTrackType = (CameraTrackType)json["cameraTrackType"].i;
		}

		if (json.ContainsKey ("backLines"))
		{
			backLines = json["backLines"].i;
		}

		borders = new Dictionary<int, Dictionary<int, BorderConfig>> ();

		if (json.ContainsKey ("borders"))
		{
			var connectivityTypeMap = json ["borders"].dict;
			var it1 = connectivityTypeMap.GetEnumerator ();
			while (it1.MoveNext ()) 
			{
				int connectType = System.Convert.ToInt32 (it1.Current.Key);
				borders.Add (connectType, new Dictionary<int, BorderConfig> ());

				var cmdMap = it1 .Current.Value.dict;
				var it2 = cmdMap.GetEnumerator ();

				while (it2.MoveNext ()) 
				{
					BorderConfig config = new BorderConfig ();
					config.Deserialize(it2.Current.Value);

					borders [connectType].Add (System.Convert.ToInt32 (it2.Current.Key), config);
				}
			}
		}
			
		// Cells arrive as one row-major list: with colSpan 9, row 2 col 3 is entry 2 * 9 + 3 = 21,
		// so the list must hold at least rowSpan * colSpan entries.
		List<MTJSONObject> jol = json["cells"].list;
		cells = new List<List<CellConfig>>(rowSpan);
		for(int row = 0; row < rowSpan; row++)
		{
			List<CellConfig> rowList = new List<CellConfig>(colSpan);

			for(int col = 0; col < colSpan; col++)
			{
				MTJSONObject cellJson = jol[row * colSpan + col];

				// A missing or JSON-null entry marks an empty cell and is kept as null, so it adds
				// no collection, nozzle or camera point.
				if (null == cellJson || cellJson.isNull) 
				{
					rowList.Add(null);
					continue;
				} 

                if (cellJson["collection"] != null)
				{
                    // Cell collections carry their own row and col, unlike top-level ones, which
                    // get -1 for both.
                    CollectionConfig collection = new CollectionConfig(cellJson ["collection"].dict, row, col);
                    collections.Add(collection);
				}

				CellConfig cellConfig = new CellConfig(cellJson.dict);
				rowList.Add(cellConfig);

                if (cellConfig.nozzle.notNull)
				{
                    AddOutBubbleNozzle(row, col, cellConfig.nozzle.position);
				}

                // Only positive cameraTarget ids register a point; a repeated id is logged and the
                // first cell with it keeps it.
                if (cellConfig.cameraTarget > 0)
                {
                    if (gridTargets.ContainsKey(cellConfig.cameraTarget))
                    {
                        MTDebug.LogError("there is more than one cell have the same IdForCamera value:" + cellConfig.cameraTarget);
                    }
                    else
                    {
                        gridTargets.Add(cellConfig.cameraTarget,
                            new GridCameraPointConfig(cellConfig.cameraTarget, row, col, 
                                cellConfig.cameraTargetOffset, cellConfig.cameraWaterLevel));
                    }
                }
			}

			cells.Add(rowList);
		}

        // With no camera target in any cell, a point with id 0 is placed at the grid centre,
        // truncated by the int cast; e.g. rowSpan 10 and colSpan 9 from 0 give row 0 + 9 * 0.5 =
        // 4.5 cast to 4, col 4, and offset 1 because only the row count is even, while both odd
        // gives offset 0.
        if (gridTargets.Count == 0)
        {
            GridRange range = new GridRange(startRow, startCol, rowSpan, colSpan);
            float row = range.minRow + (range.rowSpan - 1) * 0.5f;
            float col = range.minCol + (range.colSpan - 1) * 0.5f;
            int offset = 0;
            bool rowDivid = range.rowSpan % 2 == 0;
            bool colDivid = range.colSpan % 2 == 0;
            if (rowDivid && colDivid)
                offset = 6;
            else if (rowDivid && !colDivid)
                offset = 1;
            else if(!rowDivid && colDivid)
                offset = 4;
            gridTargets.Add(0, new GridCameraPointConfig(0, (int)row, (int)col, offset, 0));
        }
	}

    /// <summary>
    /// Replaces collections with the entries of the collections list, each given row and col -1, or
    /// with an empty list when the key is absent.
    /// </summary>
    public void ParseCollection(Dictionary<string, MTJSONObject> json)
    {
        if (json.ContainsKey("collections"))
        {
            List<MTJSONObject> collectionList = json["collections"].list;
            collections = new List<CollectionConfig>(collectionList.Count);

            for (int i = 0; i < collectionList.Count; ++i)
            {
                CollectionConfig collectionConfig = new CollectionConfig(collectionList[i].dict, -1, -1);
                collections.Add(collectionConfig);
            }
        }
        else
        {
            collections = new List<CollectionConfig>();
        }
    }

    /// <summary>
    /// The nozzle sits on the neighbour one step from the cell in the direction that position
    /// names, e.g. Up adds 1 to row, and its vector is that direction's vector negated; other
    /// directions leave row and col unchanged.
    /// </summary>
    private void AddOutBubbleNozzle(int row, int col, int position)
    {

        Direction dir = DirectionUtil.intToDir(position);
        switch (dir)
        {
            case Direction.Up:
                row += 1;
                break;
            case Direction.Down:
                row -= 1;
                break;
            case Direction.Left:
                col -= 1;
                break;
            case Direction.Right:
                col += 1;
                break;
            default:
                break;
        }

        UnityEngine.Vector2 v2 = -DirectionUtil.intToV2(position);
        OutBubbleNozzleConfig outBubbleNozzle = new OutBubbleNozzleConfig(row, col, v2);
        this.outBubbleNozzles.Add(outBubbleNozzle);
    }

	/// <summary>
	/// Collections whose row or col falls outside the new size are removed only when shrinking, and
	/// those at -1 are never removed by this check.
	/// </summary>
	public void ChangeSize(int rows, int cols)
	{
		if(rows < rowSpan || cols < colSpan)
		{
			for(int i = collections.Count - 1; i >= 0; i--)
			{
				var collection = collections[i];
				if (collection.row >= rows || collection.col >= cols) 
				{
					collections.Remove (collection);
				}
			}
		}

		// The grid is rebuilt through GetCell, so kept cells are reused and new or empty positions
		// get a fresh default CellConfig instead of null; growing 5x5 to 6x5 adds one row of five
		// defaults.
		List<List<CellConfig>> cellConfigs = new List<List<CellConfig>>();
		for(int row = 0; row < rows; row++)
		{
			List<CellConfig> rowList = new List<CellConfig>(cols);
			for(int col = 0; col < cols; col++)
			{
				//超出原始配置默认视为空
				CellConfig cellConfig = GetCell(row, col);
				rowList.Add(cellConfig);
			}
			cellConfigs.Add(rowList);
		}

		cells = cellConfigs;
		rowSpan = rows;
		colSpan = cols;
	}

	public MTJSONObject GetJsonData()
	{
		MTJSONObject jo = MTJSONObject.CreateDict ();

		jo.Add ("id", id);
		jo.Add ("startRow", startRow);
		jo.Add ("startCol", startCol);
		jo.Add ("rowSpan", rowSpan);
		jo.Add ("colSpan", colSpan);

		// Optional values are skipped when zero, empty, None or equal to the GameConfig default,
		// which is what the constructor assumes for a missing key.
		if(maxActiveBubbleNum > 0)
		{
            jo.Add("maxActiveBubbleNum", maxActiveBubbleNum);
		}

		if(!string.IsNullOrEmpty(cameraMoveSequenceLevelBegin))
		{
			jo.Add("cameraMoveSequenceLevelBegin", cameraMoveSequenceLevelBegin);
		}

		if(cameraTrackType != CameraTrackType.None)
		{
			jo.Add("cameraTrackType", (int)cameraTrackType);
		}

		if (backLines > 0) 
		{
			jo.Add ("backLines", backLines);
		}

        if (maxActiveFlyMobNum > 0)
        {
            jo.Add("maxActiveFlyMobNum", maxActiveFlyMobNum);
        }

        if (cameraRowCount > 0 && cameraRowCount != GameConfig.DEFAULT_MAX_VISIBLE_ROWS)
        {
            jo.Add("cameraRowCount", cameraRowCount);
        }

        if (cameraColCount > 0 && cameraColCount != GameConfig.DEFAULT_MAX_VISIBLE_COLS)
        {
            jo.Add("cameraColCount", cameraColCount);
        }

        if (possibleContainerTargetCount > 0)
        {
            jo.Add("possibleContainerTargetCount", possibleContainerTargetCount);
        }

        if (maxHoneyNum > 0)
        {
            jo.Add("maxHoneyNum", maxHoneyNum);
        }

		MTJSONObject joCollectionList = MTJSONObject.CreateList();
        jo.Add("collections", joCollectionList);
        for (int i = 0; i < this.collections.Count; ++i)
        {
            joCollectionList.Add(this.collections[i].GetJsonData());
        }

		// items is always written as an empty list.
		MTJSONObject itemsJsonList = MTJSONObject.CreateList ();
		jo.Add ("items", itemsJsonList);

		// Borders are written with string keys that match the constructor's parse, skipping empty
		// inner maps and null configs.
		if (borders.Count > 0) 
		{
			jo.Add ("borders", MTJSONObject.CreateDict ());

			var it1 = borders.GetEnumerator ();

			while(it1.MoveNext())
			{
				if(it1.Current.Value.Count > 0)
				{
					string key1 = it1.Current.Key.ToString();

					jo ["borders"].Add (key1, MTJSONObject.CreateDict ());

					var it2 = it1 .Current.Value.GetEnumerator ();

					while (it2.MoveNext ()) 
					{
						if(it2.Current.Value != null)
						{
							MTJSONObject borderJO = MTJSONObject.CreateDict ();
							it2.Current.Value.Serialize(borderJO);
							jo ["borders"][key1].Add (it2.Current.Key.ToString(), borderJO);
						}
					}
				}
			}
		}

		// Cells go out in the same row-major order the constructor reads, with JSON null for empty
		// cells, so cells must hold rowSpan rows of colSpan entries.
		MTJSONObject jol = MTJSONObject.CreateList ();

		jo.Add ("cells", jol);

		for (int row = 0; row < rowSpan; row++) 
		{
			for (int col = 0; col < colSpan; col++) 
			{
				if (cells [row] [col] != null) 
				{
					jol.Add (cells [row] [col].GetJsonData ());
				} 
				else 
				{
					jol.Add (null);
				}
			}
		}

		return jo;
	}

	//取得配置，超出原始配置默认视为透明
	public CellConfig GetCell(int row, int col)
	{
		CellConfig conf = null;
		
		// Only the upper bounds are checked; a position at or past rowSpan or colSpan, like a null
		// cell, yields a new CellConfig that is not stored in cells.
		if(row < rowSpan && col < colSpan)
		{
			conf = cells[row][col];
		}
		
		if(conf == null)
		{
			conf = new CellConfig();
		}
		
		return conf;
	}
}
