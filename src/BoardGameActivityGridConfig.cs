/*
 * One board cell's settings: Index is the parsed table key, CellType is cast from the int field
 * "type" (default 0), and Award is null when the row has no award.
 */
using UnityEngine;

public class BoardGameActivityGridConfig
{  
	public BoardGameActivityGridConfig(int index, QuabeRex.Utils.MTJSONObject json)
    {
        Index = index;
        CellType = (BoardGameActivtyCellType)json.GetInt("type", 0);
        if (json.Get("award") == null)
        {
            Award = null;
        }
        else
        {
            Award = new SystemAwardItem(json.Get("award"));
        }
    }

    public int Index { get; private set; }

    public BoardGameActivtyCellType CellType { get; private set; }

    public SystemAwardItem Award { get; private set; }
}
