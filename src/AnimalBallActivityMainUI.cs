/*
 * Main popup for the animal ball activity. On show it reads the activity user model, places the
 * player's icon on a three-stage score bar, fills each award stand with its icon prefab and its
 * claimed or unclaimed Spine pose, and fills the rank list. The _showType from the show data picks
 * an entry sequence. Buttons and the back action stay locked while the rank list animation (polled
 * in Update) and/or a stand's "strike" animation play, and SpineComplete grants the stage award,
 * then unlocks the buttons or closes the panel. Show type 4 instead starts a two-second countdown
 * in Update that closes the panel and has the controller send the awards. The activity-close event
 * is registered at show start and unregistered at hide start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Spine;
using Spine.Unity;
using QuabeRex;
using System.Linq;
using DG.Tweening;

public class AnimalBallActivityMainUI : PopupPanel
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it points at the live panel or is null.
	/// </summary>
	public static AnimalBallActivityMainUI Instance { get; private set; }

	public Text timeLabel;
	public GameObject overText;
	public HighLightButton closeBtn;
	public HighLightButton infoBtn;
	public ActivityMagicRankList rankListUI;

	public GameObject playerIconObj;
	public Image playerIcon;

	public Image progressBarImage;
	public Button firstAwardBtn;
	public GameObject firstAwardObj;
	public Text firstAwardScoreText;
	public SkeletonGraphic firstOkSpine;
	public GameObject firstPreViewObj;
	public Button secondAwardBtn;
	public GameObject secondAwardObj;
	public Text secondAwardScoreText;
	public SkeletonGraphic secondOkSpine;
	public GameObject secondPreViewObj;
	public Button thirdAwardBtn;
	public GameObject thirdAwardObj;
	public Text thirdAwardScoreText;
	public SkeletonGraphic thirdOkSpine;
	public GameObject thirdPreViewObj;

	public HintNotify notifyObj;
	public Button hintBtn;
    

	/// <summary>
	/// Both stay null when no controller for the activity type is found; a null model makes Update
	/// and the show hooks close the panel at once.
	/// </summary>
	AnimalBallActivityController _controller;
	AnimalBallActivityUserModel _userModel;
	/// <summary>
	/// Entry mode taken from the show data; it stays 0 when no data is passed and decides which
	/// animations gate the buttons.
	/// </summary>
	int _showType = 0;
	AnimalBallScoreItem _firstAwardItem;
	AnimalBallScoreItem _secondAwardItem;
	AnimalBallScoreItem _thirdAwardItem;
	List<ActivityMagicRankList.ItemDataBase> _dataList = new List<ActivityMagicRankList.ItemDataBase>();
	/// <summary>
	/// True for modes 0 and 2, where Update waits for the rank list to report its animation
	/// finished before calling RankUpAnimPlayEnd.
	/// </summary>
	bool _isNeedWaitRankAnim;
	/// <summary>
	/// Starts at -1 so the first Update always writes the timer text; after that the label is
	/// rewritten only when timeLeft changes.
	/// </summary>
	double _lastTimeLeft = -1;
	/// <summary>
	/// Armed at the end of OnShowEffectStart after rankListUI.Show and cleared once
	/// RankUpAnimPlayEnd has run, so that method fires at most once per show.
	/// </summary>
	bool _isBeginUpdateRankAnim;
	/// <summary>
	/// Countdown for mode 4: OnShowEffectDone sets the flag, and Update subtracts frame time from
	/// the 2-second budget below, clearing the flag and calling SendAwardAndOpenGiftView once it
	/// reaches zero.
	/// </summary>
	bool _isBeginRefreshSendAwardTime;
	float _sendAwardLastTime = 2.0f;
	/// <summary>
	/// Mirrors the button lock: false after DisableAllBtns and true after EnableAllBtns. CanEscape
	/// refuses the back action while it is false.
	/// </summary>
	bool _responeEscape;

	/// <summary>
	/// A call made while the hide animation runs, or with no popup manager, does nothing, so the
	/// many close paths below can call this freely.
	/// </summary>
	public void ClosePanel()
	{
		if(!IsHiding() && PopupPanelManager.Current != null)
		{
			PopupPanelManager.Current.HideAnimalBallActivityMainUI(this);
		}
	}

	protected override void Awake()
	{
		base.Awake();
		Instance = this;
		_dataList.Clear();

		// The controller is resolved once, and the user model is fetched only when a controller
		// exists.
		_controller = ActivityManager.Instance.GetController<AnimalBallActivityController>(ActivityType.AnimalballEvent);
		if(_controller != null)
		{
			_userModel = _controller.GetUserModel<AnimalBallActivityUserModel>();
		}
	}

	// Use this for initialization
	void Start()
	{
		closeBtn.onClick.AddListener(() =>
		{
			ClosePanel();
		});
		
		// Closes this panel and opens the tutorial panel with source "2"; for that source, the
		// tutorial's close button reopens this panel in mode 3.
		infoBtn.onClick.AddListener( delegate ()
		{
			if( PopupPanelManager.Current != null)
			{
				ClosePanel();

				PopupPanelManager.Current.ShowAnimalBallActivityTutoUI("2");
				Tracker.Instance.TrackAnimalMainPanel("1",_showType.ToString(), _userModel.playerScore.ToString(), _userModel.curRank.ToString(), string.Empty, _userModel.timeLeft.ToString(), _controller.GetConfig().Id.ToString());
				Tracker.Instance.TrackAnimalBallPanel("0", "2", ActivityManager.Instance.GetController<AnimalBallActivityController>(ActivityType.AnimalballEvent).GetConfig().Id.ToString());
			}
		});

		// The award buttons act only when their stage's awardType is 1. They track the click,
		// close the panel and start a skin preview for that stage, using the completed-task skins
		// when isCompleteActTasks is true. Other award types ignore the click.
		firstAwardBtn.onClick.AddListener( delegate ()
		{
			if(_firstAwardItem.awardType == 1)
			{
				Tracker.Instance.TrackAnimalMainPanel("3",_showType.ToString(), _userModel.playerScore.ToString(), _userModel.curRank.ToString(), "AnimalBall_1", _userModel.timeLeft.ToString(), _controller.GetConfig().Id.ToString());

				ClosePanel();
				if(_userModel.isCompleteActTasks)
				{
					HopEnvController.Current.StartPreviewSkins(true, _firstAwardItem.completeTaskSkins, null, "AnimalBall_1");
				}
				else
				{
					HopEnvController.Current.StartPreviewSkins(true, _firstAwardItem.skins, null, "AnimalBall_1");
				}
			}
		});

		secondAwardBtn.onClick.AddListener( delegate ()
		{
			if(_secondAwardItem.awardType == 1)
			{
				Tracker.Instance.TrackAnimalMainPanel("3",_showType.ToString(), _userModel.playerScore.ToString(), _userModel.curRank.ToString(), "AnimalBall_2", _userModel.timeLeft.ToString(), _controller.GetConfig().Id.ToString());

				ClosePanel();
				if(_userModel.isCompleteActTasks)
				{
					HopEnvController.Current.StartPreviewSkins(true, _secondAwardItem.completeTaskSkins, null, "AnimalBall_2");
				}
				else
				{
					HopEnvController.Current.StartPreviewSkins(true, _secondAwardItem.skins, null, "AnimalBall_2");
				}
			}
		});

		thirdAwardBtn.onClick.AddListener( delegate ()
		{
			if(_thirdAwardItem.awardType == 1)
			{
				Tracker.Instance.TrackAnimalMainPanel("3",_showType.ToString(), _userModel.playerScore.ToString(), _userModel.curRank.ToString(), "AnimalBall_3", _userModel.timeLeft.ToString(), _controller.GetConfig().Id.ToString());

				ClosePanel();
				if(_userModel.isCompleteActTasks)
				{
					HopEnvController.Current.StartPreviewSkins(true, _thirdAwardItem.completeTaskSkins, null, "AnimalBall_3");
				}
				else
				{
					HopEnvController.Current.StartPreviewSkins(true, _thirdAwardItem.skins, null, "AnimalBall_3");
				}
			}
		});

		hintBtn.onClick.AddListener( delegate ()
		{
			Tracker.Instance.TrackAnimalMainPanel("4",_showType.ToString(), _userModel.playerScore.ToString(), _userModel.curRank.ToString(), string.Empty, _userModel.timeLeft.ToString(), _controller.GetConfig().Id.ToString());

			notifyObj.OnBtnClick();
		});
	}

	// Update is called once per frame
	 void Update()
	{
		// Closes once there is no model, or once the time is over and the end awards are taken.
		// When the time is over but the awards are still pending, the panel stays open and shows
		// the over text instead.
		if(_userModel == null || (_userModel.timeLeft <= 0 && _userModel.hasGotOverAwards))
		{
			ClosePanel();
			return;
		}

		if(_userModel != null && _userModel.timeLeft <= 0)
		{
			timeLabel.gameObject.SetActive(false);
			overText.SetActive(true);
		}
		else if(_lastTimeLeft != _userModel.timeLeft)
		{
			timeLabel.text = UserInfo.FormatUnlimitedTime((int)_userModel.timeLeft);
			_lastTimeLeft = _userModel.timeLeft;
		}

		// All three must hold: the flag armed for this show, a mode that waits on ranks, and the
		// list reporting its animation done. Clearing the first flag keeps RankUpAnimPlayEnd to a
		// single call.
		if(_isBeginUpdateRankAnim && _isNeedWaitRankAnim && rankListUI.isAlreadyPlayAnimEnd)
		{
			RankUpAnimPlayEnd();
			_isBeginUpdateRankAnim = false;
		}

		if(_isBeginRefreshSendAwardTime)
		{
			// Frame-time countdown; at 60 fps, about 120 frames pass before the 2.0-second budget
			// reaches zero.
			_sendAwardLastTime -= Time.deltaTime;
			if(_sendAwardLastTime <= 0)
			{
				_isBeginRefreshSendAwardTime = false;
                
                SendAwardAndOpenGiftView();
			}
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Instance = null;
	}

	protected override void OnShowEffectStart()
	{
		base.OnShowEffectStart();
		if (_userModel == null)
		{
			ClosePanel();
			return;
		}
		notifyObj.SetActId(_controller.GetConfig().Id);

		_isBeginUpdateRankAnim = false;
		// The stage items for grades 1 to 3 are read again on every show.
		_firstAwardItem = AnimalBallActivityConfig.Instance.GetScoreItemByGrade(1);
		_secondAwardItem = AnimalBallActivityConfig.Instance.GetScoreItemByGrade(2);
		_thirdAwardItem = AnimalBallActivityConfig.Instance.GetScoreItemByGrade(3);

		playerIcon.sprite = FacebookHelper.Instance.GetUserHeadPortrait();

		// The bar is split into three bands over 650.8 units: 0 to 24% for stage 1, 24% to 60% for
		// stage 2 and 60% to 100% for stage 3. The score is interpolated linearly inside its band.
		// Example with stage scores 100, 300 and 600 and a score of 200: the second branch gives
		// (100/200 × 234.288 + 156.192) / 650.8 ≈ 0.42.
		float allHeight = 650.8f;
		float firstStandHeight = allHeight * 0.24f;
		float secondStandHeight = allHeight * 0.6f;
		float topHeight = 328f;
		float bottomHeight = -318f;
		float curShowHeight = 0;
		if(_userModel.playerScore <= _firstAwardItem.needScore)
		{
			curShowHeight = (_userModel.playerScore * 1f / (_firstAwardItem.needScore * 1f)) * firstStandHeight/allHeight;
		}
		else if(_userModel.playerScore <= _secondAwardItem.needScore)
		{
			float curAllScore = Mathf.Max(0, _userModel.playerScore - _firstAwardItem.needScore) * 1f;
			float allScore = (_secondAwardItem.needScore - _firstAwardItem.needScore) * 1f;
			float allHeightScale = (secondStandHeight - firstStandHeight) * 1f;
			curShowHeight = ((curAllScore/allScore) * allHeightScale + firstStandHeight) / allHeight;
		}
		else
		{
			float curAllScore = Mathf.Max(0, _userModel.playerScore - _secondAwardItem.needScore) * 1f;
			float allScore = (_thirdAwardItem.needScore - _secondAwardItem.needScore) * 1f;
			float allHeightScale = (allHeight - secondStandHeight) * 1f;
			curShowHeight = ((curAllScore/allScore) * allHeightScale + secondStandHeight) / allHeight;
		}
		// At or past the last stage the bar is full; this replaces the values above 1 that the
		// third branch gives for such scores.
		if(_userModel.playerScore >= _thirdAwardItem.needScore)
		{
			progressBarImage.fillAmount = 1;
		}
		else
		{
			progressBarImage.fillAmount = curShowHeight;
		}

		// The icon's y is the bar bottom plus the filled height: the 0.42 example gives -318 +
		// 273.3 ≈ -44.7. It is capped at 328, just below the full-bar position of 332.8, which
		// also holds the icon in place for scores past the last stage.
		playerIconObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(-87.79f, Mathf.Min(bottomHeight + curShowHeight * allHeight, topHeight));

		// Icon prefabs come from the completed-task set when isCompleteActTasks is true, matching
		// the skin and award choice elsewhere.
		string firstPath = string.Empty;
		string secondPath = string.Empty;
		string thirdPath = string.Empty;
		if(_userModel.isCompleteActTasks)
		{
			firstPath = _firstAwardItem.completeTaskIconPrefab;
			secondPath = _secondAwardItem.completeTaskIconPrefab;
			thirdPath = _thirdAwardItem.completeTaskIconPrefab;
		}
		else
		{
			firstPath = _firstAwardItem.iconPrefab;
			secondPath = _secondAwardItem.iconPrefab;
			thirdPath = _thirdAwardItem.iconPrefab;
		}
		// Each stand gets a new instance of its prefab, parented under the stand, with position,
		// rotation and scale reset so it sits at the stand's origin. A failed load only logs and
		// leaves that stand without an icon.
		GameObject firstTutoPrefab = AssetBundleManager.Instance.LoadAsset<GameObject>(firstPath);
		if(firstTutoPrefab!= null)
		{
			firstTutoPrefab = GameObject.Instantiate(firstTutoPrefab);
			firstTutoPrefab.transform.SetParent(firstAwardObj.transform);
			firstTutoPrefab.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
			firstTutoPrefab.GetComponent<RectTransform>().localEulerAngles = Vector3.zero;
			firstTutoPrefab.GetComponent<RectTransform>().localScale = Vector3.one;
			
		}
		else
		{
			MTDebug.LogError(firstPath + " has downloaded but load failed!");
		}
		firstAwardScoreText.text = _firstAwardItem.needScore.ToString();
		// A zero mix makes the pose switch at once instead of blending. Claimed stages show
		// "still_1" with the preview hidden. Unclaimed stages show "still_0" and show the preview
		// marker only for awardType 1, the type the button reacts to.
		firstOkSpine.AnimationState.Data.DefaultMix = 0;
		if(_userModel.getFirstScoreAward)
		{
			firstPreViewObj.SetActive(false);
			firstOkSpine.AnimationState.SetAnimation(0, "still_1", false);
		}
		else
		{
			if(_firstAwardItem.awardType == 1)
			{
				firstPreViewObj.SetActive(true);
			}
			else
			{
				firstPreViewObj.SetActive(false);
			}
			firstOkSpine.AnimationState.SetAnimation(0, "still_0", false);
		}

		GameObject secondTutoPrefab = AssetBundleManager.Instance.LoadAsset<GameObject>(secondPath);
		if(secondTutoPrefab!= null)
		{
			secondTutoPrefab = GameObject.Instantiate(secondTutoPrefab);
			secondTutoPrefab.transform.SetParent(secondAwardObj.transform);
			secondTutoPrefab.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
			secondTutoPrefab.GetComponent<RectTransform>().localEulerAngles = Vector3.zero;
			secondTutoPrefab.GetComponent<RectTransform>().localScale = Vector3.one;
			
		}
		else
		{
			MTDebug.LogError(secondPath + " has downloaded but load failed!");
		}
		secondAwardScoreText.text = _secondAwardItem.needScore.ToString();
		secondOkSpine.AnimationState.Data.DefaultMix = 0;
		if(_userModel.getSecondScoreAward)
		{
			secondPreViewObj.SetActive(false);
			secondOkSpine.AnimationState.SetAnimation(0, "still_1", false);
		}
		else
		{
			if(_secondAwardItem.awardType == 1)
			{
				secondPreViewObj.SetActive(true);
			}
			else
			{
				secondPreViewObj.SetActive(false);
			}
			secondOkSpine.AnimationState.SetAnimation(0, "still_0", false);
		}

		GameObject thirdTutoPrefab = AssetBundleManager.Instance.LoadAsset<GameObject>(thirdPath);
		if(thirdTutoPrefab!= null)
		{
			thirdTutoPrefab = GameObject.Instantiate(thirdTutoPrefab);
			thirdTutoPrefab.transform.SetParent(thirdAwardObj.transform);
			thirdTutoPrefab.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
			thirdTutoPrefab.GetComponent<RectTransform>().localEulerAngles = Vector3.zero;
			thirdTutoPrefab.GetComponent<RectTransform>().localScale = Vector3.one;
			
		}
		else
		{
			MTDebug.LogError(thirdPath + " has downloaded but load failed!");
		}
		thirdAwardScoreText.text = _thirdAwardItem.needScore.ToString();
		thirdOkSpine.AnimationState.Data.DefaultMix = 0;
		if(_userModel.getThirdScoreAward)
		{
			thirdPreViewObj.SetActive(false);
			thirdOkSpine.AnimationState.SetAnimation(0, "still_1", false);
		}
		else
		{
			if(_thirdAwardItem.awardType == 1)
			{
				thirdPreViewObj.SetActive(true);
			}
			else
			{
				thirdPreViewObj.SetActive(false);
			}
			thirdOkSpine.AnimationState.SetAnimation(0, "still_0", false);
		}


		if(_popupPanelAnimInfo != null && _popupPanelAnimInfo.data != null)
		{
			// The show data is unboxed as an int; with no data, the previous value is kept.
			_showType = (int)_popupPanelAnimInfo.data;
		}
		overText.SetActive(false);
		timeLabel.gameObject.SetActive(true);
		// Mode 4 clears the pending score-up state and shows the ended view from the start.
		if(_showType == 4)
		{
			_userModel.isScoreRankUp = false;
			_userModel.scoreCurGrade = 0;
			overText.SetActive(true);
			timeLabel.gameObject.SetActive(false);
		}
		// Called before the model's rankList is copied into _dataList below.
		_userModel.RefreshRankList(false, true);

		// Every mode except 3 locks the buttons here. Modes 0 and 2 are unlocked through the rank
		// animation path, mode 1 through SpineComplete, and mode 4 never, because its countdown
		// closes the panel.
		if(_showType == 0)
		{
			// rankup
			_isNeedWaitRankAnim = true;
			DisableAllBtns();
		}
		else if(_showType == 1)
		{
			//scoreup
			_isNeedWaitRankAnim = false;
			DisableAllBtns();
		}
		else if(_showType == 2)
		{
			//rankup and scoreup
			_isNeedWaitRankAnim = true;
			DisableAllBtns();
		}
		else if(_showType == 3)
		{
			// nothing;
			_isNeedWaitRankAnim = false;
			EnableAllBtns();
		}
		else
		{
			// back game
			_isNeedWaitRankAnim = false;
			// Resetting here gives each mode-4 show the full 2 seconds; the countdown itself
			// starts only in OnShowEffectDone.
			_sendAwardLastTime = 2.0f;
			_isBeginRefreshSendAwardTime = false;
			DisableAllBtns();
		}
		// The rows are copied into the base item type that the rank list view takes and shown at
		// lastShowIndex. Scrolling stays off until mode 3 turns it on in OnShowEffectDone.
		_dataList.Clear();
		foreach(var rankItem in _userModel.rankList)
		{
			_dataList.Add(rankItem);
		}
		rankListUI.Show(_dataList, _userModel.lastShowIndex);
		rankListUI.scrollRect.vertical = false;
		_isBeginUpdateRankAnim = true;

		// Paired with the unregister in OnHideEffectStart.
		EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);

		Tracker.Instance.TrackAnimalMainPanel("0",_showType.ToString(), _userModel.playerScore.ToString(), _userModel.curRank.ToString(), string.Empty, _userModel.timeLeft.ToString(), _controller.GetConfig().Id.ToString());
	}

	protected override void OnShowEffectDone()
	{
		base.OnShowEffectDone();
		if (_userModel == null)
		{
			ClosePanel();
			return;
		}

		// nothing and openview
		if(_showType == 3)
		{
			_userModel.isScoreRankUp = false;
			_userModel.scoreCurGrade = 0;
			rankListUI.scrollRect.vertical = true;
		}

		// score up
		if(_showType == 1)
		{
			_userModel.isScoreRankUp = false;
			UpdateScoreSpine();
		}

		// back game
		if(_showType == 4)
		{
			_isBeginRefreshSendAwardTime = true;
		}
		// The hint pops up by itself only on the first open, after which the flag is kept on the
		// model.
		if(!_userModel.hasOpenMainPanel)
		{
			notifyObj.AutoShowObj();
		}
		_userModel.hasOpenMainPanel = true;
	}

	protected override void OnHideEffectStart()
	{
		base.OnHideEffectStart();
		

		EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
	}

	/// <summary>
	/// Returns false, so the back action is ignored, while the buttons are locked; otherwise it
	/// closes the panel and reports the action handled.
	/// </summary>
	public override bool CanEscape()
	{
		if (!base.CanEscape())
			return false;
		if(!_responeEscape)
			return false;
		ClosePanel();
		return true;
	}

	/// <summary>
	/// Closes only for this activity's type, and only when the panel is visible and not already
	/// hiding.
	/// </summary>
	void OnActivityClosed(ActivityType typeValue)
	{
		if (typeValue == ActivityType.AnimalballEvent)
		{
			if (gameObject.activeInHierarchy && !IsHiding())
				ClosePanel();
		}
	}

	/// <summary>
	/// Only the components' enabled flag changes, so the buttons stay visible.
	/// </summary>
	void DisableAllBtns()
	{
		_responeEscape = false;
		closeBtn.enabled = false;
		infoBtn.enabled = false;
		firstAwardBtn.enabled = false;
		secondAwardBtn.enabled = false;
		thirdAwardBtn.enabled = false;
		hintBtn.enabled = false;
	}

	void EnableAllBtns()
	{
		_responeEscape = true;
		closeBtn.enabled = true;
		infoBtn.enabled = true;
		firstAwardBtn.enabled = true;
		secondAwardBtn.enabled = true;
		thirdAwardBtn.enabled = true;
		hintBtn.enabled = true;
	}

	/// <summary>
	/// Called once from Update when the rank animation ends. Mode 2 chains into the stand
	/// animation, which later unlocks the buttons itself, while other modes unlock the buttons
	/// right away.
	/// </summary>
	void RankUpAnimPlayEnd()
	{
		_userModel.isScoreRankUp = false;
		if(_showType == 2)
		{
			UpdateScoreSpine();
		}
		else
		{
			EnableAllBtns();
		}
	}

	/// <summary>
	/// Grades 1 and 2 animate their own stands, and any other grade value, including 0, animates
	/// the third. "strike" plays once and "still_1" is queued right after it with no delay, so the
	/// stand ends in the claimed pose.
	/// </summary>
	void UpdateScoreSpine()
	{
		if(_userModel.scoreCurGrade == 1)
		{
			firstPreViewObj.SetActive(false);
			firstOkSpine.AnimationState.Data.DefaultMix = 0;
			firstOkSpine.AnimationState.SetAnimation(0, "strike", false);
			firstOkSpine.AnimationState.AddAnimation(0, "still_1", false, 0);
			// Removing before adding keeps a single subscription even when this runs on repeated
			// shows.
			firstOkSpine.AnimationState.Complete -= SpineComplete;
			firstOkSpine.AnimationState.Complete += SpineComplete;
		}
		else if(_userModel.scoreCurGrade == 2)
		{
			secondPreViewObj.SetActive(false);
			secondOkSpine.AnimationState.Data.DefaultMix = 0;
			secondOkSpine.AnimationState.SetAnimation(0, "strike", false);
			secondOkSpine.AnimationState.AddAnimation(0, "still_1", false, 0);
			secondOkSpine.AnimationState.Complete -= SpineComplete;
			secondOkSpine.AnimationState.Complete += SpineComplete;
		}
		else
		{
			thirdPreViewObj.SetActive(false);
			thirdOkSpine.AnimationState.Data.DefaultMix = 0;
			thirdOkSpine.AnimationState.SetAnimation(0, "strike", false);
			thirdOkSpine.AnimationState.AddAnimation(0, "still_1", false, 0);
			thirdOkSpine.AnimationState.Complete -= SpineComplete;
			thirdOkSpine.AnimationState.Complete += SpineComplete;
		}
	}

	void SpineComplete(TrackEntry entry)
	{
		// Complete also fires for the queued "still_1", so only entries whose name contains
		// "strike" grant the award.
		if(entry.animation.Name.Contains("strike"))
		{
			List<SystemAwardItem> results = new List<SystemAwardItem>();
			int awardType;
			// Uses the same grade choice as UpdateScoreSpine: 1, 2, or otherwise the third stage.
			// The claimed flag is set on the model, and the award list comes from the
			// completed-task set when isCompleteActTasks is true.
			if(_userModel.scoreCurGrade == 1)
			{
				_userModel.getFirstScoreAward = true;
				if(_userModel.isCompleteActTasks)
				{
					results = _firstAwardItem.completeTaskAwards;
				}
				else
				{
					results = _firstAwardItem.awards;
				}
				awardType = _firstAwardItem.awardType;
			}
			else if(_userModel.scoreCurGrade == 2)
			{
				_userModel.getSecondScoreAward = true;
				if(_userModel.isCompleteActTasks)
				{
					results = _secondAwardItem.completeTaskAwards;
				}
				else
				{
					results = _secondAwardItem.awards;
				}
				awardType = _secondAwardItem.awardType;
			}
			else
			{
				_userModel.getThirdScoreAward = true;
				if(_userModel.isCompleteActTasks)
				{
					results = _thirdAwardItem.completeTaskAwards;
				}
				else
				{
					results = _thirdAwardItem.awards;
				}
				awardType = _thirdAwardItem.awardType;
			}

			// The repeat flag sent to tracking is "1" exactly when the completed-task set was
			// used.
			string isRepeat = "0";
			if(_userModel.isCompleteActTasks)
			{
				isRepeat = "1";
			}
			Tracker.Instance.TrackGetAnimalScorePerAward(_userModel.playerCategory, _userModel.scoreCurGrade.ToString(), isRepeat, _controller.GetConfig().Id.ToString());

			// The grade is reset to 0 once the award is granted. awardType 1 closes the panel;
			// other types unlock the buttons.
			_userModel.scoreCurGrade = 0;
			if(awardType == 1)
			{
				ClosePanel();
			}
			else
			{			
				EnableAllBtns();
			}

			// Each award is tagged with this activity as its tracking source before the collect
			// view opens with issueRewards set.
			foreach(var award in results)
			{
				award.trackSource = TrackGotSource.AnimalBallActivity;
			}
			CollectAwardsView.CollectAwardsViewData data = new CollectAwardsView.CollectAwardsViewData(results, RewardBoxSourceType.AnimalBallActivity, null, string.Empty, true, "Animalball_Reward_Title", string.Empty, string.Empty, issueRewards : true);
			PopupPanelManager.Current.ShowCollectAwardsView(data);
		}
	}

    /// <summary>
    /// Requests the close first, then has the controller send the awards and open the gift view; it
    /// is reached only from the mode-4 countdown in Update.
    /// </summary>
    private void SendAwardAndOpenGiftView()
    {
        ClosePanel();
		QuabeRex.Singleton<ActivityManager>.Instance.GetController<AnimalBallActivityController>(ActivityType.AnimalballEvent).SendAwardsAndOpenGiftView();
    }
}
