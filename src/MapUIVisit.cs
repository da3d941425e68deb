/*
 * Runs the map UI shown while visiting another player. Show resets the panel with the visited
 * player's picture, name, friend buttons and frame, and raises ActiveUpdateEvent with true;
 * OnBackClick raises it with false and ends the visit. A FoundUnlockSkinEvent pops up a
 * short-lived tip cloned from the unlockItem template. Update counts down the tip's stay and
 * HideUnlockTip animates it away. Show and Hide destroy the tip clones, which are kept in a small
 * recycled list.
 */
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using QuabeRex.Actions;
using MiniJSON;
using CinemaDirector;

public class MapUIVisit : MapUIBase
{
	public Text userName;
	public HeadIcon userIcon;
	public GameObject addFriendButton;
	public GameObject becomeBestFriendButton;
	public GameObject removeBestFriednButton;

	[SerializeField]
	private GameObject frameNormal;
	[SerializeField]
	private GameObject frameBestFriend;

	/// <summary>
	/// Seconds a tip stays before hiding, and the length of its hide animation.
	/// </summary>
	private float _unlockTipStayTime = 2f;
	private float _unlockTipHideAnimTime = 0.5f;

	public static string FoundUnlockSkinEvent = "MapUIVisitFoundUnlockSkinEvent";
	public static string ActiveUpdateEvent = "MapUIVisitActiveUpdateEvent";

	public MapVisitUnlockSkinItem unlockItem;
	/// <summary>
	/// Created on the first Show; holds at most four tip clones, oldest first.
	/// </summary>
	private List<MapVisitUnlockSkinItem> unlockItemList;
	private float _lastTime;
	private GameObject _currentUnlockItem;

	protected override void Awake()
	{
		base.Awake();
		EventManager.RegisterEvent<string> (FoundUnlockSkinEvent, FoundUnlockSkin);
	}

	protected override void OnDestroy()
	{
		EventManager.UnregisterEvent<string> (FoundUnlockSkinEvent, FoundUnlockSkin);
		base.OnDestroy ();
	}

	/// <summary>
	/// Hides any visible tip, then shows the new one. With more than three clones the oldest is
	/// stopped and reused; otherwise a new clone is made from the template. The clone is placed
	/// under the template's parent at its position and scale, appended to the list, and given the
	/// full stay time.
	/// </summary>
	private void FoundUnlockSkin(string id)
	{
		if (_currentUnlockItem != null && _currentUnlockItem.activeSelf) {
			HideUnlockTip (_currentUnlockItem);
		}

		MapVisitUnlockSkinItem newItem = null;
		if (unlockItemList.Count > 3) {
			unlockItemList [0].StopAllActions ();
			newItem = unlockItemList [0];
			unlockItemList.RemoveAt (0);
		} else {
			newItem = GameObject.Instantiate<MapVisitUnlockSkinItem> (unlockItem);
		}

		unlockItem.transform.parent.AddChild (newItem.transform, false);
		newItem.transform.position = unlockItem.transform.position;
		newItem.transform.localScale = unlockItem.transform.localScale;
		newItem.gameObject.SetActive (true);
		newItem.Show (id);
		_currentUnlockItem = newItem.gameObject;
		unlockItemList.Add (newItem);
		_lastTime = _unlockTipStayTime;
	}

	/// <summary>
	/// Stops any running action on the tip, then moves it 450 units up while scaling it to half
	/// over 0.5 s, and deactivates it at the end.
	/// </summary>
	private void HideUnlockTip(GameObject item)
	{
		item.StopAllActions ();

		MTSpawn act = new MTSpawn (
			new MTMoveTo(_unlockTipHideAnimTime, new Vector3(item.transform.localPosition.x, item.transform.localPosition.y + 450, item.transform.localPosition.z), false),
			new MTScaleTo(_unlockTipHideAnimTime, new Vector3(0.5f, 0.5f, 1f))
		);

		item.RunActions (act, new MTCallFunc (() =>
			{
				item.SetActive(false);
			})
		);
	}

	/// <summary>
	/// Counts down only while the current tip is visible; at zero the tip is hidden and dropped, so
	/// a later tip starts a fresh countdown.
	/// </summary>
	private void Update()
	{
		if (_currentUnlockItem == null || !_currentUnlockItem.activeSelf) {
			return;
		}

		_lastTime -= Time.deltaTime;
		if (_lastTime <= 0) {
			HideUnlockTip (_currentUnlockItem);
			_currentUnlockItem = null;
		}
	}

	/// <summary>
	/// The template stays hidden, and clones left from an earlier visit are destroyed before new
	/// ones can appear.
	/// </summary>
	public override void Show ()
	{
		base.Show ();
		if (unlockItem != null) {
			unlockItem.gameObject.SetActive (false);
		}
		_currentUnlockItem = null;

		if (unlockItemList != null) {
			for (int i = 0; i < unlockItemList.Count; i++) {
				GameObject.Destroy (unlockItemList[i].gameObject);
			}
			unlockItemList.Clear ();
		}else{
			unlockItemList = new List<MapVisitUnlockSkinItem> ();
		}

		userIcon.SetFaceBookId (HopEnvController.Current.VisitFbId, Tracker.GetFacebookPicLocation.VisitFriend, HopEnvController.Current.VisitAvatarId);

		VisitFriendType type = HopEnvController.Current.VisitFriendType;
		// Random or unknown visits show only the add-friend button and the normal frame; other
		// visit types get the best-friend buttons and frame instead.
		if (type == VisitFriendType.ServerRandom || type == VisitFriendType.Unkown) {
			addFriendButton.SetActive (true);
			becomeBestFriendButton.SetActive (false);
			removeBestFriednButton.SetActive (false);

			frameBestFriend.SetActive (false);
			frameNormal.SetActive (true);
		} else {
			addFriendButton.SetActive (false);

			RefreshBestUI ();
		}

		string name = HopEnvController.Current.VisitFbName;
		// An empty visited name falls back to the local player's name.
		userName.text = string.IsNullOrEmpty (name) ? MapManager.Current.User.PlayerName : name;
		EventManager.ExecuteEvent (ActiveUpdateEvent, true);
	}

	/// <summary>
	/// Destroys the tip clones after the base hide; the list itself is kept for the next Show.
	/// </summary>
	public override void Hide (float delay, HopEnvStatus status, string cutscene, CutsceneStartType type)
	{
		base.Hide (delay, status, cutscene, type);
		if (unlockItemList != null) {
			for (int i = 0; i < unlockItemList.Count; i++) {
				GameObject.Destroy (unlockItemList[i].gameObject);
			}
			unlockItemList.Clear ();
		}
	}

	public void OnBackClick()
	{
		SoundManager.Instance.ButtonOff ();
		EventManager.ExecuteEvent (ActiveUpdateEvent, false);
		HopEnvController.Current.FinishedVisit ();
	}

	/// <summary>
	/// Sends the friend request and hides the button so the request is not sent twice from this
	/// view.
	/// </summary>
	public void OnAddClick()
	{
		Tracker.Instance.AddFriends(AddFriendSource.RandomVisitAddButton, SocialAction.Send);
		GameServerHelper.Instance.RequestFriend(HopEnvController.Current.VisitId);
		addFriendButton.SetActive (false);

		PromptInfo.Current.ShowPrompt (LangConfig.Current.GetLangByKey ("AddFriendSendedToast"));
	}

	public void OnBecomeBestFriendClick()
	{
		AlertInfo info = new AlertInfo ();
		info.content = LangConfig.Current.GetLangByKey ("AddNeighbr_to_favorite", userName.text);
		info.escapeEvent = () => {
		};
		// After confirmation the visited player becomes the single stored best friend, the server
		// is told with action "1", and the buttons are refreshed.
		info.onEnsure = () => {
			GameManager.Instance.User.bestFriendUid = HopEnvController.Current.VisitId;
			GameServerHelper.Instance.SetFavoriteFriend ("1", GameManager.Instance.User.bestFriendUid);
			RefreshBestUI ();
		};
		PopupPanelManager.Current.ShowAlert (PopupPanelType.Default, info, AlertType.YesAndNo);
	}

	public void OnRemoveBestFriendClick()
	{
		AlertInfo info = new AlertInfo ();
		info.content = LangConfig.Current.GetLangByKey ("AddNeighbr_remove_favorite", userName.text);
		info.escapeEvent = () => {
		};
		info.onEnsure = () => {
			// The server call sends the stored uid with action "2" before the uid is cleared.
			GameServerHelper.Instance.SetFavoriteFriend ("2", GameManager.Instance.User.bestFriendUid);
			GameManager.Instance.User.bestFriendUid = string.Empty;
			RefreshBestUI ();
		};
		PopupPanelManager.Current.ShowAlert (PopupPanelType.Default, info, AlertType.YesAndNo);
	}

	/// <summary>
	/// The visited player counts as best friend only when the stored uid equals the visited id; the
	/// two buttons and the two frames are toggled opposite each other.
	/// </summary>
	private void RefreshBestUI()
	{
		bool isBest = GameManager.Instance.User.bestFriendUid == HopEnvController.Current.VisitId;
		removeBestFriednButton.SetActive (isBest);
		becomeBestFriendButton.SetActive (!isBest);

		frameBestFriend.SetActive (isBest);
		frameNormal.SetActive (!isBest);
	}
}
