/*
 * Ties a group of award cells together so that the group's award is granted once every cell has
 * been landed on again since the last grant. Init must run first. It places the cells into the
 * shared allCells array, derives the grant baseline from the user model's per-grid arrival counts
 * and restores each cell's lit state. Each targeted landing on a member cell comes back through
 * OnCellArrived, which either lets the board roll on or grants the award. After a grant it waits
 * for the awards view to close before resetting every cell. ShowAnim and HideAnim only drive
 * _viewSpine.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;
using QuabeRex;

public class BoardGameActivityCellGroupAwardHolder : MonoBehaviour
{
    [Tooltip("元素列表")][SerializeField] BoardGameActivityCellGroupAward[] _cells;
    [Tooltip("街景")][SerializeField] SkeletonGraphic _viewSpine;
    [Tooltip("奖励文本的背景")][SerializeField] SkeletonGraphic _awardLabelBg;
    [Tooltip("激活奖励文本")][SerializeField] UITextLanguage _activeAwardLabel;
    [Tooltip("未激活奖励文本")][SerializeField] UITextLanguage _unactiveAwardLabel;
    /// <summary>
    /// Lowest arrival count among the cells at the last grant; starting at int.MaxValue lets the
    /// first Mathf.Min in Init take the first cell's count.
    /// </summary>
    int _gotAwardTimeCount = int.MaxValue;
    
    public void Init(BoardGameActivitySideType sideType, List<BoardGameActivityGridConfig> configs, BoardGameActivityCellBase[] allCells)
    {
        if (configs.Count != _cells.Length)
        {
            MTDebug.LogError("[BoardGameActivityCellGroupAwardHoler]Init: configs.Count != _cells.Length!");
        }
        for (int i = 0; i < _cells.Length; ++i)
        {
            // configs and _cells are paired by list order, and each cell is stored at its grid
            // index so allCells is indexed by board position.
            allCells[configs[i].Index] = _cells[i];
            _cells[i].Holder = this;
            _cells[i].Init(configs[i], sideType, false);
            _gotAwardTimeCount = Mathf.Min(_gotAwardTimeCount, BoardGameActivityMainUI.Current.UserModel.GetGridArrivedCount(_cells[i].GridConfig.Index));
        }

        foreach (var cell in _cells)
        {
            // A cell is lit when it has been reached more often than the least-reached cell; e.g.
            // counts 3, 2, 2 give a baseline of 2, so only the first cell is lit.
            cell.IsActive = BoardGameActivityMainUI.Current.UserModel.GetGridArrivedCount(cell.GridConfig.Index) > _gotAwardTimeCount;
            if (cell.IsActive)
            {
                SpineUtil.PlayAnim(cell.bgSpines, "still_1", false, 0f);
            }
            else
            {
                SpineUtil.PlayAnim(cell.bgSpines, "still_0", false, 0f);
            }
        }
        // Both labels show the first cell's award amount, the same award OnCellArrived grants.
        _activeAwardLabel.arg = _cells[0].GridConfig.Award.num.ToString();
        _unactiveAwardLabel.arg = _cells[0].GridConfig.Award.num.ToString();
        SetAwardActive(false, false);

        SpineUtil.PlayAnim(_viewSpine, "still_2", false, 0f);
    }

    public void ShowAnim()
    {
        SpineUtil.PlayAnim(_viewSpine, "open", false, 0f);
        SpineUtil.AddAnim(_viewSpine, "still_1", false, 0f);
    }

    public void HideAnim()
    {
        SpineUtil.PlayAnim(_viewSpine, "close", false, 0f);
        SpineUtil.AddAnim(_viewSpine, "still_2", false, 0f);
    }
    
    /// <summary>
    /// Runs after the base arrival handling has recorded the landing. An already lit cell changes
    /// nothing, and AutoRool(1.0f) continues play.
    /// </summary>
    public virtual void OnCellArrived(BoardGameActivityCellGroupAward activeCell)
    {
        if (activeCell.IsActive)
        {
            BoardGameActivityMainUI.Current.AutoRool(1.0f);
            return;
        }

        // Minimum arrival count over the group after this landing.
        int count = System.Int32.MaxValue;
        foreach (var cell in _cells)
        {
            count = Mathf.Min(count, BoardGameActivityMainUI.Current.UserModel.GetGridArrivedCount(cell.GridConfig.Index));
        }

        activeCell.IsActive = true;
        SpineUtil.PlayAnim(activeCell.bgSpines, "strike_1", false, 0f);
        SpineUtil.AddAnim(activeCell.bgSpines, "still_1", false, 0f);
        // The minimum rises only once every cell has a new arrival. E.g. three cells at 1,1,1, if
        // each recorded landing adds one: landing on A gives 2,1,1 and on B gives 2,2,1, each just
        // lighting the cell; landing on C gives 2,2,2, the minimum moves from 1 to 2, and the
        // award is granted.
        if (count != _gotAwardTimeCount)
        {
            _gotAwardTimeCount = count;
            BoardGameActivityMainUI.Current.GotAward(_cells[0].GridConfig.Award, BoardGameActivityAwardSource.Share);
            SetAwardActive(true, true);
            // No AutoRool on this path; play resumes after OnAwardAnimFinish handles the awards
            // view closing.
            EventManager.RegisterEvent<RewardBoxSourceType>("COLLECT_AWARDS_VIEW_CLOSED", OnAwardAnimFinish);
        }
        else
        {
            BoardGameActivityMainUI.Current.AutoRool(1.0f);
        }
    }
    
    void OnAwardAnimFinish(RewardBoxSourceType type)
    {
        // Unregistered first so the handler runs once per grant; then every cell goes dark and the
        // label strikes back to inactive.
        EventManager.UnregisterEvent<RewardBoxSourceType>("COLLECT_AWARDS_VIEW_CLOSED", OnAwardAnimFinish);
        
        foreach (var cell in _cells)
        {
            cell.IsActive = false;
            SpineUtil.PlayAnim(cell.bgSpines, "strike_2", false, 0f);
            SpineUtil.AddAnim(cell.bgSpines, "still_0", false, 0f);
        }
        SetAwardActive(false, true);
    }

    /// <summary>
    /// playAnim picks the strike_1/strike_2 transition instead of jumping straight to the
    /// still_1/still_0 pose.
    /// </summary>
    void SetAwardActive(bool active, bool playAnim)
    {
        _activeAwardLabel.gameObject.SetActive(active);
        _unactiveAwardLabel.gameObject.SetActive(!active);
        if (playAnim)
        {
            if (active)
            {
                SpineUtil.PlayAnim(_awardLabelBg, "strike_1", false, 0f);
            }
            else
            {
                SpineUtil.PlayAnim(_awardLabelBg, "strike_2", false, 0f);
            }
        }
        else
        {
            if (active)
            {
                SpineUtil.PlayAnim(_awardLabelBg, "still_1", false, 0f);
            }
            else
            {
                SpineUtil.PlayAnim(_awardLabelBg, "still_0", false, 0f);
            }
        }
    }
}
