/*
 * Runs the snowball daily event. It tracks the player's snow level, score and win streaks through
 * the level start and win hooks, decides which event popups block the map scene, and grants the
 * end-of-event awards by rank. Level start lowers playerSnowLevel by one and saves the level being
 * played in lastPlayerSnowLevel, so a loss or quit leaves the lower level. A win sets the level to
 * the played level plus one and adds that level's total score to both _flyScore and playerScore.
 * CheckActUIBlockMapSceneAutoShow passes _flyScore to the entry icon's animation, whose callback
 * sets it back to zero.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;
using QuabeRex;
using System;

public class SnowBallActivityController : ActivityController
{
  public const string ICON_PREFAB = "Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBallEntry.prefab";
  public const string PICTURE_UI = "Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBallPostcard.prefab";
  public const string OPEN_TUTO_UI = "Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBallNotice.prefab";
  public const string INFO_MAIN_UI = "Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBallExplain.prefab";
  public const string RANK_MAIN_UI = "Assets/Art/AbResources/Activity/DailyEventSnowBall/MapUISnowBallBox.prefab";
  public const string AWARD_ACTOR = "Assets/Art/AbResources/Activity/DailyEventSnowBall/ActorSpineAward.prefab";
  public const string MAN_THROW_SNOW_BALL = "Assets/Art/AbResources/Activity/DailyEventSnowBall/ManThrowSnowBall.prefab";
  public const string LEVEL_SNOW_BALL_EFF = "Assets/Art/AbResources/Activity/DailyEventSnowBall/LevelSnowBallBombEffect.prefab";
  public const string LEVEL_SNOW_BALL_EFF_TEXT = "Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBallText.prefab";
  public const string LEVEL_STARTBOX_UI = "Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBall_StartBox.prefab";
  public const string LEVEL_WIN_UI = "Assets/Art/AbResources/Activity/DailyEventSnowBall/LevelWinSnowBall.prefab";
  public const string LEVEL_QUIT = "Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBallGiveUp.prefab";
  public const string REWARDBOX_PREFAB = "Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBall_Baoxiang.prefab";

  public const string SOUND_SNOW_BALL = "Assets/Art/AbResources/Activity/DailyEventSnowBall/Snowball.wav";
  public const string SOUND_SNOW_COUNT_DOWN = "Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBallCountDown.prefab";
  public const string SOUND_SNOW_HINT = "Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBallHint.prefab";

  /// <summary>
  /// Score from the last won level that the entry icon has not yet shown. Zero means nothing is
  /// pending. OnLevelStarted resets it, OnLevelWined sets it, and the animation callback or a
  /// missing entry clears it.
  /// </summary>
  int _flyScore = 0;

  public int FlyScore
  {
    get { return _flyScore; }
  }

  SnowBallActivityUserModel _userModel = new SnowBallActivityUserModel();

  // 延迟奖励
  private PropertyViewDelayInfo<int> _currGoldDelayInfo;
  private PropertyViewDelayInfo<EnergyStruct> _currEnergyDelayInfo;

  /// <summary>
  /// Returns -1 outside the Started period or when there is no model. With isInLevel the result is
  /// lastPlayerSnowLevel, which holds the level being played because OnLevelStarted saves it there
  /// before lowering playerSnowLevel.
  /// </summary>
  public int GetSnowLevel(bool isInLevel)
  {
    if (GetPeriod() != ActivityPeriod.Started)
    {
      return -1;
    }
    if (_userModel == null)
    {
      return -1;
    }
    if (isInLevel)
    {
      return _userModel.lastPlayerSnowLevel;
    }
    return _userModel.playerSnowLevel;
  }

  public int GetSnowCount(bool isInLevel)
  {
    int level = GetSnowLevel(isInLevel);
    // The -1 sentinel becomes a count of 0, so the config is never queried with -1.
    if (level == -1)
    {
      return 0;
    }
    return SnowBallActivityConfig.Instance.GetSnowCount(level);
  }

  public int GetPerSnowScore()
  {
    return SnowBallActivityConfig.Instance.GetPerSnowScore();
  }

  public int GetOperateCount()
  {
    return SnowBallActivityConfig.Instance.GetOperateCount();
  }

  public int GetTotalScore(bool isInLevel)
  {
    int level = GetSnowLevel(isInLevel);
    // As in GetSnowCount, an inactive event gives a total of 0 rather than a config lookup.
    if (level == -1)
    {
      return 0;
    }
    return SnowBallActivityConfig.Instance.GetSnowTotalScore(level);
  }

  public void SendAwardsAndOpenGiftView()
  {
    // The award list is chosen by the final rank held in the user model.
    List<SystemAwardItem> items = SnowBallActivityConfig.Instance.GetLastAwardByRank(_userModel.curRank);
    foreach (SystemAwardItem systemAwardItem in items)
    {
      systemAwardItem.trackSource = TrackGotSource.SnowBallActivity;
    }
    // Ranks above 15 only get the collect view built from the items. Ranks 1 to 15 are granted
    // here and shown in the rank-skinned chest.
    if (_userModel.curRank > 15)
    {
      CollectAwardsView.CollectAwardsViewData data = new CollectAwardsView.CollectAwardsViewData(items,
      RewardBoxSourceType.SnowBallActivity, null,
      "Snowball_Reward_Content", true, "Snowball_Reward_Title");
      PopupPanelManager.Current.ShowCollectAwardsView(data);
    }
    else
    {
      // This must run before ShowOpenGiftView, because it fills the delay-info fields that the
      // gift view receives.
      SendAwards(items);

      ShowOpenGiftView(items);
    }
    string rankStr;
    // Maps the rank to a tracking bucket: 1, 2 and 3 stay as they are, 4 to 15 become "4", and
    // anything else, including 0, becomes "5". For example, rank 9 tracks as "4".
    if (_userModel.curRank == 1)
    {
      rankStr = "1";
    }
    else if (_userModel.curRank == 2)
    {
      rankStr = "2";
    }
    else if (_userModel.curRank == 3)
    {
      rankStr = "3";
    }
    else if (_userModel.curRank >= 4 && _userModel.curRank <= 15)
    {
      rankStr = "4";
    }
    else
    {
      rankStr = "5";
    }
    // Once set, CheckActUIBlockMapSceneAutoShow stops reopening the end screen, and GetIsCanClose
    // can return true.
    _userModel.hasGotOverAwards = true;
    Tracker.Instance.TrackGetRankAward(_userModel.playerCategory, rankStr,
      _userModel.curRank.ToString(), GetConfig().Id.ToString());
  }

  public override bool ContainsMapEntry()
  {
    return true;
  }

  protected override string[] GetDownloadResNames()
  {
    return new string[]{"snowballactivity.ab", FB_HEAD_PORTRAIT_AB_NAME};
  }

  public override ActivityType GetActivityType()
  {
    return ActivityType.SnowballEvent;
  }

  public override string GetActivityName()
  {
    return "雪球大战活动";
  }

  public override ActivityUserModel GetUserModel()
  {
    return _userModel;
  }

  public override ActivityEntry GetEntry()
  {
    return SnowBallActivityEntry.Instance;
  }

  public override Type GetEntryType
  {
    get { return typeof(SnowBallActivityEntry); }
  }

  public override string GetEntryPrefabPath
  {
    get { return ICON_PREFAB; }
  }

  protected override bool GetIsMapItemsReady()
  {
    return true;
  }

  protected override string GetStartCutscenePath(MapType mapType)
  {
    // The start cutscene is offered only on normal maps. Other maps get null, so no cutscene is
    // found for them.
    if (AreaConfig.IsNormalMap(mapType))
    {
      return SnowBallActivityConfig.Instance.staticItem.beginCutScenePath;
    }
    return null;
  }

  protected override void OnInited()
  {
    // Drops any delay entries left over from an earlier award grant.
    ClearDelayInfos();
  }

  protected override void OnReadyToShowMapScene(MapType mapType)
  {
    // Removes the delay entries, which were registered with a float.MaxValue delay, whenever the
    // map scene is about to show again.
    ClearDelayInfos();
    // 未关闭的活动，有机器人列表，但还没得到机器人图标信息和机器人名称信息，总拉一次，太浪费流量了
    if (!_userModel.isClosed && !_userModel.hasGotNPCHeadIconsAndNames
      && _userModel.npcs.Count > 0)
    {
      // 随机从当前机器人库中数出55%-85%的机器人数
      int count = (int)(_userModel.npcs.Count * UnityEngine.Random.Range(0.55f, 0.85f));
      // 从服务器拉取机器人的头像链接和名字
      GameServerHelper.Instance.GetEventCRobotsInfo(count);
    }
    // Grade and rank refresh only happen while the event is running normally and has NPCs to rank
    // against.
    if (GetPeriod() == ActivityPeriod.Started && GetStatus() == ActivityStatus.Normal
      && _userModel.npcs.Count > 0)
    {
      _userModel.CheckScoreGrade();
      _userModel.RefreshRankList(false, false);
    }
  }

  protected override void OnStarted()
  {
    // Both levels start equal, so GetSnowLevel gives the same value with or without isInLevel
    // until the first level is played.
    _userModel.playerSnowLevel = SnowBallActivityConfig.Instance.staticItem.beginLv;
    _userModel.lastPlayerSnowLevel = _userModel.playerSnowLevel;
    // 检查是否完成活动前置任务
    if (GameManager.Instance.User.GetTaskInfo("T_BedroomUnpackShoes").Status == TaskStatus.Finish &&
      GameManager.Instance.User.GetTaskInfo("T_BedroomGiveRexOldPhoto").Status == TaskStatus.Finish)
    {
      _userModel.isCompleteActTasks = true;
    }
    else
    {
      _userModel.isCompleteActTasks = false;
    }
    // 根据玩家通关数获得对应的玩家等级
    DailyPassLevelCountUserModel dailyPassCountData =
      GameManager.Instance.User.GetDataModel<DailyPassLevelCountUserModel>();
    // The category must be set before PreCreateNpc, which takes it as its argument. It is also
    // reported by every tracking call in this class.
    _userModel.playerCategory = SnowBallActivityConfig.Instance.GetPlayerCategory(dailyPassCountData.DailyPassLevelCount);
    _userModel.PreCreateNpc(_userModel.playerCategory); // 预创建机器人
    // 未关闭的活动，有机器人列表，但还没得到机器人图标信息和机器人名称信息，重新拉一次
    if (!_userModel.isClosed && !_userModel.hasGotNPCHeadIconsAndNames)
    {
      // 随机从当前机器人库中数出55%-85%的机器人数
      int count = (int)(_userModel.npcs.Count * UnityEngine.Random.Range(0.55f, 0.85f));
      // 从服务器拉取机器人的头像链接和名字
      GameServerHelper.Instance.GetEventCRobotsInfo(count);
    }
    _userModel.RefreshRankList(true, false);

    Tracker.Instance.TrackOpenSnowball(_userModel.playerCategory, GetConfig().Id.ToString());
  }

  protected override void OnLevelStarted(LevelStatus levelStatus)
  {
    // Only levels that can earn awards change the snow state. Other levels leave everything
    // untouched.
    if (IsCanGetAwardsInLevel(levelStatus))
    {
      _flyScore = 0;
      _userModel.lastPlayerSnowLevel = _userModel.playerSnowLevel;
      // Example: a level of 3 becomes last = 3 and player = 2. At level 0 the Math.Max keeps it at
      // 0.
      _userModel.playerSnowLevel--;
      _userModel.playerSnowLevel = Math.Max(0, _userModel.playerSnowLevel);
      // The running streaks are parked in the last* fields and zeroed, so a loss ends the streak
      // and a win continues it from the parked value.
      _userModel.lastStreakCount = _userModel.streakCount;
      _userModel.streakCount = 0;
      _userModel.trackLastStreakCount = _userModel.trackStreakCount;
      _userModel.trackStreakCount = 0;
      Tracker.Instance.TrackSnowLevelStart(_userModel.playerCategory,
        _userModel.lastPlayerSnowLevel.ToString(),
        SnowBallActivityConfig.Instance.GetSnowCount(_userModel.lastPlayerSnowLevel).ToString(),
        GetConfig().Id.ToString());
    }
  }

  protected override void OnLevelWined(LevelStatus levelStatus)
  {
    if (IsCanGetAwardsInLevel(levelStatus))
    {
      // The score comes from the level that was played (lastPlayerSnowLevel), not from the new
      // level.
      _flyScore = SnowBallActivityConfig.Instance.GetSnowTotalScore(_userModel.lastPlayerSnowLevel);
      // Example with snowMaxLv 4: a played level of 2 becomes 3, and a played level of 4 stays at
      // 4.
      _userModel.playerSnowLevel = _userModel.lastPlayerSnowLevel + 1;
      _userModel.playerSnowLevel = Math.Min(SnowBallActivityConfig.Instance.staticItem.snowMaxLv, _userModel.playerSnowLevel);
      _userModel.playerScore += _flyScore;
      _userModel.lastAddScoreTime = TimeUtil.GetUTCTimestamp();
      _userModel.lastStreakCount++;
      _userModel.streakCount = _userModel.lastStreakCount;
      // A streak of 1 means this is the first win after a loss or reset, so it opens a new round.
      if (_userModel.streakCount == 1)
      {
        _userModel.roundCount++;
      }
      // The track* counters follow the same rules but are not reset by the category A buff below,
      // so tracking sees the unbroken streak.
      _userModel.trackLastStreakCount++;
      _userModel.trackStreakCount = _userModel.trackLastStreakCount;
      if (_userModel.trackStreakCount == 1)
      {
        _userModel.trackRoundCount++;
      }
      Tracker.Instance.TrackGotSnowScore(_userModel.playerCategory,
        _userModel.lastPlayerSnowLevel.ToString(), _userModel.playerSnowLevel.ToString(),
        _userModel.trackRoundCount.ToString(), _userModel.trackStreakCount.ToString(),
        _flyScore.ToString(), _userModel.playerScore.ToString(), GetConfig().Id.ToString());
      // For category A players who reach streakMax, the best NPC gets a buff and both streak
      // fields return to 0. The next win then starts a new round.
      if (_userModel.playerCategory.Equals("A")
        && _userModel.streakCount >= SnowBallActivityConfig.Instance.staticItem.streakMax)
      {// A级玩家的连杀buff
        _userModel.AddBuffToBestNpc(SnowBallActivityConfig.Instance.staticItem.addNpcCategory);
        _userModel.streakCount = 0;
        _userModel.lastStreakCount = _userModel.streakCount;
      }
    }
  }

  /// <summary>
  /// Returns true when it opened something, which blocks other automatic map popups for this pass.
  /// </summary>
  public override bool CheckActUIBlockMapSceneAutoShow(MapType mapType)
  {
    if (GameManager.Instance.IsActiveMainMapScene() && GetStatus() == ActivityStatus.Normal)
    {
      // When time is up and the end awards are unclaimed, the main UI opens in mode 4.
      if (_userModel.timeLeft <= 0 && !_userModel.hasGotOverAwards)
      {
        if (PopupPanelManager.Current != null)
        {
          PopupPanelManager.Current.ShowSnowBallActivityMainUI(4);
          return true;
        }
      }
      else if (_userModel.timeLeft > 0 && GetPeriod() == ActivityPeriod.Started)
      {
        if (SnowBallActivityEntry.Instance != null
          && SnowBallActivityEntry.Instance.gameObject != null)
        {
          // A pending fly score is shown on the entry icon first. While the icon is still
          // animating, the code falls through, and because _flyScore is not zero, no popup opens
          // and the method returns false.
          if (_flyScore != 0 && !SnowBallActivityEntry.Instance.isPlayingAnim)
          {
            SnowBallActivityEntry.Instance.ShowAnimation(_flyScore, () =>
            {
              _flyScore = 0;
            });
            return true;
          }
        }
        else
        {
          // With no entry object the pending score cannot be shown, so it is dropped. This lets
          // the grade popup below proceed.
          _flyScore = 0;
        }
        if (_userModel.scoreCurGrade != 0 || _userModel.isScoreRankUp)
        {
          // The grade or rank-up popup waits until the fly score has been shown and cleared, then
          // appears on a later call.
          if (_flyScore == 0)
          {
            int rangType = 0;
            // Mode 2 means both a grade change and a rank-up, mode 0 means only a rank-up, and
            // mode 1 means only a grade change.
            if (_userModel.scoreCurGrade != 0 && _userModel.isScoreRankUp)
            {
              rangType = 2;
            }
            else if (_userModel.isScoreRankUp)
            {
              rangType = 0;
            }
            else
            {
              rangType = 1;
            }
            if (PopupPanelManager.Current != null)
            {
              PopupPanelManager.Current.ShowSnowBallActivityMainUI(rangType);
              return true;
            }
          }
        }
      }
    }
    return false;
  }

  public override bool CheckActOverBlockMapSceneAutoShow(MapType maptype)
  {
    // A pending close cutscene blocks the map's other automatic popups.
    if (CheckPlayCloseCutscene() != null)
    {
      return true;
    }
    return false;
  }

  public override bool CheckActBeginBlockMapSceneAutoShow(MapType maptype)
  {
    if (CheckPlayStartCutscene() != null)
    {
      return true;
    }
    return false;
  }

  protected override void OnCutsceneCompleted(string cutscenePath, string cutsceneName)
  {
    // The tutorial opens only after the start cutscene, not after other cutscenes.
    if (cutscenePath == SnowBallActivityConfig.Instance.staticItem.beginCutScenePath)
    {
      if (PopupPanelManager.Current != null)
      {
        PopupPanelManager.Current.ShowSnowBallActivityTutoUI("0");
        Tracker.Instance.TrackSnowBallPanel("0", "0",
          ActivityManager.Instance.GetController<SnowBallActivityController>(
          ActivityType.SnowballEvent).GetConfig().Id.ToString());
      }
    }
  }

  protected override bool GetIsCanClose()
  {
    ActivityEntry entry = GetEntry();
    // The && conditions bind tighter than ||. The event can close only after time is up and the
    // end awards are taken, and then only if the map entry is not shown, or the entry exists and
    // is not animating.
    return _userModel.timeLeft <= 0 && _userModel.hasGotOverAwards && (!GetIsCanShowMapEntry()
      || entry != null && !entry.isPlayingAnim);
  }

  public void OnGetEventCRobotsInfoResult(List<MTJSONObject> data)
  {
    // Ignores results once the NPC names are already set, so duplicate server replies do nothing.
    if (_userModel == null || _userModel.hasGotNPCHeadIconsAndNames)
    {
      return;
    }
    _userModel.SetNPCHeadIconsAndNames(data);
    // 设置当前活动的状态
    UpdatePeriod();
    RefreshResidentElements();
  }

  /// <summary>
  /// Grants each item. For diamond, energy and unlimited energy items it also registers a
  /// float.MaxValue delay on the matching property view and keeps the entry for the gift view.
  /// </summary>
  private void SendAwards(List<SystemAwardItem> items)
  {
    foreach (SystemAwardItem i in items)
    {
      GameManager.Instance.User.GetAward(i, TrackGotSource.SnowBallActivity);
      if (i.type == SysteItemType.Diamond)
      {
        PropertyViewDelayInfo<int> delayInfo = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, (int)i.num);
        _currGoldDelayInfo = delayInfo;
      }
      else if (i.type == SysteItemType.Energy)
      {
        // Normal energy goes in the first EnergyStruct slot and unlimited energy in the second.
        // Both kinds share one field.
        var delayInfo = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(i.num, 0));
        _currEnergyDelayInfo = delayInfo;
      }
      else if (i.type == SysteItemType.UnlimitEnergy)
      {
        var delayInfo = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(0, i.num));
        _currEnergyDelayInfo = delayInfo;
      }
    }
  }

  private void ShowOpenGiftView(List<SystemAwardItem> items)
  {
    // If the chest prefab fails to instantiate, no gift view is shown.
    var obj = AssetUtility.InstantiatePrefab(REWARDBOX_PREFAB);
    if (obj != null)
    {
      // The chest is parented under the Effect holder and its local transform is reset so it sits
      // at the holder's origin.
      obj.transform.SetParent(UIManager.Instance.GetHolderByType(UIHolderType.Effect));
      obj.transform.localPosition = Vector3.zero;
      obj.transform.localEulerAngles = Vector3.zero;
      obj.transform.localScale = Vector3.one;
      Spine.Unity.SkeletonGraphic sg = obj.transform.Find("Content/Baoxiang").GetComponent<Spine.Unity.SkeletonGraphic>();
      // The chest skin is chosen by rank. For example, rank 3 uses "bao_3".
      sg.Skeleton.SetSkin(string.Format("bao_{0}", _userModel.curRank));
      PopupPanelManager.Current.ShowOpenGiftView(new OpenGiftView.Data(items, obj.transform, _currGoldDelayInfo, _currEnergyDelayInfo,
        contentWindowPrefabPath: "Snowball_Reward_Content", otherGiftCanvasValue: true,
        titleWindowPrefabPath: "Snowball_Reward_Title", actorPrefabPath: AWARD_ACTOR));
    }
  }

  private void ClearDelayInfos()
  {
    // Without a current UserInfo nothing is removed, and the fields stay set.
    if (UserInfo.Current != null)
    {
      if (_currGoldDelayInfo != null)
      {
        UserInfo.Current.goldPropertyView.RemoveDelayInfo(_currGoldDelayInfo);
        // Each field is nulled after removal, so repeated calls do nothing.
        _currGoldDelayInfo = null;
      }
      if (_currEnergyDelayInfo != null)
      {
        UserInfo.Current.energyPropertyView.RemoveDelayInfo(_currEnergyDelayInfo);
        _currEnergyDelayInfo = null;
      }
    }
  }
}
