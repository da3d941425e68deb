/*
 * Runs the piggy-bank activity. Coins earned in eligible levels are added to the user model,
 * capped at the second target, and reaching each target sets a flag that GetPigState turns into 0,
 * 1 or 2. AwardItems and GetHistoryLastMoney give the gold amount to display. It comes from the
 * live model or, with no controller, from the saved data of the newest past activity. The
 * controller also decides when the main UI opens by itself on the map and which level types count.
 */
using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Utils;

public class SaveMoneyActivityController : PromotionActivityControllerBase
{
    public const string ICON_PREFAB                 = "Assets/Art/AbResources/Activity/PiggyBank/PiggyBankEntry.prefab";

    public const string MAINUI_PREFAB               = "Assets/Art/AbResources/Activity/PiggyBank/PiggyBank_Buypoup.prefab";
    public const string INFO_PREFAB                 = "Assets/Art/AbResources/Activity/PiggyBank/PiggyBank_Explainpoup.prefab";
    public const string NOTIFYUI_PREFAB             = "Assets/Art/AbResources/Activity/PiggyBank/PiggyBank_Promptpoup.prefab";

    //点亮探照灯的时候以及总金额到达第一阶段的时候会播放
    public const string SOUND_LIGHT_OPEN            = "Assets/Art/AbResources/Activity/PiggyBank/Piggy_Bank_DrumAndSpotlight.wav";

    //主界面抖动后三淡入数字递增、打开小猪icon上金额跳动时会播放
    public const string SOUND_COUNTING_NUMBER       = "Assets/Art/AbResources/Activity/PiggyBank/Piggy_Bank_CountNumber.wav";

    //金币飞入小猪的时候播放
    public const string SOUND_COIN_DROP             = "Assets/Art/AbResources/Activity/PiggyBank/Piggy_Bank_CoinDrop.wav";

    //关卡飞行得分闪动
    private int _flyScore = 0;
    /// <summary>
    /// Set by AddGold to the coins just added, reset at the start of an eligible level, and 0 once
    /// the second target was already reached. The entry's click is ignored while it is not 0.
    /// </summary>
    public int FlyScore { get { return _flyScore; } set { _flyScore = value; } }

    private SaveMoneyActivityUserModel _userModel = new SaveMoneyActivityUserModel();

    /// <summary>
    /// Returns 0 when the activity is not started, its status is not Normal, there is no model, or
    /// the first target is not reached. Returns 2 once the second target is reached, and 1
    /// otherwise.
    /// </summary>
    public int GetPigState()
    {
        if ( GetPeriod()!=ActivityPeriod.Started || GetStatus() != ActivityStatus.Normal)
        {
            return 0;
        }

        if (_userModel == null)
            return 0;

        if (!_userModel.firstTargetArrive)
        {
            return 0;
        }
        
        if (_userModel.secondTargetArrive) {
            return 2;
        }
        
        return 1;

    }

    /// <summary>
    /// With a controller, the gold shown is max(current money, first target). For example, 1200
    /// saved with a first target of 2000 gives 2000. Without a controller, the cached history value
    /// is used. The result is one Diamond item with id 0.
    /// </summary>
    public static List<SystemAwardItem> AwardItems 
    {
        get 
        {
            var controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<SaveMoneyActivityController>(ActivityType.SaveMoney_B,false);

            int goldCount = 0;
            if (controller == null)
                goldCount = GetHistoryLastMoney();
            else
                goldCount = Mathf.Max(((SaveMoneyActivityUserModel)controller.GetUserModel()).curMoneyCount, SaveMoneyConfig.Instance.staticItem.firstTargetCount);
            
            // goldCount is 0 here only when both the saved money and the first target are 0.
            if (goldCount == 0)
                goldCount = 3000;

            var ret = new List<SystemAwardItem>();
            var goldItem = new SystemAwardItem(SysteItemType.Diamond, 0, goldCount);
            ret.Add(goldItem);
            
            return ret;
        }
    }

    /// <summary>
    /// -1 marks the value as not yet computed. After the first call it is cached for all later
    /// calls and never refreshed.
    /// </summary>
    static int _historyLastMoney = -1;
    static int GetHistoryLastMoney()
    {
        if (_historyLastMoney < 0)
        {
            _historyLastMoney = SaveMoneyConfig.Instance.staticItem.firstTargetCount;

            if (QuabeRex.Singleton<ActivityManager>.Instance.GetConfigDataModel() == null ||
                QuabeRex.Singleton<ActivityManager>.Instance.GetUserDataModel() == null)
            {
                return _historyLastMoney;
            }

            MTJSONObject configData = QuabeRex.Singleton<ActivityManager>.Instance.GetConfigDataModel().Data;
            MTJSONObject userData = QuabeRex.Singleton<ActivityManager>.Instance.GetUserDataModel().Data;

        
            if (configData != null && userData != null)
            {
                int curSaveMoneyID = 0;

                // Scans every SaveMoney_B config entry and keeps the one with the highest
                // activityID that also has user data. For example, with ids 5 and 9 both saved, 9
                // wins. Entries without user data do not raise curSaveMoneyID.
                for (int i = 0; i < configData.list.Count; ++i)
                {
                    MTJSONObject item = configData[i];
                    if (item.GetString("type",string.Empty) == ActivityType.SaveMoney_B.ToString())
                
                    {
                        int itemActivityID = item.GetInt("activityID",-1);
                        if (itemActivityID > curSaveMoneyID)
                        {
                            MTJSONObject userInfo = userData.Get(itemActivityID.ToString());
                            if (userInfo != null)
                            {
                                // The saved amount is floored at the first target, the same rule
                                // as in AwardItems.
                                _historyLastMoney = Mathf.Max(userInfo.GetInt("curMoneyCount", 0), SaveMoneyConfig.Instance.staticItem.firstTargetCount);
                                curSaveMoneyID = itemActivityID;
                            }
                        }
                    }
                }
            }
        }
        
        return _historyLastMoney;
    }
    protected override string[] GetDownloadResNames()
    {
        return new string[] { "newsavemoney.ab" };
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.SaveMoney_B;
    }

    public override System.Type GetEntryType
    {
        get { return typeof(SaveMoneyActivityEntry); }
    }

    public override string GetEntryPrefabPath
	{
        get { return ICON_PREFAB; }
	}

    public override string GetActivityName()
    {
        return "新版存钱罐活动";
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    /// <summary>
    /// Acts only on the active main map while the promotion can show and the open cutscene is not
    /// both triggered and finished. It returns true only when the main UI actually opened.
    /// </summary>
    public override bool CheckActBeginBlockMapSceneAutoShow(MapType maptype)
    {
        if (QuabeRex.Singleton<GameManager>.Instance.IsActiveMainMapScene() && PromotionSaveMoney.Instance.CanShow)
        {
            if (!GetUserModel().isOpenCutsceneTriggered || !GetUserModel().isOpenCutsceneFinished)
            {
                //在非游戏界面开启，并且触发自动播放 (open type 3: the forced open at the start, apart from the stages 0-2 that PromotionSaveMoney passes)
                bool autoShow = PopupPanelManager.Current.ShowSaveMoneyMainUI(PromotionSaveMoney.Instance.Gift,3,"AutoPop",true);
                
                if (autoShow)
                {
                    Tracker.Instance.TrackOpenPiggyBank2(GetConfig().Id.ToString());
                    // Both flags are set together, so this automatic open happens once per
                    // activity.
                    GetUserModel().isOpenCutsceneTriggered = true;
                    GetUserModel().isOpenCutsceneFinished = true;
                    // The cast throws if the promotion's model is another type. A null model skips
                    // the timestamps.
                    SaveMoneyActivityUserModel promotionUserModel = (SaveMoneyActivityUserModel)PromotionSaveMoney.Instance.userModel;
                    if (promotionUserModel != null)
                    {
                        // The last auto-show and refresh times are stamped with the current UTC
                        // time.
                        promotionUserModel.LastAutoShowMainUITime = QuabeRex.Utils.TimeUtil.GetUTCTimestamp(true);
                        promotionUserModel.LastRefreshTime = QuabeRex.Utils.TimeUtil.GetUTCTimestamp(true);
                    }

                    return true;
                }
            }
        }
        return false;
    }

    public override bool IsLevelTypeAvailable(LevelStatus levelStatus)
    {
        // Cheat mode also accepts "other" levels. A null status is never accepted.
        if (QuabeRex.Singleton<GameManager>.Instance.IsCheat)
        {
            return levelStatus != null && (levelStatus.IsMainOrBonusLevel() || levelStatus.IsOtherLevel());
        }
        else
        {
            return levelStatus != null && levelStatus.IsMainOrBonusLevel();
        }
    }


    public override bool IsCanGetAwardsInLevel(LevelStatus levelStatus)
    {
        //皮肤，后台开关
        if (!PromotionSaveMoney.Instance.CanShow)
            return false;
        // The base check runs only when the promotion can show.
        return base.IsCanGetAwardsInLevel(levelStatus);
    }

    protected override void OnLevelStarted(LevelStatus levelStatus)
    {	
        if (IsCanGetAwardsInLevel(levelStatus))
        {
            // Clears the previous level's fly score so it does not carry into this level.
            _flyScore = 0;
        }
    }

    public override void OnLevelCompleted(LevelStatus levelStatus)
    {
        if (IsCanGetAwardsInLevel(levelStatus))
        {
			AddGold(LevelController.Current.levelLog.piggySaveMoneyCoins);
        }
    }

    /// <summary>
    /// The new total is clamped to the second target. The secondTargetArrive flag is read before it
    /// is updated below, so the call that reaches the cap still reports the full addCount. For
    /// example, with a cap of 6000, 5800 saved and 500 added, the total stores 6000 but 500 is
    /// reported. Only later calls report 0.
    /// </summary>
    public void AddGold(int addCount)
    {
        _userModel.curMoneyCount = Mathf.Min( _userModel.curMoneyCount + addCount, SaveMoneyConfig.Instance.staticItem.secondTargetCount);
        int realAddCount = 0;
        if (_userModel.secondTargetArrive)
        {
            realAddCount = 0;
            _flyScore = 0;
        }
        else
        {
            realAddCount = addCount;
            _flyScore = addCount;
        }

        Tracker.Instance.TrackGotPiggyCoin2(realAddCount.ToString(), _userModel.curMoneyCount.ToString(), GetConfig().Id.ToString());
        
        // The target flags are only ever set to true here, never cleared.
        if (_userModel.curMoneyCount >= SaveMoneyConfig.Instance.staticItem.firstTargetCount)
        {
            _userModel.firstTargetArrive = true;
        }
        if (_userModel.curMoneyCount >= SaveMoneyConfig.Instance.staticItem.secondTargetCount)
        {
            _userModel.secondTargetArrive = true;
        }
    }
}
