/*
 * Runs a daily duck-collecting activity. Qualifying level wins and ducks found on the map add to
 * ducksCache and to a per-day count capped at 120. UpdateDucksCountAndCheckSendAwards later moves
 * cached ducks into ducksCount and grants unlimited energy for every fifth duck, queuing a display
 * entry that blocks closing and drives the energy popup. UpdateMapItemsStatus creates, shows,
 * hides or destroys the map duck manager from the scene, environment status, period and cutscene
 * flags. Refresh resets the daily count and redeals ducks after a local day change.
 */
using System.Collections.Generic;
using QuabeRex;
using UnityEngine;

public class FindDucksActivityController : ActivityController
{
	/// <summary>
	/// Ducks needed per award; ducksCount / 5, in integer division, gives how many awards are due.
	/// </summary>
	public const int REWARD_DUCK_COUNT = 5;
	/// <summary>
	/// Amount of unlimited energy per award: 60*60 = 3600.
	/// </summary>
	public const int ENEGY_TIME = 60*60;
	/// <summary>
	/// Daily cap of 24 * 5 = 120 ducks, checked against ducksCountOneDay.
	/// </summary>
	public const int MAX_DUCK_COUNT_ONE_DAY = 24 * REWARD_DUCK_COUNT;

	public const string MAIN_UI_PREFAB = "Assets/Art/AbResources/Activity/DailyEventFindingDucks/FindingDucks.prefab";

	public const string MAP_ENERGY_UI_PREFAB = "Assets/Art/AbResources/Activity/DailyEventFindingDucks/FindingDucksMapEnergyUI.prefab";

	public const string MAP_DUCK_PREFAB = "Assets/Art/AbResources/Activity/DailyEventFindingDucks/MapDuck.prefab";

    public const string MAP_ENTRY_PREFAB = "Assets/Art/AbResources/Activity/DailyEventFindingDucks/MapEntryIcon.prefab";

	public const string LV_BTN_IMG = "Assets/Art/AbResources/Activity/DailyEventFindingDucks/MapDuckLevelIcon.png";
 
	public const string LV_REWARD_UI_PREFAB = "Assets/Art/AbResources/Activity/DailyEventFindingDucks/LvRewarDuckInfo.prefab";

	/// <summary>
	/// Shared static item whose num is overwritten with the pending total before the energy popup
	/// opens, so it does not stay at ENEGY_TIME.
	/// </summary>
	public static SystemAwardItem ENEGY_AWARD_ITEM = new SystemAwardItem(SysteItemType.UnlimitEnergy, 0, ENEGY_TIME);

	public override ActivityType GetActivityType()
	{
		                return ActivityType.DailyEvent_Ducks;
	}

	public override string GetActivityName()
	{
		return "找鸭子活动";
	}

	protected override string[] GetDownloadResNames()
	{
		return new[] { "dailyeventfindingducks.ab" };
	}

	public override bool ContainsMapEntry()
	{
		return true;
	}


	/// <summary>
	/// One entry per award that has been granted but not yet shown. While the list is non-empty,
	/// closing is blocked and the energy popup is offered.
	/// </summary>
	private List<PropertyViewDelayInfo<EnergyStruct>> _delayInfoEnergys =
		new List<PropertyViewDelayInfo<EnergyStruct>>();

	private FindDucksActivityUserModel _userModel = new FindDucksActivityUserModel();

	public int GetDelayInfoEnergyCount()
	{
		return _delayInfoEnergys.Count;
	}

	public override ActivityUserModel GetUserModel()
	{
		return _userModel;
	}

	public override System.Type GetEntryType
	{
		get
		{
			return typeof(FindDucksActivityEntry);
		}
	}

	public override string GetEntryPrefabPath
	{
		get
		{
			return MAP_ENTRY_PREFAB;
		}
	}

    protected override bool GetIsMapItemsReady()
	{
        return FindDucksActivityMapDucksManager.instance != null;
	}

	public override bool IsCanGetAwardsInLevel(LevelStatus levelStatus)
	{
		// Adds the daily cap to the base rule, so level wins stop counting once 120 ducks have
		// been collected today.
		return base.IsCanGetAwardsInLevel(levelStatus) &&
		       _userModel != null &&
		       _userModel.ducksCountOneDay < MAX_DUCK_COUNT_ONE_DAY;
	}

	protected override void OnInited()
	{
		// Drops display entries left from an earlier run before listening for ducks found on the
		// map.
		if (_delayInfoEnergys.Count > 0)
		{
			ClearDelayInfos();
		}
		EventManager.RegisterEvent<Vector3>("FindDucksActivityMapDucksManager.FoundADuckInMapEvent", FoundADuckInMap);
	}
	public void ClearDelayInfos()
	{
		// Without a current user, the entries are kept for a later call.
		if (UserInfo.Current != null && _delayInfoEnergys.Count > 0)
		{
			foreach (var item in _delayInfoEnergys)
			{
				UserInfo.Current.energyPropertyView.RemoveDelayInfo(item);
			}
			_delayInfoEnergys.Clear();
		}
	}

	protected override void UpdateMapItemsStatus(HopEnvStatus status)
	{
		// Outside the main map, or while visiting, the ducks are hidden but the manager is kept.
		if (!Singleton<GameManager>.Instance.IsMainMapScene() ||
		    status == HopEnvStatus.Visit)
		{
			if (FindDucksActivityMapDucksManager.instance != null)
			{
				FindDucksActivityMapDucksManager.instance.HideDucks(true);
			}
		}
		else if (ActivityManager.IsStarted2Closed(GetPeriod()) && !_userModel.isCloseCutsceneFinished)
		{
            // While the activity runs and its closing cutscene is unfinished, a per-map prefab is
            // loaded, its path and name built from the current map, unless a manager exists or an
            // activity map is shown.
            if (FindDucksActivityMapDucksManager.instance == null && !Singleton<GameManager>.Instance.IsActivityMap())
            {
                string path = string.Format(ActivityCommonConfig.Instance.GetActivityMapItemPath(ActivityType.DailyEvent_Ducks), Singleton<GameManager>.Instance.User.CurrentMap.ToString());
                string name = string.Format(ActivityCommonConfig.Instance.GetActivityMapItemName(ActivityType.DailyEvent_Ducks), Singleton<GameManager>.Instance.User.CurrentMap.ToString());
                GameObject asset = Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>(path);
                if (asset != null)
                {
                    GameObject mapDucks = GameObject.Instantiate<GameObject>(asset);
                    mapDucks.name = name;
                }
            }
			// Re-reads instance, so a manager created just above is used here only if it has
			// already set instance.
			if (FindDucksActivityMapDucksManager.instance != null)
			{
				// Ducks show only after the opening cutscene and before the closing one; at the
				// daily cap they are hidden with false instead of true.
				if (_userModel.isOpenCutsceneFinished)
				{
					if (_userModel.isCloseCutsceneTriggered)
					{
						FindDucksActivityMapDucksManager.instance.HideDucks(true);
						return;
					}
					if (_userModel.ducksCountOneDay < MAX_DUCK_COUNT_ONE_DAY)
					{
						FindDucksActivityMapDucksManager.instance.ShowDucks();
					}
					else
					{
						FindDucksActivityMapDucksManager.instance.HideDucks(false);
					}
					return;
				}
				FindDucksActivityMapDucksManager.instance.HideDucks(true);
			}
		}
		else if (FindDucksActivityMapDucksManager.instance != null)
		{
			// Outside the running window, the manager is reset and destroyed at once.
			FindDucksActivityMapDucksManager.instance.Reset();
			GameObject.DestroyImmediate(FindDucksActivityMapDucksManager.instance.gameObject);
		}
	}

	public void UpdateDucksCountAndCheckSendAwards()
	{
		// Moves cached ducks one at a time so every fifth duck is checked. For example, ducksCount
		// 3, ducksCache 4 and 0 awards received end as ducksCount 7, cache 0 and one award,
		// granted when the count reaches 5. The bound is read once because the cache shrinks
		// inside the loop.
		int count = _userModel.ducksCache;
		for (int i = 0; i < count; i++)
		{
			_userModel.ducksCount += 1;
			_userModel.ducksCache -= 1;
			if (_userModel.ducksCount / REWARD_DUCK_COUNT > _userModel.awardReceivedCount)
			{
                // Records a display entry next to the actual award so the energy gain can be shown
                // later.
                _delayInfoEnergys.Add(UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(0, ENEGY_TIME), true, false));
                Singleton<GameManager>.Instance.User.GetAward(new SystemAwardItem(SysteItemType.UnlimitEnergy, 0, ENEGY_TIME), TrackGotSource.FindDucksActivity);
                Tracker.Instance.TrackGetDuckRewards(GetConfig().Id.ToString());
                // Counting received awards keeps a later call from granting the same award twice.
                _userModel.awardReceivedCount++;
            }
		}
	}

	public override bool Refresh(float delta)
	{
		if (base.Refresh(delta))
		{
			// The daily reset waits until the map duck manager exists. It restamps
			// lastPutDucksTime, clears the count and the alert flag, then hides, refreshes and
			// shows the ducks again.
			if (FindDucksActivityMapDucksManager.instance != null &&
				TimeManager.IsCrossDayLocal(_userModel.lastPutDucksTime))
			{
				_userModel.lastPutDucksTime = QuabeRex.Utils.TimeUtil.GetUTCTimestamp(true);
				_userModel.ducksCountOneDay = 0;
				_userModel.hasAlertedMaxDuckCount = false;
				FindDucksActivityMapDucksManager.instance.HideDucks(false);
				FindDucksActivityMapDucksManager.instance.Refresh();
				FindDucksActivityMapDucksManager.instance.ShowDucks();
			}
			return true;
		}
		return false;
	}

	private void ShowMaxDuckCountAlert()
	{
		if (PopupPanelManager.Current != null)
		{
			AlertInfo info = new AlertInfo();
			info.content = LangConfig.Current.GetLangByKey("DailyEvent_Ducks_tippop");
			PopupPanelManager.Current.ShowAlert(PopupPanelType.Alert_FindDucksActivityMaxDucks, info, AlertType.OK);
			                // Set only after the alert is shown, so without a popup manager the
			                // alert is tried again later.
			                _userModel.hasAlertedMaxDuckCount = true;
		}
	}

	public override void CheckNoBlockMapSceneAutoShow(MapType mapType)
	{
		// Waits until no duck fly animations remain, then adds one duck to the entry icon if the
		// entry may show and flushes the whole cache into awards.
		if (Singleton<GameManager>.Instance.IsActiveMainMapScene() &&
			_userModel.ducksCache > 0 &&
			FindDucksActivityMapDuckFly.instanceCount == 0)
		{
			if (GetIsCanShowMapEntry())
			{
				FindDucksActivityEntry.Instance.AddOneDuck(true);
			}
			UpdateDucksCountAndCheckSendAwards();
		}
	}

	public override bool CheckActBeginBlockMapSceneAutoShow(MapType maptype)
	{
		if (Singleton<GameManager>.Instance.IsActiveMainMapScene() &&
			this.GetPeriod() == ActivityPeriod.Started)
		{
			// Checks run in order and at most one panel opens per call: the opening cutscene
			// first, then the cap alert, then the pending energy popup; each returns true after
			// opening its panel.
			if (!GetUserModel().isOpenCutsceneTriggered || !GetUserModel().isOpenCutsceneFinished)
			{
				GetUserModel().isOpenCutsceneTriggered = true;
				GetUserModel().isOpenCutsceneFinished = true;
				CheckUnlockCharacters();
				RefreshResidentElements();
				PopupPanelManager.Current.ShowFindDucksActivityMainUI(true);
				return true;
			}
			// The cap alert waits until every collected duck has been flushed and no energy
			// display is pending, and shows once per day.
			if (_userModel.ducksCountOneDay >= MAX_DUCK_COUNT_ONE_DAY &&
				!_userModel.hasAlertedMaxDuckCount &&
				_userModel.ducksCache == 0 &&
				_delayInfoEnergys.Count == 0)
			{
				ShowMaxDuckCountAlert();
				return true;
			}
			if (_delayInfoEnergys.Count > 0 &&
				FindDucksActivityEntry.Instance != null &&
				!FindDucksActivityEntry.Instance.isPlayingAnim)
			{
				// For example, two pending entries show 7200.
				ENEGY_AWARD_ITEM.num = ENEGY_TIME * _delayInfoEnergys.Count;
				PopupPanelManager.Current.ShowFindDucksActivityMapEnegyUI();
				return true;
			}
		}
		return false;
	}

	protected override void OnLevelStarted(LevelStatus levelStatus)
	{
		if (IsCanGetAwardsInLevel(levelStatus))
		{
			// Marks that a qualifying level has been started.
			_userModel.isOncePlayedLevel = true;
		}
	}

	protected override void OnLevelWined(LevelStatus levelStatus)
	{
		if (IsCanGetAwardsInLevel(levelStatus))
		{
			// Level wins go to the cache and the daily count; awards come only when the cache is
			// flushed later.
			_userModel.ducksCache += 1;
			_userModel.ducksCountOneDay += 1;
            Tracker.Instance.TrackGetDuck("1", "0", GetConfig().Id.ToString());
        }
	}

	private void FoundADuckInMap(Vector3 ScreenPos)
	{
		// Ducks found on the map after the cap are ignored.
		if (_userModel.ducksCountOneDay < MAX_DUCK_COUNT_ONE_DAY)
		{
			_userModel.ducksCache += 1;
			_userModel.ducksCountOneDay += 1;
            Tracker.Instance.TrackGetDuck("1", "1", GetConfig().Id.ToString());
            // OnMapDuckFlyComplete is passed as the callback, and it flushes the cache into
            // awards.
            FindDucksActivityMapDuckFly duck = FindDucksActivityMapDuckFly.Create();
			duck.Play(ScreenPos, OnMapDuckFlyComplete);
			// Reaching the cap re-runs the map status check, which hides the remaining map ducks.
			if (_userModel.ducksCountOneDay >= MAX_DUCK_COUNT_ONE_DAY)
			{
				UpdateMapItemsStatus(HopEnvController.Current.Status);
			}
		}
	}

	private void OnMapDuckFlyComplete()
	{
		UpdateDucksCountAndCheckSendAwards();
		if (FindDucksActivityEntry.Instance != null)
		{
			FindDucksActivityEntry.Instance.AddOneDuck(false);
		}
	}

	protected override bool GetIsCanClose()
	{
		// Closing needs the time to be up, all cached ducks flushed, no pending energy display
		// and, when the entry may show, no running entry animation.
		if (_userModel.timeLeft <= 0)
		{
			if (_userModel.ducksCache > 0 ||
				_delayInfoEnergys.Count > 0)
			{
				return false;
			}
			ActivityEntry activityEntry = GetEntry();
			if (GetIsCanShowMapEntry() &&
				activityEntry != null && activityEntry.isPlayingAnim)
			{
				return false;
			}
			return true;
		}
		return false;
	}

	protected override void OnClosed(bool byServer)
	{
		base.OnClosed(byServer);
		// Grants awards for ducks still cached when the activity closes.
		UpdateDucksCountAndCheckSendAwards();
	}
}
