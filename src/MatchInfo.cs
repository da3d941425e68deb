/*
 * Describes one match. It holds the matched cells, their colour (taken from the first cell), and,
 * for matches that form a special gem, the resulting element with its cells. It also records
 * whether any matched cell holds a Clock element.
 */
using System.Collections.Generic;

public class MatchInfo
{
    private List<CellModel> _matchCells; // 组成方块
    private ElementColor _color; // 颜色

    // 以下为 宝石合成时的信息
    private ElementModel _complex;
    private CellModel _complexCell;
    private CellModel _complexFixedCell;
    public bool containClock = false;
    public MatchInfo(List<CellModel> matchCells, ElementModel complex = null, CellModel complexCell = null, CellModel complexFixedCell = null)
    {
        _matchCells = matchCells;
        // The colour comes from the first cell alone, so the list must be non-empty and its first
        // cell must hold an element.
        _color = _matchCells[0].element.color;
        _complex = complex;
        _complexCell = complexCell;
        _complexFixedCell = complexFixedCell;
        containClock = false;
        if (matchCells != null && matchCells.Count > 0)
        {
            foreach (CellModel matchCell in matchCells)
            {
                // Stops at the first Clock found. Cells without an element are skipped.
                if (matchCell.element != null && matchCell.element.type == ElementType.Clock)
                {
                    this.containClock = true;
                    break;
                }
            }
        }
    }

    public List<CellModel> matchCells { get { return _matchCells; } }
    public ElementColor color { get { return _color; } }
    public ElementModel complex { get { return _complex; } }
    public CellModel complexCell { get { return _complexCell; } }
    public CellModel complexFixedCell { get { return _complexFixedCell; } }

    public override string ToString()
    {
        string result = string.Empty;
        for (int i = 0; i < matchCells.Count; i++)
        {
            // Writes one line per cell as [index,position], followed by the three complex fields,
            // each shown as "null" when missing.
            result = result + "[" + i + "," + matchCells[i].pos + "]\n";
        }
        result = result + "\ncomplex = " + (_complex != null ? _complex.ToString() : "null");
        result = result + "\ncomplexCell = " + (_complexCell != null ? _complexCell.pos.ToString() : "null");
        result = result + "\ncomplexFixedCell = " + (_complexFixedCell != null ? complexFixedCell.pos.ToString() : "null");
        return result;
    }
}
