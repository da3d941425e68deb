/*
 * Runs the daily-win activity. Each level win, up to a configured number per day, adds paper to
 * the user model. Once the timer has run out on the main map, the saved paper is turned into tier
 * rewards from DailyWinActivityConfig, one time only. The map-scene checks show the main UI on
 * first entry and after paper is earned, and show the final reward popup; each returns true when
 * it has shown something. Paper, the day's win count, refresh times and the shown and claimed
 * flags all live in _userModel, and GetIsCanClose reads these to let the activity close.
 */
using QuabeRex;
using System;
using System.Collections.Generic;
using UnityEngine;

public class DailyWinActivityController : ActivityController
{
    /// <summary>
    /// Single model instance returned by GetUserModel; every counter and flag used below is read
    /// from and written to it.
    /// </summary>
    private DailyWinActivityUserModel _userModel = new DailyWinActivityUserModel();

    public const String MAIN_UI_PREFAB = "Assets/Art/AbResources/Activity/DailyWin/DailyWinMainUI.prefab";
    public const string ICON_PREFAB = "Assets/Art/AbResources/Activity/DailyWin/DailyWinEntry.prefab";
    public const string SOUND_GETREWARD = "Assets/Art/AbResources/Activity/DailyWin/Sounds/tiezhi-0522.wav";
    public const string LEVEL_START_PAPER = "Assets/Art/AbResources/Activity/DailyWin/DailyWin_Paster.prefab";
    public const string UIGRAY_MATER_PATH = "Assets/Art/AbResources/Activity/DailyWin/UIGray.mat";

    /// <summary>
    /// 外部作弊器用的
    /// </summary>
    /// <param name="paperValue"></param>
    public void SetPaperCountCheat(int paperValue)
    {
        if (_userModel != null)
        {
            // A negative cheat value is stored as 0, so the reward maths never sees negative
            // paper.
            _userModel.paperCount = Mathf.Max(0, paperValue);
        }
    }

    /// <summary>
    /// 外部作弊器用的
    /// </summary>
    public void ClearAlreadyPassLevelNum()
    {
        if (_userModel != null)
        {
            // Resetting the day's win count lets OnLevelWined grant paper again before the day
            // changes.
            _userModel.alreadyPassLevelNum = 0;
        }
    }

    protected override string[] GetDownloadResNames()
    {
        return new string[] { "dailywinactivity.ab" };
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.DailyWinEvent;
    }


    public override string GetActivityName()
    {
        return "每日获胜活动";
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    public override Type GetEntryType
    {
        get
        {
            return typeof(DailyWinActivityEntry);
        }
    }

    /// <summary>
    /// LevelActivityEntriesManager.InitEntry reads this path to instantiate the activity's entry
    /// icon.
    /// </summary>
    public override string GetEntryPrefabPath
    {
        get
        {
            return ICON_PREFAB;
        }
    }

    public override bool CheckActUIBlockMapSceneAutoShow(MapType mapType)
    {
        // Outside the active main map, or when the status is not Normal, nothing is shown and the
        // method returns false.
        if (QuabeRex.Singleton<GameManager>.Instance.IsActiveMainMapScene() &&
            GetStatus() == ActivityStatus.Normal)
        {
            if (_userModel != null && _userModel.timeLeft <= 0)//活动结束,发奖
            {
                // hasGetFinalRewards makes the final payout happen once; every exit below sets it,
                // including the one where the paper reaches no tier.
                if (!_userModel.hasGetFinalRewards)
                {
                    //判断是否可以领取奖励
                    if (!GetIsCanGetAwardsByLastPaperCount())
                    {
                        // With too little paper for any tier, the rewards are marked settled
                        // without a popup, which also lets GetIsCanClose return true.
                        _userModel.hasGetFinalRewards = true;
                        return false;
                    }

                    //获得最高奖励的奖励档次
                    int gradeIndex = 1;

                    int extraRewardTimes = 0;
                    //当前拥有的纸片总数
                    int sumPaperCount = _userModel.paperCount;
                    //记录要发送的奖励
                    List<SystemAwardItem> sendRewards = new List<SystemAwardItem>();

                    //没有达到最大宝箱要求，使用第一档的奖励就行了，不去判断各个奖励档次
                    if (sumPaperCount < DailyWinActivityConfig.Instance.rewardsItems[1].needCount)
                    {
                        int gradeOneMultipleTimes = sumPaperCount / DailyWinActivityConfig.Instance.rewardsItems[0].needCount;
                        int tempSubCount = gradeOneMultipleTimes * DailyWinActivityConfig.Instance.rewardsItems[0].needCount;
                        int tempLeftCount = sumPaperCount - tempSubCount;

                        foreach (var rewardchild in DailyWinActivityConfig.Instance.rewardsItems[0].rewards)
                        {
                            // Each reward is built as a new item, so multiplying num leaves the
                            // configured tier reward unchanged.
                            SystemAwardItem tempGradeOneReward = new SystemAwardItem(rewardchild.type, rewardchild.subType, rewardchild.num);
                            tempGradeOneReward.num *= gradeOneMultipleTimes;
                            //临时添加奖励
                            sendRewards.Add(tempGradeOneReward);
                        }

                        foreach (var child in sendRewards)
                        {
                            child.trackSource = TrackGotSource.DailyWin;
                        }

                        var viewData = new CollectAwardsView.CollectAwardsViewData(sendRewards,
                            RewardBoxSourceType.DailyWinActivity, null, "DailyWin_Reward_Text2", true, "DailyWin_Reward_Text4");
                        PopupPanelManager.Current.ShowCollectAwardsView(viewData);
                        string gradeInfo = string.Format("{0}.0.0.0", gradeOneMultipleTimes.ToString());
                        Tracker.Instance.TrackDailyWinRewards("1", gradeInfo, tempSubCount.ToString(),
                        tempLeftCount.ToString(), _userModel.timeLeft.ToString(), GetConfig().Id.ToString());

                        //奖励显示完毕之后，清空纸片数量，避免再次显示
                        _userModel.paperCount = 0;
                        // Paper is cleared and the flag is set after the popup, so a later map
                        // check cannot pay out again.
                        _userModel.hasGetFinalRewards = true;
                        return true;
                    }
                    else
                    {
                        // extraRewardCount totals the paper spent on rewards, and tempLeftCount
                        // tracks what remains.
                        int extraRewardCount = 0;
                        int tempLeftCount = sumPaperCount;
                        //找出最高档的下标
                        for (int i = DailyWinActivityConfig.Instance.rewardsItems.Count - 1; i >= 0; i--)
                        {
                            // The scan runs from the last tier down and pays the first tier whose
                            // needCount fits, once. That tier's configured items are added as they
                            // are, without scaling, and the scan stops. With needCounts 5, 10 and
                            // 20 and 27 paper, index 2 matches: gradeIndex is 3, 20 paper are used
                            // and 7 are left.
                            if (sumPaperCount >= DailyWinActivityConfig.Instance.rewardsItems[i].needCount)
                            {
                                gradeIndex = i + 1;
                                extraRewardCount = DailyWinActivityConfig.Instance.rewardsItems[i].needCount;

                                //记下下标发送的奖励
                                foreach (var rewardchild in DailyWinActivityConfig.Instance.rewardsItems[i].rewards)
                                {
                                    sendRewards.Add(rewardchild);
                                }

                                tempLeftCount -= DailyWinActivityConfig.Instance.rewardsItems[i].needCount;
                                break;
                            }
                        }

                        //剩余的纸片达到活动档次1的要求了
                        if (tempLeftCount >= DailyWinActivityConfig.Instance.rewardsItems[0].needCount)
                        {
                            // Leftover paper then buys whole multiples of tier one. With 7 left
                            // and a needCount of 5, one multiple is added, extraRewardCount
                            // becomes 25 and 2 paper remain.
                            extraRewardTimes = tempLeftCount / DailyWinActivityConfig.Instance.rewardsItems[0].needCount;
                            foreach (var rewardchild in DailyWinActivityConfig.Instance.rewardsItems[0].rewards)
                            {
                                SystemAwardItem tempExtraReward = new SystemAwardItem(rewardchild.type, rewardchild.subType, rewardchild.num);
                                tempExtraReward.num *= extraRewardTimes;
                                //加上额外的奖励
                                sendRewards.Add(tempExtraReward);
                            }

                            extraRewardCount += (extraRewardTimes * DailyWinActivityConfig.Instance.rewardsItems[0].needCount);
                            tempLeftCount -= (extraRewardTimes * DailyWinActivityConfig.Instance.rewardsItems[0].needCount);
                        }

                        foreach (var child in sendRewards)
                        {
                            child.trackSource = TrackGotSource.DailyWin;
                        }

                        var viewData = new CollectAwardsView.CollectAwardsViewData(sendRewards,
                            RewardBoxSourceType.DailyWinActivity, null, "DailyWin_Reward_Text2", true, "DailyWin_Reward_Text4");
                        PopupPanelManager.Current.ShowCollectAwardsView(viewData);
                        string gradeStr = "";
                        if (gradeIndex == 2)
                        {
                            gradeStr = string.Format("{0}.1.0.0", extraRewardTimes.ToString());
                        }
                        else if (gradeIndex == 3)
                        {
                            gradeStr = string.Format("{0}.0.1.0", extraRewardTimes.ToString());
                        }
                        else
                        {
                            gradeStr = string.Format("{0}.0.0.1", extraRewardTimes.ToString());
                        }
                        Tracker.Instance.TrackDailyWinRewards("1", gradeStr, extraRewardCount.ToString(),
                        tempLeftCount.ToString(), _userModel.timeLeft.ToString(), GetConfig().Id.ToString());

                        //奖励显示完毕之后，清空纸片数量，避免再次显示
                        _userModel.paperCount = 0;
                        _userModel.hasGetFinalRewards = true;
                        return true;
                    }
                }
            }
            //活动未结束, 启动时的自动弹出判断
            else if (_userModel.timeLeft > 0 && GetPeriod() == ActivityPeriod.Started)
            {
                // OnLevelWined sets isCanAutoShowUI whenever paper is earned, and it is cleared
                // here, so the main UI opens once after each earning.
                if (_userModel != null && _userModel.isCanAutoShowUI)
                {
                    if (PopupPanelManager.Current != null)
                    {
                        PopupPanelManager.Current.ShowDailyWinActivityMainUI(2);
                        _userModel.isCanAutoShowUI = false;
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// The opening runs while either cutscene flag is false. Both flags are set before the popup
    /// manager is checked, so the opening happens once even if no manager exists. It then calls
    /// CheckUnlockCharacters and RefreshResidentElements and shows the main UI with argument 1.
    /// </summary>
    public override bool CheckActBeginBlockMapSceneAutoShow(MapType maptype)
    {
        if (QuabeRex.Singleton<GameManager>.Instance.IsActiveMainMapScene())
        {
            if (!GetUserModel().isOpenCutsceneTriggered || !GetUserModel().isOpenCutsceneFinished)
            {
                GetUserModel().isOpenCutsceneTriggered = true;
                GetUserModel().isOpenCutsceneFinished = true;
                CheckUnlockCharacters();
                RefreshResidentElements();
                if (PopupPanelManager.Current != null)
                {
                    PopupPanelManager.Current.ShowDailyWinActivityMainUI(1);
                    return true;
                }
            }
        }
        return false;
    }

    // 活动关卡部分
    public override bool IsNeedShowLevelAwardsUI(LevelStatus levelStatus)
    {
        return false;
    }

    /// <summary>
    /// 过关时
    /// </summary>
    /// <param name="levelStatus"></param>
    protected override void OnLevelWined(LevelStatus levelStatus)
    {
        // Paper is granted only when IsCanGetAwardsInLevel allows it and the per-day cap
        // maxLevelCount is at least 1.
        if (IsCanGetAwardsInLevel(levelStatus))
        {
            int maxCount = DailyWinActivityConfig.Instance.staticItem.maxLevelCount;
            if (maxCount < 1)
                return;

            int awardPaperCount = DailyWinActivityConfig.Instance.staticItem.levelWinGet;
            //取上次刷新时间和当前时间较大的一个
            long nowTimestamp = (long)Mathf.Max(_userModel.lastRefreshTime, QuabeRex.Utils.TimeUtil.GetUTCTimestamp());
            // A new day since the last paper grant resets the win count to 1, which counts this
            // win. For example, with maxLevelCount 3 and levelWinGet 2: the first to third wins of
            // a day each add 2 paper, a fourth adds nothing, and the first win of the next day
            // adds 2 again.
            if (TimeManager.IsCrossDay(nowTimestamp, _userModel.lastRefreshPaperTime))
            {
                _userModel.alreadyPassLevelNum = 1;
                _userModel.paperCount += awardPaperCount;
                _userModel.lastRefreshPaperTime = nowTimestamp;
                // Setting isCanAutoShowUI makes the next main-map CheckActUIBlockMapSceneAutoShow
                // open the main UI with argument 2.
                _userModel.isCanAutoShowUI = true;
                Tracker.Instance.TrackDailyWinGetPaper(_userModel.alreadyPassLevelNum.ToString(),
                awardPaperCount.ToString(),
                _userModel.paperCount.ToString(), GetConfig().Id.ToString());
            }
            else
            {
                //没过跨天
                if (_userModel.alreadyPassLevelNum < maxCount)
                {
                    _userModel.alreadyPassLevelNum++;
                    _userModel.paperCount += awardPaperCount;
                    _userModel.lastRefreshPaperTime = nowTimestamp;
                    _userModel.isCanAutoShowUI = true;
                    Tracker.Instance.TrackDailyWinGetPaper(_userModel.alreadyPassLevelNum.ToString(),
                    awardPaperCount.ToString(),
                    _userModel.paperCount.ToString(), GetConfig().Id.ToString());
                }
            }
        }
    }

    protected override bool GetIsCanClose()
    {
        // Both conditions are needed: an expired activity stays open until the final reward check
        // has set hasGetFinalRewards.
        return _userModel.timeLeft <= 0 && _userModel.hasGetFinalRewards;
    }

    /// <summary>
    /// 根据剩余的纸片数判断是否能达到任何一档奖励
    /// </summary>
    /// <returns></returns>
    private bool GetIsCanGetAwardsByLastPaperCount()
    {
        if (_userModel == null)
            return false;

        // Returns true as soon as any tier's needCount is met, whatever the list order; an empty
        // tier list gives false.
        foreach (var child in DailyWinActivityConfig.Instance.rewardsItems)
        {
            if (_userModel.paperCount >= child.needCount)
            {
                return true;
            }
        }
        return false;
    }
}
