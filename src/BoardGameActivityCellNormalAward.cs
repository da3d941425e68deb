/*
 * A board cell that shows its grid's award amount and grants that award with source Normal when a
 * move targets it.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoardGameActivityCellNormalAward : BoardGameActivityCellBase
{
    [Tooltip("奖励文字")][SerializeField] Text _awardText;
    
    public override string CellType()
    {
        // The subtype is the award's type as an int, so GridConfig.Award must be set.
        return "4_" + (int)GridConfig.Award.type;
    }

    public override void Init(BoardGameActivityGridConfig config, BoardGameActivitySideType sideType, bool isCorner)
    {
        base.Init(config, sideType, isCorner);
        _awardText.text = GridConfig.Award.numToString();
    }

    public override void OnArrived(bool isTarget)
    {
        base.OnArrived(isTarget);
        
        if (isTarget)
        {
            BoardGameActivityMainUI.Current.GotAward(GridConfig.Award, BoardGameActivityAwardSource.Normal);
        }
    }
}
