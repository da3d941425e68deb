/*
 * Runs the game's startup, holds the local user, switches between the launcher, map, level and
 * editor scenes, and decides when missing asset bundles are downloaded. Launch passes through a
 * callback chain (stream assets, then the bundle manager, then configs) into the InitGame
 * coroutine. That coroutine sets up each subsystem one frame apart and only at the end marks the
 * game as launched; download status work and most per-frame work wait for that flag. Each scene
 * switch calls ExitScene while CurrSceneType still names the scene being left. Pause and quit
 * write the user to an encrypted local file that InitUser reads back at startup.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

using BigInt = System.UInt64;
using MiniJSON;
using QuabeRex;
using QuabeRex.Utils;
using QuabeRex.IAP;
using QuabeRex.Actions;
using QuabeRex.Purchase;



using LevelEditor;

/// <summary>
/// Game manager.
/// </summary>
public partial class GameManager : QuabeRex.Singleton<GameManager> 
{
	/// <summary>
	/// Event raised at the end of every UpdateDownloadResourceStatus pass that runs after launch,
	/// so UI can re-read the download state.
	/// </summary>
	public static string ResourceDownloadStatusChange = "GameManagerResourceDownloadStatusChange";
	/// <summary>
	/// Raised from OnApplicationPause with the pause flag as its argument, before any saving or
	/// timer changes.
	/// </summary>
	public static string EVENT_APP_PAUSE = "GameManager.EVENT_APP_PAUSE";
	public static string EVENT_APP_WILL_QUIT = "GameManager.EVENT_APP_WILL_QUIT";

	public bool viewAllSkins = false;

	/// <summary>
	/// Set only at the very end of InitGame. Until then UpdateDownloadResourceStatus returns at
	/// once and Update does nothing beyond the local upload tick.
	/// </summary>
	bool _isLaunched = false;

	private UserModel _user;

	/// <summary>
	/// True when no user file (or an empty one) was found at startup and a fresh UserModel was
	/// created.
	/// </summary>
	private bool _newInstallUser = false;

	/// <summary>
	/// Reason given for the next map change; each Goto method overwrites it, except GotoMapScene
	/// called with Invalid.
	/// </summary>
	public TrackChangeMapActionType MapChangeActionType;

	private AdjustHelper _adjustHelper;

	private static string asycSceneName;

	public FacebookConnectAwardStatus connectFacebookAwardStatus;

	/// <summary>
	/// Static so it still reads correctly while the singleton is being torn down; QuitGame clears
	/// it before quitting.
	/// </summary>
	private static bool _gameIsActive = true;

	public static bool GameIsActive { get { return _gameIsActive; } }

	public delegate void OnLaunchComplete();
	public event OnLaunchComplete LaunchComplete;

	public bool isLaunched { get { return _isLaunched; } }

	public UserModel User { get { return _user; } }

	/// <summary>
	/// Returns false until InitUser has created the user, so it is safe to call during launch.
	/// </summary>
	public bool IsActivityMap() {
		if (User == null) {
			return false;
		}
		return AreaConfig.IsActivityMap(User.CurrentMap);
	}

	public bool IsTimeLimitedDecorMap() {
		if (User == null) {
			return false;
		}
		return AreaConfig.IsTimeLimitedDecorMap(User.CurrentMap);
	}

	public bool NewInstallUser { get { return _newInstallUser; } }

	public AdjustHelper AdjustHelper { get { return _adjustHelper; } }

	/// <summary>
	/// Adds the component at most once; Awake calls it, and later calls reuse the same instance.
	/// </summary>
	public void InitAdjustHelper() {
		if (_adjustHelper == null) {
			_adjustHelper = gameObject.AddComponent<AdjustHelper>();
		}
	}

    /// <summary>
    /// Registers the user, network, download and FPS listeners, resets the scene timer, registers
    /// the bubble prefab paths, then adds and configures the server, attribution and social helper
    /// components. None of this waits for Launch, so these handlers can fire before _isLaunched is
    /// set. UpdateDownloadResourceStatus guards itself against that case.
    /// </summary>
    void Awake()
    {


        EventManager.RegisterEvent<UserModel>(UserModel.FRIEND_LIST_CHANGE_EVENT, OnUserFriendListChanged);
        EventManager.RegisterEvent(UserModel.FACEBOOK_TAG_CHANGED, OnFaceBookTagChanged);
        EventManager.RegisterEvent(UserModel.ServerOverriderEvent, UpdateCharactorAssetDownloader);

        EventManager.RegisterEvent(NetworkStatus.ConnectivityChange, UpdateDownloadResourceStatus);
		EventManager.RegisterEvent(NetworkStatus.ConnectTypeChange, UpdateDownloadResourceStatus);

		EventManager.RegisterEvent<AssetDownloader.ErrorType, AssetInfo, string> ("AssetBundleManager.DownloadMissingAssetFailed", OnAssetDownloadFailed);
		EventManager.RegisterEvent<AssetInfo>("AssetBundleManager.DownloadMissingAssetStart", OnAssetDownloadStart);
		EventManager.RegisterEvent<AssetInfo>("AssetBundleManager.DownloadMissingAssetComplete", OnAssetDownloadComplete);
		// The whole-queue failure event carries only an error type, so a lambda throws it away and
		// just re-checks whether downloading should continue.
		EventManager.RegisterEvent<AssetDownloader.ErrorType>("AssetBundleManager.DownloadMissingAssetsFailed", (e) => UpdateDownloadResourceStatus());

        EventManager.RegisterEvent<string>(FPSHelper.EVENT_RECORD_FINISH, OnFPSEventRecordFinish);

        // A negative value resets the scene play-time counter and starts timing from now.
        SetSceneTimeStatus(-1);

		BubbleExtension.RegisterBubbleResoucePath<ImaginationBubble> ("Bubbles/ImaginationBubble");
		BubbleExtension.RegisterBubbleResoucePath<SpeechBubble> ("Bubbles/SpeechBubble");
		BubbleExtension.RegisterBubbleResoucePath<NoticeBubble> ("Bubbles/NoticeBubble");
			
		GameServerHelper gsh = gameObject.AddComponent<GameServerHelper>();
		gsh.signKey = "YOUR_SIGN_KEY";
		gsh.version = 1;
		gsh.urlCommon = "https://api.gameservice.example";
		gsh.urlTestCommon = "https://test.gameservice.example";
		gsh.urlGeneral = "https://general.gameservice.example";

		InitAdjustHelper ();

		// Init FacebookHelper
		var fb = gameObject.AddComponent<FacebookHelper>();
		fb.active = true;
		fb.appId = "YOUR_FACEBOOK_APP_ID";
		fb.nameSpaceName = "YOUR_FACEBOOK_NAMESPACE";
		fb.appUrlLink = "https://fb.me/YOUR_APP_LINK_ID";
        fb.localCachePicMaxCount = 20;
        fb.picTempMaxCount = 25;
        fb.picMaxDownloadCount = 15;
        LogEventHelper.Instance.Init();
        FirebaseEventHelper.Init();
 
    }

	/// <summary>
	/// Friend list changes for any other UserModel instance are ignored; only the one held in _user
	/// triggers map prefetching.
	/// </summary>
	private void OnUserFriendListChanged(UserModel usermodel) {
		if (usermodel != null && usermodel == _user) {
            UpdateMapResouceAssetsDownloaderByFriends ();
		}
	}

	private void OnFaceBookTagChanged() {
        UpdateMapResouceAssetsDownloaderByFriends ();
	}

	#region SolreTraEvent
	/// <summary>
	/// Only Cancel and Failed results are reported; successful payments are tracked through
	/// OnPurchaseResultEvent instead. Calls with an empty id are dropped before any lookup.
	/// </summary>
	void OnPurchaseFinished(string iapId, QuabeRex.Purchase.SolreTraResult result, string message){
		if (string.IsNullOrEmpty (iapId))
			return;
		if (result == QuabeRex.Purchase.SolreTraResult.Cancel || result == QuabeRex.Purchase.SolreTraResult.Failed) {
			IGameIapItem iapItem = GameIAPConfig.Instance.GetIAPItemById(iapId);
			Tracker.Instance.TrackPayFailed (QuabeRex.Purchase.SolreTraManager.Instance.PurchaseSourceVia (iapId), iapId, iapItem.iapKey, result, message);
		}
	}
	void OnPurchaseInitEvent (QuabeRex.Purchase.SolreTraInitEvent e, string message) {
		Tracker.Instance.TrackPurchaseInitEvent (e.ToString(), message);
	}
	void OnPurchasePurchaseEvent (QuabeRex.Purchase.SolreTraPurchaseEvent e, string iapId, string errorInfo, string message) {
		Tracker.Instance.TrackPurchasePurchaseEvent (e.ToString(), iapId, errorInfo, message);
	}

	/// <summary>
	/// The billing check stages are told apart by the string passed to TrackPayCheck: "0" when the
	/// item is added, "1" when the server check starts, "2" with the result code when it ends.
	/// </summary>
	void OnPurchaseBillingItemAdd(QuabeRex.PurchaseBillingItem item) {
		Tracker.Instance.TrackPayCheck (item, "0");
	}
	void OnPurchaseBillingItemCheckStart(QuabeRex.PurchaseBillingItem item) {
		Tracker.Instance.TrackPayCheck (item, "1");
	}
	void OnPurchaseBillingItemCheckEnd(QuabeRex.PurchaseBillingItem item, int result) {
		Tracker.Instance.TrackPayCheck (item, "2", result);
	}

	/// <summary>
	/// A result code of 0 with a known key counts as a completed payment. The item price is given
	/// in cents and turned into whole units for the social pay event, so 499 cents is reported as
	/// 4.99 in the item's currency code.
	/// </summary>
	void OnPurchaseResultEvent(QuabeRex.PurchaseResult result) {
        if (result.code == 0 && !string.IsNullOrEmpty (result.iapKey)) {
			int priceCents;
			string currencyCode;
			SolreTraManager.Instance.PriceCentsAndCurrencyOfItem (result.iapKey, out priceCents, out currencyCode);
			FacebookHelper.Instance.TrackPay (priceCents / 100f, currencyCode);
		}
	}
	#endregion

	#region 游戏启动

	/// <summary>
	/// Starts the launch chain. The guard only trips once InitGame has finished; the chain then
	/// continues through callbacks and does not return to this method.
	/// </summary>
	public void Launch() {
		if (_isLaunched) {
            return;
		}
		InitStreamAssetsManager ();
	}

	/// <summary>
	/// Moves the launcher's progress bar when it exists, so launch steps also work when no launcher
	/// UI is present.
	/// </summary>
	void RefreshLaunchProgress(float progress) {
		if (Launcher.instance != null && Launcher.instance.downloadProgressBar != null) {
			Launcher.instance.downloadProgressBar.Refresh(progress);
		}
	}

	void InitStreamAssetsManager() {
        RefreshLaunchProgress(0.1f);
        Tracker.Instance.TrackGameLaunchStep(GameLaunchStep.InitStreamAssets);
        StreamAssetsManager.Instance.Init (InitAssetBundleManager);
	}

	/// <summary>
	/// Next launch step, run as the stream-assets callback. Configs load only when the bundle
	/// manager reports code 0. Any other code is logged, and the chain stops there, so launch never
	/// completes.
	/// </summary>
	void InitAssetBundleManager() {
        RefreshLaunchProgress(0.2f);
        Tracker.Instance.TrackGameLaunchStep(GameLaunchStep.LoadAB);
		// 同一时刻只允许一个下载线程

		AssetBundleManager.Instance.Init ("d", GameConfig.CurrABPolicy(), GameConfig.ServerAssetsUrl, null, (int value) => {
			if (value != 0) {
				MTDebug.LogError ("[GameManager]Launch: AssetBundleManager.Init Failed! code = " + value);
			} else {
				//顺序下载
				AssetBundleManager.Instance.maxAssetDownloaders = 1;
				LoadConfigs ();
			}
		});
    }

	/// <summary>
	/// Subscribes before calling Load so a synchronous completion is not missed. OnConfigsLoaded
	/// unsubscribes, which keeps a later reload from restarting the launch.
	/// </summary>
	void LoadConfigs() {
        RefreshLaunchProgress(0.3f);
        Tracker.Instance.TrackGameLaunchStep(GameLaunchStep.LoadConfig);
		GameConfig gameConfig = GameConfig.Instance;
		Tracker.Instance.confVersion = gameConfig.confVersion;
		gameConfig.LoadComplete += OnConfigsLoaded;
		gameConfig.Load ();
	}

	void OnConfigsLoaded() {
        RefreshLaunchProgress(0.5f);
        GameConfig.Instance.LoadComplete -= OnConfigsLoaded;

		// Coroutines cannot be started outside play mode, so InitGame only runs while the
		// application is playing.
		if(Application.isPlaying)
			StartCoroutine (InitGame ());
	}

	/// <summary>
	/// Sets up each subsystem in a fixed order, yielding one frame after each one so the progress
	/// bar can redraw between steps. InitUser must come before the purchase, download-order and
	/// activity steps, which read User.
	/// </summary>
	IEnumerator InitGame() {
        RefreshLaunchProgress(0.6f);
        Tracker.Instance.TrackGameLaunchStep(GameLaunchStep.InitGame);
        Tracker.Instance.TrackGameLaunchStep(GameLaunchStep.InitSoundManager);
        SoundManager.InitInstance ();
        RefreshLaunchProgress(0.65f);
        yield return null;
        Tracker.Instance.TrackGameLaunchStep(GameLaunchStep.InitPathHolder);
		PathHolder.Instance.Init ();
		RefreshLaunchProgress(0.7f);
		yield return null;
        Tracker.Instance.TrackGameLaunchStep(GameLaunchStep.InitUser);
        InitUser();
		RefreshLaunchProgress(0.75f);
		yield return null;
        Tracker.Instance.TrackGameLaunchStep(GameLaunchStep.InitTutorManager);
        TutorManager.Instance.Init();
		RefreshLaunchProgress(0.8f);
		yield return null;
        Tracker.Instance.TrackGameLaunchStep(GameLaunchStep.InitPurchaseSystem);
        InitPurchaseSystem ();
		RefreshLaunchProgress(0.85f);
		yield return null;
        Tracker.Instance.TrackGameLaunchStep(GameLaunchStep.InitBanCheck);
        InitBanChecker();
		RefreshLaunchProgress(0.9f);
		yield return null;
        Tracker.Instance.TrackGameLaunchStep(GameLaunchStep.InitUpdateABAssetsOrder);
        UpdateABResouceAssetsOrder();
		RefreshLaunchProgress(0.95f);
		yield return null;
        Tracker.Instance.TrackGameLaunchStep(GameLaunchStep.InitTimeManager);
        TimeManager.Instance.Init();
		RefreshLaunchProgress(0.97f);
		yield return null;
        Tracker.Instance.TrackGameLaunchStep(GameLaunchStep.InitActivityManager);
		ActivityManager.Instance.OnGameInited();
        RefreshLaunchProgress(0.98f);
        yield return null;
        Tracker.Instance.TrackGameLaunchStep(GameLaunchStep.InitSocial);
        UnitySocial.Instance.Init();
        RefreshLaunchProgress(0.99f);
        yield return null;
        Tracker.Instance.TrackGameLaunchStep(GameLaunchStep.InitPromotionManager);
        PromotionManager.Instance.Init();
        RefreshLaunchProgress(1.0f);
        yield return null;
        if (Launcher.instance != null && Launcher.instance.downloadProgressBar != null)
        {
            Launcher.instance.downloadProgressBar.gameObject.SetActive(false);
            Launcher.instance._randomLoadingTips.enabled = false;
        }

        // When a consent manager exists, the loading overlay is hidden and launch waits frame by
        // frame for as long as blockLaunch stays true. The overlay is restored afterwards.
        if (GDPRManager.instance != null) {
            Tracker.Instance.TrackGDPRCheckStep(GDPRCheckStep.Start);
            UIManager.Instance.HideUILoadingOverlay();
            GDPRManager.instance.TryOpenConsentUI();
            while(GDPRManager.instance.blockLaunch) {
                yield return null;
            }
            Tracker.Instance.TrackGDPRCheckStep(GDPRCheckStep.Success);
            if (GDPRManager.instance != null) {
                GDPRManager.instance.Release();
            }
            UIManager.Instance.ShowUILoadingOverlay();
            yield return null;
        }

        // The flag is set before LaunchComplete fires, so listeners see isLaunched as true. The
        // final status update is the first one that is not skipped by the launch guard.
        _isLaunched = true;
        if (LaunchComplete != null) {
            LaunchComplete();
        }
        UpdateDownloadResourceStatus();
    }
    #endregion

    public void OnUserDataUpdated() {
		SaveData ();
	}
	/// <summary>
	/// Registers the billing and purchase listeners before purchaseManager.Init, so events raised
	/// while it initialises are caught. Only IAP items with a positive default price are handed to
	/// the platform. The PurchaseFinished listener is added after Init.
	/// </summary>
	void InitPurchaseSystem() {
        PurchaseBillingHelper billingHelper = gameObject.AddComponent<PurchaseBillingHelper>();
        billingHelper.appId = "YOUR_BILLING_APP_ID";
        billingHelper.signKey = "YOUR_SIGN_KEY";
        billingHelper.baseUrl = "https://billing.gameservice.example/api";

        EventManager.RegisterEvent<QuabeRex.PurchaseBillingItem>(SolreTraBillingHelper.PurchaseBillingItem_AddEvent, OnPurchaseBillingItemAdd);
        EventManager.RegisterEvent<QuabeRex.PurchaseBillingItem>(SolreTraBillingHelper.PurchaseBillingItem_CheckStartEvent, OnPurchaseBillingItemCheckStart);
        EventManager.RegisterEvent<QuabeRex.PurchaseBillingItem, int>(SolreTraBillingHelper.PurchaseBillingItem_CheckEndEvent, OnPurchaseBillingItemCheckEnd);
        EventManager.RegisterEvent<QuabeRex.PurchaseResult>(SolreTraBillingHelper.PurchaseResultEvent, OnPurchaseResultEvent);

        EventManager.RegisterEvent<SolreTraInitEvent, string> (SolreTraManager.InitEvent, OnPurchaseInitEvent);
        EventManager.RegisterEvent<SolreTraPurchaseEvent, string, string, string> (SolreTraManager.PurchaseEvent, OnPurchasePurchaseEvent);

        SolreTraManager purchaseManager = gameObject.AddComponent<SolreTraManager>();
        purchaseManager.waitServerCheckTimeLength = 30.0f;
        purchaseManager.debugInfo = true;

        MTIPurchasePlatformInfo info = new MTIPurchasePlatformInfo();
        info.version = 0;

        for (int i = 0; i < GameIAPConfig.Instance.allIapItems.Count; ++i) {
            IGameIapItem iapItem = GameIAPConfig.Instance.allIapItems[i];
            if(iapItem.defaultPrice > 0)
                info.items.Add(iapItem.iapId, new MTIPurchasePlatformItem(iapItem.iapId, iapItem.defaultPrice, (MTIPurchasePlatformItemType)iapItem.type));
        }

        purchaseManager.Init(info);
        EventManager.RegisterEvent<string, SolreTraResult, string>(SolreTraManager.PurchaseFinished, OnPurchaseFinished);
    }

    /// <summary>
    /// Loads the saved user from user.db in persistent storage: it decrypts the bytes with mtcryKey
    /// and parses them as JSON. A missing or empty file marks a new install and builds a default
    /// user.
    /// </summary>
    void InitUser() {
		var userDataContent = FileUtil.SafeReadAllBytes(Application.persistentDataPath + "/user.db");
		if (userDataContent != null && userDataContent.Length > 0) {
			string jsonStr = MTXxtea.MTXXTea.DecryptToString(userDataContent, mtcryKey);
			MTJSONObject mtjsobj = StringUtil.DeserializeFromStringToMTJson(jsonStr);

			// A file that decrypts but does not parse still produces a user: the alert is shown
			// and UserModel.Create receives a null object.
			if (mtjsobj == null) {//json string解析有问题，用户数据会出错
				AlertInfo alertInfo = new AlertInfo();
				alertInfo.content = LangConfig.Current.GetLangByKey("common.userDataException");

				PopupPanelManager.Current.ShowAlert(PopupPanelType.Alert_UserDataException, alertInfo, AlertType.OK);
			}

			_user = UserModel.Create(true, mtjsobj, UserDataDeserializeType.Local);

        } else {
            _newInstallUser = true;
            _user = UserModel.Create (true, null, UserDataDeserializeType.Local);
            Tracker.Instance.TrackInstall ();
            Tracker.Instance.TrackDeviceInfo();
        }
        Tracker.Instance.TrackDebugASTC();
        Tracker.Instance.CheckTrackChangeId ();
        _user.OnUserLogin (true);

        FacebookHelper.Instance.InitUserInfo();

        // Runs only when FacebookHelper reports no logged-in session. It asks the server for the
        // friend list and tracks the Facebook and non-Facebook friend counts from the data already
        // held in the user.
        if (!FacebookHelper.Instance.IsLoggedIn)
        {
            GameServerHelper.Instance.GetFriendList(false);

            int fbFriendCount = _user.GetFBFriendCount ();
            Tracker.Instance.FriendsCount (fbFriendCount, GameManager.Instance.User.GetFriendCount () - fbFriendCount);
        }

        HopVideoAds.instance.SetUID (_user.devId);
    }

	#region Ban processing
	QuabeRex.BanChecker _banChecker;

    /// <summary>
    /// Uses the checker's implicit bool conversion, so this returns false while no checker is set.
    /// </summary>
    public bool IsBan() {
       
        return _banChecker && _banChecker.IsBan();
    }

	/// <summary>
	/// 初始化黑名单检查工具
	/// </summary>
	void InitBanChecker()
	{
	}

	#endregion

	#region level logic

	/// <summary>
	/// Reads -1 when no level is in progress; ExitScene clears the status when it leaves a level
	/// scene.
	/// </summary>
	public  int currLevel { get { return (_currLevelStatus != null ? _currLevelStatus.Level : -1); } }

	LevelStatus _currLevelStatus = null;
	/// <summary>
	/// 当前关卡信息
	/// </summary>
	public LevelStatus CurrLevelStatus { get { return  _currLevelStatus; } set { _currLevelStatus = value; } }

	GameResult _gameResult = GameResult.Quit;

	public BigInt intoMapCount = 0;
	BigInt _gameResultCount = 0;

	/// <summary>
	/// Setting the same result again increments the count, and a different result replaces it and
	/// resets the count to 0. For example, Win, Win, Win leaves the count at 2, and a later Quit
	/// sets it back to 0.
	/// </summary>
	public GameResult GameResult { 
		get { 
			return _gameResult;
		}
		set { 
			if (_gameResult == value) {
				_gameResultCount += 1;
			} else {
				_gameResult = value;
				_gameResultCount = 0;
			}
		}
	}
	public BigInt GameResultCount { get { return _gameResultCount; } }

	#endregion

    #region  初始化资源

    /// <summary>
    /// Lets downloads run on a mobile data connection; without it, only Wi-Fi allows downloading
    /// once the necessary bundles are in place.
    /// </summary>
    bool _canDownloadAtCarrierData = false;
	bool _hasDownloadNecessaryAssetBundle = false;
	float _lastUpdateDownloadResourceStatusTime = 0;

	/// <summary>
	/// Setting either flag re-runs UpdateDownloadResourceStatus immediately, so the change starts
	/// or stops downloading right away.
	/// </summary>
	public bool CanDownloadAtCarrierData { 
		get { 
			return _canDownloadAtCarrierData;
		}
		set {
			_canDownloadAtCarrierData = value;
			UpdateDownloadResourceStatus ();
		}
	}


	/// <summary>
	/// Snapshot taken when a single asset download starts; the completion and failure handlers use
	/// it to report bytes and seconds spent on that attempt alone.
	/// </summary>
	public class AssetDownloadStartInfo {
		public  AssetInfo asset = null;
		public double startTime = 0;
		public int bytesDownloadedAtStart = 0;
	}

	Dictionary<AssetInfo, AssetDownloadStartInfo> _downloadInfoMap = new Dictionary<AssetInfo, AssetDownloadStartInfo>();

	/// <summary>
	/// Reports the bytes and time for this attempt, then drops the start entry. For example, 1000
	/// bytes at start and 5000 now gives 4000. Without a start entry, both values are reported as
	/// 0.
	/// </summary>
	public void OnAssetDownloadFailed (AssetDownloader.ErrorType error, AssetInfo info, string errorMessage) {
		int bytesDownloaded = 0;
		double time = 0;
		if (_downloadInfoMap.ContainsKey(info)) {
			AssetDownloadStartInfo startInfo = _downloadInfoMap [info];
			bytesDownloaded = info.bytesDownloaded - startInfo.bytesDownloadedAtStart;
			time = TimeUtil.GetUTCTimestamp() - startInfo.startTime;

			_downloadInfoMap.Remove (info);
		}

		Tracker.Instance.TrackADDownloadResult ((int)error, info, bytesDownloaded, time, errorMessage);
	}

	/// <summary>
	/// A repeated start for the same asset overwrites the earlier snapshot. The tracker gets code
	/// -1 to mark the start.
	/// </summary>
	public void OnAssetDownloadStart (AssetInfo info) {
		AssetDownloadStartInfo startInfo = new AssetDownloadStartInfo();
		startInfo.asset = info;
		startInfo.bytesDownloadedAtStart = info.bytesDownloaded;
		startInfo.startTime = TimeUtil.GetUTCTimestamp();
		_downloadInfoMap [info] = startInfo;

		Tracker.Instance.TrackADDownloadResult (-1, info, 0, 0, null);
	}

	/// <summary>
	/// Reported with code 0. It then re-checks the download status, so downloading stops once no
	/// more are needed or conditions have changed.
	/// </summary>
	public void OnAssetDownloadComplete (AssetInfo info) {
		int bytesDownloaded = 0;
		double time = 0;
		if (_downloadInfoMap.ContainsKey(info)) {
			AssetDownloadStartInfo startInfo = _downloadInfoMap [info];
			bytesDownloaded = info.bytesDownloaded - startInfo.bytesDownloadedAtStart;
			time = TimeUtil.GetUTCTimestamp() - startInfo.startTime;

			_downloadInfoMap.Remove (info);
		}

		Tracker.Instance.TrackADDownloadResult (0, info, bytesDownloaded, time);

		UpdateDownloadResourceStatus ();
	}

	/// <summary>
	/// Only sets a flag; Update does the prefetch on its next frame after launch. The flag starts
	/// true, so this runs once after launch even if nothing calls this method.
	/// </summary>
	public void MarkUpdateMapResouceAssetsDownloaderByCurrUser () {
		_currUserModelTaskChanged = true;
	}

	private bool _currUserModelTaskChanged = true;

	/// <summary>
	/// Pushes bundle downloads to the front of the queue in stages: area items first, then the
	/// auto-download list, then the necessary bundles of each active map entrance, then the sale
	/// images, the character bundles and finally all packed bundles. The area items are walked in
	/// reverse, so index 0 is the last one raised.
	/// </summary>
	public void UpdateABResouceAssetsOrder() {
		AreaConfig config = AreaConfig.Current;
		for (int i = config.items.Count - 1; i > -1; --i) {
			AreaItem areaItem = config.items [i];
			areaItem.SetMissingAssetsHighestPriority();
        }
        //预载文件
        for (int i = 0; i < GameConfig.AUTO_DOWNLOAD_AB.Length; i++)
        {
            // Lowercases the shared name arrays in place before each lookup; later calls find the
            // names already lowercased.
            GameConfig.AUTO_DOWNLOAD_AB[i] = GameConfig.AUTO_DOWNLOAD_AB[i].ToLower();
            if (AssetBundleManager.Instance.HasMissingAssets(true, GameConfig.AUTO_DOWNLOAD_AB[i]))
            {
                AssetBundleManager.Instance.SetMissingAssetsHighestPriority(true, GameConfig.AUTO_DOWNLOAD_AB[i]);
                AssetBundleManager.Instance.DownloadMissingAssets(true, GameConfig.AUTO_DOWNLOAD_AB[i]);

            }
        }

       
        foreach (var info in RoomAbInfo.AB_ALL_NESSARY_NAMES) {
			AreaItem areaItem = AreaConfig.Current.mapEntrance[info.Key];
			// The necessary bundles of an entrance are fetched only when that area is active for
			// the current user.
			if (areaItem.IsActive(User)) {
				for (int i = 0; i < info.Value.Length; ++i) {
                    info.Value[i] = info.Value[i].ToLower();
                    if (AssetBundleManager.Instance.HasMissingAssets(true, info.Value[i])) {
						AssetBundleManager.Instance.SetMissingAssetsHighestPriority(true, info.Value[i]);
						AssetBundleManager.Instance.DownloadMissingAssets(true, info.Value[i]);
					}
				}
			}
		}
        //添加iap促销礼包图片的下载
        if (BirdLoginController.Instance.GetUserModel().purchaseGift
            && AssetBundleManager.Instance.HasMissingAssets(true, "valentinesale.ab"))
        {
            AssetBundleManager.Instance.SetMissingAssetsHighestPriority(true, "valentinesale.ab");
             AssetBundleManager.Instance.DownloadMissingAssets(true, "valentinesale.ab");

        }
        UpdateCharactorAssetDownloader();

		// 下载所有打包的AssetBundle
		HashSet<string> packedABNames = AssetBundleManager.Instance.GetPackedABNames();
		foreach (string abName in packedABNames) {
			if (AssetBundleManager.Instance.HasMissingAssets(true, abName)) {
				AssetBundleManager.Instance.SetMissingAssetsHighestPriority(true, abName);
				AssetBundleManager.Instance.DownloadMissingAssets(true, abName);
			}
        }
	}

	/// <summary>
	/// For each unlocked character, the bundle name is the lowercased key plus ".ab". Characters
	/// whose bundle the manager does not know are skipped. A matching model bundle from
	/// CHARACTER_MODEL_NAMES is downloaded as well. Nothing is done when no user exists.
	/// </summary>
	public void UpdateCharactorAssetDownloader() {
		if (User != null) {
			var charactersModel = User.GetDataModel<CharacterInfoUserModel> ();
			foreach (var info in charactersModel.unlockedCharacters) {
				string charactorName = info.Key.ToLower();
				string charactorABName = charactorName + ".ab";
				if (!AssetBundleManager.Instance.HasAssetInfo (true, charactorABName)) {
					continue;
				}
				if (AssetBundleManager.Instance.HasMissingAssets (true, charactorABName)) {
					AssetBundleManager.Instance.DownloadMissingAssets (true, charactorABName);
				}
				if (RoomAbInfo.CHARACTER_MODEL_NAMES.ContainsKey (charactorName)) {
					string modelName = RoomAbInfo.CHARACTER_MODEL_NAMES [charactorName];
					if (AssetBundleManager.Instance.HasMissingAssets (true, modelName)) {
						AssetBundleManager.Instance.DownloadMissingAssets (true, modelName);
					}
				}
			}
		}
	}

	// by朋友的地图 最大地图数目
	public void UpdateMapResouceAssetsDownloaderByFriends () {
		// Collects each distinct MaxRoom among the user's Facebook friends, so an area shared by
		// several friends is prefetched only once.
		if (_user == null){
            return;
		}
		List<FriendModel> myFBFriends = _user.GetFriendsByType (FriendActionType.None, FriendType.Facebook);
		if (myFBFriends == null || myFBFriends.Count == 0){
			return;
		}
		HashSet<string> maxRooms = new HashSet<string> ();
		foreach (FriendModel model in myFBFriends) {
			maxRooms.Add (model.MaxRoom);
		}
		foreach (string maxRoom in maxRooms) {
			UpdateMapResouceAssetsDownloader (maxRoom);
		}
	}

	/// <summary>
	/// Walks the area list in config order and requests missing assets for each item. Counting
	/// starts at the item whose id matches, and the walk stops preNum items after it. With preNum 0
	/// it stops at the match; with preNum 2 it also covers the next two items. An id that is never
	/// found means every item is visited.
	/// </summary>
	public void UpdateMapResouceAssetsDownloader (string maxAreaId, int preNum = 0) {
		if (string.IsNullOrEmpty(maxAreaId))
			return;

		// Negative counts are clamped to 0, so the stop point is never below the matching item.
		preNum = Math.Max (0, preNum);
		int preIndex = -1;
		AreaConfig config = AreaConfig.Current;
		foreach (AreaItem item in config.items) {
			string path = item.UnlockResourcePath();
            item.DownLoadMissingAsset();

			if (item.id == maxAreaId) {
				preIndex = 0;
			} else if(preIndex >= 0){
				preIndex++;
			}

			if(preNum == preIndex){
				break;
			}
		}
	}

	/// <summary>
	/// Same walk, but counting starts at the first area that is not active for the user. Update
	/// calls it with preNum 1, which covers every active area before that point, the first inactive
	/// one and one more.
	/// </summary>
	public void UpdateMapResouceAssetsDownloader(UserModel user, int preNum = 0) {
		if (user == null) {
			return;
		}
		preNum = Math.Max (0, preNum);
		int preIndex = -1;
		AreaConfig config = AreaConfig.Current;
		foreach (AreaItem item in config.items) {
			string path = item.UnlockResourcePath();
            item.DownLoadMissingAsset();

            if (preIndex < 0 && !item.IsActive(user)) {
				preIndex = 0;
			} else if(preIndex >= 0){
				preIndex++;
			}

			if(preNum == preIndex){
				break;
			}
		}
	}

	public bool HasDownloadNecessaryAssetBundle {
		get {
			return _hasDownloadNecessaryAssetBundle;
		}
		set {
			_hasDownloadNecessaryAssetBundle = value;
			UpdateDownloadResourceStatus ();
		}
    }

    /// <summary>
    /// Treats the disk as low when free space is under 10,000,000 bytes plus everything still
    /// queued. For example, 50,000,000 missing bytes need at least 60,000,000 free.
    /// </summary>
    public bool IsLowDiskSpace() {
		long freeDiskSpace = NativeUtil.GetFreeDiskSpace ();
		long currAssetDownloadBytes = AssetBundleManager.Instance.GetMissingAssetsBytesTotal ();
		return freeDiskSpace < 10000000 + currAssetDownloadBytes;
	}

	/// <summary>
	/// Decides whether bundle downloads should run. They run while the necessary bundles are still
	/// missing, regardless of network type. After that they run only on Wi-Fi or with carrier data
	/// allowed, and never on low disk space.
	/// </summary>
	void UpdateDownloadResourceStatus () {
		if (!_isLaunched)
			return;

		_lastUpdateDownloadResourceStatusTime = Time.time;

		bool shouldStop = true;
        bool isDownloading = AssetBundleManager.Instance.isDownloadingMissingAssets;
        
        if (!HasDownloadNecessaryAssetBundle)
        {
            shouldStop = false;
        }
        else if(NetworkStatus.Instance.IsConnectivity)
        {
            NetworkStatusConnectType type = NetworkStatus.Instance.ConnectType;
            if (type == NetworkStatusConnectType.Wifi)
                shouldStop = false;
            else if (CanDownloadAtCarrierData)
                shouldStop = false;
        }
		

		if (!shouldStop) {
			if (IsLowDiskSpace ()) {
				shouldStop = true;
			}
		}
        //可以下載的時候，AssetBundleManager會自動進行下載任務，不然則要停下
		if (shouldStop == isDownloading) {
			if (shouldStop) {
				AssetBundleManager.Instance.StopDownloadMissingAssets ();
			} else {
                AssetBundleManager.Instance.StartDownloadMissingAssets(true);
			}
		}

		EventManager.ExecuteEvent (ResourceDownloadStatusChange);
	}

    public void OnFPSEventRecordFinish(string eventType) {
        FPSHelper fps = FPSHelper.Instance;
        Tracker.Instance.TrackFPS (eventType, fps.EventAverageFPS (), fps.EventWarnFPSCount, fps.EventErrorFPSCount, fps.EventTimeCount);
    }

    #endregion

    #region Scene切换数据统计

    /// <summary>
    /// Assigning a value first copies the current type into LastSceneType, so setting the same type
    /// twice makes both equal.
    /// </summary>
    public SceneType CurrSceneType
    {
        get { return _currSceneType; }
        private set { _lastSceneType = _currSceneType; _currSceneType = value; }
    }

    public SceneType LastSceneType {
        get { return _lastSceneType; }
    }

    private SceneType _lastSceneType = SceneType.LauncherScene;
    private SceneType _currSceneType = SceneType.LauncherScene;
    private bool _hasLoadingScene = false;

    public bool HasLoadingScene {
        get { return _hasLoadingScene; }
    }

    private long _currSceneTimeStart = 0;
    private long _currSceneTimeCount = 0;

    /// <summary>
    /// Reading the total while the timer runs adds the time elapsed so far and restarts timing from
    /// now. For example, started at 100 and read at 130, it returns 30 more, with the start moved
    /// to 130.
    /// </summary>
    public long CurrSceneTimeCount {
        get {
            if (_currSceneTimeStart > 0) {
                SetSceneTimeStatus(1);
            }
            return _currSceneTimeCount;
        }
    }

    private Dictionary<string, GameObject> _cashObject = new Dictionary<string, GameObject>();

    /// <summary>
    /// Hands a cached object back active and removes it from the cache, so each object can be taken
    /// once. A missing key returns null.
    /// </summary>
    public GameObject GetCashObject(string key)
    {
        GameObject go;
        if(_cashObject.TryGetValue(key, out go))
        {
            go.SetActive(true);
            _cashObject.Remove(key);
        }
        return go;
    }

    public void RemoveCachedObject(string key)
    {
        GameObject go = null;
        if(_cashObject.TryGetValue(key, out go))
        {
            _cashObject.Remove(key);
            if(go != null)
            {
                Destroy(go);
            }
        }
    }

    /// <summary>
    /// A duplicate key returns false and leaves the object as it is. On success the object is moved
    /// under this manager, keeping its world position, and then deactivated.
    /// </summary>
    public bool AddCashObject(string key, GameObject value)
    {
        if(_cashObject.ContainsKey(key))
        {
            return false;
        }
        _cashObject.Add(key, value);
        value.transform.SetParent(this.transform, true);
        value.SetActive(false);
        return true;
    }

    /// <param name="value">0 => unactive, >0 => active, <0 => reset</param>
    public void SetSceneTimeStatus(int value) {
        long now = TimeUtil.GetUTCTimestamp(true);
        if (value < 0) {
            _currSceneTimeCount = 0;
            _currSceneTimeStart = now;
        } else if (value == 0) {
            if (_currSceneTimeStart > 0) {
                _currSceneTimeCount += now - _currSceneTimeStart;
            }
            _currSceneTimeStart = 0;
        } else {
            if (_currSceneTimeStart > 0) {
                _currSceneTimeCount += now - _currSceneTimeStart;
            }
            _currSceneTimeStart = now;
        }
    }
    #endregion

    #region 优先级UI管理

    /// <summary>
    /// Starts at one second; Update counts it down only after launch, so notice boxes stay blocked
    /// until about a second after launch finishes.
    /// </summary>
    float _lockShowNoticeBoxTimeLength = 1;
    public int LockShowNoticeBoxFrameCount  { get; set; }

    public void SetLockShowNoticeBoxTimeLength(float timeLength) {
        _lockShowNoticeBoxTimeLength = timeLength;
    }

    /// <summary>
    /// Notice boxes are blocked by either lock, an open box, the connecting or loading overlays, or
    /// any scene other than the launcher or map. On the map, the environment must be in normal or
    /// activity status, with no visit action and no blocking cutscene.
    /// </summary>
    public bool CanShowNoticeBox() {
        if (_lockShowNoticeBoxTimeLength > 0 || LockShowNoticeBoxFrameCount > 0) {
            return false;
        }

        if (UIBoxOverlay.HasBox()) {
            return false;
        }

		if(ConnectingServerCanvas.instance != null && ConnectingServerCanvas.instance.IsShowing)
		{
			return false;
		}

        if (LoadingTips.Instance != null && LoadingTips.Instance.isLoading)
        {
            return false;
        }


        if (CurrSceneType == SceneType.LauncherScene) {
            return _isLaunched && Launcher.active;
        } else if (CurrSceneType == SceneType.MapScene) {
            return (HopEnvController.Current.Status == HopEnvStatus.Normal || HopEnvController.Current.IsActivityStatus) &&
                MapManager.Current != null && !HopEnvController.Current.IsVisitAction &&
                CutsceneManager.Current != null && !CutsceneManager.Current.Has(CutsceneStartType.Block);
        }

        return false;
    }
    #endregion

    #region popup notice
    uint _showVersionLowCount = 0;
	/// <summary>
	/// Shown at most once per run, counted only when it actually opens. Every way of closing the
	/// alert opens the store page.
	/// </summary>
	public bool ShowVersionLow() {
		if (_showVersionLowCount != 0 || !CanShowNoticeBox())//version alert only show once
			return false;
		_showVersionLowCount++;
		AlertInfo alertInfo = new AlertInfo();
		alertInfo.content = LangConfig.Current.GetLangByKey("notice.sync.disable");
		alertInfo.escapeEvent = alertInfo.onCancel =  alertInfo.onClose = alertInfo.onEnsure = GotoStore;

		PopupPanelManager.Current.ShowAlert(PopupPanelType.Alert_UserDataDisSyncable, alertInfo, AlertType.Close);
		return true;
	}
    #endregion

    #region MapEditor

    /// <summary>
    /// ExitScene runs first, while the old scene type still applies. The edit level is passed
    /// through a static field on the editor controller.
    /// </summary>
    public void GotoLevelEditorScene(int level = 0) {
		MapChangeActionType = TrackChangeMapActionType.LevelEditor;
        ExitScene();
		TutorManager.Instance.active = true;
		LevelEditorController.editLevel = level;
        ChangeScene(SceneType.LevelEditorScene, true);
    }

    /// <summary>
    /// Turns off tutorials and gameplay tracking for the test run. Because testLevelConf is now
    /// set, GetLevelStatus builds a fresh LevelStatus. The activity manager is told about it after
    /// GotoLevelScene has stored it.
    /// </summary>
    public void TestLevelSeed(int level, int seed, MTJSONObject levelData) {
        LevelEditorController.testLevelConf = new LevelConfig(levelData.dict);
        LevelEditorController.testLevelSeed = seed;
        TutorManager.Instance.active = false;
        GamePlayTracker.Instance.active = false;
        this.GotoLevelScene(level);

		ActivityManager.Instance.OnLevelStart (CurrLevelStatus);
    }
    #endregion
    #region 场景切换

	public
	void GotoMapScene(TrackChangeMapActionType actionType = TrackChangeMapActionType.Invalid) {
        // Invalid means the caller gave no reason, so the previous action type is kept.
        if(actionType != TrackChangeMapActionType.Invalid) {
            MapChangeActionType = actionType;
        }

		// A banned user is tracked and stays in the current scene; ExitScene is not run.
		if(IsBan()) {
			Tracker.Instance.Track("ban", Application.systemLanguage.ToString(), _banChecker.CurrCountryCode);
			return;
		}
       

        // A pending editor test level sends the player back to the editor instead of the map.
        if (LevelEditorController.testLevelConf != null)
        {
            this.GotoLevelEditorScene(0);
            return;
        }

        ExitScene();
		GameConfig.Instance.CheckUpdate ();
        intoMapCount += 1;

        // Coming from the launcher, the map scene is set up in place with no loading scene. The
        // launcher's camera is turned off, and the launcher scene is unloaded in the background.
        if (isLauncherScene()) {
            CurrSceneType = SceneType.MapScene;
            SoundManager.Instance.OnSceneSwitched(SceneType.MapScene);
            LoadLevelBefore();
            // A stop notice saved by an earlier launch shows over the map (now the active scene) before the server is asked again.
            MaintenanceWatcher.Instance.Init();
            HopEnvController.Current.InitScene(true);
            Camera.main.gameObject.SetActive(false);
            StartCoroutine(OnUnloadSceneAsync(UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(SceneType.LauncherScene.ToString())));
            HopEnvController.Current.EnterMapTrack(GameManager.Instance.User.CurrentMap.ToString());
            DeepLink.Instance.OnLaunchGameEnd();
            // The map is shown at once (no loading screen to hide), so both map-entry events go out now.
            HopEnvController.Current.OnLoadingFinishedBeforeAnim(true);
            HopEnvController.Current.OnLoadingFinished(true);
        }
        else
        {
            ChangeScene(SceneType.MapScene, true);
        }
	}

    /// <summary>
    /// Waits for the unload to finish before freeing assets that no scene references any more.
    /// </summary>
    IEnumerator OnUnloadSceneAsync(AsyncOperation asyncOperation) {
        while (!asyncOperation.isDone) {
            yield return null;
        }
        Resources.UnloadUnusedAssets();
    }

	public void GotoLauncherScene () {
		MapChangeActionType = TrackChangeMapActionType.Login;
		ExitScene();
		ChangeScene (SceneType.LauncherScene, false);
    }

	/// <summary>
	/// Returns the matching stored status object (main, bonus or activity), so progress made in the
	/// level updates it. Editor test runs, and levels matched by none of these, get a new
	/// LevelStatus.
	/// </summary>
	public LevelStatus GetLevelStatus (int level) {
		LevelStatus status = null;

		if (LevelEditorController.testLevelConf == null) {
			if (level == User.LevelStatus.Level) {
				status = User.LevelStatus;
			} else if (level == BonusDataManager.Instance.BonusLevelStatus.Level) {
				status = BonusDataManager.Instance.BonusLevelStatus;
			} else {
				status = ActivityManager.Instance.GetLevelStatus (level);
			}
		}
		if (status == null) {
			status = new LevelStatus (User, level);
		}
		return status;
	}

    public void GotoLevelScene(int level) {
		MapChangeActionType = TrackChangeMapActionType.Level;
        ExitScene();
        GameServerHelper.Instance.GetAdsInfo ();
        _currLevelStatus = GetLevelStatus (level);
        ChangeScene(SceneType.LevelScene, true);
    }

    public bool isLauncherScene()
    {
        return CurrSceneType == SceneType.LauncherScene;
    }

    public bool isLevelScene() {
        return CurrSceneType == SceneType.LevelScene;
    }

    public bool isLevelEditorScene() {
        return CurrSceneType == SceneType.LevelEditorScene;
    }

    public bool isMapScene() {
		return CurrSceneType == SceneType.MapScene;
	}

	/// <summary>
	/// True only in the map scene while the user is in the normal map; false before a user exists.
	/// </summary>
	public bool IsMainMapScene() {
		if (User == null) {
			return false;
		}
		return isMapScene() && User.IsInNormalMap ();
	}

	/// <summary>
	/// False while a loading scene started by ChangeScene is still running, that is, until
	/// OnLoadingSceneFinish.
	/// </summary>
	public bool IsActiveMapScene () {
		return !_hasLoadingScene && CurrSceneType == SceneType.MapScene;
	}
    public bool IsActiveMainMapScene() {
        return IsActiveMapScene() && IsMainMapScene();
    }

    /// <summary>
    /// Must run before CurrSceneType changes, since it checks which scene is being left. A passed
    /// level resets its status to the next id: +1 for the main level, the bonus manager's next
    /// level, or the activity's next level. The status is then released.
    /// </summary>
    private void ExitScene() {
		FPSHelper.Instance.EndEventRecord ();

        if (isLevelScene())
        {
            TutorManager.UnRegist("level");
            _currLevelStatus.IsLastPass = _currLevelStatus.IsPass;
            if (_currLevelStatus.IsPass)
            {
                int newLevelId = 0;
                if (_currLevelStatus == User.LevelStatus)
                {
                    newLevelId = _currLevelStatus.Level + 1;
                }
                else if (_currLevelStatus == BonusDataManager.Instance.BonusLevelStatus)
                {
                    newLevelId = BonusDataManager.Instance.GetBonusLevel();
                }
                else
                {
                    newLevelId = ActivityManager.Instance.GetNextLevelId(_currLevelStatus.type);
                }


                _currLevelStatus.Reset(newLevelId);
            }
			_currLevelStatus = null;

        }
        else if (isMapScene())
        {
            TutorManager.UnRegist("map");
        }

		OrderActionManager.ClearActions ();
	}

    bool isEncry = true;

    /// <summary>
    /// Scene names must match SceneType names, since the type's string is used to load. With
    /// loading on, the loading tips show first and their callback loads the loading scene. Without
    /// it, the target scene loads at once.
    /// </summary>
    private void ChangeScene(SceneType type, bool loading)
    {
        CurrSceneType = type;
		if (LastSceneType == SceneType.MapScene && HopEnvController.Current != null) {
			HopEnvController.Current.LeaveMapTrack (User.CurrentMap.ToString ());
		}
        if (loading)
        {
            _hasLoadingScene = true;
            FPSHelper.Instance.StartEventRecord(SceneType.LoadingScene.ToString());

            // Halloween takes precedence. Beach applies only when going to a level or the map. The
            // hard-level animation applies only when entering or leaving a level scene.
            LoadingAnimBase.LoadingAnimType overrideAnimType = LoadingAnimBase.LoadingAnimType.LoadingAnim;
            if (User != null) {
                if (User.CurrentMap == MapType.Halloween) {
                    overrideAnimType = LoadingAnimBase.LoadingAnimType.HalloweenAnim;
                } else if(User.CurrentMap == MapType.BeachParty && (CurrSceneType == SceneType.LevelScene || CurrSceneType == SceneType.MapScene)) {
                    overrideAnimType = LoadingAnimBase.LoadingAnimType.BeachAnim;
                } else if(HardLevelController.Instance.ShouldShowHardLevel()) {
                    if (CurrSceneType == SceneType.LevelScene || LastSceneType == SceneType.LevelScene) {
                        overrideAnimType = LoadingAnimBase.LoadingAnimType.HardLevelAnim;
                    }
                }
            }
			LoadingTips.Instance.Show(true, ChangeSceneLoadingShowFinished, overrideAnimType);
		}
        else
        {
            LoadLevelBefore();
            UnityEngine.SceneManagement.SceneManager.LoadScene(type.ToString());
        }
    }

    public void OnLoadingSceneFinish()
    {
        _hasLoadingScene = false;
    }

    /// <summary>
    /// Callback from LoadingTips. With cheats authorized, all actions are cleared when going from a
    /// level into the editor.
    /// </summary>
    void ChangeSceneLoadingShowFinished ()
	{
        LoadLevelBefore();
        if (IsCheat && LastSceneType == SceneType.LevelScene && CurrSceneType == SceneType.LevelEditorScene)
        {
            MTActionManager.Instance.RemoveAllActions();
        }
		UnityEngine.SceneManagement.SceneManager.LoadScene(SceneType.LoadingScene.ToString());
    }

    /// <summary>
    /// Runs before every scene load. Going from the map into a level, the map areas are cached
    /// first. It then resets the scene timer, saves the user and resets the panel, UI and user-info
    /// state.
    /// </summary>
    void LoadLevelBefore()
    {

        if (CurrSceneType == SceneType.LevelScene && LastSceneType == SceneType.MapScene)
        {

            foreach(var mapArea in MapManager.Current.mapArea) {
                mapArea.Value.CashGameObject();
            }
            User.GetDataModel<LevelBgModel>().OnBeforeLevelStart();
        }

        SetSceneTimeStatus(-1);
   
        SaveData();
        PopupPanelManager.Current.Reset();
        UIManager.Instance.ResetUIHierarchy();
		UserInfo.Current.Reset ();
    }
    #endregion

    /// <summary>
    /// The local upload tick runs even before launch; everything after the guard needs the launched
    /// game.
    /// </summary>
    private void Update()
    {
        LocalDataUploadManager.Update();
		if (!_isLaunched)
            return;

        LogEventHelper.Instance.Login();

        if (_currUserModelTaskChanged && _user != null) {
            _currUserModelTaskChanged = false;
			UpdateMapResouceAssetsDownloader(_user, 1);
		}

        if(_user != null)
        {
            // Retries each frame until the server helper accepts the sync, then clears the dirty
            // flag.
            if (_userDataSyncIsDirty && GameServerHelper.Instance.SyncCurrUserData())
            {
                _userDataSyncIsDirty = false;
            }

            //自动恢复体力
            _user.EnergyStatus.RecoverLife();

			//Check user playing passed days
            if (TimeUtil.IsDayEnd (DateTime.Now)) {
                _user.OnUserLogout(true);
            }
        }

        // While the necessary bundles are still missing and nothing is downloading, the status is
        // re-checked at most every 5 seconds.
        if (!HasDownloadNecessaryAssetBundle && !AssetBundleManager.Instance.isDownloadingMissingAssets && Time.time - _lastUpdateDownloadResourceStatusTime > 5)
        {
            UpdateDownloadResourceStatus();
        }

		if (LockShowNoticeBoxFrameCount > 0) {
			LockShowNoticeBoxFrameCount--;
		}

		// When the time lock runs out it is set to -1, so it does not fire again, and the frame
		// lock is raised to at least 3 frames.
		if (_lockShowNoticeBoxTimeLength > 0) {
			_lockShowNoticeBoxTimeLength -= Time.deltaTime;
			if(_lockShowNoticeBoxTimeLength <= 0) {
				_lockShowNoticeBoxTimeLength = -1;
				LockShowNoticeBoxFrameCount = Math.Max(LockShowNoticeBoxFrameCount, 3);
			}
		}

		// Queued order actions run only when a notice box may be shown and no tutorial is active.
		if (CanShowNoticeBox() && TutorialManager.Current.Tutorial == null) {
			OrderActionManager.ExecuteActions ();
		}
    }
    #region 本地存储
    /// <summary>
    /// Used both to decrypt user.db in InitUser and to encrypt it in SaveData.
    /// </summary>
    private const string mtcryKey = "YOUR_ENCRYPTION_KEY";

    bool _userDataSyncIsDirty = false;

    /// <summary>
    /// Marks both the manager and the user model dirty; MarkSyncUserData only marks the manager,
    /// leaving the model's flag as it is.
    /// </summary>
    public void MarkUserDataSyncIsDirty()
    {
        _userDataSyncIsDirty = true;
        _user.SyncIsDirty = true;
    }

    public void MarkSyncUserData()
    {
        _userDataSyncIsDirty = true;
    }

    /// <summary>
    /// Skipped when no user exists or the cheat panel has turned saving off. InitUser always
    /// decrypts, so only the encrypted form written here is read back at startup.
    /// </summary>
    public void SaveData()
    {
        if (_user == null)
            return;
        if (!CheatPanel.saveUserData)
            return;
        string path = Application.persistentDataPath + "/user.db";
        string content = _user.SerializeToJson(UserDataSerializeType.Local).ToString();
        if (isEncry)
        {
            byte[] data = MTXxtea.MTXXTea.Encrypt(content, mtcryKey);
            FileUtil.SafeWriteAllBytes(path, data);
        }
        else
        {
            FileUtil.SafeWriteAllText(path, content);
        }
    }
    #endregion
    #region 系统事件

    /// <summary>
    /// On pause, it requests a sync, stops the scene and map timers, logs the user out and saves.
    /// On resume, it restarts the timers, logs the user in and refreshes the function status and ad
    /// configuration from the server.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        EventManager.ExecuteEvent(EVENT_APP_PAUSE, pause);

        if (pause)
        {
			MarkSyncUserData ();
            SetSceneTimeStatus(0);
            if (HopEnvController.Current != null)
            {
                HopEnvController.Current.SetMapTimeStatus(0);
            }
            if (_user != null)
            {
                _user.OnUserLogout(false);
            }
            SaveData();
        }
        else
        {
            SetSceneTimeStatus(1);
            if (HopEnvController.Current != null)
            {
                HopEnvController.Current.SetMapTimeStatus(1);
            }
            if (_user != null)
            {
                _user.OnUserLogin(false);
            }

			if(GameServerHelper.Instance != null && User != null) {
                GameServerHelper.Instance.GetFunctionStatus ();
                GameServerHelper.Instance.GetIncentiveAdsConfig ();
            }

        }
    }

    /// <summary>
    /// Saves after logout so the logout state is written. Map tracking is closed unless the
    /// launcher scene is current.
    /// </summary>
    void OnApplicationQuit() {
        EventManager.ExecuteEvent(EVENT_APP_WILL_QUIT);
        if (_user != null)
        {
            _user.OnUserLogout(false);
        }
        SaveData();
		if(!isLauncherScene() && HopEnvController.Current != null && GameManager.Instance != null)
		{
			HopEnvController.Current.LeaveMapTrack (User.CurrentMap.ToString ());
		}
    }
    #endregion
    #region 密匙
    public bool IsCheat
    {
        get { return MTCheat.Instance != null && MTCheat.Instance.Authorized; }
    }
    static System.Action cms;
    #endregion

    #region Toos
    public void GotoStore()
    {
        Application.OpenURL(string.Format("market://details?id={0}", Application.identifier));
    }

    public void ReloadingMapSceneWithAlert()
    {
        PopupPanelManager.Current.ShowAreaResourcesReadyBox();
    }

    /// <summary>
    /// Does nothing without a panel manager. Otherwise every way of closing the alert quits the
    /// game.
    /// </summary>
    public void QuitGameWithAlert(PopupPanelType type, string info)
    {
        if (PopupPanelManager.Current != null)
        {
            AlertInfo alertInfo = new AlertInfo();
            alertInfo.content = info;
            alertInfo.escapeEvent = alertInfo.onCancel = alertInfo.onClose = alertInfo.onEnsure = QuitGame;
            PopupPanelManager.Current.ShowAlert(type, alertInfo);
        }
    }

    /// <summary>
    /// Clears the active flag and notifies listeners before asking the application to quit.
    /// </summary>
    public static void QuitGame()
    {
        _gameIsActive = false;
        EventManager.ExecuteEvent("Application_Will_Quit");
        Application.Quit();
    }
    #endregion

   
 
	int _defultResultionW = -1;
    public int DefultResultionW
    {
        get { return _defultResultionW; }
    }

    int _defultResultionH = -1;
    public int DefultResultionH
    {
        get { return _defultResultionH; }
    }

 
    bool _currIsDefultResultion = true;

    /// <summary>
    /// Toggles between a reduced resolution and the resolution recorded on the first call. The 1728
    /// by 972 target is widened or heightened to match the screen's aspect ratio. It is applied
    /// only if that is smaller than the screen: for 2340 by 1080 the width becomes 2106, a scale of
    /// 0.9, so it applies. A 1280-wide screen is left unchanged.
    /// </summary>
    public void ChangeResolution()
    {
		if (_defultResultionW == -1) {
			_defultResultionW = Screen.currentResolution.width;
			_defultResultionH = Screen.currentResolution.height;
		}
            
		if (_currIsDefultResultion) {
			int currW = Screen.currentResolution.width;
			int currH = Screen.currentResolution.height;
			int viewWidth = 1728;
			int viewHeight = 972;
			float designScreen = (float)viewWidth / viewHeight;
			float screenRatio = (float)currW / currH;
			if (designScreen < screenRatio) {
				viewWidth = Mathf.FloorToInt(viewHeight * screenRatio);
			} else if(designScreen > screenRatio) {
				viewHeight = Mathf.FloorToInt(viewWidth / screenRatio);
			}
			float scale = (float)viewWidth / currW;
			if (scale < 1) {
				Screen.SetResolution(viewWidth, viewHeight, true);
				_currIsDefultResultion = false;
			}
		}
		else {
			Screen.SetResolution(_defultResultionW, _defultResultionH, true);
			_currIsDefultResultion = true;
		}
    }
}
