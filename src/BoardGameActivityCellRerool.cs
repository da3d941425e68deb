/*
 * A board cell whose targeted landing calls Rerool on the main UI after the base arrival handling.
 */
using UnityEngine;

public class BoardGameActivityCellRerool : BoardGameActivityCellBase
{
    public override string CellType()
    {
        return "1_0";
    }
    
    public override void OnArrived(bool isTarget)
    {
        base.OnArrived(isTarget);
        
        if (isTarget)
        {
            BoardGameActivityMainUI.Current.Rerool();
        }
    }
}
