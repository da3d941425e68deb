/*
 * A board cell in a group run by BoardGameActivityCellGroupAwardHolder, carrying the lit state
 * that the holder sets and that feeds its CellType subtype and pool gain.
 */
using UnityEngine;
using Spine.Unity;

public class BoardGameActivityCellGroupAward : BoardGameActivityCellBase
{
    [Tooltip("背景Spine")] public SkeletonGraphic[] bgSpines;
    public bool IsActive {get; set;}
    public BoardGameActivityCellGroupAwardHolder Holder { get; set; }

    public override string CellType()
    {
        return "3_" + (IsActive ? 1 : 0);
    }

    public override int ArrivedAddPool()
    {
        int add = base.ArrivedAddPool();
        // A lit cell adds ReactiveGroupGridAddPool on top of the base gain, e.g. 10 + 5 = 15.
        if (IsActive)
        {
            add += BoardGameActivityConfig.Current.ReactiveGroupGridAddPool;
        }
        return add;
    }

    public override void OnArrived(bool isTarget)
    {
        base.OnArrived(isTarget);
        
        // Holder must already be set, as the holder's Init does, before a targeted arrival.
        if (isTarget)
        {
            Holder.OnCellArrived(this);
        }
    }
}
