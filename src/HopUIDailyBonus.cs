/*
 * Daily bonus popup. On show it replaces the box animation with a fresh prefab instance, sets the
 * five day cells from the user's position in the cycle, and tracks show and hide with day indices
 * cached at show time. Claim looks up the award for the current day, claims the bonus, and grants
 * each item. It queues delayed counter updates for diamonds, energy and stars, then passes them
 * with the box's parent to the open-gift view before hiding the popup. _boxAnimation is set during
 * show and cleared when hiding is done, and Claim depends on it.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

public class HopUIDailyBonus : PopupPanel
{
    private const string SKIN_1 = "bao_1";
    private const string SKIN_2 = "bao_2";
    [SerializeField]
    private RectTransform boxAnimationContainer;

    private SkeletonGraphic _boxAnimation;

    /// <summary>
    /// Cached at show so the hide event reports the same day values as the show event, even if the
    /// user's bonus data changes in between.
    /// </summary>
    private int dayIndex;
    private int dayIndexInCycle;

    [SerializeField]
    private HopUIDailyBonusCell[] _cells = new HopUIDailyBonusCell[5];

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // Removes the previous box instance so repeated shows do not stack boxes in the container.
        if (boxAnimationContainer.transform.childCount > 0)
        {
            Destroy(boxAnimationContainer.transform.GetChild(0).gameObject);
        }
        RefreshCells();
        ResetBoxTrans();

        dayIndex = GameManager.Instance.User.dailybonus.dayIndex;
        dayIndexInCycle = GameManager.Instance.User.dailybonus.dayIndexInCycle;
        Tracker.Instance.TrackDailybonus(DailyBonusTrackAction.ShowBox, dayIndex, dayIndexInCycle, string.Empty);
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        Tracker.Instance.TrackDailybonus(DailyBonusTrackAction.HideBox, dayIndex, dayIndexInCycle, string.Empty);
    }

    protected override void OnHideEffectDone()
    {
        base.OnHideEffectDone();
        _boxAnimation = null;
    }

    private void ResetBoxTrans()
    {
        GameObject skeleton = AssetUtility.InstantiatePrefab("UIRewardAnimation/DailyBonusBox", true, true, true);
        RectTransform tf = skeleton.GetComponent<RectTransform>();

        tf.SetParent(boxAnimationContainer);

        // After SetParent, the local position, rotation and scale are reset so the box sits
        // centered at unit scale, whatever the prefab's stored transform.
        tf.anchoredPosition3D = Vector3.zero;
        tf.anchoredPosition = Vector2.zero;

        tf.localRotation = Quaternion.identity;
        tf.localScale = Vector3.one;

        _boxAnimation = skeleton.GetComponentInChildren<SkeletonGraphic>();
        // The fifth day of the cycle uses SKIN_2 and every other day uses SKIN_1: dayIndexInCycle
        // 5 gives SKIN_2, and 3 gives SKIN_1.
        _boxAnimation.Skeleton.SetSkin((GameManager.Instance.User.dailybonus.dayIndexInCycle == 5) ? SKIN_2 : SKIN_1);
    }

    public void ClosePanel()
    {
        PopupPanelManager.Current.HideDailyBonus(this, PopupPanelCloseType.Close);
    }

    public void Claim()
    {
        // The award is chosen by the overall dayIndex, not the in-cycle index. It is read before
        // dailybonus.Claim(null) is called.
        HopDailyBonusConfigItem dayItem = HopDailyBonusConfig.Current.GetAwardAtDay(GameManager.Instance.User.dailybonus.dayIndex);
        List<SystemAwardItem> items = dayItem.awailableItems;

        Tracker.Instance.TrackDailybonus(DailyBonusTrackAction.ClaimReward, dayIndex, dayIndexInCycle, dayItem.GetRewardString());

        GameManager.Instance.User.dailybonus.Claim(null);

        // Each stays null unless an item of its type is present. If several items share a type,
        // only the last one's delay info is kept, though every item is still granted. Energy and
        // UnlimitEnergy both write energyInfo.
        PropertyViewDelayInfo<int> goldInfo = null;
        PropertyViewDelayInfo<EnergyStruct> energyInfo = null;
        PropertyViewDelayInfo<int> starInfo = null;

        for (int i = 0; i < items.Count; i++)
        {
            SystemAwardItem item = items[i];
            GameManager.Instance.User.GetAward(item, TrackGotSource.DailyBonus);

            if (item.type == SysteItemType.Diamond)
            {
                // A float.MaxValue delay keeps the counter from applying the amount on its own
                // timer. Diamonds go through the gold counter, and these info objects are handed
                // to OpenGiftView below.
                goldInfo = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, item.num, false, false);
            }
            else if (item.type == SysteItemType.Energy)
            {
                energyInfo = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(item.num, 0), false, false);
            }
            else if (item.type == SysteItemType.UnlimitEnergy)
            {
                // Unlimited energy fills the second EnergyStruct field, while regular energy fills
                // the first.
                energyInfo = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(0, item.num), false, false);
            }
            else if (item.type == SysteItemType.Star)
            {
                starInfo = UserInfo.Current.starPropertyView.AddDelayInfo(float.MaxValue, item.num, false, false);          
            }

        }

        // Without a MapManager, the day's cutscene id is simply not set.
        if (MapManager.Current != null)
        {
            MapManager.Current.NextCutsceneId = dayItem.CutsceneId;
        }

        // Needs _boxAnimation from ResetBoxTrans during show. Its parent, the animation container,
        // is passed to the gift view.
        PopupPanelManager.Current.ShowOpenGiftView(new OpenGiftView.Data(items, _boxAnimation.transform.parent, goldInfo, energyInfo, starInfo));

        PopupPanelManager.Current.HideDailyBonus(this, PopupPanelCloseType.OK);
    }

    public void RefreshCells()
    {
        // dayIndexInCycle is 1-based. With 3, cells 0 and 1 are Opened, cell 2 is
        // CurrentDaySelected, and cells 3 and 4 are Closed. With 0, every cell is Closed.
        for (int i = 0; i < 5; i++)
        {
            if (i < GameManager.Instance.User.dailybonus.dayIndexInCycle - 1)
            {
                _cells[i].SetState(HopUIDailyBonusCell.State.Opened);
            }
            else if (i == GameManager.Instance.User.dailybonus.dayIndexInCycle - 1)
            {
                _cells[i].SetState(HopUIDailyBonusCell.State.CurrentDaySelected);
            }
            else
            {
                _cells[i].SetState(HopUIDailyBonusCell.State.Closed);
            }
        }
    }

    /// <summary>
    /// Escape closes the panel and reports it as handled, unless the base class refuses first.
    /// </summary>
    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }

        ClosePanel();
        return true;
    }
}
