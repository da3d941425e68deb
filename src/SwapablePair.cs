/// <summary>
/// Two neighbouring cells whose swap does something, with the match each side makes after the swap.
/// </summary>
public class SwapablePair
{
    public CellModel activeCell;
    public CellModel passiveCell;
    public MatchInfo activeMatchInfo;
    public MatchInfo passiveMatchInfo;
    public SwapType type;

    public SwapablePair(CellModel activeCell, CellModel passiveCell, SwapType type, MatchInfo activeMatchInfo = null, MatchInfo passiveMatchInfo = null)
    {
        this.activeCell = activeCell;
        this.passiveCell = passiveCell;
        this.type = type;
        this.activeMatchInfo = activeMatchInfo;
        this.passiveMatchInfo = passiveMatchInfo;
    }

    public override string ToString()
    {
        return string.Format("[SwapablePair {0} {1} {2}]", activeCell.pos, passiveCell.pos, type);
    }
}
