/*
 * Main popup of the truck event: time left, a Spine progress bar, the next milestone's gift box,
 * and play and close actions. Progress animates in two phases: at show start the bar snaps to the
 * strike shown last time, and when the show effect ends it replays that strike, drops the new
 * scoop and, at the mid milestone, plays shortToLong. foodCountLastMainUIShown records what was
 * shown, so each gain animates once. The panel closes itself when time runs out or the activity
 * close event arrives.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;
using UnityEngine.UI;
using QuabeRex;

public class FoodTruckActivityMainUI : PopupPanel
{
    public Text timeLabel;
    public SkeletonGraphic characterSpine;
    public SkeletonGraphic progressBarSpine;
    public GameObject[] giftBoxImages;
    public Text giftBoxLevel;
    public SystemRewardHorizontalBubble awardsBubble;

    private List<SystemAwardItem> _nextAwards;

    private FoodTruckActivityController _controller;
    private FoodTruckActivityUserModel _userModel;

    /// <summary>
    /// Milestone counts, matched index by index to giftBoxImages.
    /// </summary>
    private int[] _foodCounts = {2, 5, 9, 15, 18, 23, 30};
    private int _period;

    private bool _isAutoShow;

    /// <summary>
    /// Starts at -1 so the first Update always writes the label.
    /// </summary>
    private double _lastTimeLeft = -1d;

    protected override void Awake()
    {
        base.Awake();
        _userModel = ActivityManager.Instance.GetUserModel<FoodTruckActivityUserModel>(ActivityType.DailyEvent_FoodTruck_B);
        if (_userModel != null) {
            _period = _userModel.period == (int)IcecreamPeriod.Before ? (int)TrackFoodTruckPanelOpenType.Close : (int)TrackFoodTruckPanelOpenType.Other;
        }
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // Without a user model there is nothing to show, so the panel closes at once.
        if (_userModel == null)
        {
            ClosePanel();
            return;
        }
        // Paired with the unregister in OnHideEffectStart.
        EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
        int curFoodCount = _userModel.foodCount;
        characterSpine.AnimationState.SetAnimation(0, "moren_2", false);
        characterSpine.AnimationState.AddAnimation(0, "moren_1", true, 0);
        UpdateProgressBarOnShowEffectStart();
        UpdateGiftBox();
        awardsBubble.Hide();
        Tracker.Instance.TrackIceTruckPanel(_controller == null ? 0 : _controller.GetConfig().Id, TrackFoodTruckPanelActionType.Show, (bool)_popupPanelAnimInfo.data ? TrackFoodTruckPanelOpenType.Close : TrackFoodTruckPanelOpenType.Other, _period);
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
        if (_userModel == null)
        {
            return;
        }
        UpdateProgressBarOnShowEffectDone();
        // Moves Mid to End once the mid milestone is reached, then records the count so reopening
        // won't replay the animation.
        if (_userModel.period == (int)IcecreamPeriod.Mid && _userModel.foodCount >= FoodTruckActivityController.MID_FOOD_COUNT)
        {
            _userModel.period = (int)IcecreamPeriod.End;
        }
        _userModel.foodCountLastMainUIShown = _userModel.foodCount;
    }

    void Update()
    {
        // Closes once time is up; the label is reformatted only when timeLeft changes.
        if (_userModel == null || _userModel.timeLeft <= 0)
        {
            ClosePanel();
            return;
        }
        if (_lastTimeLeft != _userModel.timeLeft)
        {
            timeLabel.text = UserInfo.FormatUnlimitedTime((int)_userModel.timeLeft);
            _lastTimeLeft = _userModel.timeLeft;
            if (_userModel.timeLeft <= 0)
            {
                ClosePanel();
            }
        }
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        awardsBubble.Hide();
        EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
    }

    /// <summary>
    /// Hides only for this activity, and only while visible and not already hiding.
    /// </summary>
    private void OnActivityClosed(ActivityType type)
    {
        if (type == ActivityType.DailyEvent_FoodTruck_B && gameObject.activeInHierarchy && !IsHiding())
        {
            PopupPanelManager.Current.HideFoodTruckActivityMainUI(this);
        }        
    }

    public void ClosePanel()
    {
        // Prevents a second tracked hide while one is running.
        if (IsHiding())
        {
            return;
        }
        Tracker.Instance.TrackIceTruckPanel(_controller == null ? 0 : _controller.GetConfig().Id, TrackFoodTruckPanelActionType.Hide, _isAutoShow ? TrackFoodTruckPanelOpenType.Close : TrackFoodTruckPanelOpenType.Other,
            _period);
        PopupPanelManager.Current.HideFoodTruckActivityMainUI(this);
    }

    /// <summary>
    /// Tracks the play, hides this panel and opens the start box for the level MapUINormal reports.
    /// </summary>
    public void PlayLevel()
    {
        Tracker.Instance.TrackIceTruckPanel(ActivityManager.Instance.GetController(ActivityType.DailyEvent_FoodTruck_B, false).GetConfig().Id, TrackFoodTruckPanelActionType.Play, (bool)_popupPanelAnimInfo.data ? TrackFoodTruckPanelOpenType.Close : TrackFoodTruckPanelOpenType.Other,
            _period);
        PopupPanelManager.Current.HideFoodTruckActivityMainUI(this);
        TutorManager.Instance.TutoDone();
        SoundManager.Instance.MapLevelButtonOn();
        PopupPanelManager.Current.ShowStartBox(MapUINormal.GetPlayLevelID(), PopupPanelWayType.Normal, ShowStartBoxReason.fromFoodTruckActivity);
    }

    /// <summary>
    /// After a gain the bar starts one strike back, e.g. last shown 4 and now 5 gives strike_4;
    /// index 15 uses the _long variant. With mixing off, advancing by duration times 30 seconds
    /// leaves it on the final frame.
    /// </summary>
    private void UpdateProgressBarOnShowEffectStart()
    {
        int endStrikeIndex = _userModel.foodCount;
        if (_userModel.foodCountLastMainUIShown != _userModel.foodCount)
        {
            endStrikeIndex = _userModel.foodCount - 1;
        }
        progressBarSpine.AnimationState.Data.DefaultMix = 0;
        if (endStrikeIndex == 15)
        {
            progressBarSpine.AnimationState.SetAnimation(0, "strike_" + endStrikeIndex + "_long", false);
        }
        else
        {
            progressBarSpine.AnimationState.SetAnimation(0, "strike_" + endStrikeIndex, false);
        }
        progressBarSpine.AnimationState.Update((int)(progressBarSpine.AnimationState.GetCurrent(0).animation.Duration * 30));
    }

    /// <summary>
    /// Replays that strike from its start; since it compares with the last shown count, a gain of
    /// several food animates only the final step.
    /// </summary>
    private void UpdateProgressBarOnShowEffectDone()
    {
        if (_userModel.foodCountLastMainUIShown != _userModel.foodCount)
        {
            int beginStrikeIndex = _userModel.foodCount - 1;
            progressBarSpine.AnimationState.Data.DefaultMix = 0;
            if (beginStrikeIndex == 15)
            {
                progressBarSpine.AnimationState.SetAnimation(0, "strike_" + beginStrikeIndex + "_long", false);
            }
            else
            {
                progressBarSpine.AnimationState.SetAnimation(0, "strike_" + beginStrikeIndex, false);
            }
            progressBarSpine.AnimationState.Update(0);
            progressBarSpine.AnimationState.Complete += OnProgressBarStrikeComplete;
        }
    }

    /// <summary>
    /// Handlers remove themselves first because Complete fires for every finished entry; the drop
    /// then runs from previous to current count, e.g. 4_5.
    /// </summary>
    private void OnProgressBarStrikeComplete(TrackEntry trackEntry)
    {
        progressBarSpine.AnimationState.Complete -= OnProgressBarStrikeComplete;
        if (_userModel == null)
        {
            return;
        }
        progressBarSpine.AnimationState.Data.DefaultMix = 0;
        progressBarSpine.AnimationState.SetAnimation(0, (_userModel.foodCount - 1) + "_" + _userModel.foodCount, false);

        progressBarSpine.AnimationState.Complete += OnProgressBarDropComplete;
    }

    /// <summary>
    /// At exactly MID_FOOD_COUNT the bar then grows from short to long.
    /// </summary>
    private void OnProgressBarDropComplete(TrackEntry trackEntry)
    {
        progressBarSpine.AnimationState.Complete -= OnProgressBarDropComplete;

        if (_userModel != null && _userModel.foodCount == FoodTruckActivityController.MID_FOOD_COUNT)
        {
            progressBarSpine.AnimationState.SetAnimation(0, "shortToLong", false);
        }
    }
        
    /// <summary>
    /// Shows the first milestone above the count: at 9 food it picks 15, shows LV.15 and only image
    /// 3. At 30 nothing matches, so every image hides and _nextAwards stays null.
    /// </summary>
    private void UpdateGiftBox()
    {
        _nextAwards = null;
        int length = _foodCounts.Length;
        bool found = false;
        for (int i = 0; i < length; i++)
        {
            if (!found && _userModel != null && _userModel.foodCount < _foodCounts[i])
            {
                _nextAwards = _userModel.GetAwardsConfig(_foodCounts[i]);
                awardsBubble.Init(_nextAwards);
                giftBoxLevel.text = "LV." + _foodCounts[i];
                giftBoxImages[i].SetActive(true);
                found = true;
            }
            else
            {
                giftBoxImages[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Without next awards a click only hides the bubble.
    /// </summary>
    public void OnGiftBoxClicked()
    {
        if (!awardsBubble.gameObject.activeSelf && _nextAwards != null)
        {
            awardsBubble.Show();
        }
        else
        {
            awardsBubble.Hide();
        }
    }

    /// <summary>
    /// Escape closes through ClosePanel so the hide is tracked.
    /// </summary>
    public override bool CanEscape()
    {
        if (!base.CanEscape())
            return false;

        ClosePanel();

        return true;
    }
}
