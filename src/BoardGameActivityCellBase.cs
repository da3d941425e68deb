/*
 * Base behaviour for one board cell. Init stores the grid config, side and corner flag and sets
 * the hint spine to its still pose. OnBeTarget starts the looping hint. OnArrived with isTarget
 * records the landing on the user model and stops the hint. Subclasses override CellType,
 * ArrivedAddPool and OnArrived, calling the base first and then adding their own effect.
 */
using UnityEngine;
using Spine.Unity;

public class BoardGameActivityCellBase : MonoBehaviour
{
    [Tooltip("提示Spine")][SerializeField] SkeletonGraphic _noticeSpine;

    public BoardGameActivityGridConfig GridConfig { get; private set; }
    public BoardGameActivitySideType SideType { get; private set; }
    public bool IsCorner { get; private set; }

    public virtual string CellType()
    {
        // Subclasses return a "type_subType" string, the same form as the roll-weight keys built
        // in BoardGameActivityConfig.Init.
        return string.Empty;
    }

    public virtual void Init(BoardGameActivityGridConfig config, BoardGameActivitySideType sideType, bool isCorner)
    {
        GridConfig = config;
        SideType = sideType;
        IsCorner = isCorner;
        
        HideNotice();
    }

    public virtual void ShowAnim()
    {
    }

    public virtual void HideAnim()
    {
    }

    public virtual int ArrivedAddPool()
    {
        // Default pool gain for a landing is the configured PerRollAddPool.
        return BoardGameActivityConfig.Current.PerRollAddPool;
    }

    public virtual void OnBeTarget()
    {
        ShowNotice();
    }

    public virtual void OnArrived(bool isTarget)
    {
        if (isTarget)
        {
            // With no main UI open the landing is not counted, but the hint is still stopped.
            if (BoardGameActivityMainUI.Current != null)
            {
                BoardGameActivityMainUI.Current.UserModel.AddGridArrivedCount(GridConfig.Index);
            }
            
            HideNotice();
        }
    }

    private void ShowNotice()
    {
        if (_noticeSpine == null)
        {
            return;
        }
        
        SpineUtil.PlayAnim(_noticeSpine, "hint", true, 0f);
    }
    
    private void HideNotice()
    {
        if (_noticeSpine == null)
        {
            return;
        }

        SpineUtil.PlayAnim(_noticeSpine, "still", false, 0f);
    }
}
