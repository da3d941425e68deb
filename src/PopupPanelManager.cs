/*
 * Queues requests to show popup panels, loads each panel's prefab one at a time, and passes the
 * request to the panel once it exists. A Show helper asks CreateDefaultPopupPanelAnimInfo for the
 * prefab path and tracking type of a panel class, fills in data and tracking fields, and hands the
 * request to ShowBox. ShowBox shows a panel already in UIManager's cache at once; otherwise it
 * appends the request to a list and starts a load. _currLoadInfo marks the single load in flight,
 * and while set it is the head of that list; LoadFinished instantiates and shows the panel, drops
 * the head, and calls CheckLoadBox for the next entry. The manager's own object stays active and
 * on top only while the list is not empty. Hide helpers build a request the same way and pass it
 * straight to the panel's HidePopupPanel, with no queue; SendMessageInfo at the end carries the
 * payload and exit callback for the send-message box.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LevelEditor;
using QuabeRex;
using QuabeRex.Purchase;
using QuabeRex.UI;
using UnityEngine;


/// <summary>
/// Awake registers the manager in UIManager's cache under its own type, and Current reads it back
/// from there. Every call site therefore shares the instance whose registration succeeded, and the
/// list, the load marker and the start reason below are shared by all of them.
/// </summary>
public class PopupPanelManager : MonoBehaviour,UICacheInfo,IEscape {

	/// <summary>
	/// The request whose prefab is loading now, or null when nothing is loading. CheckLoadBox will
	/// not start a second load while this is set. The load callbacks compare their captured request
	/// to this field, so a result that is no longer current is dropped. LoadFinished clears it in
	/// the same step that removes the head of the list.
	/// </summary>
	private PopupPanelAnimInfo _currLoadInfo;
	
	/// <summary>
	/// Requests that are waiting for a prefab, oldest first, with the head being the one that is
	/// loading. A request for a panel already in UIManager's cache never enters this list. The
	/// count alone decides whether UpdateView keeps the manager active.
	/// </summary>
	private List<PopupPanelAnimInfo> _popupPanelLoadInfoes = new List<PopupPanelAnimInfo>();

    /// <summary>
    /// Reason given by the last ShowStartBox call that did not pass keepSameReason. It starts as
    /// otherReason, and only ShowStartBox changes it.
    /// </summary>
    private ShowStartBoxReason _lastStartReason = ShowStartBoxReason.otherReason;

    /// <summary>
    /// Lets start-box code read why the current start box was opened. After a call with
    /// keepSameReason, this still returns the reason from the earlier call.
    /// </summary>
    public ShowStartBoxReason GetShowStartBoxReason()
    {
        return _lastStartReason;
    }

	
    /// <summary>
    /// These three UICacheInfo members tell UIManager how to hold this object: in the Box holder,
    /// in the global cache, and as this GameObject itself. Current finds the manager through that
    /// same cache.
    /// </summary>
    UIHolderType UICacheInfo.HolderType()
    {
        return UIHolderType.Box;
    }

    bool UICacheInfo.GlobalCache()
    {
		return true;
    }

    GameObject UICacheInfo.CacheGameObject()
    {
        return gameObject;
    }


	private UIBoxOverlayInfo _UIBoxOverlayInfo;

    /// <summary>
    /// Asks UIManager's cache on every access rather than keeping a static field, so it returns
    /// whatever instance Awake registered. Static helpers here, such as ShowDiamondShopBox's
    /// fallback to the network box, also go through it.
    /// </summary>
    public static PopupPanelManager Current
    {
        get
        {
            return QuabeRex.Singleton<UIManager>.Instance.GetCacheGameObject<PopupPanelManager>();
        }
    }

    private PopupPanelAutoShowHelper _autoShowHelper;

    /// <summary>
    /// The popups waiting to show by themselves, one at a time (OrderActionAutoShowPopupPanel).
    /// </summary>
    public PopupPanelAutoShowHelper AutoShowHelper
    {
        get
        {
            // The helper is created on first access and kept for the rest of the manager's life.
            // Reset does not touch it, so its state survives a cleared queue.
            if (_autoShowHelper == null)
            {
                _autoShowHelper = new PopupPanelAutoShowHelper();
            }
            return _autoShowHelper;
        }
    }

    /// <summary>
    /// Returns true only while requests are queued, because UpdateView activates the object only
    /// then. With nothing loading, this object does not claim escape handling.
    /// </summary>
    public bool CanEscape()
    {
		return gameObject.activeSelf;
    }

    void Awake() 
	{
        // If the cache refuses the registration, the tag and the first Reset are both skipped. The
        // object then keeps whatever active state it had in the scene.
        if (!QuabeRex.Singleton<UIManager>.Instance.AddCacheGameObject<PopupPanelManager>(this))
        {
            return;
        }
		// The tag has the same name as the IEscape interface this class implements.
		gameObject.tag = "IEscape";
		// Reset runs with an empty list here, so its UpdateView deactivates the object until the
		// first request has to be loaded.
		Reset();
	}
	
    /// <summary>
    /// Keeps the manager's own object visible only while requests are waiting. CheckLoadBox calls
    /// it before each load, so the object is active and last among its siblings during the load.
    /// After the final LoadFinished, CheckLoadBox reaches it again with an empty list and it
    /// deactivates the object.
    /// </summary>
    private void UpdateView()
    {
        if (_popupPanelLoadInfoes.Count > 0)
        {
			// Unity UI draws later siblings over earlier ones, so moving to last puts the manager
			// above every other child of the same parent while a load is pending.
			transform.SetAsLastSibling();
            // The overlay component is added the first time a load is pending and then reused;
            // later calls only change its alpha.
            if(_UIBoxOverlayInfo == null){
				_UIBoxOverlayInfo = gameObject.AddComponent<UIBoxOverlayInfo> ();
			}
			// The alpha is taken from UIBoxOverlay.HasBox() at the moment of this call: the fixed
			// value when it returns true and zero when it returns false. It changes again only on
			// the next UpdateView call.
			_UIBoxOverlayInfo.alphaValue = UIBoxOverlay.HasBox() ? 0.39215687f : 0;

            gameObject.SetActive(true);
        }
        else
        {
            // With nothing queued, the object is deactivated, which also makes CanEscape return
            // false.
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clears every waiting request and hides the manager. Panels already on screen are left alone,
    /// because a panel leaves the list before or as it is shown.
    /// </summary>
    public void Reset()
    {
        // Dropping the in-flight marker lets the next ShowBox start a load at once. A load that is
        // still pending then finds its request is no longer current and is dropped without
        // removing anything.
        _currLoadInfo = null;
        _popupPanelLoadInfoes.Clear();
        UpdateView();
    }

    /// <summary>
    /// Entry point for every Show helper that passes its own checks. A null info is ignored before
    /// anything runs. A panel found in the cache is shown at once, even while other loads are
    /// pending. Otherwise the request is appended, and CheckLoadBox starts it if nothing else is
    /// loading.
    /// </summary>
    public void ShowBox(PopupPanelAnimInfo info)
    {
        if (info == null)
		{
            return;
        }

        // The lookup key is popupPanelType only. The url plays no part in deciding whether a load
        // is needed, so requests that share a type but carry different paths, such as the alert
        // variants, use the same key.
        var box = QuabeRex.Singleton<UIManager>.Instance.GetCacheGameObject(info.popupPanelType) as PopupPanel;
		if (box == null) {
			// Example: requests A and then B for two types that are not cached. A becomes the head
			// and starts loading while B waits. When A's prefab arrives, LoadFinished shows A,
			// removes it and starts B. A request for a cached panel C made in the meantime shows C
			// at once, ahead of A.
			_popupPanelLoadInfoes.Add (info);
			
			CheckLoadBox ();
		} else {
            box.ShowPopupPanel(info);
        }

        // This runs whether the panel came from the cache or was queued. While the black bar is
        // showing, any popup request makes the skip button non-interactable; nothing in this class
        // turns it back on.
        if (BlackBar.Current != null && BlackBar.Current.IsShow)
        {
            SkipButton.Current.SetInteractable(false);
        }
    }
    /// <summary>
    /// Starts loading the head of the list unless a load is already running. One call starts at
    /// most one load. LoadFinished calls this method again, so the list drains one prefab after
    /// another.
    /// </summary>
    private void CheckLoadBox()
    {
		// This guard keeps one load in flight. ShowBox calls made during a load only append and
		// then return here.
		if (_currLoadInfo != null) {
			return;
		}

		// Refreshes visibility before any load, so the manager is active and on top while the
		// prefab loads. When the list is empty, this call is what deactivates it.
		UpdateView ();

        // The loop repeats only for null heads, which it removes. The first non-null head starts a
        // load and the break ends the loop. If the list empties, the marker ends null, either from
        // the guard above or because the last head read was null.
        while (_popupPanelLoadInfoes.Count > 0)
        {
            _currLoadInfo = _popupPanelLoadInfoes[0];
            if (_currLoadInfo == null)
            {
                _popupPanelLoadInfoes.RemoveAt(0);
                UpdateView();
            }
            else
            {
                // The bundle route is used only after the game reports it has launched and the
                // bundle manager lists the path. Before launch, or for a path it does not list,
                // the coroutine below handles the load, and AsyncLoadBox sends an 'Assets' path to
                // the bundle manager's synchronous LoadAsset.
                if (QuabeRex.Singleton<GameManager>.Instance.isLaunched && QuabeRex.Singleton<AssetBundleManager>.Instance.IsAssetInBundle(_currLoadInfo.url))
                {
					// The request is captured so the callback can check whether it is still
					// current. If Reset ran before the asset arrived, the marker is null and the
					// check fails. The asset is then ignored, and LoadFinished does not remove the
					// head.
					PopupPanelAnimInfo loadInfo = _currLoadInfo;
					QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAssetAsync<GameObject>(_currLoadInfo.url, (obj) => {
						// The comparison is by reference, so a new info object for the same panel
						// type does not count as the same request.
						if (loadInfo == _currLoadInfo) LoadFinished(obj as GameObject);
					});
                }
                else
                {
                    // The coroutine chooses between the two path kinds itself; see AsyncLoadBox.
                    StartCoroutine(AsyncLoadBox());
                }
                // Only one load runs at a time; the remaining entries wait until LoadFinished
                // calls back into this method.
                break;
            }
        }
    }

	/// <summary>
	/// Loads the prefab for the current request. A path starting with 'Assets', in any letter case,
	/// such as 'Assets/Art/AbResources/HopUI/DailyBonus/DailyBonusBox.prefab', goes to the bundle
	/// manager's synchronous LoadAsset. Any other path, such as 'Popup/EnergyBox', is loaded from a
	/// Resources folder, and the coroutine waits for that request to finish. A Unity coroutine runs
	/// up to its first yield inside StartCoroutine, so the 'Assets' branch reaches LoadFinished
	/// before StartCoroutine returns.
	/// </summary>
	IEnumerator AsyncLoadBox() 
	{
        GameObject prefab = null;
        // Captured for the same reference check as the bundle callback, because Reset can run
        // while the Resources request is pending.
        PopupPanelAnimInfo loadInfo = _currLoadInfo;
        if (_currLoadInfo.url.StartsWith("Assets", StringComparison.OrdinalIgnoreCase))
        {
			// LoadAsset returns at once, so this branch never yields and the whole coroutine
			// finishes inside the StartCoroutine call.
			prefab = QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>(_currLoadInfo.url);
        }
        else
        {
            // Resources paths are relative to a Resources folder and have no file extension, as in
            // 'Popup/Add5' or 'Popup/MapUIRatingGame'.
            ResourceRequest request = Resources.LoadAsync<GameObject>(_currLoadInfo.url);
            yield return request;
            // The 'as' cast gives null when nothing was found at the path or the asset is not a
            // GameObject; LoadFinished then logs the url and moves on.
            prefab = request.asset as GameObject;
        }
		if (loadInfo == _currLoadInfo) LoadFinished(prefab);
	}

	/// <summary>
	/// Completes the current request. The prefab is instantiated, placed under the Box holder and
	/// shown with the request; then the marker is cleared and the head removed. A null prefab is
	/// logged and the request is still removed, so one missing prefab does not hold up the requests
	/// behind it.
	/// </summary>
	private void LoadFinished(GameObject prefab) {
		// The head is removed only when a load is actually current. Late callbacks from a load
		// that Reset dropped never reach here.
		if (_currLoadInfo != null)
		{

			if (prefab != null)
			{
				
                // GetComponent searches only the root object of the new instance for a PopupPanel.
                // Each completed load makes a new instance from the prefab.
                var box = GameObject.Instantiate(prefab).GetComponent<PopupPanel>();
				QuabeRex.Singleton<UIManager>.Instance.AddToHolder(UIHolderType.Box, box.transform, false);
                
				// The panel is shown while _currLoadInfo is still set. A ShowBox call made from
				// inside ShowPopupPanel for an uncached panel therefore only appends and returns.
				// The CheckLoadBox call at the end of this method then starts it.
				box.ShowPopupPanel(_currLoadInfo);
			}
			else
			{
				// The url in the log identifies the failed request; the request is still removed
				// from the list below.
				MTDebug.LogError("prefab is null after loaded, url:" + _currLoadInfo.url);
			}

            // Clearing the marker and removing the head in the same step keeps the rule that a set
            // _currLoadInfo is the head of the list.
            _currLoadInfo = null;
            _popupPanelLoadInfoes.RemoveAt(0);
		}
		// Always runs: it starts the next head if there is one, or, with an empty list, hides the
		// manager through UpdateView.
		CheckLoadBox();
	}

    /// <summary>
    /// The type argument only selects the branch in the Type overload below.
    /// </summary>
    private PopupPanelAnimInfo CreateDefaultPopupPanelAnimInfo<T>()
    {
        Type type = typeof(T);
        return CreateDefaultPopupPanelAnimInfo(type);
    }

    /// <summary>
    /// Maps a panel class to its prefab path (url) and tracking type (trackV1) by exact type
    /// equality, so a subclass does not match its base class's branch. A type with no branch, such
    /// as ChristmasShop or CommingSoon, gets an info with only popupPanelType set; its callers fill
    /// in url and trackV1 themselves or do without. 'Popup/' paths load through Resources and
    /// 'Assets/' paths through the bundle manager. Some branches check activity or level state, so
    /// the path is fixed when the info is built, not when the load starts.
    /// </summary>
    public PopupPanelAnimInfo CreateDefaultPopupPanelAnimInfo(Type type)
    {
        PopupPanelAnimInfo info = new PopupPanelAnimInfo();
        info.popupPanelType = type;
        if (type == typeof(SendMessageBox))
        {
            // SendMessageBox and PurchasePromptBox get only a path here; their Show and Hide
            // helpers choose trackV1 from the data they are given.
            info.url = "Popup/SendAndAskLifeBox";
        }
        else if (type == typeof(PurchasePromptBox))
        {
            info.url = "Popup/PurchasePromptBox";
        }
        else if (type == typeof(EnergyBox))
        {
            info.trackV1 = PopupPanelType.EnergyBox;
            info.url = "Popup/EnergyBox";
        } 
		else if (type == typeof(LevelRequirePreview))
		{
			info.trackV1 = PopupPanelType.LevelRequirePreview;
			info.url = "Popup/LevelRequirePreview";

			// 万圣节新建路径
			if (ActivityManager.Instance.IsCanGetAwardsInLevel(ActivityType.Halloween_Event_A,GameManager.Instance.CurrLevelStatus))
			{
				// The default path is replaced only when the Halloween activity can award in the
				// current level. The check runs each time an info is built, so two requests made
				// on either side of a state change can load different prefabs.
				info.url = "Assets/Art/AbResources/Activity/HalloweenEvent/HalloweenLevelRequirePreview.prefab";
			}
		}
        else if (type == typeof(LevelStart))
        {
            info.trackV1 = PopupPanelType.StartBox;
            // HardLevelController decides on each call. The hard-level start box is a bundle path
            // and the normal one a Resources path, so the two also load by different routes.
            if (HardLevelController.Instance.ShouldShowHardLevel())
            {
                info.url = "Assets/Art/AbResources/HardLevelLabel/HardLevelStartbox.prefab";
            }
            else
            {
                info.url = "Popup/Startbox";
            }
        }
        else if (type == typeof(LevelStartHalloween))
        {
            // This start box is tracked under its own type here, but ShowStartBox overwrites
            // trackV1 with the first-start or restart type whenever it uses this type.
            info.trackV1 = PopupPanelType.LevelStartHalloweenUI;
            info.url = "Assets/Art/AbResources/Activity/HalloweenEvent/HalloweenPreLevelPopup.prefab";

        }
        else if (type == typeof(NoticeBox))
        {
            info.trackV1 = PopupPanelType.Notifications;
            info.url = "Popup/Notifications";
        }
        else if (type == typeof(DiamondShopBox))
        {
            info.trackV1 = PopupPanelType.DiamondShop;
            info.url = "Popup/DiamondShop";
        }
        else if (type == typeof(CheatPanel))
        {
            info.trackV1 = PopupPanelType.CheatPanel;
            info.url = "Popup/CheatPanel";
        }
        else if (type == typeof(LevelDiffControlCheatBox))
        {
            info.trackV1 = PopupPanelType.LevelDiffControlCheatBox;
            info.url = "Popup/LevelDiffControlCheatBox";
        }
        else if (type == typeof(UseNewPropTipsBox))
        {
            info.trackV1 = PopupPanelType.UseNewPropTipsBox;
            info.url = "Popup/UseNewPropTipsBox";
        }
        else if (type == typeof(PropBuyBox))
        {
            info.trackV1 = PopupPanelType.PropBuyBox;
            info.url = "Popup/PropBuyBox";
        }
        else if (type == typeof(PropClaimBox))
        {
            info.trackV1 = PopupPanelType.PropClaimBox;
            info.url = "Popup/PropClaimBox";
        }
        else if (type == typeof(AddFiveStep))
        {
            info.trackV1 = PopupPanelType.Add5;
            info.url = "Popup/Add5";
			// ChristmasLogin is checked first, so when it and the Halloween activity can both
			// award in the current level, the Christmas prefab is used and the Halloween check
			// never runs.
			if (ActivityManager.Instance.IsCanGetAwardsInLevel(ActivityType.ChristmasLogin,GameManager.Instance.CurrLevelStatus))
			{
				info.url = "Assets/Art/AbResources/Activity/ChristmasLogin/ChristmasLoginAdd5.prefab";
			}
			else if (ActivityManager.Instance.IsCanGetAwardsInLevel(ActivityType.Halloween_Event_A,GameManager.Instance.CurrLevelStatus))
			{
				info.url = "Assets/Art/AbResources/Activity/HalloweenEvent/Halloween_Add5.prefab";
			}
        }
        else if (type == typeof(LevelQuit))
        {
            info.trackV1 = PopupPanelType.QuitConfirm;
            info.url = "Popup/QuitConfirm";
        }
        else if (type == typeof(GameQuitComfirmBox))
        {
            info.trackV1 = PopupPanelType.GameQuitComfirmBox;
            info.url = "Popup/GameQuitComfirmBox";
        }
        else if (type == typeof(CongratulationTip))
        {
            info.trackV1 = PopupPanelType.CongratulationTip;
            info.url = "Popup/congratulation";
			// Only the ChristmasLogin activity has its own variant here; in every other state the
			// Resources prefab 'Popup/congratulation' is used.
			if (ActivityManager.Instance.IsCanGetAwardsInLevel(ActivityType.ChristmasLogin,GameManager.Instance.CurrLevelStatus))
			{
				info.url = "Assets/Art/AbResources/Activity/ChristmasLogin/ChristmasLogincongratulation.prefab";
			}
        }
        else if (type == typeof(HopUIDailyBonus))
        {
            // HopUIDailyBonus and DailyBonusBox share the DailyBonus tracking type but load
            // different prefabs; ShowDailyBonus uses DailyBonusBox.
            info.trackV1 = PopupPanelType.DailyBonus;
            info.url = "Popup/DailyBonus";
        }
        else if (type == typeof(DailyBonusBox))
        {
            info.trackV1 = PopupPanelType.DailyBonus;
            info.url = "Assets/Art/AbResources/HopUI/DailyBonus/DailyBonusBox.prefab";
        }
        else if (type == typeof(EvaluationBox))
        {
            info.trackV1 = PopupPanelType.Evaluation;
            info.url = "Popup/MapUIRatingGame";
        }
        else if (type == typeof(OpenGiftView))
        {
            info.trackV1 = PopupPanelType.OpenGiftView;
            info.url = "Popup/OpenGiftView";
        }
        else if (type == typeof(CollectAwardsView))
        {
            info.trackV1 = PopupPanelType.CollectAwardsView;
            info.url = "Popup/CollectAwardsView";
        }
        else if (type == typeof(AddStarBox))
        {
            info.trackV1 = PopupPanelType.AddStarBox;
            info.url = "Popup/AddStarBox";
        }
        else if (type == typeof(TimeSpeedUpBox))
        {
            info.trackV1 = PopupPanelType.TimeSpeedUpBox;
            info.url = "Popup/TimeSpeedUpBox";
        }
        else if (type == typeof(SettingBox))
        {
            info.trackV1 = PopupPanelType.SettingBox;
            info.url = "Popup/SettingBox";
        }
        else if (type == typeof(ChooseAvatarBox))
        {
            info.trackV1 = PopupPanelType.ChooseAvatarBox;
            info.url = "Popup/NonFacebookAvatar";
        }
        else if (type == typeof(MailBoxUI))
        {
            info.trackV1 = PopupPanelType.MailBox;
            info.url = "Popup/MailBox";
        }
        else if (type == typeof(MailLetterPaper))
        {
            info.trackV1 = PopupPanelType.MailPaper;
            info.url = "Popup/MailLetterPaper";
        }
        else if (type == typeof(TaskUpdateShow))
        {
            info.trackV1 = PopupPanelType.TaskUpdateUI;
            info.url = "Popup/TaskUpdateUI";
        }
        else if (type == typeof(GameBonusBox))
        {
            info.trackV1 = PopupPanelType.GameBonusBox;
            info.url = "Popup/GameBonusBox";
        }
        else if (type == typeof(InputNameBox))
        {
            info.trackV1 = PopupPanelType.InputNameBox;
            info.url = "Popup/InputNameBox";
        }
        else if (type == typeof (NetworkDisconnectivityBox))
        {
            info.trackV1 = PopupPanelType.NetworkDisconnectivityBox;
            info.url = "Popup/NetworkDisconnectivityBox";
        }
        else if (type == typeof (ResourcesDownloadBox))
        {
			info.trackV1 = PopupPanelType.ResourcesDownloadBox;
			info.url = "Popup/ResourcesDownloadBox";
        }
        else if (type == typeof (NotEnoughStorageBox))
        {
            info.trackV1 = PopupPanelType.NotEnoughStorageBox;
            info.url = "Popup/NotEnoughStorageBox";
        }
        else if (type == typeof(UserSyncChooseBox))
        {
            info.trackV1 = PopupPanelType.UserSyncChooseBox;
            info.url = "Popup/UserSyncChooseBox";
        }
        else if (type == typeof(CharacterInfoPanel))
        {
            info.trackV1 = PopupPanelType.CharacterInfoBox;
            info.url = "Popup/CharacterInfoBox";
        }
        else if (type == typeof(RoomCompeleteBox))
        {
            info.trackV1 = PopupPanelType.RoomCompeleteBox;
            info.url = "Popup/RoomCompeleteBox";
        }
        else if (type == typeof(MorePropBuyPanel))
        {
            // MorePropBuyPanel is tracked as the level-failed prop box and loads the
            // LevelFailPropBuyBox prefab; ShowMorePropBuyBox and HideMorePropBuyBox use this
            // branch.
            info.trackV1 = PopupPanelType.LevelFailedPropBuyBox;
            info.url = "Popup/LevelFailPropBuyBox";
        }
        else if (type == typeof (FB1stLoginAwardBox))
        {
            info.trackV1 = PopupPanelType.FB1stLoginAwardBox;
            info.url = "Popup/FB1stLoginAwardBox";
        }
        else if (type == typeof (FacebookConnectedBox))
        {
            info.trackV1 = PopupPanelType.FacebookConnectedBox;
            info.url = "Popup/FacebookConnectedBox";
        }
        else if (type == typeof(UserSyncConfirmBox))
        {
            info.trackV1 = PopupPanelType.UserSyncConfirmBox;
            info.url = "Popup/UserSyncConfirmBox";
        }
        else if (type == typeof (RatingGameFeedbackBox))
        {
			info.trackV1 = PopupPanelType.RatingGameFeedbackBox;
			info.url = "Popup/RatingGameFeedbackBox";
        }
        else if (type == typeof (AlertNoAds))
        {
            info.trackV1 = PopupPanelType.Alert_NoAds;
            info.url = "Popup/Alert_NoAds";
        }
        else if (type == typeof (VideoAdsRewardBox))
        {
            info.trackV1 = PopupPanelType.VideoAdsRewardBox;
            info.url = "Popup/VideoAdsRewardBox";
        }
        else if (type == typeof (StartBoxAdsRewardBox))
        {
            info.trackV1 = PopupPanelType.StartBoxAdsRewardBox;
            info.url = "Popup/StartBoxAdsRewardBox";
        }
        else if (type == typeof(DeepLinkAskUploadUserDataUI))
        {
            info.trackV1 = PopupPanelType.DeepLinkAskUploadUserDataUI;
            info.url = "Popup/UploadUserData_Upload";
        }
        else if (type == typeof(DeepLinkUploadingUserDataUI))
        {
            info.trackV1 = PopupPanelType.DeepLinkUploadingUserDataUI;
            info.url = "Popup/UploadUserData_Loading";
        }
        else if (type == typeof (DeepLinkUploadUserDataSuccessUI))
        {
            info.trackV1 = PopupPanelType.DeepLinkUploadUserDataSuccessUI;
            info.url = "Popup/UploadUserData_Success";
        }
        else if (type == typeof (DeepLinkUploadUserDataFailUI))
        {
            info.trackV1 = PopupPanelType.DeepLinkUploadUserDataFailUI;
            info.url = "Popup/UploadUserData_Failure";
        }
        else if (type == typeof (CoinSaleGiftBoxPop))
        {
            info.trackV1 = PopupPanelType.CoinSaleGiftBox;
            info.url = "Assets/Art/AbResources/HopUI/CoinSaleGiftBox/CoinScaleGiftBox.prefab";
        }
        else if (type == typeof(CoinSaleFeatureGiftBoxPop))
        {
            info.trackV1 = PopupPanelType.CoinSaleFeatureGiftBoxPop;
            info.url = "Assets/Art/AbResources/Activity/CommonFeature/CoinScaleFeatureGiftBox.prefab";
        }
        else if (type == typeof(AmazonGiftBox))
        {
            info.trackV1 = PopupPanelType.AmazonGiftBox;
            info.url = "Assets/Art/AbResources/Activity/AmazonGift/AmazonGiftBox.prefab";
        }
        else if (type == typeof(HalloweenGiftPreOpenBox))
        {
            info.trackV1 = PopupPanelType.HalloweenGiftPreOpenBox;
            info.url = "Assets/Art/AbResources/Activity/BlackCatSale/Halloween_BlackCatSaleBeforeStart.prefab";
        }
        else if (type == typeof(HalloweenGiftBox))
        {
            info.trackV1 = PopupPanelType.HalloweenGiftBox;
            info.url = "Assets/Art/AbResources/Activity/BlackCatSale/Halloween_BlackCat.prefab";
        }
        else if (type == typeof(DayOfTheDeadGiftPreOpenBox))
        {
            info.trackV1 = PopupPanelType.DayOfTheDeadGiftPreOpenBox;
            info.url = "Assets/Art/AbResources/Activity/DayOfTheDeadSale/DayOfTheDead_Promotional.prefab";
        }
        else if (type == typeof(DayOfTheDeadGiftBox))
        {
            info.trackV1 = PopupPanelType.DayOfTheDeadGiftBox;
            info.url = "Assets/Art/AbResources/Activity/DayOfTheDeadSale/DayOfTheDead_SalePopup.prefab";
        }
		else if (type == typeof(RatingTransistionPopup))
		{
			info.trackV1 = PopupPanelType.RatingTransistionPopup;
			info.url = "Popup/RatingTransistionPopup";
		}
		else if (type == typeof(LanguageSettingBox))
		{
			info.trackV1 = PopupPanelType.LanguageSettingBox;
			info.url = "Popup/LanguageSettingBox";
		}
		else if (type == typeof(LanguageSettingComfirmBox))
		{
			info.trackV1 = PopupPanelType.LanguageSettingComfirmBox;
			info.url = "Popup/LanguageSettingComfirmBox";
		}
        else if (type == typeof (FoodTruckActivityMainUI))
        {
            info.trackV1 = PopupPanelType.FoodTruckActivityMainUI;
            info.url = "Assets/Art/AbResources/DailyEventFoodTruck/MapUIFoodTruckBox.prefab";
        }
        else if (type == typeof(BalloonActivityMainUI))
        {
            info.trackV1 = PopupPanelType.BalloonActivityBox;
            info.url = "Assets/Art/AbResources/Activity/DailyEventBalloon/MapUIBalloonBox.prefab";
        }
		else if (type == typeof(ConfirmBox))
		{
			info.trackV1 = PopupPanelType.ConfirmBox;
			info.url = "Popup/ConfirmBox";
		}
        else if (type == typeof(BalloonCollectPromptAddFive))
        {
            info.trackV1 = PopupPanelType.BalloomPromptAddFive;
            info.url = "Assets/Art/AbResources/Activity/DailyEventBalloon/MapUIBalloon_CollectPrompt.prefab";
        }
        else if (type == typeof(WorldMapBox))
        {
            info.trackV1 = PopupPanelType.WorldMapBox;
            info.url = "Popup/MapUIWorldMap";
        }
        else if (type == typeof(LuckyStreakActivityMainUI))
        {
            info.trackV1 = PopupPanelType.LuckyStreakActivityBox;
            info.url = "Assets/Art/AbResources/Activity/DailyEventLuckyStreak/MapUILuckyStreak.prefab";
        }
        else if (type == typeof(LuckyStreakPomptAddFive))
        {
            info.trackV1 = PopupPanelType.LuckyStreakPomptAddFive;
            info.url = "Assets/Art/AbResources/Activity/DailyEventLuckyStreak/LuckyStreak_QuitComfirm.prefab";
        }
        else if (type == typeof(GuitarStreakActivityMainUI))
        {
            info.trackV1 = PopupPanelType.GuitarStreakActivity;
            info.url = "Assets/Art/AbResources/Activity/DailyEventGuitarStreak/GuitarStreakMain.prefab";
        }
        else if (type == typeof(GuitarStreakPomptAddFive))
        {
            info.trackV1 = PopupPanelType.GuitarStreakPomptAddFive;
            info.url = "Assets/Art/AbResources/Activity/DailyEventGuitarStreak/GuitarStreakGiveUp.prefab";
        }
        else if (type == typeof(AreaResourcesReadyBox))
        {
            // AreaResourcesReadyBox is tracked under Alert_DownloadFinishReloadMapScene rather
            // than under a type of its own name.
            info.trackV1 = PopupPanelType.Alert_DownloadFinishReloadMapScene;
            info.url = "Popup/AreaResourcesReadyBox";
        }
        else if (type == typeof(DeepLinkAwardErrorBox))
        {
            info.trackV1 = PopupPanelType.DeepLinkAwardErrorBox;
            info.url = "Popup/DeepLinkAwardErrorBox";
        }
        else if (type == typeof(BeachActivityBuyEnergyUI))
        {
            info.trackV1 = PopupPanelType.BeachActivityChanceUI;
            info.url = "Assets/Art/AbResources/Activity/BeachPartyEvent/BeachParty_BuyShovel.prefab";
        }
        else if (type == typeof(BeachActivityIntroUI))
        {
            info.trackV1 = PopupPanelType.BeachActivityIntroUI;
            info.url = "Assets/Art/AbResources/Activity/BeachPartyEvent/BeachParty_ExplainPopup.prefab";
        }
        else if (type == typeof(BeachActivityMainUI))
        {
            info.trackV1 = PopupPanelType.BeachActivityMainUI;
            info.url = "Assets/Art/AbResources/Activity/BeachPartyEvent/Beachparty_MainPanel.prefab";
        }
        else if (type == typeof(BeachActivityLevelStart))
        {
            // This shares the StartBox tracking type with LevelStart. ShowStartBox overwrites
            // trackV1 for either one, so the mapping value matters only when these types are shown
            // through another helper.
            info.trackV1 = PopupPanelType.StartBox;
            info.url = "Assets/Art/AbResources/Activity/BeachPartyEvent/BeachParty_StartBox.prefab";
        }
        else if (type == typeof(BeachActivityTimeUp))
        {
            info.trackV1 = PopupPanelType.BeachActivityTimeUpUI;
            info.url = "Assets/Art/AbResources/Activity/BeachPartyEvent/BeachParty_TimeUp.prefab";
        }
        else if (type == typeof(ObstaclesIntroducePanel))
        {
            info.trackV1 = PopupPanelType.ObstaclesIntroducePanel;
            info.url = "Popup/ObstaclesIntroducePanel";
			//万圣节障碍池
			if (ActivityManager.Instance.IsCanGetAwardsInLevel(ActivityType.Halloween_Event_A,GameManager.Instance.CurrLevelStatus))
			{
				// As with LevelRequirePreview, the Halloween check only replaces the path; trackV1
				// stays ObstaclesIntroducePanel in both cases.
				info.url = "Assets/Art/AbResources/Activity/HalloweenEvent/HalloweenObstacleIntroductionsPopup.prefab";
			}
        }
        else if (type == typeof(BeachActivityQuitLevel))
        {
            info.trackV1 = PopupPanelType.BeachActivityPromptQuitLevel;
            info.url = "Assets/Art/AbResources/Activity/BeachPartyEvent/BeachParty_ShovelReduce.prefab";
        }
        else if (type == typeof(FindDucksActivityMainUI))
        {
            info.trackV1 = PopupPanelType.FindDucksActivityMainUI;
            info.url = "Assets/Art/AbResources/Activity/DailyEventFindingDucks/FindingDucks.prefab";
        }
        else if (type == typeof (FindDucksActivityMapEnergyUI))
        {
            info.trackV1 = PopupPanelType.FindDucksActivityMapEnergyUI;
            info.url = "Assets/Art/AbResources/Activity/DailyEventFindingDucks/FindingDucksMapEnergyUI.prefab";
        }
        else if (type == typeof (FindDucksGiftBox))
        {
            info.trackV1 = PopupPanelType.FindDucksGiftBox;
            info.url = "Assets/Art/AbResources/Activity/DailyEventFindingDucks/MapUIDucksPromo.prefab";
        }
        else if (type == typeof(ToyCarRacingActivityIntroUI))
        {
            info.trackV1 = PopupPanelType.ToyCarRacingActivityIntroUI;
            info.url = "Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarRacing_Start.prefab";
        }
        else if (type == typeof(ToyCarRacingActivityMainUI))
        {
            info.trackV1 = PopupPanelType.ToyCarRacingActivityMainUI;
            info.url = "Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarRacing_Main.prefab";
        }
        else if (type == typeof(ToyCarRacingActivitySelectTeamUI))
        {
            info.trackV1 = PopupPanelType.ToyCarRacingActivitySelectTeamUI;
            info.url = "Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarRacing_Choose.prefab";
        }
        else if (type == typeof(ToyCarRacingActivityStartRaceUI))
        {
            info.trackV1 = PopupPanelType.ToyCarRacingActivityStartRaceUI;
            info.url = "Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarRacing_Joined.prefab";
        }
        else if (type == typeof(ToyCarRacingLevelQuitConfirm))
        {
            info.trackV1 = PopupPanelType.ToyCarRacingLevelQuitConfirmUI;
            info.url = "Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarRacing_GiveUp.prefab";
        }
        else if (type == typeof(ToyCarRacingActivityEndPanel))
        {
            info.trackV1 = PopupPanelType.ToyCarRacingActivityEndPanel;
            info.url = "Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarRacing_Hint.prefab";
        }
        else if (type == typeof(JuicerLevelQuitConfirm))
        {
            info.trackV1 = PopupPanelType.JuicerActivityLevelQuitConfirmUI;
            info.url = "Assets/Art/AbResources/Activity/JuicerEvent/UI/JuicerLevel_QuitConfirm.prefab";
        }
        else if (type == typeof(JuicerLevelReward))
        {
            info.trackV1 = PopupPanelType.JuicerActivityLevelRewardUI;
            info.url = "Assets/Art/AbResources/Activity/JuicerEvent/UI/JuicerLevel_Reward.prefab";
        }

        else if (type == typeof(BakeEventLevelQuitConfirm))
        {
            info.trackV1 = PopupPanelType.BakeEventLevelQuitConfirmUI;
            info.url = "Assets/Art/AbResources/Activity/DailyEventBakingEvent/BakingEventGiveUp.prefab";
        }
        else if (type == typeof(BakeActivityIntroUI))
        {
            info.trackV1 = PopupPanelType.BakeActivityIntroUI;
            info.url = "Assets/Art/AbResources/Activity/DailyEventBakingEvent/BakingEventStart.prefab";
        }
        else if (type == typeof(BakeActivityMainUI))
        {
            info.trackV1 = PopupPanelType.BakeActivityMainUI;
            info.url = "Assets/Art/AbResources/Activity/DailyEventBakingEvent/BakingEventExchange.prefab";
        }
		else if (type == typeof(HalloweenActivityBuyEnergyUI))
		{
			info.trackV1 = PopupPanelType.HalloweenActivityChanceUI;
			info.url = "Assets/Art/AbResources/Activity/HalloweenEvent/Halloween_BuyCandies.prefab";
		}
		else if (type == typeof(HalloweenActivityIntroUI))
		{
			info.trackV1 = PopupPanelType.HalloweenActivityIntroUI;
			info.url = "Assets/Art/AbResources/Activity/HalloweenEvent/HalloweenInfoPopup.prefab";
		}
		else if (type == typeof(HalloweenActivityMainUI))
		{
			info.trackV1 = PopupPanelType.HalloweenActivityMainUI;
			info.url = "Assets/Art/AbResources/Activity/HalloweenEvent/HalloweenIntroPopup.prefab";
		}
		else if (type == typeof(HalloweenActivityStatusUI))
		{
			info.trackV1 = PopupPanelType.HalloweenActivityStatusUI;
			info.url = "Assets/Art/AbResources/Activity/HalloweenEvent/HalloweenAwardBox.prefab";
		}
		else if (type == typeof(HalloweenActivityPreIntroUI))
		{
			info.trackV1 = PopupPanelType.HalloweenActivityPreIntroUI;
			info.url = "Assets/Art/AbResources/Activity/HalloweenEvent/HalloweenPreEventInfoPopup.prefab";
		}
		else if (type == typeof(HalloweenPromptQuitLevel))
		{
			info.trackV1 = PopupPanelType.HalloweenAttemptsLostPopupUI;
			info.url = "Assets/Art/AbResources/Activity/HalloweenEvent/Halloween_AttemptsLostPopup.prefab";
		}
        else if (type == typeof(BoardGameActivityMainUI))
        {
            info.trackV1 = PopupPanelType.BoardGameActivityMainUI;
            info.url = "Assets/Art/AbResources/Activity/BoardGame/BoardGameMain.prefab";
        }
        else if (type == typeof (BoardGameActivityIntroUI))
        {
            info.trackV1 = PopupPanelType.BoardGameActivityIntroUI;
            info.url = "Assets/Art/AbResources/Activity/BoardGame/BoardGameDescription.prefab";
        }
        else if (type == typeof (BoardGameActivityRandomView))
        {
            info.trackV1 = PopupPanelType.BoardGameActivityRandomViewUI;
            info.url = "Assets/Art/AbResources/Activity/BoardGame/BoardGameRandomView.prefab";
        }
        else if (type == typeof(ChristmasLoginActivityPreUI))
        {
            info.trackV1 = PopupPanelType.ChristmasLoginActivityPreUI;
            info.url = "Assets/Art/AbResources/Activity/ChristmasLogin/ChristmasLoginMain.prefab";
        }
        else if (type == typeof(ChristmasLoginActivityMainUI))
        {
            info.trackV1 = PopupPanelType.ChristmasLoginActivityMainUI;
            info.url = "Assets/Art/AbResources/Activity/ChristmasLogin/ChristmasLoginCalendar.prefab";
        }
        else if (type == typeof(UpdateGameBox))
        {
            info.trackV1 = PopupPanelType.UpdateGameBox;
            info.url = "Popup/UpdateGamePanel";
        }
        else if (type == typeof (UnlimitedStartPropTutorialBox))
        {
            info.trackV1 = PopupPanelType.UnlimitedStartPropTutorialBox;
            info.url = "Popup/UnlimitedStartPropTutorialBox";
        }
        else if (type == typeof (SnowBallActivityPictureUI))
        {
            info.trackV1 = PopupPanelType.SnowBallActivityPictureUI;
            info.url = "Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBallPostcard.prefab";
        }
        else if (type == typeof(SnowBallActivityTutoUI))
        {
            info.trackV1 = PopupPanelType.SnowBallActivityTutoUI;
            info.url = "Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBallNotice.prefab";
        }
        else if (type == typeof(SnowBallActivityInfoUI))
        {
            info.trackV1 = PopupPanelType.SnowBallActivityInfoUI;
            info.url = "Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBallExplain.prefab";
        }
        else if (type == typeof(SnowBallActivityMainUI))
        {
            info.trackV1 = PopupPanelType.SnowBallActivityMainUI;
            info.url = "Assets/Art/AbResources/Activity/DailyEventSnowBall/MapUISnowBallBox.prefab";
        }
        else if (type == typeof(SnowBallPomptAddFive))
        {
            info.trackV1 = PopupPanelType.SnowBallPomptAddFiveUI;
            info.url = "Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBallGiveUp.prefab";
        }
        else if (type == typeof(NewYearGiftPreOpenBox))
        {
            info.trackV1 = PopupPanelType.NewYearSalePreOpenUI;
            info.url = "Assets/Art/AbResources/Activity/NewYearSale/NewYearSale_ForeshownPopup.prefab";
        }
        else if (type == typeof(NewYearGiftBox))
        {
            info.trackV1 = PopupPanelType.NewYearSaleMainUI;
            info.url = "Assets/Art/AbResources/Activity/NewYearSale/NewYearSale_BuyPopup.prefab";
        }
        else if (type == typeof(ChristmasSaleActivityMainUI))
        {
            info.trackV1 = PopupPanelType.ChristmasSaleMainUI;
            info.url = "Assets/Art/AbResources/Activity/ChristmasSale/ChristmasSalePurchase.prefab";
        }
        else if (type == typeof(ChristmasSalePreStartBox))
        {
            info.trackV1 = PopupPanelType.ChristmasSalePreStartBox;
            info.url = "Assets/Art/AbResources/Activity/ChristmasSale/ChristmasSaleBeforeStart.prefab";
        }
        else if (type == typeof(TimeLimitedDecorActivityOpenMailUI))
        {
            info.trackV1 = PopupPanelType.TimeLimitedDecorActivityOpenMailUI;
            info.url = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/common/TimeLimitedStartLetter.prefab";
        }
        else if (type == typeof(TimeLimitedDecorActivityHouseBriefUI))
        {
            info.trackV1 = PopupPanelType.TimeLimitedDecorActivityHouseBriefUI;
            info.url = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/common/TimeLimitedRoomIntro.prefab";
        }
        else if (type == typeof(TimeLimitedDecoActivityEndPromptUI))
        {
            info.trackV1 = PopupPanelType.TimeLimitedDecorActivityEndPromptUI;
            info.url = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/common/TimeLimitedEndPromptPanel.prefab";
        }
        else if (type == typeof(TimeLimitedDecorActivityAddInspirationPromptUI))
        {
            info.trackV1 = PopupPanelType.TimeLimitedDecorActivityAddInspirationPromptUI;
            info.url = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/common/TimeLimitedAddInspiration.prefab";
        }
        else if (type == typeof(TimeLimitedDecorActivityRuleUI))
        {
            info.trackV1 = PopupPanelType.TimeLimitedDecorActivityRuleUI;
            info.url = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/common/TimeLimitedRuleDescription.prefab";
        }
        else if (type == typeof(SkinPreviewUI))
        {
            info.trackV1 = PopupPanelType.SkinPreviewBox;
            info.url = "Popup/SkinPreviewUI";
        }
        else if (type == typeof(WinterSaleActivityPreopenUI))
        {
            info.trackV1 = PopupPanelType.WinterSalePreopenUI;
            info.url = "Assets/Art/AbResources/Activity/WinterSale/WinterSale_ForeshownPopup.prefab";
        }
        else if (type == typeof(WinterSaleActivityMainUI))
        {
            info.trackV1 = PopupPanelType.WinterSaleMainUI;
            info.url = "Assets/Art/AbResources/Activity/WinterSale/WinterSale_BuyPopup.prefab";
        }
        else if (type == typeof (TimeLimitedDecorActivityTaskFinishView))
        {
			info.trackV1 = PopupPanelType.TimeLimitedDecorActivityTaskFinishBox;
			info.url = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/common/TimeLimitedDecorTaskPanel.prefab";
        }
        else if (type == typeof(TimeLimitedDecoAddFive))
        {
        	info.trackV1 = PopupPanelType.TimeLimitedDecoAddFiveUI;
            info.url = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/common/TimeLimitedGiveUp.prefab";
        }
        else if (type == typeof(ValentineSaleActivityPreopenUI))
        {
            info.trackV1 = PopupPanelType.ValentineSalePreopenUI;
            info.url = "Assets/Art/AbResources/Activity/ValentineSale/ValentineSale_ForeshownPopup.prefab";
        }
        else if (type == typeof(ValentineSaleActivityMainUI))
        {
            info.trackV1 = PopupPanelType.ValentineSaleMainUI;
            info.url = "Assets/Art/AbResources/Activity/ValentineSale/ValentineSale_BuyPopup.prefab";
        }
        else if (type == typeof(BirdLoginMainUI))
        {
            info.trackV1 = PopupPanelType.BirdLoginMainUI;
            info.url = "Assets/Art/AbResources/Activity/ValentineSale/ValentineSale_ExplainPopup.prefab";
        }
        else if (type == typeof(CombinationTeaSaleActivityMainUI))
        {
            info.trackV1 = PopupPanelType.CombinationTeaSaleActivityMainUI;
            info.url = "Assets/Art/AbResources/Activity/ASetofNewSales_Tea/ASetofNewSales_Tea.prefab";
        }
        else if (type == typeof(CombinationSofaSaleActivityMainUI))
        {
            info.trackV1 = PopupPanelType.CombinationSofaSaleActivityMainUI;
            info.url = "Assets/Art/AbResources/Activity/ASetofNewSales_Sofa/ASetofNewSales_Sofa.prefab";
        }
        else if (type == typeof(CombinationClockSaleActivityMainUI))
        {
            info.trackV1 = PopupPanelType.CombinationClockSaleActivityMainUI;
            info.url = "Assets/Art/AbResources/Activity/ASetofNewSales_Clock/ASetofNewSales_Clock.prefab";
        }
        else if (type == typeof(CombinationPackageSaleActivityMainUI))
        {
            info.trackV1 = PopupPanelType.CombinationPackageSaleActivityMainUI;
            info.url = "Assets/Art/AbResources/Activity/ASetofNewSales_Package/ASetofNewSales_Package.prefab";
        }
        else if (type == typeof(SpringSaleActivityMainUI))
        {
            info.trackV1 = PopupPanelType.SpringSaleActivityMainUI;
            info.url = "Assets/Art/AbResources/Activity/SpringSale/SpringSale_Purchase.prefab";
        }
        else if (type == typeof(SpringSaleActivityPreopenUI))
        {
            info.trackV1 = PopupPanelType.SpringSaleActivityPreopenUI;
            info.url = "Assets/Art/AbResources/Activity/SpringSale/SpringSale_Preopen.prefab";
        }
        else if (type == typeof(SpringTreeInfoUI))
        {
            info.trackV1 = PopupPanelType.SpringTreeInfoUI;
            info.url = "Assets/Art/AbResources/Activity/SpringSale/SpringSale_ExplainPopup.prefab";
        }
        else if (type == typeof(SpringTreeAddWaterPromptUI))
        {
            info.trackV1 = PopupPanelType.SpringTreeAddWaterPromptUI;
            info.url = "Assets/Art/AbResources/Activity/SpringSale/SpringSale_AddDropBox.prefab";
        }
        else if (type == typeof(SpringLevelReward))
        {
            info.trackV1 = PopupPanelType.SpringLevelRewardUI;
            info.url = "Assets/Art/AbResources/Activity/SpringSale/SpringSale_Congratulation.prefab";
        }
        else if (type == typeof(SaveMoneyActivityNotifyUI))
        {
            info.trackV1 = PopupPanelType.SaveMoneyNotifyUI;
            info.url = "Assets/Art/AbResources/Activity/PiggyBank/PiggyBank_Promptpoup.prefab";
        }
        else if (type == typeof(SaveMoneyActivityMainUI))
        {
            info.trackV1 = PopupPanelType.SaveMoneyMainUI;
            info.url = "Assets/Art/AbResources/Activity/PiggyBank/PiggyBank_Buypoup.prefab";
        }
        else if (type == typeof(SaveMoneyActivityInfoUI))
        {
            info.trackV1 = PopupPanelType.SaveMoneyInfoUI;
            info.url = "Assets/Art/AbResources/Activity/PiggyBank/PiggyBank_Explainpoup.prefab";
        }
        else if (type == typeof(PiggyLevelReward))
        {
            info.trackV1 = PopupPanelType.PiggyLevelRewardUI;
            info.url = "Assets/Art/AbResources/Activity/PiggyBank/PiggyBank_Logincongratulation.prefab";
        }
        else if (type == typeof(FindDucksActivityLvRewardUI))
        {
            info.trackV1 = PopupPanelType.FindDucksActivityLvRewardUI;
            info.url = "Assets/Art/AbResources/Activity/DailyEventFindingDucks/FindingDucks_Logincongratulation.prefab";
        }
        else if (type == typeof(SpringTreeChoseWaterNumUI))
        {
            info.trackV1 = PopupPanelType.SpringTreeChoseWaterUI;
            info.url = "Assets/Art/AbResources/Activity/SpringSale/SpringSale_ChangeDropBox.prefab";
        }
        else if (type == typeof (AnimalBallActivityTutoUI))
        {
            info.trackV1 = PopupPanelType.AnimalBallTutoUI;
            info.url = "Assets/Art/AbResources/Activity/AnimalBallEvent/AnimalBallNotice.prefab";
        }
        else if (type == typeof (AnimalBallActivityMainUI))
        {
            info.trackV1 = PopupPanelType.AnimalBallMainUI;
            info.url = "Assets/Art/AbResources/Activity/AnimalBallEvent/MapUIAnimalBallBox.prefab";
        }
        else if (type == typeof(AnimalBallPomptAddFive))
        {
            info.trackV1 = PopupPanelType.AnimalBallPomptAddFive;
            info.url = "Assets/Art/AbResources/Activity/AnimalBallEvent/AnimalBallGiveUp.prefab";
        }
        else if (type == typeof (EasterSaleActivityPreopenUI))
        {
            info.trackV1 = PopupPanelType.EasterSaleActivityPreopenUI;
            info.url = "Assets/Art/AbResources/Activity/EasterSale/EasterSaleBeforeStart.prefab";
        }
        else if (type == typeof (EasterSaleActivityMainUI))
        {
            info.trackV1 = PopupPanelType.EasterSaleActivityMainUI;
            info.url = "Assets/Art/AbResources/Activity/EasterSale/EasterSalePurchase.prefab";
        }
        else if (type == typeof (JuicerActivityMainUI))
        {
            info.trackV1 = PopupPanelType.JuicerActivityMainUI;
            info.url = "Assets/Art/AbResources/Activity/JuicerEvent/UI/Juicer_MainUI.prefab";
        }
        else if (type == typeof (JuicerActivityIntroUI))
        {
            info.trackV1 = PopupPanelType.JuicerActivityIntroUI;
            info.url = "Assets/Art/AbResources/Activity/JuicerEvent/UI/Juicer_ExplainPopup.prefab";
        }
        else if (type == typeof (NewNeighbourActivityMainUI))
        {
            info.trackV1 = PopupPanelType.NewNeighbourActivityMainUI;
            info.url = "Assets/Art/AbResources/Activity/NewNeighbourSale/NewNeighbour_BuyPopup.prefab";
        }
		  else if (type == typeof(ThanksGivingSaleActivityMainUI))
        {
            info.trackV1 = PopupPanelType.ThanksGivingSaleActivityMainUI;
            info.url = "Assets/Art/AbResources/Activity/ThanksgivingSale/ThanksgivingPurchase.prefab";
        }   
	    else if (type == typeof(MonkeyBoxSalePreopen))
		{
			info.trackV1 = PopupPanelType.MonkeyBoxSalePreopen;
			info.url = "Assets/Art/AbResources/Activity/MonkeyBoxSale/MonkeyBoxSale_Preopen.prefab";
		}
		else if (type == typeof(MonkeyBoxSaleMain))
		{
			info.trackV1 = PopupPanelType.MonkeyBoxSaleMain;
			info.url = "Assets/Art/AbResources/Activity/MonkeyBoxSale/MonkeyBoxSale_Main.prefab";
		}
		else if (type == typeof(MonkeyBoxSaleGiftView))
		{
			info.trackV1 = PopupPanelType.MonkeyBoxSaleGiftView;
			info.url = "Assets/Art/AbResources/Activity/MonkeyBoxSale/MonkeyBoxSale_GiftView.prefab";
		}
        else if (type == typeof(MothersDaySalePreopenUI))
        {
            info.trackV1 = PopupPanelType.MotherSaleActivityPreopenUI;
            info.url = "Assets/Art/AbResources/Activity/MothersDaySale/MothersDaySale_ForeshownPopup.prefab";
        }
        else if (type == typeof(MothersDaySaleMainUI))
        {
            info.trackV1 = PopupPanelType.MotherSaleActivityMainUI;
            info.url = "Assets/Art/AbResources/Activity/MothersDaySale/MothersDaySale_BuyPopup.prefab";
        }
        else if (type == typeof (FathersDaySaleActivityMainUI))
        {
            info.trackV1 = PopupPanelType.FathersDaySaleActivityMainUI;
            info.url = "Assets/Art/AbResources/Activity/FatherDaySale/FatherDaySale_BuyPopup.prefab";
        }
        else if (type == typeof (FathersDaySaleActivityPreopenUI))
        {
            info.trackV1 = PopupPanelType.FathersDaySaleActivityPreopenUI;
            info.url = "Assets/Art/AbResources/Activity/FatherDaySale/FatherDaySale_Preopen.prefab";
        }
        else if (type == typeof(AddFiveTurnplateBox))
        {
            info.trackV1 = PopupPanelType.AddFiveTurnplateBox;
            info.url = "Assets/Art/AbResources/AutoDownloadNotBlock/AddFiveAds/AddFiveTurnplateBox.prefab";
        }
        else if (type == typeof(DailyWinActivityMainUI))
        {
            info.trackV1 = PopupPanelType.DailyWinActivityMainUI;
            info.url = "Assets/Art/AbResources/Activity/DailyWin/DailyWinMainUI.prefab";
        }
        else if (type == typeof (SummerSaleActivityPreopenUI))
        {
            info.trackV1 = PopupPanelType.SummerPreopenUI;
            info.url = "Assets/Art/AbResources/Activity/SummerSale/SummerSale_ForeshownPopup.prefab";
        }
        else if (type == typeof(SummerSaleActivityMainUI))
        {
            info.trackV1 = PopupPanelType.SummerMainUI;
            info.url = "Assets/Art/AbResources/Activity/SummerSale/SummerSale_BuyPopup.prefab";
        }
		else if (type == typeof (OpenPresentActivityMainUI))
		{
			info.trackV1 = PopupPanelType.OpenPresentActivityMainUI;
			info.url = "Assets/Art/AbResources/Activity/OpenPresent/OpenPresentMainUI.prefab";
		}

        // A new object is returned on each call, so callers can change url, data and tracking
        // fields without affecting any other request.
        return info;
    }
    #region alert

    /// <summary>
    /// Builds the request by hand because Alert has no branch in the mapping. The path is
    /// 'Popup/Alert_' plus the enum member's name: AlertType.OK gives 'Popup/Alert_OK' and
    /// AlertType.Close gives 'Popup/Alert_Close'. The tracking type comes from the caller, so each
    /// use of an alert is tracked separately.
    /// </summary>
    public void ShowAlert(PopupPanelType type, AlertInfo data, AlertType alertType = AlertType.OK)
    {
        PopupPanelAnimInfo info = new PopupPanelAnimInfo();
        info.popupPanelType = typeof(Alert);
        info.url = "Popup/Alert_" + alertType;
        info.trackV1 = type;
        info.data = data;
        ShowBox(info);
    }

    /// <summary>
    /// The close type is stored as its integer value in trackV3, the field every Hide helper uses
    /// for it. No url is set because hiding loads nothing.
    /// </summary>
    public void HideAlert(PopupPanel popup, PopupPanelType type, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = new PopupPanelAnimInfo();
        info.popupPanelType = typeof(Alert);
        info.trackV1 = type;
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    #endregion

    #region SendMessageBox

    /// <summary>
    /// trackV1 becomes SendMessageBox for the Send and Ask action types. For any other action type
    /// it keeps what the default info holds, since the mapping sets no trackV1 for this class.
    /// </summary>
    public void ShowSendMessageBox(SendMessageInfo data)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SendMessageBox>();

        if (data.actionType == FriendActionType.Send)
        {
            info.trackV1 = PopupPanelType.SendMessageBox;
        }
        else if (data.actionType == FriendActionType.Ask)
        {
            info.trackV1 = PopupPanelType.SendMessageBox;
        }
        info.data = data;
        // string.Format turns a null type into an empty string, so trackV4 is never null here; a
        // non-null type passes through unchanged.
        info.trackV4 = string.Format("{0}", data.type);
        ShowBox(info);
    }

    /// <summary>
    /// Calls the caller's exitEvent with data.data during the hide. If it returns true, the hide
    /// uses the Recover way type; otherwise the default way type stays. The callback therefore runs
    /// once per hide, before HidePopupPanel.
    /// </summary>
    public void HideSendMessageBox(PopupPanel popup, SendMessageInfo data, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SendMessageBox>();

        if (data.actionType == FriendActionType.Send)
        {
            info.trackV1 = PopupPanelType.SendMessageBox;
        }
        else
        {
            info.trackV1 = PopupPanelType.SendMessageBox;
        }
        info.trackV3 = (int)closeType;
        info.trackV4 = string.Format("{0}", data.type);
        if (data != null && data.exitEvent != null && data.exitEvent(data.data))
        {
            info.wayType = PopupPanelWayType.Recover;
        }
        popup.HidePopupPanel(info);
    }

    #endregion


    #region PurchasePromptBox

    /// <summary>
    /// ShowPurchasePromptBox
    /// </summary>
    public void ShowPurchasePromptBox(PurchasePromptBoxInfo data)
    {
        // A cancelled purchase shows nothing, and no info is built.
        if (data.type == SolreTraResult.Cancel)
        {
            return;
        }

        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<PurchasePromptBox>();

        // Each known result maps to its own tracking type. A result not listed here is logged, and
        // no box is shown.
        if (data.type == SolreTraResult.Success)
        {
            info.trackV1 = PopupPanelType.PurchasePromptBox_Succ;
        }
        else if (data.type == SolreTraResult.Failed)
        {
            info.trackV1 = PopupPanelType.PurchasePromptBox_Failed;
        }
        else if (data.type == SolreTraResult.ServerError)
        {
            info.trackV1 = PopupPanelType.PurchasePromptBox_ServerError;
        }
        else if (data.type == SolreTraResult.Invalid)
        {
            info.trackV1 = PopupPanelType.PurchasePromptBox_Invalid;
            
        }
        else
        {
            MTDebug.LogError("ShowPurchasePromptBox type = " + data.type);
            return;
        }

        info.data = data;
        // trackV4 is the store item id read from data.Item, so data must carry an Item when a box
        // is shown.
        info.trackV4 = data.Item.iapId;
        ShowBox(info);
    }

    /// <summary>
    /// HidePurchasePromptBox
    /// </summary>
    public void HidePurchasePromptBox(PopupPanel popup, PurchasePromptBoxInfo data)
    {
        // Repeats the show mapping so the hide is tracked under the same type as the show. An
        // unknown result is logged, and the popup is then left open.
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<PurchasePromptBox>();

        if (data.type == SolreTraResult.Success)
        {
            info.trackV1 = PopupPanelType.PurchasePromptBox_Succ;
        }
        else if (data.type == SolreTraResult.Failed)
        {
            info.trackV1 = PopupPanelType.PurchasePromptBox_Failed;
        }
        else if (data.type == SolreTraResult.ServerError)
        {
            info.trackV1 = PopupPanelType.PurchasePromptBox_ServerError;
        }
        else if (data.type == SolreTraResult.Invalid)
        {
            info.trackV1 = PopupPanelType.PurchasePromptBox_Invalid;
        }
        else
        {
            MTDebug.LogError("HidePurchasePromptBox type = " + data.type);
            return;
        }

        // exitEvent receives data.parameter here, not the whole data; true switches the hide to
        // the Recover way type.
        if (data != null && data.exitEvent != null && data.exitEvent(data.parameter))
        {
            info.wayType = PopupPanelWayType.Recover;
        }
        // The close type is fixed as DirectlyClose; callers of this helper cannot pass a different
        // one.
        info.trackV3 = (int)PopupPanelCloseType.DirectlyClose;
        info.trackV4 = data.Item.iapId;
        popup.HidePopupPanel(info);
    }

    #endregion

    #region EnergyBox

    /// <summary>
    /// EnergyBox
    /// </summary>
    public void ShowEnergyBox(EnergyBoxInfo data, PopupPanelWayType wayType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<EnergyBox>();
        info.data = data;
        // The way type comes from the caller; this helper sets no default for it.
        info.wayType = wayType;
        ShowBox(info);
    }

    /// <summary>
    /// EnergyBox
    /// </summary>
    public void HideEnergyBox(PopupPanel popup, PopupPanelWayType wayType, PopupPanelCloseType closeType, string trackV4 = "")
    {
        // trackV4 defaults to an empty string, so a caller with no detail still passes a non-null
        // value.
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<EnergyBox>();
        info.wayType = wayType;
        info.trackV3 = (int)closeType;
        info.trackV4 = trackV4;
        popup.HidePopupPanel(info);
    }

    #endregion

    #region NotiPromptBox

    /// <summary>
    /// NotiPromptBox
    /// </summary>
    public void ShowNotiPromptBox(NoticeBoxInfo data)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<NoticeBox>();
        info.data = data;
        ShowBox(info);
    }

    /// <summary>
    /// NotiPromptBox
    /// </summary>
    public void HideNotiPromptBox(PopupPanel popup, NoticeBoxInfo data, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<NoticeBox>();
        // A null data or a null exitEvent leaves the default way type; only a callback that
        // returns true switches the hide to Recover.
        if (data != null && data.exitEvent != null && data.exitEvent(data.parameter))
        {
            info.wayType = PopupPanelWayType.Recover;
        }
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    #endregion

    #region DiamondShopBox

    /// <summary>
    /// ShowDiamondShopBox
    /// </summary>
    public bool ShowDiamondShopBox(DiamondShopBoxInfo data, bool auto = false)
    {
        // Returns false, with no UI, for null data, a null list or an empty list. The boolean
        // tells callers whether the shop was shown or queued.
        if (data == null || data.shopItemList == null || data.shopItemList.Count == 0)
        {
            return false;
        }

        // All items are checked together, and any result other than Success keeps the shop closed.
        QuabeRex.Purchase.CheckIAPItemAvailableResult result = SolreTraManager.Instance.CheckPayItemsAvailable(data.shopItemList.ToArray());
        if (result != CheckIAPItemAvailableResult.Success)
        {
            // With auto set, the failure is silent. Otherwise the network box is opened with the
            // result's enum name and the shop data, and the method still returns false.
            if (!auto)
			{
                PopupPanelManager.Current.ShowNetworkDisconnectivityBox(result.ToString(), data);
            }
            return false;
        }

        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<DiamondShopBox>();
        info.data = data;
        ShowBox(info);
        return true;
    }

    /// <summary>
    /// HideDiamondShopBox
    /// </summary>
    public void HideDiamondShopBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<DiamondShopBox>();
        // Always tracked as a cancel-button close, whatever actually closed the shop.
        info.trackV3 = (int)PopupPanelCloseType.ClickCancelBtn;
        popup.HidePopupPanel(info);
    }

	#endregion

	#region PropBuyBox

	/// <summary>
	/// PropBuyBoxInfo
	/// </summary>
	public void ShowPropBuyBox(PropBuyInfo data, PopupPanelWayType wayType = PopupPanelWayType.Normal)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<PropBuyBox>();
		info.data = data;
		info.wayType = wayType;
		// trackV4 is the system id that UserModel gives for the item's type and id, written as
		// text. HidePropBuyBox computes the same value, so the show and the hide are tracked under
		// the same id.
		info.trackV4 = string.Format("{0}", UserModel.GetSystemId((SysteItemType)data.type, data.id));
		ShowBox(info);
	}

	/// <summary>
	/// PropBuyBoxInfo
	/// </summary>
	public void HidePropBuyBox(PopupPanel popup, PropBuyInfo data, PopupPanelWayType wayType, PopupPanelCloseType closeType)
	{
		// The hide recomputes the system id from data, so data must still hold the item's type and
		// id when the box closes.
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<PropBuyBox>();
		info.wayType = wayType;
		info.trackV3 = (int)closeType;
		info.trackV4 = string.Format("{0}", UserModel.GetSystemId((SysteItemType)data.type, data.id));
		popup.HidePopupPanel(info);
	}

	/// <summary>
	/// PropBuyBoxInfo
	/// </summary>
	public void ShowMorePropBuyBox(PropBuyInfo data, PopupPanelWayType wayType)
	{
		// Same as ShowPropBuyBox but opens the level-failed buy panel; wayType has no default in
		// this overload.
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<MorePropBuyPanel>();
		info.data = data;
		info.wayType = wayType;
		info.trackV4 = string.Format("{0}", UserModel.GetSystemId((SysteItemType)data.type, data.id));
		ShowBox(info);
	}

	/// <summary>
	/// PropBuyBoxInfo
	/// </summary>
	public void HideMorePropBuyBox(PopupPanel popup, PropBuyInfo data, PopupPanelWayType wayType, PopupPanelCloseType closeType)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<MorePropBuyPanel>();
		info.wayType = wayType;
		info.trackV3 = (int)closeType;
		info.trackV4 = string.Format("{0}", UserModel.GetSystemId((SysteItemType)data.type, data.id));
		popup.HidePopupPanel(info);
	}

	#endregion

	#region PropClaimBox

	/// <summary>
	/// PropClaimBox
	/// </summary>
	public void ShowPropClaimBox(PropClaimInfo data, PopupPanelWayType wayType = PopupPanelWayType.Normal)
	{
		// The claim box follows the buy box: trackV4 is the same system id built from data.type
		// and data.id.
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<PropClaimBox>();
		info.data = data;
		info.wayType = wayType;
		info.trackV4 = string.Format("{0}", UserModel.GetSystemId((SysteItemType)data.type, data.id));
		ShowBox(info);
	}

	/// <summary>
	/// PropClaimBox
	/// </summary>
	public void HidePropClaimBox(PopupPanel popup, PropClaimInfo data, PopupPanelWayType wayType, PopupPanelCloseType closeType)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<PropClaimBox>();
		info.wayType = wayType;
		info.trackV3 = (int)closeType;
		info.trackV4 = string.Format("{0}", UserModel.GetSystemId((SysteItemType)data.type, data.id));
		popup.HidePopupPanel(info);
	}
	#endregion

    #region StartBox

    /// <summary>
    /// Opens the start box for a level after a series of gates, each of which ends the call. In
    /// editor mode with no live LevelStart, the game goes to the map scene. A locked level shows an
    /// alert with the CommingSoon.textMiddle text. A pending bonus box outside an activity map
    /// opens the bonus box instead. A level with no config shows a 'not opened' alert.
    /// </summary>
    public void ShowStartBox(int level, PopupPanelWayType wayType, ShowStartBoxReason reason, Action<PopupPanel> onLoadDone = null)
    {
        if (LevelEditorController.testLevelConf != null && LevelStart.Current == null)
        {
            GameManager.Instance.GotoMapScene();
            return;
        }

        LevelStatus levelstatus = ActivityManager.Instance.GetLevelStatus(level);
        // A level counts as locked only when all four hold: it is above the highest opened level,
        // editor mode is off, it is not the bonus level, and it has no activity status. Example:
        // with MaxOpenedLevel 100, level 120 that is neither the bonus level nor an activity level
        // shows the alert. If ActivityManager has a status for level 120, the check passes.
        if (level > LevelSetConfig.Current.MaxOpenedLevel && (LevelEditorController.testLevelConf == null) && BonusDataManager.Instance.GetBonusLevel() != level && levelstatus == null)
        {
            AlertInfo info = new AlertInfo();
            info.content = LangConfig.Current.GetLangByKey("CommingSoon.textMiddle");
            ShowAlert(PopupPanelType.Alert_LevelLocked, info, AlertType.Close);
            return;
        }

        // This runs before the reason is stored, so a call sent to the bonus box leaves
        // GetShowStartBoxReason unchanged.
        if (BonusDataManager.Instance.GameBonusBoxState == 1 && !GameManager.Instance.IsActivityMap())
        {
            Current.ShowGameBonusBoxUI();
            return;
        }

        // keepSameReason leaves the earlier reason in place, so a retry stays a retry. After a
        // call with fromCurrentFailedLevel, a later call with keepSameReason still gives isRetry
        // true.
        if (reason != ShowStartBoxReason.keepSameReason)
        {
            _lastStartReason = reason;
        }

        bool isRetry = _lastStartReason == ShowStartBoxReason.fromCurrentFailedLevel;

        // In editor mode the config comes from the editor, whatever level number was passed.
        LevelConfig data = null;
        if (LevelEditorController.testLevelConf != null) // 关卡编辑器
        {
            data = LevelEditorController.testLevelConf;
        }
        else
        {
            data = QuabeRex.Singleton<GameConfig>.Instance.GetLevel(level);
        }

        // In editor mode, data is the editor config, which was checked non-null above, so this
        // alert fires only when GetLevel returns null. The text includes the number: level 7 gives
        // "Is not opened！(Lv.7)".
        if (data == null)
        {
            AlertInfo info = new AlertInfo();
            info.content = "Is not opened！(Lv." + level + ")";
            ShowAlert(PopupPanelType.Alert_LevelLocked, info, AlertType.Close);
            return;
        }


        Type type = typeof(LevelStart);
        // An activity level asks its status for the start-box class. That class picks the prefab
        // path through the mapping, while its trackV1 is replaced on the next lines.
        if (levelstatus != null)
        {
            type = levelstatus.GetStartBoxType();
        }
        PopupPanelAnimInfo info1 = CreateDefaultPopupPanelAnimInfo(type);
        // trackV1 becomes the first-start or restart type, overriding the mapping for every
        // start-box class, including the hard-level and activity variants.
        info1.trackV1 = isRetry ? PopupPanelType.StartBoxReStart : PopupPanelType.StartBoxFirstStart;
        info1.data = data;
        info1.wayType = wayType;
        info1.onLoadDone = onLoadDone;
        // The static flag is set before ShowBox because a cached start box is shown inside
        // ShowBox, so the flag must already hold this call's value.
        LevelStartBase.IsRetry = isRetry;
        ShowBox(info1);
    }

    /// <summary>
    /// Builds the info from the popup's own start-box type, so an activity start box is hidden with
    /// its own mapping rather than with LevelStart's.
    /// </summary>
    public void HideStartBox(LevelStartBase popup, PopupPanelWayType wayType = PopupPanelWayType.Normal, PopupPanelCloseType closeType = PopupPanelCloseType.Close, string trackV4 = "")
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo(popup.GetStartBoxType());
        info.wayType = wayType;
        info.trackV3 = (int)closeType;
        info.trackV4 = trackV4;
        popup.HidePopupPanel(info);
    }
    #endregion

    #region LevelRequirePreview

    /// <summary>
	/// LevelRequirePreview
	/// </summary>
	public void ShowLevelRequirePreviewBox()
	{
		// The path is chosen by the Halloween state when this runs, not when the prefab loads (see
		// the mapping).
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<LevelRequirePreview>();
		ShowBox(info);
	}

	/// <summary>
	/// LevelRequirePreview
	/// </summary>
	public void HideLevelRequirePreviewBox(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<LevelRequirePreview>();
		// The close is always tracked as a cancel-button close; callers cannot pass a close type.
		info.trackV3 = (int)PopupPanelCloseType.ClickCancelBtn;
		popup.HidePopupPanel(info);
	}

    #endregion

    #region CongratulationTip

    /// <summary>
	/// CongratulationTip
	/// </summary>
	public void ShowCongratulationTip()
	{
		// Whether the Christmas variant is used is decided when the info is built here.
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CongratulationTip>();
		ShowBox(info);
	}

	/// <summary>
	/// CongratulationTip
	/// </summary>
	public void HideCongratulationTip(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CongratulationTip>();
		info.trackV3 = (int)PopupPanelCloseType.ClickCancelBtn;
		popup.HidePopupPanel(info);
	}

    #endregion

    #region EvaluationBox

    /// <summary>
	/// EvaluationBox
	/// </summary>
	public void ShowEvaluationBox()
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<EvaluationBox>();
		ShowBox(info);
	}

	/// <summary>
	/// EvaluationBox
	/// </summary>
	public void HideEvaluationBox(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<EvaluationBox>();
		info.trackV3 = (int)PopupPanelCloseType.ClickCancelBtn;
		popup.HidePopupPanel(info);
	}
    #endregion

    #region CheatBox

    /// <summary>
	/// CheatBox
	/// </summary>
	public void ShowCheatBox()
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CheatPanel>();
		ShowBox(info);
	}

	/// <summary>
	/// CheatBox
	/// </summary>
	public void HideCheatBox(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CheatPanel>();
		info.trackV3 = (int)PopupPanelCloseType.ClickCancelBtn;
		popup.HidePopupPanel(info);
	}

    #endregion

    #region LevelDiffControlCheatBox

    public void ShowLevelDiffControlCheatBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<LevelDiffControlCheatBox>();
        ShowBox(info);
    }

    public void HideLevelDiffControlCheatBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<LevelDiffControlCheatBox>();
        info.trackV3 = (int)PopupPanelCloseType.ClickCancelBtn;
        popup.HidePopupPanel(info);
    }

    #endregion

    #region UseNewPropTipsBox



    /// <summary>
    /// UseNewProp
    /// </summary>
    public void ShowUseNewPropTipsBox(string content, PropsType propsType, Action callBack = null)
    {
        // Wraps the single tip in a one-element list and calls the list overload, so the box
        // always receives a list as its data.
        List<UsePropTipParam> info = new List<UsePropTipParam>();
        info.Add(new UsePropTipParam(propsType, content, callBack));
        ShowUseNewPropTipsBox(info);
    }

    /// <summary>
    /// UseNewProp
    /// </summary>
    public void ShowUseNewPropTipsBox(List<UsePropTipParam> tipsParam)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<UseNewPropTipsBox>();
        info.data = tipsParam;
        ShowBox(info);
    }

    /// <summary>
    /// UseNewProp
    /// </summary>
    public void HideUseNewPropTipsBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<UseNewPropTipsBox>();
        info.trackV3 = (int)PopupPanelCloseType.ClickCancelBtn;
        popup.HidePopupPanel(info);
    }

    #endregion

	#region Add5

	/// <summary>
	/// ShowAdd5Box
	/// </summary>
	public void ShowAdd5Box(bool showFromLevelFaile)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<AddFiveStep>();
		// The flag is stored in data as a boxed bool; the mapping already chose the Christmas,
		// Halloween or default prefab.
		info.data = showFromLevelFaile;
		ShowBox(info);
	}

	/// <summary>
	/// HideAdd5Box
	/// </summary>
	public void HideAdd5Box(PopupPanel popup, PopupPanelCloseType closeType)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<AddFiveStep>();
		info.trackV3 = (int)closeType;
		popup.HidePopupPanel(info);
	}

    #endregion

    #region QuitConfirmBox

    /// <summary>
	/// QuitConfirm
	/// </summary>
	public void ShowQuitConfirmBox()
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<LevelQuit>();
		ShowBox(info);
	}

	/// <summary>
	/// QuitConfirm
	/// </summary>
	public void HideQuitConfirmBox(PopupPanel popup, PopupPanelCloseType closeType)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<LevelQuit>();
		info.trackV3 = (int)closeType;
		popup.HidePopupPanel(info);
	}
    #endregion

    #region QuitGameConfirmBox

    /// <summary>
    /// ShowQuitGameConfirmBox
    /// </summary>
    public void ShowQuitGameConfirmBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<GameQuitComfirmBox>();
        ShowBox(info);
    }

    /// <summary>
    /// HideQuitGameConfirmBox
    /// </summary>
    public void HideQuitGameConfirmBox(PopupPanel popup, PopupPanelCloseType closeType = PopupPanelCloseType.Close)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<GameQuitComfirmBox>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }
    #endregion

    #region DailyBonus

    /// <summary>
    /// DailyBonus
    /// </summary>
    public void ShowDailyBonus()
    {
        // Uses the bundle-based DailyBonusBox, not HopUIDailyBonus, although both map to the same
        // tracking type.
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<DailyBonusBox>();
        ShowBox(info);
    }

    /// <summary>
    /// DailyBonus
    /// </summary>
    public void HideDailyBonus(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<DailyBonusBox>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    #endregion

    #region OpenGiftView

    /// <summary>
    /// ShowOpenGiftView
    /// </summary>
    public void ShowOpenGiftView(OpenGiftView.Data data)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<OpenGiftView>();
        info.data = data;
        ShowBox(info);
    }

    /// <summary>
    /// HideOpenGiftView
    /// </summary>
	public void HideOpenGiftView(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<OpenGiftView>();
		// Tracked as a direct close; callers of this helper cannot pass another close type.
		info.trackV3 = (int)PopupPanelCloseType.DirectlyClose;
		popup.HidePopupPanel(info);
	}

    #endregion

    #region CollectAwardsView

    /// <summary>
    /// ShowCollectAwardsView
    /// </summary>
    public void ShowCollectAwardsView(CollectAwardsView.CollectAwardsViewData data)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CollectAwardsView>();
        info.data = data;
        ShowBox(info);
    }

	/// <summary>
	/// HideCollectAwardsView
	/// </summary>
	public void HideCollectAwardsView(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CollectAwardsView>();
		info.trackV3 = (int)PopupPanelCloseType.DirectlyClose;
		popup.HidePopupPanel(info);
	}

    #endregion

    #region AddStarBox

    /// <summary>
    /// AddStarBox
    /// </summary>
    public void ShowAddStarBox(string prefabUrl = null)
    {
        // A non-empty prefabUrl replaces the default path while popupPanelType stays AddStarBox.
        // Null and empty both keep 'Popup/AddStarBox'.
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<AddStarBox>();
        if (!string.IsNullOrEmpty(prefabUrl))
        {
            info.url = prefabUrl;
        }
        ShowBox(info);
    }

    /// <summary>
    /// AddStarBox
    /// </summary>
    public void HideAddStarBox(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<AddStarBox>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    #endregion

    #region TimeSpeedUpBox

    /// <summary>
    /// FreeGiftAcceleratingBox
    /// </summary>
	public void ShowTimeSpeedUpBox(string id, PopupPanelWayType wayType, Action<PopupPanel> onLoadDone = null)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<TimeSpeedUpBox>();
        // The id string is the data; onLoadDone is optional and passed on unchanged.
        info.data = id;
        info.wayType = wayType;
        info.onLoadDone = onLoadDone;
        ShowBox(info);
    }

	public void HideTimeSpeedUpBox(PopupPanel popup, PopupPanelCloseType closeType)
    {
        // A null popup is logged and ignored, and no info is built.
        if (popup == null)
        {
            MTDebug.LogError("[PopupPanelManager]HideTimeSpeedUpBox: popup = null");
            return;
        }

        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<TimeSpeedUpBox>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
        
    }

    #endregion

    #region SettingBox

    /// <summary>
    /// ShowSettingBox
    /// </summary>
    public void ShowSettingBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SettingBox>();
        ShowBox(info);
    }

    /// <summary>
    /// HideSettingBox
    /// </summary>
    public void HideSettingBox(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SettingBox>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    #endregion

    #region ChooseAvatarBox

    /// <summary>
    /// ShowChooseAvatarBox
    /// </summary>
    public void ShowChooseAvatarBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ChooseAvatarBox>();
        ShowBox(info);
    }

    /// <summary>
    /// HideChooseAvatarBox
    /// </summary>
    public void HideChooseAvatarBox(PopupPanel popup, PopupPanelCloseType closeType = PopupPanelCloseType.Close)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ChooseAvatarBox>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    #endregion

    #region MailBox

    public void ShowMailBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<MailBoxUI>();
        ShowBox(info);
    }

    public void HideMailBox(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<MailBoxUI>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    #endregion

    #region MailLetterPaper

    public void ShowMailLetterPaper()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<MailLetterPaper>();
        ShowBox(info);
    }

    public void HideMailLetterPaper(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<MailBoxUI>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    #endregion

    #region TaskUpdateShow

    public void ShowTaskUpdateUI()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<TaskUpdateShow>();
        ShowBox(info);
    }

    public void HideTaskUpdateUI(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<TaskUpdateShow>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    #endregion

    #region BonusBox

    public void ShowGameBonusBoxUI()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<GameBonusBox>();
        ShowBox(info);
    }

    public void HideGameBonusBoxUI(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<GameBonusBox>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    /// <summary>
    /// CommingSoon has no branch in the mapping, so this hide request carries only the type, with
    /// no tracking type and no close type.
    /// </summary>
    public void HideCommingSoonPanel(PopupPanel popup)
    {
        popup.HidePopupPanel(CreateDefaultPopupPanelAnimInfo<CommingSoon>());
    }

    #endregion

    #region AlertOK_ItemAward

    /// <summary>
    /// Builds an Alert request by hand with a fixed path, instead of ShowAlert's path built from an
    /// enum value. The content is the localized text for Feature_Promotion_Newbie_Mail_Content.
    /// </summary>
    public void ShowAlertOKItemAward()
    {
        AlertInfo alertInfo = new AlertInfo();
        alertInfo.content = LangConfig.Current.GetLangByKey("Feature_Promotion_Newbie_Mail_Content");

        PopupPanelAnimInfo info = new PopupPanelAnimInfo();
        info.popupPanelType = typeof(Alert);
        info.url = "Popup/Alert_OK_ItemAward";
        info.trackV1 = PopupPanelType.Alert_FeatureGiftTip;
        info.data = alertInfo;
        ShowBox(info);
    }

    #endregion

    #region InputNameBox

    public void ShowInputNameBox(string objName, Action<PopupPanel> onLoadDone = null)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<InputNameBox>();
        info.data = objName;
        info.onLoadDone = onLoadDone;
        ShowBox(info);
    }

    public void HideInputNameBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<InputNameBox>();
        popup.HidePopupPanel(info);
    }
    #endregion

    #region NetworkDisconnectivityBox

    public void ShowNetworkDisconnectivityBox(string error,object data = null)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<NetworkDisconnectivityBox>();
        // The error text and the optional caller data travel together in one BoxData object; data
        // defaults to null.
        info.data = new NetworkDisconnectivityBox.BoxData(error,data);
        ShowBox(info);
    }

    public void HideNetworkDisconnectivityBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<NetworkDisconnectivityBox>();
        popup.HidePopupPanel(info);
    }
    #endregion

    #region ResourcesDownloadBox
    public void ShowResourcesDownloadBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ResourcesDownloadBox>();
        ShowBox(info);
    }

    public void HideResourcesDownloadBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ResourcesDownloadBox>();
        popup.HidePopupPanel(info);
    }
    #endregion

    #region AreaResourcesReadyBox
    public void ShowAreaResourcesReadyBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<AreaResourcesReadyBox>();

        ShowBox(info);
    }

    public void HideAreaResourcesReadyBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<AreaResourcesReadyBox>();
        popup.HidePopupPanel(info);
    }
    #endregion

    #region NotEnoughStorageBox
    public void ShowNotEnoughStorageBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<NotEnoughStorageBox>();
        ShowBox(info);
    }

    public void HideNotEnoughStorageBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<NotEnoughStorageBox>();
        popup.HidePopupPanel(info);
    }
    #endregion

    #region UserSyncChooseBox

    public void ShowUserSyncChooseBox(UserSyncChooseBoxData data)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<UserSyncChooseBox>();
        info.data = data;
        ShowBox(info);
    }

    public void HideUserSyncChooseBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<UserSyncChooseBox>();
        popup.HidePopupPanel(info);
    }

    #endregion

    #region CharacterInfoBox

    public void ShowCharacterInfoBox(CharacterInfoBoxData data)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CharacterInfoPanel>();
        info.data = data;
        ShowBox(info);
    }

    public void HideCharacterInfoBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CharacterInfoPanel>();
        popup.HidePopupPanel(info);
    }

    #endregion

    #region RoomCompleteBox

    public void ShowRoomCompeleteBox(string areaKey = "")
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<RoomCompeleteBox>();
        // The area key is passed on as given; its default is an empty string, not null.
        info.data = areaKey;
        ShowBox(info);
    }

    public void HideRoomCompeleteBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<RoomCompeleteBox>();
        popup.HidePopupPanel(info);
    }

    #endregion

    #region FB1stLoginAwardBox

    public void ShowFB1stLoginAwardBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<FB1stLoginAwardBox>();
        ShowBox(info);
    }

    public void HideFB1stLoginAwardBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<FB1stLoginAwardBox>();
        popup.HidePopupPanel(info);
    }

    #endregion

    #region FacebookConnectedBox

    public void ShowFacebookConnectedBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<FacebookConnectedBox>();
        ShowBox(info);
    }

    public void HideFacebookConnectedBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<FacebookConnectedBox>();
        popup.HidePopupPanel(info);
    }

    #endregion

    #region UserSyncConfirmBox

    public void ShowUserSyncConfirmBox(UserSyncChooseBox userSyncChooseBox)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<UserSyncConfirmBox>();
        // The choose-box instance itself is passed as data.
        info.data = userSyncChooseBox;
        ShowBox(info);
    }

    public void HideUserSyncConfirmBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<UserSyncConfirmBox>();
        popup.HidePopupPanel(info);
    }

    #endregion

    #region RatingGameFeedback

    public void ShowRatingGameFeedbackBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<RatingGameFeedbackBox>();
        ShowBox(info);
    }

    public void HideRatingGameFeedbackBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<RatingGameFeedbackBox>();
        popup.HidePopupPanel(info);
    }
    #endregion

    #region AlertNoAds
    public void ShowNoVideoAdsBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<AlertNoAds>();
        ShowBox(info);
    }

    public void HideNoVideoAdsBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<AlertNoAds>();
        popup.HidePopupPanel(info);
    }

    #endregion

    #region VideoAdsReward
    public void ShowVideoAdsRewardBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<VideoAdsRewardBox>();
        ShowBox(info);
    }

    public void HideVideoAdsRewardBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<VideoAdsRewardBox>();
        popup.HidePopupPanel(info);
    }
    #endregion

    #region StartBoxAdsRewardBox

    public void ShowStartBoxAdsRewardBox(List<StartPropModel> propData)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<StartBoxAdsRewardBox>();
        info.data = propData;
        ShowBox(info);
    }

    public void HideStartBoxAdsRewardBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<StartBoxAdsRewardBox>();
        popup.HidePopupPanel(info);
    }
    #endregion

    #region RatingTransistionPopup
    public void ShowRatingTransistionPopup()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<RatingTransistionPopup>();
        ShowBox(info);
    }

    public void HideRatingTransistionPopup(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<RatingTransistionPopup>();
        popup.HidePopupPanel(info);
    }
    #endregion

	#region PopupSettingsBox

	public void ShowLanguageSettingBox()
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<LanguageSettingBox>();
		ShowBox(info);
	}

	public void HideLanguageSettingBox(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<LanguageSettingBox>();
		popup.HidePopupPanel(info);
	}

	public void ShowLanguageSettingComfirmBox(string curLangCode)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<LanguageSettingComfirmBox>();
		info.data = curLangCode;
		ShowBox(info);
	}

	public void HideLanguageSettingComfirmBox(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<LanguageSettingComfirmBox>();
		popup.HidePopupPanel(info);
	}

	#endregion

	#region DeepLnikAwardErrorBox

	public void ShowDeepLinkAwardErrorBox(string msgId)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<DeepLinkAwardErrorBox>();
		info.data = msgId;
		ShowBox(info);
	}

	public void HideDeepLinkAwardErrorBox(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<DeepLinkAwardErrorBox>();
		popup.HidePopupPanel(info);
	}

	#endregion

    #region WorldMapBox

    public void ShowWorldMap()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<WorldMapBox>();
        ShowBox(info);
    }

    public void HideWorldMap(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<WorldMapBox>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }
    #endregion

	#region FoodTruckActivityMainUI

    public void ShowFoodTruckActivityMainUI(bool isAutoShow = false)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<FoodTruckActivityMainUI>();
        // The flag is stored in data as a boxed bool; the other main-UI helpers that take
        // isAutoShow do the same.
        info.data = isAutoShow;
		ShowBox(info);
	}

	public void HideFoodTruckActivityMainUI(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<FoodTruckActivityMainUI>();
		popup.HidePopupPanel(info);
	}

	#endregion

    #region BalloomPromptAddFive

    public void ShowBalloomPromptAddFive()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BalloonCollectPromptAddFive>();
        ShowBox(info);
    }

    public void HideBalloomPromptAddFive(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BalloonCollectPromptAddFive>();
        popup.HidePopupPanel(info);
    }

    #endregion

    #region BalloonActivityMainUI

    public void ShowBalloonActivityMainUI( bool isAutoShow = false )
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BalloonActivityMainUI>();
		info.data = isAutoShow;
		ShowBox(info);
	}

	public void HideBalloonActivityMainUI(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BalloonActivityMainUI>();
		popup.HidePopupPanel(info);
	}

	#endregion

    #region LuckyStreakActivityMainUI

    public void ShowLuckyStreakActivityMainUI(string source)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<LuckyStreakActivityMainUI>();
		// The source string is the whole data; no tracking field is set from it.
		info.data = source;
		ShowBox(info);
	}

	public void HideLuckyStreakActivityMainUI(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<LuckyStreakActivityMainUI>();
		popup.HidePopupPanel(info);
	}

	#endregion

    #region LuckyStreakPomptAddFive

    public void ShowLuckyStreakPomptAddFive()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<LuckyStreakPomptAddFive>();
        ShowBox(info);
    }

    public void HideLuckyStreakPomptAddFive(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<LuckyStreakPomptAddFive>();
        popup.HidePopupPanel(info);
    }

    #endregion

	#region ConfirmBox

	public void ShowConfirmBox(ConfirmBoxInfo confirmInfo)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ConfirmBox>();
		info.data = confirmInfo;
		ShowBox(info);
	}

	public void HideConfirmBox(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ConfirmBox>();
		popup.HidePopupPanel(info);
	}

	#endregion

    #region BeachActivityBuyEnergyUI

    public void ShowBeachActivityBuyEnergyUI()
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BeachActivityBuyEnergyUI>();
		ShowBox(info);
	}

	public void HideBeachActivityBuyEnergyUI(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BeachActivityBuyEnergyUI>();
		popup.HidePopupPanel(info);
	}

	#endregion

    #region BeachActivityIntroUI

    public void ShowBeachActivityIntroUI()
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BeachActivityIntroUI>();
		ShowBox(info);
	}

	public void HideBeachActivityIntroUI(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BeachActivityIntroUI>();
		popup.HidePopupPanel(info);
	}

	#endregion

    #region BeachActivityMainUI

    public void ShowBeachActivityMainUI()
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BeachActivityMainUI>();
		ShowBox(info);
	}

	public void HideBeachActivityMainUI(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BeachActivityMainUI>();
		popup.HidePopupPanel(info);
	}

	#endregion

    #region BeachActivityTimeUpUI

    public void ShowBeachActivityTimeUpUI()
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BeachActivityTimeUp>();
		ShowBox(info);
	}

	public void HideBeachActivityTimeUpUI(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BeachActivityTimeUp>();
		popup.HidePopupPanel(info);
	}

	#endregion

    #region BeachActivityQuitConfirmBox

    public void ShowBeachActivityQuitConfirm()
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BeachActivityQuitLevel>();
		ShowBox(info);
	}

	public void HideBeachActivityQuitConfirm(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BeachActivityQuitLevel>();
		popup.HidePopupPanel(info);
	}

	#endregion

    #region ObstaclesIntroducePanel

    public void ShowObstaclesIntroducePanel(Queue<ObstaclesIntroducePanel.ObstaclePopupParams> parameters)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ObstaclesIntroducePanel>();
		// The queue reference is assigned to data, so the panel gets the caller's queue object,
		// not a copy.
		info.data = parameters;
		ShowBox(info);
	}

	public void HideObstaclesIntroducePanel(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ObstaclesIntroducePanel>();
		popup.HidePopupPanel(info);
	}

	#endregion

    #region FindDucksActivityMainUI

    public void ShowFindDucksActivityMainUI(bool isAutoShow = false)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<FindDucksActivityMainUI>();
		info.data = isAutoShow;
		ShowBox(info);
	}

	public void HideFindDucksActivityMainUI(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<FindDucksActivityMainUI>();
		popup.HidePopupPanel(info);
	}

	#endregion

    #region FindDucksActivityMapEnegyUI

    public void ShowFindDucksActivityMapEnegyUI()
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<FindDucksActivityMapEnergyUI>();
		ShowBox(info);
	}

	public void HideFindDucksActivityMapEnegyUI(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<FindDucksActivityMapEnergyUI>();
		popup.HidePopupPanel(info);
	}

	#endregion

    #region FindDuckLevelReward

    public void ShowFindDuckLevelReward()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<FindDucksActivityLvRewardUI>();
        ShowBox(info);
    }

    public void HideFindDuckLevelReward(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<FindDucksActivityLvRewardUI>();
        info.trackV3 = (int)PopupPanelCloseType.ClickCancelBtn;
        popup.HidePopupPanel(info);
    }

    #endregion

    #region ToyCarRacingActivityIntroUI

    public void ShowToyCarRacingActivityIntroUI(bool isAutoShow = false)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ToyCarRacingActivityIntroUI>();
		info.data = isAutoShow;
		ShowBox(info);
	}

	public void HideToyCarRacingActivityIntroUI(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ToyCarRacingActivityIntroUI>();
		popup.HidePopupPanel(info);
	}

	#endregion

    #region ToyCarRacingActivityMainUI

    public void ShowToyCarRacingActivityMainUI()
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ToyCarRacingActivityMainUI>();
		ShowBox(info);
	}

	public void HideToyCarRacingActivityMainUI(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ToyCarRacingActivityMainUI>();
		popup.HidePopupPanel(info);
	}

	#endregion

    #region ShowToyCarRacingActivitySelectTeamUI

    public void ShowToyCarRacingActivitySelectTeamUI()
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ToyCarRacingActivitySelectTeamUI>();
		ShowBox(info);
	}

	public void HideToyCarRacingActivitySelectTeamUI(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ToyCarRacingActivitySelectTeamUI>();
		popup.HidePopupPanel(info);
	}

	#endregion

    #region ToyCarRacingActivityStartRaceUI

    public void ShowToyCarRacingActivityStartRaceUI()
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ToyCarRacingActivityStartRaceUI>();
		ShowBox(info);
	}

	public void HideToyCarRacingActivityStartRaceUI(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ToyCarRacingActivityStartRaceUI>();
		popup.HidePopupPanel(info);
	}

	#endregion

    #region ToyCarRacingLevelQuitConfirm

    public void ShowToyCarRacingLevelQuitConfirm()
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ToyCarRacingLevelQuitConfirm>();

		ShowBox(info);
	}

	public void HideToyCarRacingLevelQuitConfirm(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ToyCarRacingLevelQuitConfirm>();
		popup.HidePopupPanel(info);
	}

	#endregion

    #region ToyCarRacingActivityEndPanel

    public void ShowToyCarRacingEndPanel(Action OnPanelClose)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ToyCarRacingActivityEndPanel>();
		// The close callback itself is the data; no other value is attached.
		info.data = OnPanelClose;
		ShowBox(info);
	}

	public void HideToyCarRacingEndPanel(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ToyCarRacingActivityEndPanel>();
		popup.HidePopupPanel(info);
	}

	#endregion

    #region BakeActivityIntroUI

    public void ShowBakeActivityIntroUI( bool isAutoShow, bool isAutoOpenMainPanel )
	{
        // Both flags go into one parameter object because a request has a single data slot.
        BakeActivityIntroUI.BakeActivityIntroUIParams data = new BakeActivityIntroUI.BakeActivityIntroUIParams();
        data.isAutoOpenMainPanel = isAutoOpenMainPanel;
        data.isAutoShow = isAutoShow;
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BakeActivityIntroUI>();
        info.data = data;
		ShowBox(info);
	}

	public void HideBakeActivityIntroUI(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BakeActivityIntroUI>();
		popup.HidePopupPanel(info);
	}

	#endregion

    #region ShowBakeActivityMainUI

    public void ShowBakeActivityMainUI( bool isAutoShow )
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BakeActivityMainUI>();
		info.data = isAutoShow;
		ShowBox(info);
	}

	public void HideBakeActivityMainUI(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BakeActivityMainUI>();
		popup.HidePopupPanel(info);
	}

	#endregion

    #region BakeEventLevelQuitConfirm

    public void ShowBakeEventLevelQuitConfirm()
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BakeEventLevelQuitConfirm>();
		ShowBox(info);
	}

	public void HideBakeEventLevelQuitConfirm(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BakeEventLevelQuitConfirm>();
		popup.HidePopupPanel(info);
	}

	#endregion

	#region HalloweenActivityBuyEnergyUI

	public void ShowHalloweenActivityBuyEnergyUI()
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<HalloweenActivityBuyEnergyUI>();
		ShowBox(info);
	}

	public void HideHalloweenActivityBuyEnergyUI(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<HalloweenActivityBuyEnergyUI>();
		popup.HidePopupPanel(info);
	}

	#endregion

	#region HalloweenActivityIntroUI

	public void ShowHalloweenActivityIntroUI()
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<HalloweenActivityIntroUI>();
		ShowBox(info);
	}

	public void HideHalloweenActivityIntroUI(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<HalloweenActivityIntroUI>();
		popup.HidePopupPanel(info);
	}

	#endregion

	#region HalloweenActivityMainUI

	public void ShowHalloweenActivityMainUI()
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<HalloweenActivityMainUI>();
		ShowBox(info);
	}

	public void HideHalloweenActivityMainUI(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<HalloweenActivityMainUI>();
		popup.HidePopupPanel(info);
	}

	#endregion

	#region HalloweenActivityStatusUI

	public void ShowHalloweenActivityStatusUI()
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<HalloweenActivityStatusUI>();
		ShowBox(info);
	}

	public void HideHalloweenActivityStatusUI(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<HalloweenActivityStatusUI>();
		popup.HidePopupPanel(info);
	}

	#endregion

	#region HalloweenActivityPreIntroUI

	public void ShowHalloweenActivityPreIntroUI() 
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<HalloweenActivityPreIntroUI>();
		ShowBox(info);
	}

	public void HideHalloweenActivityPreIntroUI(PopupPanel popup) 
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<HalloweenActivityPreIntroUI>();
		popup.HidePopupPanel(info);
	}

	#endregion

	#region HalloweenPromptQuitLevel

	public void ShowHalloweenPromptQuitLevel()
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<HalloweenPromptQuitLevel>();
		ShowBox(info);
	}

	public void HideHalloweenPromptQuitLevel(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<HalloweenPromptQuitLevel>();
		popup.HidePopupPanel(info);
	}

	#endregion

    #region GuitarStreakActivityMainUI

    public void ShowGuitarStreakActivityMainUI(string source)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<GuitarStreakActivityMainUI>();
		info.data = source;
		ShowBox(info);
	}

	public void HideGuitarStreakActivityMainUI(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<GuitarStreakActivityMainUI>();
		popup.HidePopupPanel(info);
	}

	#endregion

    #region GuitarStreakPomptAddFive

    public void ShowGuitarStreakPomptAddFive()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<GuitarStreakPomptAddFive>();
        ShowBox(info);
    }

    public void HideGuitarStreakPomptAddFive(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<GuitarStreakPomptAddFive>();
        popup.HidePopupPanel(info);
    }

    #endregion

    #region SnowBallActivityPictureUI

    public void ShowSnowBallActivityPictureUI(Action<PopupPanel> onLoadDone)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SnowBallActivityPictureUI>();
        info.onLoadDone = onLoadDone;
        ShowBox(info);
    }

	public void HideSnowBallActivityPictureUI(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SnowBallActivityPictureUI>();
		popup.HidePopupPanel(info);
	}

	#endregion

    #region SnowBallActivityTutoUI

    public void ShowSnowBallActivityTutoUI(string source)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SnowBallActivityTutoUI>();
        info.data = source;
        ShowBox(info);
    }

	public void HideSnowBallActivityTutoUI(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SnowBallActivityTutoUI>();
		popup.HidePopupPanel(info);
	}

	#endregion

    #region SnowBallActivityInfoUI

    public void ShowSnowBallActivityInfoUI()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SnowBallActivityInfoUI>();
        ShowBox(info);
    }

	public void HideSnowBallActivityInfoUI(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SnowBallActivityInfoUI>();
		popup.HidePopupPanel(info);
	}
	#endregion

    #region SnowBallActivityMainUI

    public void ShowSnowBallActivityMainUI(int showType)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SnowBallActivityMainUI>();
		// showType is stored in data as a boxed int.
		info.data = showType;
		ShowBox(info);
	}

	public void HideSnowBallActivityMainUI(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SnowBallActivityMainUI>();
		popup.HidePopupPanel(info);
	}
	#endregion

    #region SnowBallPomptAddFive

    public void ShowSnowBallPomptAddFive()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SnowBallPomptAddFive>();
        ShowBox(info);
    }

    public void HideSnowBallPomptAddFive(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SnowBallPomptAddFive>();
        popup.HidePopupPanel(info);
    }

    #endregion

    #region ChristmasLoginActivityPreUI

    public void ShowChristmasLoginActivityPreUI(bool isPreOpenValue)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ChristmasLoginActivityPreUI>();
        info.data = isPreOpenValue;
        ShowBox(info);
    }

    public void HideChristmasLoginActivityPreUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ChristmasLoginActivityPreUI>();
        popup.HidePopupPanel(info);
    }

    #endregion

    #region ChristmasLoginActivityMainUI

    public void ShowChristmasLoginActivityMainUI(bool isForcePopupValue)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ChristmasLoginActivityMainUI>();
        info.data = isForcePopupValue;
        ShowBox(info);
    }

    public void HideChristmasLoginActivityMainUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ChristmasLoginActivityMainUI>();
        popup.HidePopupPanel(info);
    }

    #endregion

    #region UpdateGame

    public void ShowUpdateGameBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<UpdateGameBox>();
        ShowBox(info);
    }

    public void HideUpdateGameBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<UpdateGameBox>();
        popup.HidePopupPanel(info);
    }

    #endregion

    #region UnlimitedPropBox

    public void ShowUnlimitedPropBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<UnlimitedStartPropTutorialBox>();
        ShowBox(info);
    }

    public void HideUnlimitedPropBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<UnlimitedStartPropTutorialBox>();
        popup.HidePopupPanel(info);
    }

    #endregion



    #region Board Game

    public void ShowBoardGameActivityMainUI(bool isAutoShow = false)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BoardGameActivityMainUI>();
        info.data = isAutoShow;
        ShowBox(info);
    }

    public void HideBoardGameActivityMainUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BoardGameActivityMainUI>();
        popup.HidePopupPanel(info);
    }

    public void ShowBoardGameActivityRandomView()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BoardGameActivityRandomView>();
        ShowBox(info);
    }

    public void HideBoardGameActivityRandomView(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BoardGameActivityRandomView>();
        popup.HidePopupPanel(info);
    }

    public void ShowBoardGameActivityIntroUI( bool isAutoShow = false)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BoardGameActivityIntroUI>();
        info.data = isAutoShow;
        ShowBox(info);
    }

    public void HideBoardGameActivityIntroUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BoardGameActivityIntroUI>();
        popup.HidePopupPanel(info);
    }

    #endregion


    #region Christmas Sale

    /// <summary>
    /// The same gate as ShowDiamondShopBox: a null or empty list returns false, and a failed
    /// availability check returns false, with the network box shown unless auto is set. The items
    /// are checked but not attached to the request. The source number goes into trackV4 as text, so
    /// 3 becomes "3".
    /// </summary>
    public bool ShowChristmasSaleMainUI(List<IGameIapItem> payItems, int source, bool auto = false)
    {
        if (payItems == null || payItems.Count <= 0)
        {
            return false;
        }

        QuabeRex.Purchase.CheckIAPItemAvailableResult result = SolreTraManager.Instance.CheckPayItemsAvailable(payItems.ToArray());
        if (result != CheckIAPItemAvailableResult.Success)
        {
            if (!auto)
            {
                PopupPanelManager.Current.ShowNetworkDisconnectivityBox(result.ToString());
            }
            return false;
        }

        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ChristmasSaleActivityMainUI>();
        info.trackV4 = source.ToString();
        ShowBox(info);

        return true;
    }

    public void HideChristmasSaleMainUI(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ChristmasSaleActivityMainUI>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }
    #endregion


    #region Christmas Pre Start

    public void ShowChristmasSalePreStartUI()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ChristmasSalePreStartBox>();
        ShowBox(info);
    }

    public void HideChristmasSalePreStartUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ChristmasSalePreStartBox>();
        popup.HidePopupPanel(info);
    }

    #endregion

    #region Skin Preview Box

    public void ShowSkinPreviewBox(string tips)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SkinPreviewUI>();
        info.data = tips;
        ShowBox(info);
    }

    public void HideSkinPreviewBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SkinPreviewUI>();
        // The way type is set to Normal explicitly rather than left at the default info's value.
        info.wayType = PopupPanelWayType.Normal;
        popup.HidePopupPanel(info);
    }

    #endregion

    #region Time Limited Decor Activity Finish Task

    public void ShowTimeLimitedDecorFinishTaskBox(Action cancelBC, Action<bool> confirmBC, bool hideCancel = false)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<TimeLimitedDecorActivityTaskFinishView>();
        TimeLimitedDecorActivityTaskFinishView.BoxParamInfo param 
            = new TimeLimitedDecorActivityTaskFinishView.BoxParamInfo();
        // The two callbacks and the flag travel in one BoxParamInfo, since a request has one data
        // slot.
        param.cancleAction = cancelBC;
        param.confirmAction = confirmBC;
        param.hideCancel = hideCancel;
        info.data = param;

        ShowBox(info);
    }

    public void HideTimeLimitedDecorFinishTaskBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<TimeLimitedDecorActivityTaskFinishView>();
        info.wayType = PopupPanelWayType.Normal;
        popup.HidePopupPanel(info);
    }
    #endregion

    #region Time Limited Deco AddFive
    public void ShowTimeLimitedDecoAddFive()
    {

        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<TimeLimitedDecoAddFive>();
        ShowBox(info);
    }

    public void HideTimeLimitedDecoAddFive(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<TimeLimitedDecoAddFive>();
        info.wayType = PopupPanelWayType.Normal;
        popup.HidePopupPanel(info);
    }

    #endregion

    #region Bird Login External

    public void ShowBirdLoginMainUI(ValentineLoveGiftPanelSource source, string closeOpenSaleUI = "No")
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BirdLoginMainUI>();
        // The source enum value is the data; trackV4 carries closeOpenSaleUI, which is "No" unless
        // the caller passes something else.
        info.data = source;
        info.trackV4 = closeOpenSaleUI;
        ShowBox(info);
    }

    public void HideBirdLoginMainUI(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BirdLoginMainUI>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }
    #endregion

    #region Spring Sale

    #region Level Reward
    public void ShowSpringSaleLevelReward()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SpringLevelReward>();
        ShowBox(info);
    }

    public void HideSpringSaleLevelReward(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SpringLevelReward>();
        info.trackV3 = (int)PopupPanelCloseType.ClickCancelBtn;
        popup.HidePopupPanel(info);
    }

    public void OpenSpringTreeChoseWaterBox(SpringTreeInfo treeInfo)
    {
        // A null treeInfo returns without showing anything; otherwise the tree info becomes the
        // request's data.
        if (treeInfo != null)
        {
            var info = Current.CreateDefaultPopupPanelAnimInfo(typeof(SpringTreeChoseWaterNumUI));
            if (info != null)
            {
                info.data = treeInfo;
                ShowBox(info);
            }
        }
    }
    public void HideSpringTreeChoseWaterBox(PopupPanel popup, PopupPanelCloseType closeType)
    {
        // The mapping uses no instance state, so building the info through Current gives the same
        // result as building it on this instance.
        PopupPanelAnimInfo info = Current.CreateDefaultPopupPanelAnimInfo<SpringTreeChoseWaterNumUI>();
        info.trackV3 = (int) closeType;
        popup.HidePopupPanel(info);
    }
    #endregion
    #endregion






    #region Save Money Sale

    #region Notify
    public void ShowSaveMoneyNotifyUI()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SaveMoneyActivityNotifyUI>();
        ShowBox(info);
    }

    public void HideSaveMoneyNotifyUI(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SaveMoneyActivityNotifyUI>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }
    #endregion

    #region Main
    /// <summary>
    /// Checks a single item. On success the item becomes data and trackV3 carries openType, while
    /// in the Hide helpers trackV3 holds the close type.
    /// </summary>
    public bool ShowSaveMoneyMainUI(IGameIapItem payItem, int openType, string source, bool auto = false)
    {
        if (payItem == null)
        {
            return false;
        }

        QuabeRex.Purchase.CheckIAPItemAvailableResult result = SolreTraManager.Instance.CheckPayItemsAvailable(payItem);
        if (result != CheckIAPItemAvailableResult.Success)
        {
            if (!auto)
            {
                PopupPanelManager.Current.ShowNetworkDisconnectivityBox(result.ToString());
            }
            return false;
        }

        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SaveMoneyActivityMainUI>();
        info.data = payItem;
        info.trackV3 = openType;
        info.trackV4 = source;
        ShowBox(info);

        return true;
    }

    public void HideSaveMoneyMainUI(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SaveMoneyActivityMainUI>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }
    #endregion

    #region Info
    public void ShowSaveMoneyInfoUI(string closeOpenMainUI = "NO")
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SaveMoneyActivityInfoUI>();
        // trackV4 carries closeOpenMainUI, which is "NO" unless the caller passes something else.
        info.trackV4 = closeOpenMainUI;
        ShowBox(info);
    }

    public void HideSaveMoneyInfoUI(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SaveMoneyActivityInfoUI>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }
    #endregion

    #region Level Reward

    public void ShowPiggyLevelReward()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<PiggyLevelReward>();
        ShowBox(info);
    }

    public void HidePiggyLevelReward(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<PiggyLevelReward>();
        // Always tracked as a cancel-button close, as with the other level-reward boxes.
        info.trackV3 = (int)PopupPanelCloseType.ClickCancelBtn;
        popup.HidePopupPanel(info);
    }

    #endregion Piggy Level Reward

    #endregion 






    #region AnimalBallActivityTutoUI

    public void ShowAnimalBallActivityTutoUI(string source)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<AnimalBallActivityTutoUI>();
        info.data = source;
        ShowBox(info);
    }

    public void HideAnimalBallActivityTutoUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<AnimalBallActivityTutoUI>();
        popup.HidePopupPanel(info);
    }

    #endregion

    #region ShowAnimalBallActivityMainUI

    public void ShowAnimalBallActivityMainUI(int showType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<AnimalBallActivityMainUI>();
        info.data = showType;
        ShowBox(info);
    }

    public void HideAnimalBallActivityMainUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<AnimalBallActivityMainUI>();
        popup.HidePopupPanel(info);
    }

    #endregion

    #region AnimalBallPomptAddFive

    public void ShowAnimalBallPomptAddFive()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<AnimalBallPomptAddFive>();
        ShowBox(info);
    }

    public void HideAnimalBallPomptAddFive(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<AnimalBallPomptAddFive>();
        popup.HidePopupPanel(info);
    }

    #endregion

    #region Easter Sale

    public void ShowEasterSalePreOpenUI()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<EasterSaleActivityPreopenUI>();
        ShowBox(info);
    }

    public void HideEasterSalePreOpenUI(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<EasterSaleActivityPreopenUI>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    /// <summary>
    /// An empty list is accepted only when the Easter promotion has a user model and the user has
    /// got sale entries "1", "2" and "3" under the promotion's config id. The availability check is
    /// then skipped and the box opens. A non-empty list goes through the usual check, with the
    /// network box shown unless auto is set.
    /// </summary>
    public bool ShowEasterSaleMainUI(List<IGameIapItem> payItems, string source, bool auto = false)
    {
        if (payItems.Count <= 0)
        {
            // Falls back to "0" as the id when the promotion has no controller, so HasGotSale is
            // still asked with a defined id.
            string id = PromotionBase<PromotionEaster>.Instance.controller != null ? PromotionBase<PromotionEaster>.Instance.controller.GetConfig().Id.ToString() : "0";
            if (PromotionBase<PromotionEaster>.Instance.userModel == null
                || !GameManager.Instance.User.HasGotSale(id, "1")
                || !GameManager.Instance.User.HasGotSale(id, "2")
                || !GameManager.Instance.User.HasGotSale(id, "3"))
            {
                return false;
            }
        }
        if (payItems.Count > 0)
        {
            QuabeRex.Purchase.CheckIAPItemAvailableResult result = SolreTraManager.Instance.CheckPayItemsAvailable(payItems.ToArray());
            if (result != CheckIAPItemAvailableResult.Success)
            {
                if (!auto)
                {
                    PopupPanelManager.Current.ShowNetworkDisconnectivityBox(result.ToString());
                }
                return false;
            }
        }
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<EasterSaleActivityMainUI>();
        // Only the source goes into the request; the checked items are not attached as data.
        info.trackV4 = source;
        ShowBox(info);
        return true;
    }

    public void HideEasterSaleMainUI(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<EasterSaleActivityMainUI>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    #endregion

    #region Juicer Event

    #region juicer main ui & intro ui
    public void ShowJuicerActivityMainUI(JuicerActivityMainUI.OpenSource from)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<JuicerActivityMainUI>();
        info.data = from;
        ShowBox(info);
    }

    public void HideJuicerActivityMainUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<JuicerActivityMainUI>();
        popup.HidePopupPanel(info);
    }

    public void ShowJuicerActivityIntroUI(JuicerActivityIntroUI.OpenSource from)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<JuicerActivityIntroUI>();
        info.data = from;
        ShowBox(info);
    }

    public void HideJuicerActivityIntroUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<JuicerActivityIntroUI>();
        popup.HidePopupPanel(info);
    }
    #endregion

    #endregion

    #region promotion

    /// <summary>
    /// Generic form of the sale gate. The array must be non-empty, the availability check can be
    /// turned off with checkIAPAvailable, and the array itself becomes the data. Here auto defaults
    /// to true, unlike the other gated helpers, so a failed check is silent unless the caller
    /// passes false.
    /// </summary>
    public bool ShowPromotionUI(IGameIapItem[] payItems, Type mainUIType, string source, bool auto = true, bool checkIAPAvailable = true)
    {
        if (payItems == null || payItems.Length == 0)
        {
            return false;
        }

        if (checkIAPAvailable)
        {
            QuabeRex.Purchase.CheckIAPItemAvailableResult result = SolreTraManager.Instance.CheckPayItemsAvailable(payItems);
            if (result != CheckIAPItemAvailableResult.Success)
            {
                if (!auto)
                {
                    ShowNetworkDisconnectivityBox(result.ToString());
                }
                return false;
            }
        }

        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo(mainUIType);
        info.trackV4 = source;
        // data is the item array itself, so the check and the panel work on the same items.
        info.data = payItems;
        ShowBox(info);

        return true;
    }

    public void HidePromotionUI(PopupPanel popup, PopupPanelCloseType closeType, Type mainUIType)
    {
        // Hides with the type that was shown, so the tracking type comes from the same branch of
        // the mapping.
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo(mainUIType);
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    #endregion

    #region Sale gift boxes

    /// <summary>
    /// The coin-sale gift box of a daily or good-neighbour sale, for the store item of the gift.
    /// </summary>
    public bool ShowSaleGiftBoxUI(DiamondPayItem gift, string source, bool auto = false)
    {
        // The gift becomes a one-element array holding the item looked up by its iapId. The rest
        // is ShowPromotionUI's gate, with the coin-sale gift box as the panel type and auto passed
        // through.
        return ShowPromotionUI(new IGameIapItem[] { GameIAPConfig.Instance.GetIAPItemById(gift.iapId) }, typeof(CoinSaleGiftBoxPop), source, auto);
    }

    /// <summary>
    /// The coin-sale gift box of a feature sale, for the store item of the gift.
    /// </summary>
    public bool ShowSaleFeatureGiftBoxUI(DiamondPayItem gift, string source, bool auto = false)
    {
        // Same as ShowSaleGiftBoxUI, but opens the feature-sale gift box.
        return ShowPromotionUI(new IGameIapItem[] { GameIAPConfig.Instance.GetIAPItemById(gift.iapId) }, typeof(CoinSaleFeatureGiftBoxPop), source, auto);
    }

    #endregion

    #region ChristmasEventBox

    public void ShowChristmasEventBox(TrackChristmasPanelShowSource source)
    {
        // ChristmasShop has no branch in the mapping, so the path and tracking type are set here.
        // The source enum's name goes into trackV4.
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ChristmasShop>();
        info.trackV1 = PopupPanelType.ChristmasEventBox;
        info.url = "Popup/ChristmasEventBox";
        info.trackV4 = source.ToString();
        ShowBox(info);
    }

    public void HideChristmasShop(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ChristmasShop>();
        // Sets the same tracking type as the show, which the default info for ChristmasShop would
        // not carry.
        info.trackV1 = PopupPanelType.ChristmasEventBox;
        popup.HidePopupPanel(info);
    }

    /// <summary>
    /// The add-star box in the Christmas look (ChristmasAddStar hides itself as an AddStarBox).
    /// </summary>
    public void ShowChristmasAddStarBox()
    {
        ShowAddStarBox("Popup/ChristmasAddStarBox");
    }

    #endregion

    #region Monkey Box Sale

    public void ShowMonkeyBoxSaleGiftView(MonkeyBoxSaleGiftView.MonkeyBoxSaleGiftViewParams data)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<MonkeyBoxSaleGiftView>();
		info.data = data;
		ShowBox(info);
	}

	public void HideMonkeyBoxSaleGiftView(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<MonkeyBoxSaleGiftView>();
		popup.HidePopupPanel(info);
	}

    #endregion

    #region DailyWin

    public void ShowDailyWinActivityMainUI(int showType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<DailyWinActivityMainUI>();
        // showType is stored in data as a boxed int.
        info.data = showType;
        ShowBox(info);
    }

    public void HideDailyWinActivityMainUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<DailyWinActivityMainUI>();
        popup.HidePopupPanel(info);
    }

    #endregion

    #region Base

    /// <summary>
    /// Opens any mapped panel with default settings and no data, for callers that only hold a Type.
    /// </summary>
    public void ShowBox(Type type)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo(type);
		ShowBox(info);
	}

	#endregion

    //hide box
    public void HideBox(PopupPanel popup)
    {
        // Uses the popup's runtime type, so the tracking type comes from that exact class's
        // branch. A class with no branch is hidden with only the type set.
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo(popup.GetType());
        popup.HidePopupPanel(info);
    }

	#region AddFiveTurnplateBox

	/// <summary>
	/// ShowAddFiveTurnplateBox
	/// </summary>
	public void ShowAddFiveTurnplateBox()
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<AddFiveTurnplateBox>();

		ShowBox(info);
	}

	public void HideAddFiveTurnplateBox(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<AddFiveTurnplateBox>();
		popup.HidePopupPanel(info);
	}
	#endregion


	#region OpenPresentMainUI

	public void ShowOpenPresentMainUI(bool isAutoPop)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<OpenPresentActivityMainUI>();
		// The flag is stored in data as a boxed bool.
		info.data = isAutoPop;
		ShowBox(info);
	}

	public void HideOpenPresentMainUI(PopupPanel popup)
	{
		PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<OpenPresentActivityMainUI>();
		popup.HidePopupPanel(info);
	}
	#endregion

}

/// <summary>
/// Carries what the send-message box needs. ShowSendMessageBox reads actionType and type for
/// tracking, and HideSendMessageBox calls exitEvent with data.
/// </summary>
public class SendMessageInfo
{
    /// <summary>
    /// Returning true from the exit event makes HideSendMessageBox hide with
    /// PopupPanelWayType.Recover.
    /// </summary>
    public delegate bool OnExitEvent(object parameter);
    public OnExitEvent exitEvent;

    public System.Type backType;
    public object data;
    public FriendActionType actionType;
    public string type;

    /// <summary>
    /// eEvent is optional; when it is null, the hide keeps the default way type.
    /// </summary>
    public SendMessageInfo(System.Type backType_, object data_, FriendActionType actionType_, string type_, OnExitEvent eEvent = null)
    {
        backType = backType_;
        data = data_;
        actionType = actionType_;
        type = type_;

        exitEvent = eEvent;
    }
}
