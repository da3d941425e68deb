/*
 * Drives the snowball activity popup: it reads the player's score and claimed flags from the
 * activity user model, places the player marker along one of three score segments, fills the three
 * reward slots and shows the rank list. The show data selects a flow: type 0 waits for the rank
 * list animation and then unlocks the buttons, type 1 plays the reward strike animation right
 * away, type 2 plays it after the rank animation, and type 3 unlocks at once. Type 4 locks
 * everything and passes to the controller's award sending two seconds after the show effect, and
 * other values only lock the buttons. Update polls the remaining time, the rank list's animation
 * flag and that countdown. It closes the panel once the model is missing, or once the activity is
 * over and its end awards are taken.
 */
using System.Collections.Generic;
using QuabeRex;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 雪球活动.
/// </summary>
public class SnowBallActivityMainUI : PopupPanel
{
	/// <summary>
	/// 剩余时间文本.
	/// </summary>
	public Text timeLabel;

	/// <summary>
	/// 活动结束时显示的文本.
	/// </summary>
	public GameObject overText;
	
	/// <summary>
	/// 关闭按钮.
	/// </summary>
	public HighLightButton closeBtn;

	/// <summary>
	/// 帮助按钮.
	/// </summary>
	public HighLightButton infoBtn;

	/// <summary>
	/// 排行榜.
	/// </summary>
	public ActivityMagicRankList rankListUI;

	/// <summary>
	/// 玩家头像父物体.
	/// </summary>
	public GameObject playerIconParent;

	/// <summary>
	/// 玩家头像.
	/// </summary>
	public GameObject playerIconObj;

	/// <summary>
	/// 玩家头像.
	/// </summary>
	public Image playerIcon;

	/// <summary>
	/// 1区域的进度.
	/// </summary>
	public GameObject firstProgressParent;

	/// <summary>
	/// 1区域的进度复制节点.
	/// </summary>
	public GameObject firstProgressCopyObj;

	/// <summary>
	/// 2区域的进度.
	/// </summary>
	public GameObject secondProgressParent;

	/// <summary>
	/// 2区域的进度复制节点.
	/// </summary>
	public GameObject secondProgressCopyObj;

	/// <summary>
	/// 3区域的进度.
	/// </summary>
	public GameObject thirdProgressParent;

	/// <summary>
	/// 3区域的进度复制节点.
	/// </summary>
	public GameObject thirdProgressCopyObj;

	/// <summary>
	/// 第一个礼物按钮.
	/// </summary>
	public Button firstAwardBtn;

	/// <summary>
	/// 礼物区域.
	/// </summary>
	public GameObject firstAwardObj;

	/// <summary>
	/// 第一个物体分数文本.
	/// </summary>
	public Text firstAwardScoreText;

	/// <summary>
	/// 第一个物体完成奖励动画.
	/// </summary>
	public SkeletonGraphic firstOkSpine;

	/// <summary>
	/// 第一个奖励预览提示.
	/// </summary>
	public GameObject firstPreViewObj;

	/// <summary>
	/// 第二个礼物按钮.
	/// </summary>
	public Button secondAwardBtn;

	/// <summary>
	/// 礼物区域.
	/// </summary>
	public GameObject secondAwardObj;

	/// <summary>
	/// 第二个物体分数文本.
	/// </summary>
	public Text secondAwardScoreText;

	/// <summary>
	/// 第二个物体完成奖励动画.
	/// </summary>
	public SkeletonGraphic secondOkSpine;

	/// <summary>
	/// 第二个奖励预览提示.
	/// </summary>
	public GameObject secondPreViewObj;

	/// <summary>
	/// 第三个礼物按钮.
	/// </summary>
	public Button thirdAwardBtn;

	/// <summary>
	/// 礼物区域.
	/// </summary>
	public GameObject thirdAwardObj;
	
	/// <summary>
	/// 第三个物体分数文本.
	/// </summary>
	public Text thirdAwardScoreText;

	/// <summary>
	/// 第三个物体完成奖励动画.
	/// </summary>
	public SkeletonGraphic thirdOkSpine;

	/// <summary>
	/// 第三个奖励预览提示.
	/// </summary>
	public GameObject thirdPreViewObj;

	/// <summary>
	/// 活动控制类.
	/// </summary>
	private SnowBallActivityController _controller;

	/// <summary>
	/// 活动数据.
	/// </summary>
	private SnowBallActivityUserModel _userModel;

	/// <summary>
	/// 上一次剩余时间显示更新时间.
	/// </summary>
	private double _lastTimeLeft = -1;

	/// <summary>
	/// 显示类型.
	/// </summary>
	private int _showType;

	/// <summary>
	/// 第一个奖励数据.
	/// </summary>
	private SnowBallScoreItem _firstAwardItem;

	/// <summary>
	/// 第二个奖励数据.
	/// </summary>
	private SnowBallScoreItem _secondAwardItem;

	/// <summary>
	/// 第三个奖励数据.
	/// </summary>
	private SnowBallScoreItem _thirdAwardItem;

	/// <summary>
	/// 是否需要等待排名动画.
	/// </summary>
	private bool _isNeedWaitRankAnim;

	/// <summary>
	/// 是否开始播放排名动画进行等待.
	/// </summary>
	private bool _isBeginUpdateRankAnim;

	/// <summary>
	/// 是否开始发奖倒计时.
	/// </summary>
	private bool _isBeginRefreshSendAwardTime;

	/// <summary>
	/// 发奖时间.
	/// </summary>
	private float _sendAwardLastTime = 2;

	/// <summary>
	/// 是否响应esc.
	/// </summary>
	private bool _responeEscape;

	/// <summary>
	/// 数据源列表.
	/// </summary>
	private List<ActivityMagicRankList.ItemDataBase> _dataList = new List<ActivityMagicRankList.ItemDataBase>();

	/// <summary>
	/// 类对象.
	/// </summary>
	public static SnowBallActivityMainUI Instance
	{
		get;
		private set;
	}

	/// <summary>
	/// 关闭面板.
	/// </summary>
	public void ClosePanel()
	{
		// Several paths can call this while a hide is already running, including Update on every
		// frame, escape and the award flows, so the IsHiding check stops a second hide request.
		if (!IsHiding() && PopupPanelManager.Current != null)
		{
			PopupPanelManager.Current.HideSnowBallActivityMainUI(this);
		}
	}

	/// <summary>
	/// 唤醒.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		// Set here and cleared in OnDestroy, so Instance refers to the live panel or is null.
		Instance = this;
		_dataList.Clear();
		// The controller can be missing; then _userModel stays null, and Update, OnShowEffectStart
		// and OnShowEffectDone each close the panel instead of reading it.
		_controller = ActivityManager.Instance.GetController<SnowBallActivityController>(ActivityType.SnowballEvent);
		if (_controller != null)
		{
			_userModel = _controller.GetUserModel<SnowBallActivityUserModel>();
		}
	}
	
	private void Start()
	{
		// Listeners are added once per instance; DisableAllBtns and EnableAllBtns later toggle
		// only the components, so these handlers stay attached.
		closeBtn.onClick.AddListener(ClosePanel);
		infoBtn.onClick.AddListener(() =>
		{
			if (PopupPanelManager.Current != null)
			{
				// Logs the panel state with event code "1" before opening the info popup; the same
				// tracking call is made with other codes on open and on award taps.
				Tracker.Instance.TrackSnowMainPanel("1", _showType.ToString(), _userModel.playerScore.ToString(),
					_userModel.curRank.ToString(), string.Empty, _userModel.timeLeft.ToString(),
					_controller.GetConfig().Id.ToString());
				PopupPanelManager.Current.ShowSnowBallActivityInfoUI();
			}
		});
		firstAwardBtn.onClick.AddListener(() =>
		{
			// Only type-1 awards respond to a tap: the panel closes and the environment previews
			// this slot's skin set, using the task-completion skins once the activity tasks are
			// done; other types ignore the tap.
			if (_firstAwardItem.awardType == 1)
			{
				Tracker.Instance.TrackSnowMainPanel("3", _showType.ToString(), _userModel.playerScore.ToString(),
					_userModel.curRank.ToString(), "SnowBall_1", _userModel.timeLeft.ToString(),
					_controller.GetConfig().Id.ToString());
				ClosePanel();
				if (_userModel.isCompleteActTasks)
				{
					HopEnvController.Current.StartPreviewSkins(true, _firstAwardItem.completeTaskSkins, null, "SnowBall_1");
				}
				else
				{
					HopEnvController.Current.StartPreviewSkins(true, _firstAwardItem.skins, null, "SnowBall_1");
				}
			}
		});
		secondAwardBtn.onClick.AddListener(() =>
		{
			// Mirrors the first slot's handler with the second slot's award data and preview tag.
			if (_secondAwardItem.awardType == 1)
			{
				Tracker.Instance.TrackSnowMainPanel("3", _showType.ToString(), _userModel.playerScore.ToString(),
					_userModel.curRank.ToString(), "SnowBall_2", _userModel.timeLeft.ToString(),
					_controller.GetConfig().Id.ToString());
				ClosePanel();
				if (_userModel.isCompleteActTasks)
				{
					HopEnvController.Current.StartPreviewSkins(true, _secondAwardItem.completeTaskSkins, null,
						"SnowBall_2");
				}
				else
				{
					HopEnvController.Current.StartPreviewSkins(true, _secondAwardItem.skins, null, "SnowBall_2");
				}
			}
		});
		thirdAwardBtn.onClick.AddListener(() =>
		{
			// Mirrors the first slot's handler with the third slot's award data and preview tag.
			if (_thirdAwardItem.awardType == 1)
			{
				Tracker.Instance.TrackSnowMainPanel("3", _showType.ToString(), _userModel.playerScore.ToString(),
					_userModel.curRank.ToString(), "SnowBall_3", _userModel.timeLeft.ToString(),
					_controller.GetConfig().Id.ToString());
				ClosePanel();
				if (_userModel.isCompleteActTasks)
				{
					HopEnvController.Current.StartPreviewSkins(true, _thirdAwardItem.completeTaskSkins, null, "SnowBall_3");
				}
				else
				{
					HopEnvController.Current.StartPreviewSkins(true, _thirdAwardItem.skins, null, "SnowBall_3");
				}
			}
		});
	}

	private void Update()
	{
		// 活动相关控制.
		if (_userModel == null || (_userModel.timeLeft <= 0 && _userModel.hasGotOverAwards))
		{
			// Reached on every frame while the model is missing or the activity has ended with its
			// end awards taken; ClosePanel's IsHiding check reduces the repeated calls to a single
			// hide.
			ClosePanel();
			return;
		}

		if (_userModel != null && _userModel.timeLeft <= 0)
		{
			// Once time runs out, the over text replaces the countdown, and the panel stays open
			// until hasGotOverAwards is set.
			timeLabel.gameObject.SetActive(false);
			overText.SetActive(true);
		}
		else
		{
			// The label is reformatted only when the value changes; _lastTimeLeft starts at -1 and
			// this branch runs only while timeLeft is positive, so the first frame always writes
			// the label.
			if (_lastTimeLeft != _userModel.timeLeft)
			{
				timeLabel.text = UserInfo.FormatUnlimitedTime((int)_userModel.timeLeft);
				_lastTimeLeft = _userModel.timeLeft;
			}
		}

		// Fires once per show: the flag is set at the end of OnShowEffectStart and cleared here,
		// and only flows that asked to wait (types 0 and 2) react when the rank list reports its
		// animation finished.
		if (_isBeginUpdateRankAnim && _isNeedWaitRankAnim && rankListUI.isAlreadyPlayAnimEnd)
		{
			RankUpAnimPlayEnd();
			_isBeginUpdateRankAnim = false;
		}
		
		if (_isBeginRefreshSendAwardTime)
		{
			// Counts down from 2 seconds; at 60 frames per second this reaches zero after about
			// 120 frames. The flag is cleared before the hand-off so the awards are sent only
			// once.
			_sendAwardLastTime -= Time.deltaTime;
			if (_sendAwardLastTime <= 0)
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

		// Cleared first so Update cannot react to the rank list before it is refilled below; it is
		// set again once the list is shown.
		_isBeginUpdateRankAnim = false;

		//刷新spine及进度.
		_firstAwardItem = SnowBallActivityConfig.Instance.GetScoreItemByGrade(1);
		_secondAwardItem = SnowBallActivityConfig.Instance.GetScoreItemByGrade(2);
		_thirdAwardItem = SnowBallActivityConfig.Instance.GetScoreItemByGrade(3);
		playerIcon.sprite = FacebookHelper.Instance.GetUserHeadPortrait();
		// All three segment markers are hidden, then exactly one is shown for the segment the
		// score falls in.
		firstProgressParent.SetActive(false);
		secondProgressParent.SetActive(false);
		thirdProgressParent.SetActive(false);
		//小球Y值位置: 3个貌似基本没差 196 410 652.
		float yPosPlayer = 0.3412018f;
		// Each segment maps a score range to a vertical range in local units: 0–194, 196–410 and
		// 412–652. The constant above is passed as the x coordinate of every marker position.
		float firstMinYPos = 0;
		float firstMaxYPos = 194;
		float firstCalcMaxY = firstMaxYPos - firstMinYPos;
		float secondMinYPos = 196;
		float secondMaxYPos = 410;
		float secondCalcMaxY = secondMaxYPos - secondMinYPos;
		float thirdMinYPos = 412;
		float thirdMaxYPos = 652;
		float thirdCalcMaxY = thirdMaxYPos - thirdMinYPos;
		int curGrade = 1;
		// Upper bounds are inclusive: a score equal to the first needScore stays in segment 1 at
		// its top (y 194), and only a score above it moves to segment 2.
		if (_userModel.playerScore <= _firstAwardItem.needScore)
		{
			firstProgressParent.SetActive(true);
			curGrade = 1;
		}
		else
		{
			if (_userModel.playerScore <= _secondAwardItem.needScore)
			{
				secondProgressParent.SetActive(true);
				curGrade = 2;
			}
			else
			{
				thirdProgressParent.SetActive(true);
				curGrade = 3;
			}
		}

		if (curGrade == 1)
		{
			// Fraction of the way through the segment; with needScore 100 and score 40 this gives
			// 0.4 and y = 0 + 194 * 0.4 = 77.6.
			float calcPercent = _userModel.playerScore * 1f / (_firstAwardItem.needScore * 1f);
			firstProgressParent.GetComponent<RectTransform>().anchoredPosition = new Vector2(yPosPlayer, firstMinYPos + firstCalcMaxY * calcPercent);
			// The copy node is cloned under the player icon parent with its world position kept,
			// so its anchoredPosition there is the marker's position in the icon's coordinate
			// space. The icon takes that value, and the clone is destroyed at once so it never
			// renders.
			GameObject tempObj = Instantiate(firstProgressCopyObj, playerIconParent.transform, true);
			playerIconObj.GetComponent<RectTransform>().anchoredPosition = tempObj.GetComponent<RectTransform>().anchoredPosition;
			DestroyImmediate(tempObj);
		} else if(curGrade == 2)
		{
			// Progress is measured from the first threshold; thresholds 100 and 300 with score 200
			// give (200-100)/(300-100) = 0.5 and y = 196 + 214 * 0.5 = 303.
			float calcPercent = (_userModel.playerScore - _firstAwardItem.needScore) * 1f / ((_secondAwardItem.needScore - _firstAwardItem.needScore) * 1f);
			secondProgressParent.GetComponent<RectTransform>().anchoredPosition = new Vector2(yPosPlayer, secondMinYPos + secondCalcMaxY * calcPercent);
			GameObject tempObj = Instantiate(secondProgressCopyObj, playerIconParent.transform, true);
			playerIconObj.GetComponent<RectTransform>().anchoredPosition = tempObj.GetComponent<RectTransform>().anchoredPosition;
			DestroyImmediate(tempObj);
		}
		else
		{
			//如果分数超过了最终的需求分数 直接放到顶点.
			if (_userModel.playerScore > _thirdAwardItem.needScore)
			{
				// Scores past the last threshold are pinned to the top (y 652) rather than placed
				// above the segment.
				thirdProgressParent.GetComponent<RectTransform>().anchoredPosition = new Vector2(yPosPlayer, thirdMaxYPos);
			}
			else
			{
				// Thresholds 300 and 600 with score 450 give (450-300)/(600-300) = 0.5 and y = 412
				// + 240 * 0.5 = 532.
				float calcPercent = (_userModel.playerScore - _secondAwardItem.needScore) * 1f /((_thirdAwardItem.needScore - _secondAwardItem.needScore) * 1f);
				thirdProgressParent.GetComponent<RectTransform>().anchoredPosition = new Vector2(yPosPlayer, thirdMinYPos + thirdCalcMaxY * calcPercent);
			}
			GameObject tempObj = Instantiate(thirdProgressCopyObj, playerIconParent.transform, true);
			playerIconObj.GetComponent<RectTransform>().anchoredPosition = tempObj.GetComponent<RectTransform>().anchoredPosition;
			DestroyImmediate(tempObj);
		}
		
		//礼物.
		string firstGiftPrefab;
		string secondGiftPrefab;
		string thirdGiftPrefab;
		// Completing the activity tasks switches every slot to its alternate icon prefab, matching
		// the alternate skins and award lists used by the tap and claim handlers.
		if (_userModel.isCompleteActTasks)
		{
			firstGiftPrefab = _firstAwardItem.completeTaskIconPrefab;
			secondGiftPrefab = _secondAwardItem.completeTaskIconPrefab;
			thirdGiftPrefab = _thirdAwardItem.completeTaskIconPrefab;
		}
		else
		{
			firstGiftPrefab = _firstAwardItem.iconPrefab;
			secondGiftPrefab = _secondAwardItem.iconPrefab;
			thirdGiftPrefab = _thirdAwardItem.iconPrefab;
		}
		
		//第一个奖励.
		GameObject gift = AssetBundleManager.Instance.LoadAsset<GameObject>(firstGiftPrefab);
		if (gift != null)
		{
			// The loaded asset is cloned and parented to the slot. SetParent keeps the world
			// transform by default, so position, rotation and scale are then reset to place the
			// icon at the slot's origin at normal size.
			gift = Instantiate(gift);
			gift.transform.SetParent(firstAwardObj.transform);
			gift.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
			gift.GetComponent<RectTransform>().localEulerAngles = Vector3.zero;
			gift.GetComponent<RectTransform>().localScale = Vector3.one;
		}
		else
		{
			// A failed load only logs; the slot's score text and animation are still set up below.
			MTDebug.LogError(firstGiftPrefab + " has downloaded but load failed!");
		}
		firstAwardScoreText.text = _firstAwardItem.needScore.ToString();
		// A zero mix makes the still pose snap in without blending from whatever the skeleton
		// showed before.
		firstOkSpine.AnimationState.Data.DefaultMix = 0;
		// Claimed slots show the still_1 pose with no preview hint. Unclaimed slots show still_0,
		// with the hint only for type-1 awards, which are the ones the tap handler previews.
		if (_userModel.getFirstScoreAward)
		{
			firstPreViewObj.SetActive(false);
			//已领取.
			firstOkSpine.AnimationState.SetAnimation(0, "still_1", false);
		}
		else
		{
			if (_firstAwardItem.awardType == 1)
			{
				firstPreViewObj.SetActive(true);
			}
			else
			{
				firstPreViewObj.SetActive(false);
			}
			firstOkSpine.AnimationState.SetAnimation(0, "still_0", false);
		}

		//第二个奖励.
		gift = AssetBundleManager.Instance.LoadAsset<GameObject>(secondGiftPrefab);
		if (gift != null)
		{
			gift = Instantiate(gift);
			gift.transform.SetParent(secondAwardObj.transform);
			gift.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
			gift.GetComponent<RectTransform>().localEulerAngles = Vector3.zero;
			gift.GetComponent<RectTransform>().localScale = Vector3.one;
		}
		else
		{
			MTDebug.LogError(secondGiftPrefab + " has downloaded but load failed!");
		}
		secondAwardScoreText.text = _secondAwardItem.needScore.ToString();
		secondOkSpine.AnimationState.Data.DefaultMix = 0;
		if (_userModel.getSecondScoreAward)
		{
			secondPreViewObj.SetActive(false);
			//已领取.
			secondOkSpine.AnimationState.SetAnimation(0, "still_1", false);
		}
		else
		{
			if (_secondAwardItem.awardType == 1)
			{
				secondPreViewObj.SetActive(true);
			}
			else
			{
				secondPreViewObj.SetActive(false);
			}
			secondOkSpine.AnimationState.SetAnimation(0, "still_0", false);
		}

		//第三个奖励.
		gift = AssetBundleManager.Instance.LoadAsset<GameObject>(thirdGiftPrefab);
		if (gift != null)
		{
			gift = Instantiate(gift);
			gift.transform.SetParent(thirdAwardObj.transform);
			gift.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
			gift.GetComponent<RectTransform>().localEulerAngles = Vector3.zero;
			gift.GetComponent<RectTransform>().localScale = Vector3.one;
		}
		else
		{
			MTDebug.LogError(thirdGiftPrefab + " has downloaded but load failed!");
		}
		thirdAwardScoreText.text = _thirdAwardItem.needScore.ToString();
		thirdOkSpine.AnimationState.Data.DefaultMix = 0;
		if (_userModel.getThirdScoreAward)
		{
			thirdPreViewObj.SetActive(false);
			//已领取.
			thirdOkSpine.AnimationState.SetAnimation(0, "still_1", false);
		}
		else
		{
			if (_thirdAwardItem.awardType == 1)
			{
				thirdPreViewObj.SetActive(true);
			}
			else
			{
				thirdPreViewObj.SetActive(false);
			}
			thirdOkSpine.AnimationState.SetAnimation(0, "still_0", false);
		}	
		
		// When show data is present it is cast to the show type; without it, _showType keeps the
		// value from the previous show, or 0 the first time.
		if (_popupPanelAnimInfo != null && _popupPanelAnimInfo.data != null)
		{
			_showType = (int) _popupPanelAnimInfo.data;
		}
		overText.SetActive(false);
		timeLabel.gameObject.SetActive(true);
		// Type 4 clears the pending rank-up and reward grade on the model and shows the over text
		// in place of the timer.
		if (_showType == 4)
		{
			_userModel.isScoreRankUp = false;
			_userModel.scoreCurGrade = 0;
			overText.SetActive(true);
			timeLabel.gameObject.SetActive(false);
		}
		
		// The model's rank list is refreshed before it is copied into _dataList below.
		_userModel.RefreshRankList(false, true);
		// Every type except 3 starts with buttons and escape locked. Types 0, 1 and 2 unlock later
		// through RankUpAnimPlayEnd or SpineComplete, and type 4 stays locked until the award
		// countdown closes the panel.
		if (_showType == 0)
		{
			_isNeedWaitRankAnim = true;
			DisableAllBtns();
		}
		else if (_showType == 1)
		{
			_isNeedWaitRankAnim = false;
			DisableAllBtns();
		}
		else if (_showType == 2)
		{
			//礼物积累前面会等一段时间(需要播完排名列表的上移的动画).
			_isNeedWaitRankAnim = true;
			DisableAllBtns();
		}
		else if (_showType == 3)
		{
			_isNeedWaitRankAnim = false;
			EnableAllBtns();
		}
		else
		{
			_isNeedWaitRankAnim = false;
			// The countdown is reset to 2 seconds because the field keeps its value after an
			// earlier type-4 show ran it down.
			_sendAwardLastTime = 2;
			_isBeginRefreshSendAwardTime = false;
			DisableAllBtns();
		}

		// The model's entries are copied into the reused list so the rank list UI receives its
		// base item type; scrolling stays off and is turned on only when a type-3 show effect
		// finishes.
		_dataList.Clear();
		foreach (SnowBallActivityUserModel.RankListItemData rankListItemData in _userModel.rankList)
		{
			_dataList.Add(rankListItemData);
		}
		rankListUI.Show(_dataList, _userModel.lastShowIndex);
		rankListUI.scrollRect.vertical = false;
		// Arms the one-shot check in Update, which acts only for types that set
		// _isNeedWaitRankAnim.
		_isBeginUpdateRankAnim = true;
		// Registered on each show and removed in OnHideEffectStart, so the panel closes itself if
		// the snowball event ends while it is open.
		QuabeRex.EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
		
		Tracker.Instance.TrackSnowMainPanel("0", _showType.ToString(), _userModel.playerScore.ToString(),
			_userModel.curRank.ToString(), string.Empty, _userModel.timeLeft.ToString(),
			_controller.GetConfig().Id.ToString());
	}

	protected override void OnShowEffectDone()
	{
		base.OnShowEffectDone();
		if (_userModel == null)
		{
			ClosePanel();
			return;
		}

		//读取完2 3界面的提示-播放对应动画.
		if (_showType == 3)
		{
			// Type 3 clears the pending rank-up and reward grade, and only now lets the player
			// scroll the rank list.
			_userModel.isScoreRankUp = false;
			_userModel.scoreCurGrade = 0;
			rankListUI.scrollRect.vertical = true;
		}
		if (_showType == 1)
		{
			// Type 1 skips the rank animation wait and plays the reward strike as soon as the show
			// effect ends.
			_userModel.isScoreRankUp = false;
			UpdateScoreSpine();
		}

		if (_showType == 4)
		{
			// Starts the two-second countdown polled by Update, which then calls
			// SendAwardAndOpenGiftView.
			_isBeginRefreshSendAwardTime = true;
		}
	}
	
	protected override void OnHideEffectStart()
	{
		base.OnHideEffectStart();
		QuabeRex.EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
	}

	public override bool CanEscape()
	{
		// Escape is ignored while the buttons are locked; otherwise it closes the panel and
		// reports the key as handled.
		if (!base.CanEscape() || !_responeEscape)
		{
			return false;
		}
		ClosePanel();
		return true;
	}

	/// <summary>
	/// 某个活动结束.
	/// </summary>
	private void OnActivityClosed(ActivityType typeValue)
	{
		// Ignores other activities, and ignores the event if the panel is inactive or already
		// hiding.
		if (typeValue == ActivityType.SnowballEvent && gameObject.activeInHierarchy && !IsHiding())
		{
			ClosePanel();
		}
	}
	
	/// <summary>
	/// 禁用所有按钮.
	/// </summary>
	private void DisableAllBtns()
	{
		// Escape is tied to the same lock, so CanEscape refuses the back key while the buttons are
		// disabled.
		_responeEscape = false;
		closeBtn.enabled = false;
		infoBtn.enabled = false;
		firstAwardBtn.enabled = false;
		secondAwardBtn.enabled = false;
		thirdAwardBtn.enabled = false;
	}

	/// <summary>
	/// 启用所有按钮.
	/// </summary>
	private void EnableAllBtns()
	{
		_responeEscape = true;
		closeBtn.enabled = true;
		infoBtn.enabled = true;
		firstAwardBtn.enabled = true;
		secondAwardBtn.enabled = true;
		thirdAwardBtn.enabled = true;
	}

	/// <summary>
	/// 排名上移动画结束.
	/// </summary>
	private void RankUpAnimPlayEnd()
	{
		// Called once from Update when the rank list animation ends; type 2 continues into the
		// reward strike, and type 0 only unlocks the buttons.
		_userModel.isScoreRankUp = false;
		if (_showType == 2)
		{
			UpdateScoreSpine();
		}
		else
		{
			EnableAllBtns();
		}
	}

	/// <summary>
	/// 更新分数动画.
	/// </summary>
	private void UpdateScoreSpine()
	{
		// scoreCurGrade selects the slot, and any value other than 1 or 2 falls through to the
		// third slot. Each slot plays strike once and queues still_1 after it; removing the
		// handler before adding it keeps a single SpineComplete subscription if this runs again on
		// the same skeleton.
		if (_userModel.scoreCurGrade == 1)
		{
			firstPreViewObj.SetActive(false);
			firstOkSpine.AnimationState.Data.DefaultMix = 0;
			firstOkSpine.AnimationState.SetAnimation(0, "strike", false);
			firstOkSpine.AnimationState.AddAnimation(0, "still_1", false, 0);
			firstOkSpine.AnimationState.Complete -= SpineComplete;
			firstOkSpine.AnimationState.Complete += SpineComplete;
		} else if (_userModel.scoreCurGrade == 2)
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

	/// <summary>
	/// 转动效果完成.
	/// </summary>
	private void SpineComplete(Spine.TrackEntry entry)
	{
		// Complete also fires for the queued still_1 pose, so only the strike entry triggers the
		// claim.
		if (entry.animation.Name.Contains("strike"))
		{
			List<SystemAwardItem> awards = new List<SystemAwardItem>();
			int awardTypeValue;
			if (_userModel.scoreCurGrade == 1)
			{
				// Marks the grade as claimed on the model and picks the slot's award list, using
				// the task-completion list when the activity tasks are done.
				_userModel.getFirstScoreAward = true;
				if (_userModel.isCompleteActTasks)
				{
					awards = _firstAwardItem.completeTaskAwards;
				}
				else
				{
					awards = _firstAwardItem.awards;
				}
				awardTypeValue = _firstAwardItem.awardType;
			}
			else if (_userModel.scoreCurGrade == 2)
			{
				_userModel.getSecondScoreAward = true;
				if (_userModel.isCompleteActTasks)
				{
					awards = _secondAwardItem.completeTaskAwards;
				}
				else
				{
					awards = _secondAwardItem.awards;
				}
				awardTypeValue = _secondAwardItem.awardType;
			}
			else
			{
				_userModel.getThirdScoreAward = true;
				if (_userModel.isCompleteActTasks)
				{
					awards = _thirdAwardItem.completeTaskAwards;
				}
				else
				{
					awards = _thirdAwardItem.awards;
				}
				awardTypeValue = _thirdAwardItem.awardType;
			}
			
			string isTaskEventValue = "0";
			if (_userModel.isCompleteActTasks)
			{
				isTaskEventValue = "1";
			}
			// Tracking reads scoreCurGrade, so the reset to 0 has to come after it.
			Tracker.Instance.TrackGetScorePerAward(_userModel.playerCategory, _userModel.scoreCurGrade.ToString(), isTaskEventValue, _controller.GetConfig().Id.ToString());
			
			_userModel.scoreCurGrade = 0;
			// Type-1 awards close this panel before the collect view opens; other types unlock the
			// buttons so the player stays on the panel.
			if (awardTypeValue == 1)
			{
				ClosePanel();
			}
			else
			{
				EnableAllBtns();
			}

			foreach (SystemAwardItem systemAwardItem in awards)
			{
				// Each award is tagged with this activity as its source before the collect view
				// receives the list.
				systemAwardItem.trackSource = TrackGotSource.SnowBallActivity;
			}
				
			CollectAwardsView.CollectAwardsViewData collectAwardsViewData = new CollectAwardsView.CollectAwardsViewData(
				awards, RewardBoxSourceType.SnowBallActivity,
				null, string.Empty, true, "Snowball_Reward_Title");
			PopupPanelManager.Current.ShowCollectAwardsView(collectAwardsViewData);
		}
	}

	/// <summary>
	/// 发奖并打开对应礼包界面.
	/// </summary>
	private void SendAwardAndOpenGiftView()
	{
		// Closes first, then asks the snowball controller to send the awards and open the gift
		// view.
		ClosePanel();
		ActivityManager.Instance.GetController<SnowBallActivityController>(ActivityType.SnowballEvent)
			.SendAwardsAndOpenGiftView();
	}
}
