/*
 * A board cell whose targeted landing calls GotJackCoin on the main UI after the base arrival
 * handling.
 */
using UnityEngine;
using Spine.Unity;

public class BoardGameActivityCellJackCoin : BoardGameActivityCellBase
{
    public override string CellType()
    {
        return "0_0";
    }

    public override void OnArrived(bool isTarget)
    {
        base.OnArrived(isTarget);
        
        if (isTarget)
        {
            BoardGameActivityMainUI.Current.GotJackCoin();
        }
    }
}
