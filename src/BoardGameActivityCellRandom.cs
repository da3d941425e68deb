/*
 * A board cell whose targeted landing calls Random on the main UI after the base arrival handling.
 */
using UnityEngine;

public class BoardGameActivityCellRandom : BoardGameActivityCellBase
{
    public override string CellType()
    {
        return "2_0";
    }

    public override void OnArrived(bool isTarget)
    {
        base.OnArrived(isTarget);
        
        if (isTarget)
        {
            BoardGameActivityMainUI.Current.Random();
        }
    }
}
