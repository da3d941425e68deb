/*
 * Runs the spring tree feature from one lazily created singleton that survives scene loads and
 * reacts to game events. On entering the map it starts downloading the feature's asset bundles,
 * and IsResReady gates most work until they are present. Execute, called as an order action, sets
 * up the map controller and then starts at most one cutscene, a plant cutscene before a reward
 * one. The started cutscene's path is remembered so that the finish event can be matched to it and
 * its tree marked as planted or rewarded. The water pool, tree creation, watering rules and the
 * final close-and-reset step all work on the shared SpringTreeDataModel.
 */
using System;
using CinemaDirector;
using UnityEngine;
using QuabeRex;
using QuabeRex.Utils;

public class SpringTreeController : MonoBehaviour, IOrderAction
{
	// The names under which the tree sends its close and tree time-out events.
	public const string EventID_Close = "SpringTree.Close";
	public const string EventID_TreeTimeOut = "SpringTree.TreeTimeOut";

	/// <summary>
	/// Backing field for the lazily created singleton returned by instance.
	/// </summary>
	private static SpringTreeController _instance;

	/// <summary>
	/// Path of the cutscene this controller last started; OnCutsceneCompleted ignores any finished
	/// cutscene whose path differs, and the field is cleared to empty after handling.
	/// </summary>
	private string _curPlayingCutscenePath;
	private bool _isPlayingPlantTreeCutscene;
	private SpringTreeType _curPlayingPlantTreeCutsceneTreeType;
	private bool _isPlayingGetAwardCutscene;
	private SpringTreeType _curPlayingGetAwardCutsceneTreeType;
	/// <summary>
	/// True when Execute picked the reward cutscene on its own, false when
	/// TryPlayGetTreeAwardCutscene started it; GetTreeAward reports this to the tracker as 2 or 1.
	/// </summary>
	private bool _isAutoPlayGetAwardCutscene;
	/// <summary>
	/// Set when the map enter animation finishes and never cleared here; Execute and the IsResReady
	/// setter both require it.
	/// </summary>
	private bool _enterGame;

	/// <summary>
	/// Download state: _isDownloadingRes stops TryDownloadMissingRes from starting a second
	/// download while one is running.
	/// </summary>
	private bool _isDownloadingRes;
	private bool _isResReady;

	private SpringTreeDataModel _treeDataModel;
	private SpringSaleActivityUserModel _activityUserModel;
	/// <summary>
	/// Looked up from the user on first use and cached; it stays null, and is looked up again on
	/// each access, until GameManager and its User exist.
	/// </summary>
	private SpringTreeDataModel treeDataModel
	{
		get
		{
			if (_treeDataModel == null &&
				GameManager.Instance != null &&
				GameManager.Instance.User != null)
			{
				_treeDataModel = GameManager.Instance.User.GetDataModel<SpringTreeDataModel>();
			}
			return _treeDataModel;
		}
	}

	/// <summary>
	/// First access creates a GameObject holding this component, which runs Awake and registers the
	/// events, and DontDestroyOnLoad keeps it across scene loads.
	/// </summary>
	public static SpringTreeController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameObject("SpringTreeController").AddComponent<SpringTreeController>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}
	public bool showEntry
	{
		get
		{
			return false;
		}
	}

	public bool isOpen
	{
		get
		{
			return false;
		}
	}

	public IOrderActionType CurrOrderActionType()
	{
		return IOrderActionType.SpringTreeController;
	}

	private void Awake()
	{
		RegisterEvents();
	}

	private void RegisterEvents()
	{
		// All five handlers stay registered for the life of the singleton; none are unregistered
		// in this class.
		EventManager.RegisterEvent<bool>(HopEnvController.AfterEnterMapAnimEvent, OnFinishedEnterMapScene);
		EventManager.RegisterEvent<LevelStatus>("LevelController_EVENT_LEVEL_WIN", OnLevelWined);
		EventManager.RegisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneCompleted);
		EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
		EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_START", OnActivityStart);
	}

	/// <summary>
	/// Keeps the activity's config id so that AddNewTree can stamp it on every tree created later.
	/// </summary>
	private void OnActivityStart(ActivityType activityType)
	{
		if (activityType == ActivityType.Feature_Spring_Sale &&
			treeDataModel != null)
		{
			treeDataModel.lastActivityId = ActivityManager.Instance.GetConfigID(ActivityType.Feature_Spring_Sale);
		}
	}

	private void Update()
	{
	}

	/// <summary>
	/// Returns true only when a cutscene was started; false means either waiting for the resource
	/// download or nothing to do this time.
	/// </summary>
	public bool Execute()
	{
		if (!IsResReady)
		{
			if (isOpen)
			{
				// 检查是否需要下载资源
				if (TryDownloadMissingRes())
				{
					// 正在下载资源，等待下载好资源再继续执行
					return false;
				}
			}
		}

		// Nothing below runs until the map enter animation has finished, the main map scene is
		// active and the resources are ready.
		if (_enterGame &&
			GameManager.Instance.IsActiveMainMapScene() &&
			IsResReady)
		{
			if (isOpen)
			{
				// 创建树控制器
				if (treeDataModel != null && treeDataModel.trees.Count > 0)
				{
					// TryPlayPlantTreeCutscene returns false when SpringTreeMapController.Current
					// is null, so the map controller must be created first.
					SpringTreeMapController.InitSpringMapController();
				}

				// 播放种树剧情
				if (TryPlayPlantTreeCutscene())
				{
					return true;
				}

				// 播放领奖剧情
				if (TryPlayAnyGetAwardCutscene())
				{
					return true;
				}
			}
			else
			{
				// 检查结束
				CheckClose();
			}
		}
		return false;
	}

	/// <summary>
	/// Does nothing while a download is running or the resources are ready; otherwise it either
	/// starts downloading the missing bundles (returns true) or marks the resources ready (returns
	/// false).
	/// </summary>
	public bool TryDownloadMissingRes()
	{
		if (!_isDownloadingRes && !IsResReady)
		{
			if (AssetBundleManager.Instance.HasMissingAssets(true, SpringSaleActivityResource.AB_NAMES))
			{
				// Unregistering first keeps the handler from being added twice when this runs
				// again after an earlier download left it registered.
				EventManager.UnregisterEvent<AssetInfo>("AssetBundleManager.DownloadMissingAssetComplete", OnResDownloadComplete);
				EventManager.RegisterEvent<AssetInfo>("AssetBundleManager.DownloadMissingAssetComplete", OnResDownloadComplete);
				AssetBundleManager.Instance.SetMissingAssetsHighestPriority(true, SpringSaleActivityResource.AB_NAMES);
				AssetBundleManager.Instance.DownloadMissingAssets(true, SpringSaleActivityResource.AB_NAMES);
				_isDownloadingRes = true;
				// The field is written directly so the StateChanged event in the IsResReady setter
				// does not fire here.
				_isResReady = false;
				return true;
			}
			else
			{
				_isDownloadingRes = false;
				// Going through the setter can raise SpringTree.StateChanged if the map is already
				// showing.
				IsResReady = true;
				return false;
			}
		}
		return false;
	}
	/// <summary>
	/// Runs after each asset download finishes and checks all the feature's bundles again, so the
	/// handler stays registered until none are missing.
	/// </summary>
	private void OnResDownloadComplete(AssetInfo obj)
	{
		IsResReady = !AssetBundleManager.Instance.HasMissingAssets(true, SpringSaleActivityResource.AB_NAMES);
		// Reads the field the setter has just written, so the download flag is the inverse of the
		// new ready state.
		_isDownloadingRes = !_isResReady;
		if (IsResReady)
		{
			EventManager.UnregisterEvent<AssetInfo>("AssetBundleManager.DownloadMissingAssetComplete", OnResDownloadComplete);
		}
	}
	/// <summary>
	/// The setter raises SpringTree.StateChanged only on a false-to-true change, and only once the
	/// game has entered the main map scene with the feature open.
	/// </summary>
	public bool IsResReady
	{
		get
		{
			return _isResReady;
		}
		set
		{
			if (_isResReady != value)
			{
				_isResReady = value;
				if (_isResReady &&
					_enterGame &&
					GameManager.Instance.IsActiveMainMapScene() &&
					isOpen)
				{
					EventManager.ExecuteEvent("SpringTree.StateChanged");
				}
			}
		}
	}

	/// <summary>
	/// Checked by both reward-cutscene methods to avoid starting one over another;
	/// TryPlayPlantTreeCutscene does not check it.
	/// </summary>
	private bool isPlayingAnyCutscene
	{
		get
		{
			return _isPlayingGetAwardCutscene || _isPlayingPlantTreeCutscene;
		}
	}

	private void OnActivityClosed(ActivityType activityType)
	{
		if (activityType == ActivityType.Feature_Spring_Sale)
		{
			EventManager.ExecuteEvent("SpringTree.StateChanged");
		}
	}

	/// <summary>
	/// The changeScene argument is not used; the handler only records the map entry and may start
	/// the download.
	/// </summary>
	private void OnFinishedEnterMapScene(bool changeScene)
	{
		_enterGame = true;

		if (!IsResReady && isOpen)
		{
			// 检查是否需要下载资源
			TryDownloadMissingRes();
		}
	}

	/// <summary>
	/// Among trees waiting for their plant cutscene it picks the one whose seed was obtained
	/// earliest, e.g. seeds at 200 then 100: the first is taken because no path is set yet, then
	/// replaced because 100 &lt; 200.
	/// </summary>
	private bool TryPlayPlantTreeCutscene()
	{
		if (GameManager.Instance.IsActiveMainMapScene() &&
			treeDataModel != null)
		{
			// 找所有可以播放种树剧情的树，从中找到最早获得种子的树，并播放其种树剧情
			string plantCutscenePath = string.Empty;
			SpringTreeType playingTreeType = SpringTreeType.Undefined;
			long minGetSeedTimestamp = long.MaxValue; // 画面表现，取种子获得时间最早的
			// Assigned together with playingTreeType in the same branch, so both always hold the
			// same tree type.
			SpringTreeType firstNotPlayedTreeType = SpringTreeType.Undefined;
			for (int i = 0; i < treeDataModel.trees.Count; i++)
			{
				SpringTreeInfo treeInfo = treeDataModel.trees[i];
				if (treeInfo.status == SpringTreeStatus.WaitForPlayPlantCutscene &&
					(string.IsNullOrEmpty(plantCutscenePath) || treeInfo.getSeedTimestamp < minGetSeedTimestamp))
				{
					firstNotPlayedTreeType = treeInfo.treeType;
					MapType currentMapType = GameManager.Instance.User.CurrentMap;
					// The first-time variant of the cutscene is used only while no tree has played
					// its plant cutscene.
					bool isFirstTime = !PlayedAnyPlantTreeCutscene();
					plantCutscenePath = SpringTreeCutsceneConf.Instance.GetPlantTreeCutscenePath(currentMapType, isFirstTime, treeInfo.treeType);
					playingTreeType = treeInfo.treeType;
					minGetSeedTimestamp = treeInfo.getSeedTimestamp;
				}
			}
			if (!string.IsNullOrEmpty(plantCutscenePath))
			{
				// 播放种树剧情
				if (SpringTreeMapController.Current == null)
				{
					return false;
				}
				SpringTreeMapController.Current.SetCurrentTreeType(playingTreeType);
				string cutscenePath = string.Format("Assets/Art/AbResources/Activity/SpringSale/Cutscenes/{0}.prefab", plantCutscenePath);
				Cutscene cutscene = PlayCutscene(cutscenePath);
				if (cutscene != null)
				{
					_curPlayingCutscenePath = cutscenePath;
					_isPlayingPlantTreeCutscene = true;
					// Read back by OnCutsceneCompleted to mark the right tree as planted.
					_curPlayingPlantTreeCutsceneTreeType = firstNotPlayedTreeType;
				}
				else
				{
					MTDebug.LogError("[SpringSale] 播放种植树剧情失败，cutscenePath=" + cutscenePath);
				}
				return cutscene != null;
			}
		}
		return false;
	}

	/// <summary>
	/// Picks a Luxuriant tree whose countdown has reached zero, preferring the earliest last
	/// watering when several qualify.
	/// </summary>
	private bool TryPlayAnyGetAwardCutscene()
	{
		if (GameManager.Instance.IsActiveMainMapScene() &&
			!isPlayingAnyCutscene &&
			treeDataModel != null)
		{
			string getAwardCutscenePath = string.Empty;
			long minLastWateringTimestamp = long.MaxValue;
			SpringTreeType playingTreeType = SpringTreeType.Undefined;
			for (int i = 0; i < treeDataModel.trees.Count; i++)
			{
				SpringTreeInfo treeInfo = treeDataModel.trees[i];
				if (treeInfo.status == SpringTreeStatus.Luxuriant && treeInfo.remainDuration <= 0)
				{
					if (string.IsNullOrEmpty(getAwardCutscenePath) || treeInfo.lastWateringTimestamp < minLastWateringTimestamp)
					{
						MapType currentMapType = GameManager.Instance.User.CurrentMap;
						bool isFirstTime = !PlayedAnyGetAwardCutscene();
						getAwardCutscenePath = SpringTreeCutsceneConf.Instance.GetGetAwardCutscenePath(currentMapType, isFirstTime, treeInfo.treeType);
						minLastWateringTimestamp = treeInfo.lastWateringTimestamp;
						playingTreeType = treeInfo.treeType;
					}
				}
			}
			if (!string.IsNullOrEmpty(getAwardCutscenePath))
			{
				string cutscenePath = string.Format("Assets/Art/AbResources/Activity/SpringSale/Cutscenes/{0}.prefab", getAwardCutscenePath);
				Cutscene cutscene = PlayCutscene(cutscenePath);
				if (cutscene != null)
				{
					_curPlayingCutscenePath = cutscenePath;
					_isPlayingGetAwardCutscene = true;
					_isAutoPlayGetAwardCutscene = true;
					_curPlayingGetAwardCutsceneTreeType = playingTreeType;
				}
				else
				{
					MTDebug.LogError("[SpringSale] 播放移栽剧情失败，cutscenePath=" + cutscenePath);
				}
				return cutscene != null;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns null for an empty path, which the callers log as a failure.
	/// </summary>
	private Cutscene PlayCutscene(string cutscenePath)
	{
		if (!string.IsNullOrEmpty(cutscenePath))
		{
			return CutsceneManager.Current.Play(cutscenePath, CutsceneStartType.Event, true, false);
		}
		return null;
	}

	/// <summary>
	/// True once any tree has played its plant cutscene; decides whether the first-time cutscene
	/// and the watering prompt are used.
	/// </summary>
	private bool PlayedAnyPlantTreeCutscene()
	{
		if (treeDataModel != null)
		{
			for (int i = 0; i < treeDataModel.trees.Count; i++)
			{
				if (treeDataModel.trees[i].playedPlantCutscene)
				{
					return true;
				}
			}
		}
		return false;
	}
	private bool PlayedAnyGetAwardCutscene()
	{
		if (treeDataModel != null)
		{
			for (int i = 0; i < treeDataModel.trees.Count; i++)
			{
				if (treeDataModel.trees[i].playedGetAwardCutscene)
				{
					return true;
				}
			}
		}
		return false;
	}


	/// <summary>
	/// Clearing the flags after calling the handlers matters: GetTreeAward reads
	/// _isAutoPlayGetAwardCutscene for its tracking call.
	/// </summary>
	private void OnCutsceneCompleted(Cutscene cutscene, CutsceneStartType startType)
	{
		string cutscenePath = cutscene.path;
		if (string.IsNullOrEmpty(cutscenePath) || _curPlayingCutscenePath != cutscenePath)
		{
			return;
		}
		if (_isPlayingPlantTreeCutscene)
		{
			OnPlantTreeCutsceneCompleted(_curPlayingPlantTreeCutsceneTreeType);
			_isPlayingPlantTreeCutscene = false;
			_curPlayingPlantTreeCutsceneTreeType = SpringTreeType.Undefined;
			_curPlayingCutscenePath = string.Empty;
		}
		if (_isPlayingGetAwardCutscene)
		{
			OnGetAwardCutsceneComplete(_curPlayingGetAwardCutsceneTreeType);
			_isPlayingGetAwardCutscene = false;
			_isAutoPlayGetAwardCutscene = false;
			_curPlayingGetAwardCutsceneTreeType = SpringTreeType.Undefined;
			_curPlayingCutscenePath = string.Empty;
		}
	}

	/// <summary>
	/// Marks the first tree of the type that has not played its plant cutscene; isFirst is read
	/// before that tree is marked, so the watering prompt opens only after the very first plant
	/// cutscene.
	/// </summary>
	private void OnPlantTreeCutsceneCompleted(SpringTreeType treeType)
	{
		if (treeDataModel != null)
		{
			bool isFirst = false;
			for (int i = 0; i < treeDataModel.trees.Count; i++)
			{
				SpringTreeInfo treeInfo = treeDataModel.trees[i];
				if (!treeInfo.playedPlantCutscene &&
					treeInfo.treeType == treeType)
				{
					isFirst = !PlayedAnyPlantTreeCutscene();
					treeInfo.OnPlayedPlantCutscene();
					break;
				}
			}

			if (isFirst)
			{
				SpringTreeAddWaterPromptUI.OpenView();
			}
		}
	}
	private void OnGetAwardCutsceneComplete(SpringTreeType treeType)
	{
		GetTreeAward(treeType);
	}
	/// <summary>
	/// Setting playedGetAwardCutscene first turns the tree's status to GotAward and blocks a second
	/// payout for it.
	/// </summary>
	private void GetTreeAward(SpringTreeType treeType)
	{
		SpringTreeInfo treeInfo = treeDataModel.GetTree(treeType);
		if (treeInfo != null && !treeInfo.playedGetAwardCutscene)
		{
			treeInfo.playedGetAwardCutscene = true;
			PropertyViewDelayInfo<int> goldDelayInfo = null;
			PropertyViewDelayInfo<EnergyStruct> energyDelayInfo = null;
			PropertyViewDelayInfo<int> starDelayInfo = null;
			
			// 发奖励
			for (int i = 0; i < treeInfo.treeConfItem.awardItems.Count; i++)
			{
				SystemAwardItem award = treeInfo.treeConfItem.awardItems[i];
				GameManager.Instance.User.GetAward(award, TrackGotSource.SpringTreeComplete);
				if (award.type == SysteItemType.Diamond)
				{
					// Each currency award gets a delay entry with an endless delay for its
					// property view; with two awards of one type only the last entry is kept, and
					// Energy and UnlimitEnergy share one slot.
					goldDelayInfo = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, award.num, false, false);
				}
				else if (award.type == SysteItemType.Energy)
				{
					energyDelayInfo = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(award.num, 0), false, false);
				}
				else if (award.type == SysteItemType.UnlimitEnergy)
				{
					energyDelayInfo = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(0, award.num), false, false);
				}
				else if (award.type == SysteItemType.Star)
				{
					starDelayInfo = UserInfo.Current.starPropertyView.AddDelayInfo(float.MaxValue, award.num, false, false);
				}
			}

			// 追踪统计
			Tracker.Instance.TrackTreeStateChange(treeInfo, 2, 0);
			Tracker.Instance.TrackGotTreeAward(treeInfo);
			// Close reason 2 for a reward cutscene Execute started, 1 for one requested through
			// TryPlayGetTreeAwardCutscene.
			Tracker.Instance.TrackCloseTree(treeInfo, _isAutoPlayGetAwardCutscene ? 2 : 1);

			// 奖励预览
			PopupPanelManager.Current.ShowOpenGiftView(
				new OpenGiftView.Data(
					treeInfo.treeConfItem.awardItems,
					"UIRewardAnimation/BonusGift",
					goldDelayInfo,
					energyDelayInfo,
					starDelayInfo,
					string.Empty,
					true,
					string.Empty,
					string.Empty,
					string.Empty,
					null as Action));
		}
	}

	/// <summary>
	/// The feature ends only when no tree is waiting to plant, growing or Luxuriant; trees that are
	/// GotAward or Expired do not block it. For example, trees [Expired, GotAward] end it and send
	/// the mail, while [GotAward] alone ends it without mail.
	/// </summary>
	private void CheckClose()
	{
		if (treeDataModel == null || treeDataModel.trees.Count <= 0)
		{
			return;
		}

		bool isEnd = true;
		bool playedExpiredWatered = false;
		for (int i = 0; i < treeDataModel.trees.Count; i++)
		{
			SpringTreeInfo treeInfo = treeDataModel.trees[i];
			SpringTreeStatus status = treeInfo.status;
			if (status == SpringTreeStatus.Expired)
			{
				playedExpiredWatered = true;
			}
			else if (status == SpringTreeStatus.WaitForPlayPlantCutscene ||
				status == SpringTreeStatus.Seed ||
				status == SpringTreeStatus.Germinant ||
				status == SpringTreeStatus.HasBranch ||
				status == SpringTreeStatus.Luxuriant)
			{
				isEnd = false;
				break;
			}
		}

		if (isEnd)
		{
			// Taken before Reset so the tracker can report the leftover water, negated, as water
			// used.
			int waterCount = treeDataModel.waterCount;

			Reset();

			Tracker.Instance.TrackUseWater(1, -waterCount, SpringTreeType.Undefined, treeDataModel.waterCount);

			if (playedExpiredWatered)
			{
				AddLocalMail();
			}

			// Close is raised before StateChanged, after the data has been reset.
			EventManager.ExecuteEvent("SpringTree.Close");
			EventManager.ExecuteEvent("SpringTree.StateChanged");
		}
	}

	private void AddLocalMail()
	{
		string mailID = "Localmail_Promotion_SpringSale";
		MailManager.current.AddLocalMail(mailID, MailData.EMailType.LocalMail);
	}

	/// <summary>
	/// Each level win adds one water while CanGetRewardWhenPassLevel holds.
	/// </summary>
	public void OnLevelWined(LevelStatus status)
	{
		if (CanGetRewardWhenPassLevel())
		{
			AddWater(1);
		}
	}

	/// <summary>
	/// Needs at least one tree, the feature open, and time left by RemainDuration.
	/// </summary>
	public bool CanGetRewardWhenPassLevel()
	{
		return treeDataModel != null && treeDataModel.trees.Count > 0 && isOpen && RemainDuration() > 0;
	}

	/// <summary>
	/// A tree of the same type is first removed, with a RemoveTree event and close reason 3, and
	/// the new one replaces it carrying the last recorded activity id; Undefined is rejected with
	/// null.
	/// </summary>
	public SpringTreeInfo AddNewTree(SpringTreeType treeType, long timestamp)
	{
		if (treeDataModel == null)
		{
			MTDebug.LogError("[SpringSale] 获得新树失败，treeDataModel=null");
			return null;
		}
		if (treeType != SpringTreeType.Undefined)
		{
			SpringTreeInfo treeInfo = treeDataModel.GetTree(treeType);
			if (treeInfo != null)
			{
				EventManager.ExecuteEvent<SpringTreeType>("SpringTree.RemoveTree", treeInfo.treeType);
				treeDataModel.trees.Remove(treeInfo);
				Tracker.Instance.TrackCloseTree(treeInfo, 3);
			}
			treeInfo = new SpringTreeInfo(treeType, timestamp);
			treeInfo.activityId = treeDataModel.lastActivityId;
			treeDataModel.trees.Add(treeInfo);
			GameManager.Instance.MarkUserDataSyncIsDirty();

			Tracker.Instance.TrackGotNewTreee(treeInfo);

			EventManager.ExecuteEvent<SpringTreeType>("SpringTree.AddNewTree", treeType);
			EventManager.ExecuteEvent("SpringTree.StateChanged");

			return treeInfo;
		}
		else
		{
			MTDebug.LogError("[SpringSale] 获得新树失败，treeType=Undefined");
			return null;
		}
	}

	/// <summary>
	/// Started on request for one tree: unlike the automatic path it only needs the tree to be
	/// Luxuriant, not its countdown to be over.
	/// </summary>
	public bool TryPlayGetTreeAwardCutscene(SpringTreeType treeType)
	{
		if (GameManager.Instance.IsActiveMainMapScene() &&
			!isPlayingAnyCutscene &&
			treeDataModel != null)
		{
			SpringTreeInfo treeInfo = treeDataModel.GetTree(treeType);
			if (treeInfo != null && treeInfo.status == SpringTreeStatus.Luxuriant)
			{
				MapType currentMapType = GameManager.Instance.User.CurrentMap;
				bool isFirstTime = !PlayedAnyGetAwardCutscene();
				string getAwardCutscenePath = SpringTreeCutsceneConf.Instance.GetGetAwardCutscenePath(currentMapType, isFirstTime, treeType);
				if (!string.IsNullOrEmpty(getAwardCutscenePath))
				{
					SpringTreeMapController.Current.SetCurrentTreeType(treeType);
					string cutscenePath = string.Format("Assets/Art/AbResources/Activity/SpringSale/Cutscenes/{0}.prefab", getAwardCutscenePath);
					Cutscene cutscene = PlayCutscene(cutscenePath);
					if (cutscene != null)
					{
						_curPlayingCutscenePath = cutscenePath;
						_isPlayingGetAwardCutscene = true;
						_isAutoPlayGetAwardCutscene = false;
						_curPlayingGetAwardCutsceneTreeType = treeType;
					}
					else
					{
						MTDebug.LogErrorFormat("[SpringSale] 播放移栽剧情失败，treeType:{0}, isFirstTime:{1}, cutscenePath={2}",
							treeType,
							isFirstTime,
							cutscenePath);
					}
					return cutscene != null;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Takes the largest countdown among trees that have not been rewarded, then raises it to the
	/// activity's time left if that is larger, e.g. trees at 100 and 50 with 300 left on the
	/// activity give 300.
	/// </summary>
	public float RemainDuration()
	{
		float remainDuration = 0;
		if (treeDataModel != null)
		{
			for (int i = 0; i < treeDataModel.trees.Count; i++)
			{
				SpringTreeInfo treeInfo = treeDataModel.trees[i];
				if (treeInfo.status != SpringTreeStatus.GotAward &&
					treeInfo.remainDuration > remainDuration)
				{
					remainDuration = treeInfo.remainDuration;
				}
			}
		}
		// 在螺旋丸3.0支持的春促中，活动的时长也表示该活动的持续时间。
		// 弹出春促窗口或者活动以及入口表现都基于该方法的返回值。be careful.
		if (PromotionSpring.Instance.IsOpen)
		{
			double activityRemainTime = ActivityManager.Instance.GetTimeLeft(ActivityType.Feature_Spring_Sale);
			if (activityRemainTime > remainDuration)
			{
				remainDuration = (float) activityRemainTime;
			}
		}
		
		return remainDuration;
	}

	/// <summary>
	/// Only Seed, Germinant and HasBranch trees take water, and only when the pool holds at least
	/// the requested amount. For example, with luxuriantNeedWaterCount 5, a tree at 4 watered with
	/// 1 reaches 5, becomes Luxuriant and is tracked a second time.
	/// </summary>
	public WaterTreeResult WaterTree(SpringTreeType treeType, int waterCount)
	{
		if (!isOpen ||
			!IsResReady ||
			RemainDuration() <= 0 ||
			treeDataModel == null)
		{
			return WaterTreeResult.Fail;
		}

		SpringTreeInfo treeInfo = treeDataModel.GetTree(treeType);
		if (treeInfo != null)
		{
			SpringTreeStatus treeInfoStatus = treeInfo.status;
			if (treeInfoStatus == SpringTreeStatus.Seed ||
				treeInfoStatus == SpringTreeStatus.Germinant ||
				treeInfoStatus == SpringTreeStatus.HasBranch)
			{
				if (treeDataModel.waterCount >= waterCount)
				{
					treeInfo.waterCount += waterCount;
					treeInfo.lastWateringTimestamp = TimeUtil.GetUTCTimestamp(true);
					UseWater(waterCount);
					Tracker.Instance.TrackUseWater(0, waterCount, treeType, treeDataModel.waterCount);
					Tracker.Instance.TrackTreeStateChange(treeInfo, 0, waterCount);
					if (treeInfo.status == SpringTreeStatus.Luxuriant)
					{
						Tracker.Instance.TrackTreeStateChange(treeInfo, 1, 0);
					}
					return WaterTreeResult.Success;
				}
				else
				{
					return WaterTreeResult.WaterNotEnough;
				}
			}
			else if (treeInfoStatus == SpringTreeStatus.Luxuriant)
			{
				return WaterTreeResult.TreeAlreadyLuxuriant;
			}
			else if (treeInfoStatus == SpringTreeStatus.GotAward)
			{
				return WaterTreeResult.TreeAlreadyGotReward;
			}
			else if (treeInfoStatus == SpringTreeStatus.Expired)
			{
				return WaterTreeResult.TreeExpired;
			}
			else
			{
				return WaterTreeResult.Fail;
			}
		}
		else
		{
			return WaterTreeResult.TreeNotExist;
		}
	}

	/// <summary>
	/// Same gates as WaterTree, asking whether a single unit of water could be used now.
	/// </summary>
	public bool CanWaterTree(SpringTreeType treeType)
	{
		if (!isOpen ||
			!IsResReady ||
			RemainDuration() <= 0 ||
			treeDataModel == null)
		{
			return false;
		}

		SpringTreeInfo treeInfo = treeDataModel.GetTree(treeType);
		if (treeInfo != null)
		{
			SpringTreeStatus treeInfoStatus = treeInfo.status;
			if (treeInfoStatus == SpringTreeStatus.Seed ||
				treeInfoStatus == SpringTreeStatus.Germinant ||
				treeInfoStatus == SpringTreeStatus.HasBranch)
			{
				return treeDataModel.waterCount >= 1;
			}
		}
		return false;
	}

	public void ClearWater()
	{
		if (treeDataModel != null)
		{
			treeDataModel.waterCount = 0;
			GameManager.Instance.MarkUserDataSyncIsDirty();
		}	
	}

	/// <summary>
	/// Non-positive counts are ignored.
	/// </summary>
	public void AddWater(int count)
	{
		if (count > 0 && treeDataModel != null)
		{
			treeDataModel.waterCount += count;
			GameManager.Instance.MarkUserDataSyncIsDirty();
			Tracker.Instance.TrackGotWater(count, treeDataModel.waterCount);
		}
	}
	/// <summary>
	/// Non-positive counts are ignored, and the pool is clamped so it never goes below zero.
	/// </summary>
	public void UseWater(int count)
	{
		if (count > 0 && treeDataModel != null)
		{
			treeDataModel.waterCount -= count;
			treeDataModel.waterCount = Math.Max(treeDataModel.waterCount, 0);
			GameManager.Instance.MarkUserDataSyncIsDirty();
		}
	}

	/// <summary>
	/// Whether anything is cleared depends on SpringTreeDataModel.Reset, which acts only for the
	/// current user.
	/// </summary>
	public void Reset()
	{
		if (treeDataModel != null)
		{
			treeDataModel.Reset();
			GameManager.Instance.MarkUserDataSyncIsDirty();
		}
	}
}
