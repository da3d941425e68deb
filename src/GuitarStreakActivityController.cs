/*
 * Runs a daily win-streak activity. Each level start moves the streak into lastStreakCount and
 * zeroes streakCount, and a win writes back lastStreakCount + 1, so a loss or abandoned level
 * leaves the streak at zero. The streak, capped at MAX_STREAK_COUTN, indexes the award tiers built
 * in OnInited. UpdateMapItemsStatus creates, shows, hides or destroys the map character according
 * to scene, hop status and period. A win sets a flag that CheckNoBlockMapSceneAutoShow later turns
 * into the success animation, and CheckActBeginBlockMapSceneAutoShow opens the main panel the
 * first time the started activity is seen.
 */
using System;
using System.Collections.Generic;
using QuabeRex;
using UnityEngine;

public class GuitarStreakActivityController : ActivityController
{
    public const string MAIN_UI_PREFAB = "Assets/Art/AbResources/Activity/DailyEventGuitarStreak/GuitarStreakMain.prefab";
    public const string MAIN_ADD_FIVE_PREFAB = "Assets/Art/AbResources/Activity/DailyEventGuitarStreak/GuitarStreakGiveUp.prefab";
    public const string ICON_PREFAB = "Assets/Art/AbResources/Activity/DailyEventGuitarStreak/LevelUI_Entry.prefab";
    public const string LEVEL_START_PROP_GUITAR_PREFAB = "Assets/Art/AbResources/Activity/DailyEventGuitarStreak/LevelStartPropGuitar.prefab";
    public const string SOUND_ICE_CREAN_DROP = "Assets/Art/AbResources/Activity/DailyEventGuitarStreak/Guitar_Event.wav";
    public const string LEVEL_USE_PROP_EFFECT = "Assets/Art/AbResources/Activity/DailyEventGuitarStreak/bomb_jita.prefab";

    /// <summary>
    /// Highest streak that changes the reward; longer streaks reuse the last tier.
    /// </summary>
    public const int MAX_STREAK_COUTN = 3;

    private GuitarStreakActivityUserModel _userModel = new GuitarStreakActivityUserModel();

    /// <summary>
    /// Award tiers indexed by streak count, rebuilt in OnInited.
    /// </summary>
    private List<List<SystemAwardItem>> _awardsConf = new List<List<SystemAwardItem>>();

    /// <summary>
    /// During a level, streakCount has already been zeroed at level start, so the streak that
    /// counts for that level is lastStreakCount.
    /// </summary>
    public int GetStreakCount(bool isPlayingLevel)
    {
        if (isPlayingLevel)
        {
            return _userModel.lastStreakCount;
        }
        return _userModel.streakCount;
    }

    public List<SystemAwardItem> GetAwardsByStreakCount(bool isPlayingLevel)
    {
        if (null == _awardsConf || _awardsConf.Count <= 0)
        {
            return null;
        }

        // Streaks are capped before lookup, so a streak of 5 uses tier 3. The loop returns the
        // entry at that index, and a count with no entry, such as a negative one, returns null.
        int streakCount = Math.Min(GetStreakCount(isPlayingLevel), MAX_STREAK_COUTN);
        for (int i = 0; i < _awardsConf.Count;i++)
        {
            if (i == streakCount)
            {
                return _awardsConf[i];
            }
        }

        return null;
    }

    public override bool ContainsMapEntry()
    {
        return true;
    }

    protected override string[] GetDownloadResNames()
    {
        return new string[] { "dailyeventguitarstreak.ab", "c107.ab" };
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.DailyEvent_GuitarStreak;
    }

    public override string GetActivityName()
    {
        return "吉他连胜活动";
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    public override Type GetEntryType
    {
        get
        {
            return typeof(GuitarStreakLevelEntry);
        }
    }
    public override string GetEntryPrefabPath
    {
        get
        {
            return ICON_PREFAB;
        }
    }

    public override ActivityEntryType GetActivityEntryType()
    {
        return ActivityEntryType.LevelStart;
    }


    protected override bool GetIsMapItemsReady()
    {
        return null != GuitarStreakActivityMapItem.Instance;
    }


    public override bool IsNeedShowLevelAwardsUI(LevelStatus levelStatus)
    {
        return false;
    }

    protected override void OnInited()
    {
        _awardsConf.Clear();

        // Tier 0 is an empty list, so a zero streak still yields a list rather than null. Tiers 1
        // to 3 hold one, two and four start props, one of each kind.
        _awardsConf.Add(new List<SystemAwardItem>());
        List<SystemAwardItem> list1 = new List<SystemAwardItem>();
        list1.Add(new SystemAwardItem(SysteItemType.AutoStartProp, AutoStartPropType.Square, 1));
        _awardsConf.Add(list1);
        List<SystemAwardItem> list2 = new List<SystemAwardItem>();
        list2.Add(new SystemAwardItem(SysteItemType.AutoStartProp, AutoStartPropType.Square, 1));
        list2.Add(new SystemAwardItem(SysteItemType.AutoStartProp, AutoStartPropType.ColorBomb, 1));
        _awardsConf.Add(list2);
        List<SystemAwardItem> list3 = new List<SystemAwardItem>();
        list3.Add(new SystemAwardItem(SysteItemType.AutoStartProp, AutoStartPropType.Square, 1));
        list3.Add(new SystemAwardItem(SysteItemType.AutoStartProp, AutoStartPropType.ColorBomb, 1));
        list3.Add(new SystemAwardItem(SysteItemType.AutoStartProp, AutoStartPropType.Line_H, 1));
        list3.Add(new SystemAwardItem(SysteItemType.AutoStartProp, AutoStartPropType.Line_V, 1));
        _awardsConf.Add(list3);
    }

    protected override void UpdateMapItemsStatus(HopEnvStatus status)
    {
        // Outside the main map scene or while visiting, the map item is only hidden, not
        // destroyed.
        if(!GameManager.Instance.IsMainMapScene() || status == HopEnvStatus.Visit)
        {
            if (null != GuitarStreakActivityMapItem.Instance)
            {
                GuitarStreakActivityMapItem.Instance.gameObject.SetActive(false);
            }
        }
        else if (ActivityManager.IsStarted2Closed(GetPeriod()) && !_userModel.isCloseCutsceneFinished)
        {
            // The prefab path and name are format strings filled with the current map. Nothing is
            // created on an activity map.
            if (null == GuitarStreakActivityMapItem.Instance && !GameManager.Instance.IsActivityMap())
            {
                string mapItemPath = string.Format(ActivityCommonConfig.Instance.GetActivityMapItemPath(ActivityType.DailyEvent_GuitarStreak), GameManager.Instance.User.CurrentMap.ToString());
                string mapItemName = string.Format(ActivityCommonConfig.Instance.GetActivityMapItemName(ActivityType.DailyEvent_GuitarStreak), GameManager.Instance.User.CurrentMap.ToString());
                GameObject prefab = AssetBundleManager.Instance.LoadAsset<GameObject>(mapItemPath, null);
                if (null != prefab)
                {
                    GameObject mapItem = GameObject.Instantiate(prefab);
                    mapItem.name = mapItemName;
                }
                else
                {
                    BelraNo.LogError(mapItemPath + " has downloaded but load failed!");
                }
            }

            // Instance is read again instead of using the new object. The item stays hidden until
            // the opening cutscene has been triggered.
            if (null != GuitarStreakActivityMapItem.Instance)
            {
                GuitarStreakActivityMapItem.Instance.gameObject.SetActive(_userModel.isOpenCutsceneTriggered);
            }
        }
        else
        {
            // Outside the period, or once the closing cutscene has finished, the map item is
            // destroyed at once.
            if (null != GuitarStreakActivityMapItem.Instance)
            {
                UnityEngine.Object.DestroyImmediate(GuitarStreakActivityMapItem.Instance.gameObject);
            }
        }
    }

    /// <summary>
    /// Set by a counted win and cleared once the success animation plays or the next level starts.
    /// </summary>
    bool _mapItemPlayAnim;
    protected override void OnLevelStarted(LevelStatus levelStatus)
    {
        _mapItemPlayAnim = false;
        if (IsCanGetAwardsInLevel(levelStatus))
        {
            // Example: a streak of 2 becomes lastStreakCount 2 and streakCount 0; a win then sets
            // 3, while a loss leaves 0.
            _userModel.lastStreakCount = _userModel.streakCount;
            _userModel.streakCount = 0;
        }
    }

    protected override void OnLevelWined(LevelStatus levelStatus)
    {
        if(IsCanGetAwardsInLevel(levelStatus))
        {
            _mapItemPlayAnim = true;
            _userModel.streakCount = _userModel.lastStreakCount + 1;
            // A streak reaching 1 begins a new run, and that is when roundCount grows.
            if(_userModel.streakCount == 1)
            {
                _userModel.roundCount += 1;
            }

            // The reported tier is capped at MAX_STREAK_COUTN, while the uncapped streak is sent
            // alongside it.
            Tracker.Instance.TrackGotMSRewards(Mathf.Min(_userModel.streakCount, MAX_STREAK_COUTN).ToString(),
                                               _userModel.roundCount.ToString(),
                                               _userModel.streakCount.ToString(),
                                               GetConfig().Id.ToString());
        }
    }

    public override void CheckNoBlockMapSceneAutoShow(MapType mapType)
    {
        // Plays only if the map item exists; otherwise the flag stays set for a later call.
        if(_mapItemPlayAnim && null != GuitarStreakActivityMapItem.Instance)
        {
            GuitarStreakActivityMapItem.Instance.PlayLevelSucceedAnim();
            _mapItemPlayAnim = false;
        }
    }

    public override bool CheckActBeginBlockMapSceneAutoShow(MapType maptype)
    {
        if (GameManager.Instance.IsActiveMainMapScene() && GetPeriod()==ActivityPeriod.Started)
        {
            // Both flags are set before the panel opens, so this returns true and blocks other
            // auto-shows only once; later calls fall through to false.
            if (!GetUserModel().isOpenCutsceneTriggered || !GetUserModel().isOpenCutsceneFinished)
            {
                GetUserModel().isOpenCutsceneTriggered = true;
                GetUserModel().isOpenCutsceneFinished = true;

                CheckUnlockCharacters();
                RefreshResidentElements();
                Tracker.Instance.TrackOpenMS(GetConfig().Id.ToString());
                PopupPanelManager.Current.ShowGuitarStreakActivityMainUI("0");
                
                Tracker.Instance.TrackMSPanel("0", "0", _userModel.timeLeft.ToString(), _userModel.streakCount.ToString() , GetConfig().Id.ToString());
                
                return true;
            }
        }
        return false;
    }
}
