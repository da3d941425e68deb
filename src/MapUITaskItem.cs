/*
 * Drives one task row in the map task list. ResetView loads the task's saved state and its config,
 * then sets up the group progress and the buttons. Update keeps the build countdown and the
 * speed-up cost current every frame. A click pays stars or cash, moves the task to its next
 * status, flies icons to the row, and then hides the map UI so a cutscene can start. SlideIn,
 * SlideOut and MoveContent move the row's first child with two reusable curves built in Awake.
 * FadeAway plays the completion tick before hiding the row.
 */
using System.Collections;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Actions;
using QuabeRex.Utils;
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;
using CinemaDirector;
using System;
using Spine;
using Spine.Unity;

public class MapUITaskItem : MonoBehaviour
{
	public MapUITask mapUiTask;
	public Image iconImage;
	public UITextLanguage titleText;
	public GameObject groupView;
	public Image groupImage;
	public GameObject buildView;
	public Image gouImage;
	public SkeletonGraphic gouAnim;
	public GameObject activeButton;
	public GameObject activeFreeButton;
	public GameObject buildingButton;
	public GameObject buildfinishButton;
	public CanvasGroup _canvasGroup;
	public GameObject starUI;
	public SkeletonGraphic startIcon;
	public GameObject coinUI;
	public SkeletonGraphic coinIcon;

	public MapUIInfo mapUiInfo;

    private string _taskKey;
    private TaskItem _taskItem;
    private TaskInfo _taskInfo;
    /// <summary>
    /// Speed-up price, recomputed by Update each frame while the task is building; ExecButtonClick
    /// charges it and CanAction compares it with the user's cash.
    /// </summary>
    private int _buildCost;
    private long _leftTime;
    private CurveTemplate _curve;
    private RectTransform _content;
    private Vector3 _cachedWorldPosition;
    /// <summary>
    /// Set when activation starts a timed build and cleared only by SlideIn; while it is set,
    /// Update leaves the build buttons and countdown alone during the star flight.
    /// </summary>
    private bool _starIsFlying;

    private CurveTemplate _curveIn;		//划入动画
	private CurveTemplate _curveOut;	//划出动画

    [HideInInspector]
    public Vector3 flyAnimationTargetWorld = Vector3.zero;
    public MapUiTaskFlyStars flyStar;
    public MapUiTaskFlyStars flyCoins;

    public string taskKey
    {
        // Reads the id from the config item that ResetView loads, not from _taskKey, so it needs
        // ResetView to have run.
        get { return _taskItem.id; }
    }

    public TaskItem taskItem
    {
        get { return _taskItem; }
    }

    /// <summary>
    /// Saves the content's world position so RestoreCachedWorldPosition can later put the content
    /// back exactly there.
    /// </summary>
    public void CacheWorldPosition()
    {
        _cachedWorldPosition = _content.position;
    }

    public void RestoreCachedWorldPosition()
    {
        _content.position = _cachedWorldPosition;
    }

    /// <summary>
    /// Plays the tick "strike" animation, swaps to the static tick image after 0.3 s, waits 0.4 s
    /// more and fades out over 0.25 s, then deactivates the row and calls over if it is not null.
    /// </summary>
    public void FadeAway(Action over)
    {
        // A CanvasGroup is added when missing, for the fade-out that follows.
        if (GetComponent<CanvasGroup>() == null)
        {
            gameObject.AddComponent<CanvasGroup>();
        }
        gouImage.gameObject.SetActive(false);
        gouAnim.gameObject.SetActive (true);
        gouAnim.AnimationState.ClearTracks ();
        gouAnim.Skeleton.PoseWithAnimation ("strike", 0);
        gouAnim.AnimationState.SetAnimation (0, "strike", false);
        gouAnim.AnimationState.AddAnimation (0, "still_0", false, 0);
        this.RunActions(
            new MTDelayTime (0.3f),
            new MTCallFunc(() => 
                {
                    gouAnim.gameObject.SetActive(false);
                    gouImage.gameObject.SetActive(true);
                }),
            new MTDelayTime (0.4f),
            new MTFadeOut(0.25f),

			new MTCallFunc(() =>
				{
					gouAnim.gameObject.SetActive(false);
					gameObject.SetActive(false);
					if(over!=null)
					{
						over.Invoke();
					}
				})
            );
	}

	/// <summary>
	/// Moves the row out and slides it back in; rows with a higher moveIndex start further right
	/// and wait longer. Example: moveIndex 2 and itemWidth 200 give a start x of 3400, a delay of
	/// 0.08 s and a distance of -3400.
	/// </summary>
	public void SlideIn(int moveIndex, float itemWidth)
    {
        // Clearing the flag lets Update refresh the build buttons again after an earlier star
        // flight.
        _starIsFlying = false;

		// A curve that is still executing is switched off before its delay and distance are
		// rewritten and it is switched on again.
		if (_curveIn.isExecute) {
			_curveIn.isExecute = false;
		}
		_canvasGroup.alpha = 1f;
		SetContentOutScreenPos (moveIndex, itemWidth);

		_curveIn.info.delay = moveIndex * 0.04f;
		_curveIn.info.distanceX = -_content.localPosition.x;
		_curveIn.isExecute = true;
	}
		
	public void SetContentOutScreenPos(int index, float itemWidth){
		// Each index adds one item width on top of the 3000 base, keeping the rows spaced in their
		// order while they are moved out.
		float px = 3000 + index * itemWidth;
		_content.localPosition = new Vector3 (px, _content.localPosition.y, _content.localPosition.z);
	}

	/// <summary>
	/// Slides out by the same distance SetContentOutScreenPos would use, with the same 0.04 s
	/// stagger per index; the content is not repositioned first.
	/// </summary>
	public void SlideOut(int moveIndex, float itemWidth)
    {
		if (_curveOut.isExecute) {
			_curveOut.isExecute = false;
		}
		float moveDist = 3000 + moveIndex * itemWidth;
		_curveOut.info.delay = moveIndex * 0.04f;
        _curveOut.info.distanceX = -moveDist;
        _curveOut.isExecute = true;
	}

	/// <summary>
	/// Like SlideIn but without moving the content first, so the row travels from its current local
	/// x by the negative of that x.
	/// </summary>
	public void MoveContent( int moveIndex)
    {
		if (_curveIn.isExecute) {
			_curveIn.isExecute = false;
		}
		_canvasGroup.alpha = 1f;
		_curveIn.info.delay = moveIndex * 0.04f;
		_curveIn.info.distanceX = -_content.localPosition.x;
		_curveIn.isExecute = true;
	}

	/// <summary>
	/// The null checks cover a call made before Awake has created the curves.
	/// </summary>
	public void StopCurves(){
		if (_curveIn != null) {
			_curveIn.isExecute = false;
		}
		if (_curveOut != null) {
			_curveOut.isExecute = false;
		}
	}


    /// <summary>
    /// Loads the saved TaskInfo and the TaskItem config for taskKey and rebuilds the whole row from
    /// them. It also hides the tick and any star or coin arrival animation left from a previous
    /// task.
    /// </summary>
    public void ResetView(string taskKey)
    {
        gouImage.gameObject.SetActive(false);
        gouAnim.gameObject.SetActive(false);
        _taskKey = taskKey;
        _taskInfo = GameManager.Instance.User.GetTaskInfo(taskKey);
        _taskItem = TaskConfig.Current.GetItem(taskKey);

		starUI.SetActive (true);
		startIcon.gameObject.SetActive (false);
		coinUI.SetActive (true);
		coinIcon.gameObject.SetActive (false);

        titleText.langKeyTail = taskKey;
        iconImage.SetImageWithSpriteNativeSize(AssetUtility.CreateTaskIcon(_taskItem.icon));
        // A groupIndex of -1 marks a task outside any group.
        if (_taskItem.groupIndex == -1)
        {
            groupView.SetActive(false);
        }
        else
        {
            int totalStatgeNumber = TaskConfig.Current.GetGroups(_taskItem.groupHead).Count;
            groupView.SetActive(true);
						// The last stage shows as complete only when it is the task just finished.
						// Otherwise the bar shows groupIndex over the total: groupIndex 2 of 5
						// shows 2/5 with a fill of 0.4.
						if (_taskItem.groupIndex == totalStatgeNumber-1 && mapUiTask.taskLastAndNewState.LastCompleteTask == _taskKey) {
							groupView.GetComponentInChildren<Text> ().text = string.Format("{0}/{1}", totalStatgeNumber,  totalStatgeNumber);
							groupImage.fillAmount = 1;
						} else {
							groupView.GetComponentInChildren<Text> ().text = string.Format("{0}/{1}", _taskItem.groupIndex, totalStatgeNumber);
							groupImage.fillAmount = _taskItem.groupIndex * 1.0f / totalStatgeNumber;
						}
        }
        // The countdown view appears only for a building task that has no group progress shown.
        buildView.SetActive(_taskInfo.Status == TaskStatus.Build && !groupView.activeSelf);

        // Both build buttons are turned on here; Update decides from the remaining time which one
        // stays visible.
        buildingButton.SetActive(_taskInfo.Status == TaskStatus.Build);
        buildfinishButton.SetActive(_taskInfo.Status == TaskStatus.Build);
        // An active task with a star cost shows the paid button with its price; one costing zero
        // stars shows the free button instead.
        activeButton.SetActive(_taskInfo.Status == TaskStatus.Active && _taskItem.starCost != 0);
        if (activeButton.activeSelf)
        {
            activeButton.GetComponentInChildren<Text>().text = string.Format("{0}", _taskItem.starCost);
        }
        activeFreeButton.SetActive(_taskInfo.Status == TaskStatus.Active && _taskItem.starCost == 0);

    }

    /// <summary>
    /// Waits half a second after the arrival animation starts, then hides the map UI and passes it
    /// the cutscene id to start in Task mode.
    /// </summary>
    private IEnumerator WaitExitUI(string buildId)
    {
        yield return new WaitForSeconds(0.5f);
        MapUIInfo.Current.Hide(HopEnvStatus.Normal, buildId, CutsceneStartType.Task);
    }


    /// <summary>
    /// Marks the task finished and rebuilds the record of the last completed and newly unlocked
    /// tasks from scratch. Each task listed as affected by this one that is now Active or Build
    /// counts as newly unlocked.
    /// </summary>
    private void FinishTask()
    {
        // 新获得的任务和上次完成的任务重置
        GameManager.Instance.User.taskLastAndNewState.ClearTaskLastAndNewState();

        _taskInfo.SetStatus(TaskStatus.Finish, true);
        List<string> unlockItems = TaskConfig.Current.GetEffectItems(_taskInfo.Id);
        if (unlockItems != null)
        {
            for (int i = 0; i < unlockItems.Count; i++)
            {
                TaskInfo unlockInfo = GameManager.Instance.User.GetTaskInfo(unlockItems[i]);
                if (unlockInfo.Status == TaskStatus.Active || unlockInfo.Status == TaskStatus.Build)
                {
                    // 逻辑上来说unlockItems[i]这个任务是刚刚获得的,应该记一下
                    GameManager.Instance.User.taskLastAndNewState.AddNewUnlockedTask(unlockItems[i]);
                }
            }
        }
				// 遍历完成后，才更新lastCompleteTask
				GameManager.Instance.User.taskLastAndNewState.LastCompleteTask = _taskInfo.Id;
				GameManager.Instance.User.taskLastAndNewState.lastCompleteTaskNotNull = _taskInfo.Id;
				GameManager.Instance.User.taskLastAndNewState.LastCompleteTaskUiIndex = mapUiTask.GetItemIndex(this);
    }

    /// <summary>
    /// Handles a click. An unknown area id is logged and ignored. When the task's area is on
    /// another map, affordability is checked before the loading screen and map switch, and the
    /// action runs after the switch with needFloowTarget false. Otherwise the action runs at once.
    /// </summary>
    public void OnButtonClick()
    {
        if (!AreaConfig.Current.itemDic.ContainsKey(_taskItem.areaId))
        {
            // 如果area这一列里出现的id, 在area_config.json中不存在, 会报这个异常, 需要配置表的制作者解决.
            MTDebug.LogError("The area id is not exist in areaConfig! id : " + _taskItem.areaId + ", taskID : " + _taskItem.id);
            return;
        }

        // The current map's enum name is compared with the area's MapType string.
        if (GameManager.Instance.User.CurrentMap.ToString() != AreaConfig.Current.itemDic[_taskItem.areaId].MapType)
        {
            // Checking before the switch keeps a player who cannot pay from being moved to another
            // map.
            if (!CanAction())
            {
                return;
            }

            LoadingTips.Instance.Show (true, GotoTaskMap, LoadingAnimBase.LoadingAnimType.MapSwitchAnim);
        }
        else
        {
            if (!CanAction())
            {
                return;
            }
            ExecButtonClick();
        }
    }

    /// <summary>
    /// Performs the action for the current status. Building with the speed-up button pays cash,
    /// finishes the task and flies coins. Building with the finish button finishes without payment.
    /// Active pays stars, then either starts a timed build or finishes at once, and flies stars.
    /// Each branch ends in WaitExitUI with the end-build or start-build cutscene.
    /// </summary>
    private void ExecButtonClick(bool needFloowTarget = true)
    {
        // 动画过程点击无效
        if (!gameObject.activeSelf)
        {
            return;
        }

        SoundManager.Instance.ButtonOn();
        if (_taskInfo.Status == TaskStatus.Build)
        {
            var user = GameManager.Instance.User;
            // The speed-up button shows while time remains or the build is free; the charge is
            // whatever Update last computed, which is 0 when the build is free.
            if (buildingButton.activeSelf)
            {
                // 设置UI事件状态，TopPanel开始加载cutscene，允许需要的UI可点击
                mapUiInfo.SetUIEventState(false);
                // 花钱加速
                user.ReduceCash(_buildCost, UseCashSourceType.BuildingSpeedUp, _taskInfo.Id);
                mapUiTask.IsAction = true;
                mapUiTask.itemClicked = true;
                FinishTask();

                // The target is the fly target plus the coin icon's offset inside the content,
                // turned into a world-space vector through the parent. After a map switch, the
                // icon's own world position is used directly.
                var targetPos = flyAnimationTargetWorld;
                if (needFloowTarget)
                {
                    if (targetPos.x == 0)
                    {
                        targetPos = this.transform.position;
                    }
                    targetPos += this.transform.parent.TransformVector(this.transform.GetChild(0).InverseTransformPoint(coinIcon.transform.position));
                }
                else
                {
                    targetPos = coinIcon.transform.position;
                }

                // On arrival the static coin counter is swapped for the coin arrival animation,
                // then the end-build cutscene starts.
                this.flyCoins.Fly(_buildCost, targetPos, () =>
                    {
                        this.coinUI.SetActive(false);
                        this.coinIcon.gameObject.SetActive(true);
                        this.coinIcon.AnimationState.SetAnimation (0, "gold_arrived", false);
                        this.coinIcon.AnimationState.AddAnimation (0, "gold_still", false, 0);
                        this.StartCoroutine(WaitExitUI(_taskItem.GetEndBuildCutsceneIdPath()));
                    });
            }
            else
            {
                // 设置UI事件状态，TopPanel开始加载cutscene，允许需要的UI可点击
                mapUiInfo.SetUIEventState(false);
                // Finish button: the timer has run out, so the task finishes with no charge and no
                // fly animation.
                mapUiTask.IsAction = true;
                mapUiTask.itemClicked = true;
                FinishTask();
                StartCoroutine(WaitExitUI(_taskItem.GetEndBuildCutsceneIdPath()));
            }
        }
        else if (_taskInfo.Status == TaskStatus.Active)
        {
            var user = GameManager.Instance.User;
            mapUiTask.IsAction = true;
            mapUiTask.itemClicked = true;
            mapUiInfo.SetUIEventState(false);

                // The star cost is passed to the gift panel before the stars are deducted.
                mapUiTask.mapUIGift.AddDelayInfo (2f, _taskItem.starCost, false);
            user.StarInfo.ReduceStar(_taskItem.starCost, UseStarSourceType.Task);
            // A task with build time enters Build with its start stamped now, and _starIsFlying
            // holds Update off until the row slides in again. A task without build time finishes
            // at once.
            if (_taskItem.buildTime > 0)
            {
                _starIsFlying = true;
                _taskInfo.SBuildTime = TimeUtil.GetUTCTimestamp();
                _taskInfo.SetStatus(TaskStatus.Build, true);
            }
            else
            {
                FinishTask();
            }
            // The top bar's star counter is lowered separately from the user's star total.
            UserInfo.Current.starPropertyView.Decrease(_taskItem.starCost);

            var targetPos = flyAnimationTargetWorld;
            if (needFloowTarget)
            {
                if (targetPos.x == 0)
                {
                    targetPos = this.transform.position;
                }
                targetPos += this.transform.parent.TransformVector(this.transform.GetChild(0).InverseTransformPoint(startIcon.transform.position));
            }
            else
            {
                targetPos = startIcon.transform.position;
            }

            // On arrival the star counter is swapped for the star arrival animation, then the
            // start-build cutscene starts.
            this.flyStar.Fly(_taskItem.starCost, targetPos, () =>
                {
                    this.starUI.gameObject.SetActive(false);
                    startIcon.gameObject.SetActive(true);
                    startIcon.AnimationState.SetAnimation (0, "star_arrived", false);
                    startIcon.AnimationState.AddAnimation (0, "star_still", false, 0);
                    this.StartCoroutine(WaitExitUI(_taskItem.GetStartBuildCutsceneIdPath()));
                });
        }
    }

    /// <summary>
    /// Switches to the area's map; ChangeMap calls OnMapChanged, which repeats the action with the
    /// icons' current positions as fly targets.
    /// </summary>
    private void GotoTaskMap()
    {
        // 传送
        HopEnvController.Current.ChangeMap (AreaConfig.Current.itemDic [_taskItem.areaId].MapType, OnMapChanged);
    }

    private void OnMapChanged()
    {
        ExecButtonClick(false);
    }

    /// <summary>
    /// Returns false and opens the matching shop when the user cannot pay. A building task with the
    /// speed-up button needs cash; an active task needs stars, so a cost of 30 with 20 stars opens
    /// the add-star box. The finish button and other statuses need no payment.
    /// </summary>
    private bool CanAction()
    {
        if (_taskInfo.Status == TaskStatus.Build)
        {
            var user = GameManager.Instance.User;
            if (buildingButton.activeSelf && _buildCost > user.Cash)
            {
                PopupPanelManager.Current.ShowDiamondShopBox(new DiamondShopBoxInfo(PaySourceVia.SpeedUp), false);
                return false;
            }
        }
        else if (_taskInfo.Status == TaskStatus.Active)
        {
            var user = GameManager.Instance.User;
            if (_taskItem.starCost > user.StarInfo.Star)
            {
                PopupPanelManager.Current.ShowAddStarBox();
                return false;
            }
        }
        return true;
    }

    private void TriggerEvent (object sender, CutsceneEventArgs e)
    {
    }

    /// <summary>
    /// Fills the static button labels from the language config. It then caches the first child as
    /// the animated content, which must happen before the curves that target it are built.
    /// </summary>
    private void Awake()
    {
        activeFreeButton.GetComponentInChildren<Text>().text = LangConfig.Current.GetLangByKey("task.active.free");
        buildfinishButton.GetComponentInChildren<Text>().text = LangConfig.Current.GetLangByKey("task.build.finish");
        _content = transform.GetChild(0) as RectTransform;
			InitAnimInOut ();
    }

		/// <summary>
		/// Both curves keep autoDestroy off, so every slide reuses the same instances; the in curve
		/// has a duration of 1 and the out curve 0.3.
		/// </summary>
		private void InitAnimInOut(){
			_curveIn = AssetUtility.CreateCurveTemplate ("window2_in");
			_curveIn.target = _content;
			_curveIn.info.autoDestroy = false;
			_curveIn.info.duration = 1;

			_curveOut = AssetUtility.CreateCurveTemplate ("window2_out");
			_curveOut.target = _content;
			_curveOut.info.autoDestroy = false;
			_curveOut.info.duration = 0.3f;
		}

    /// <summary>
    /// Each frame, for a building task: remaining time = start stamp + build time - now, for
    /// example 1000 + 600 - 1400 = 200.
    /// </summary>
    private void Update()
    {
        // 建造中，显示倒计时和免费加速或金币加速花费
        if (!_starIsFlying)
        {
            if (_taskInfo != null && _taskInfo.Status == TaskStatus.Build)
            {
                _leftTime = _taskInfo.SBuildTime + _taskItem.buildTime - TimeUtil.GetUTCTimestamp();

                // A free build keeps the speed-up button, labelled free with cost 0, even after
                // time runs out. Otherwise the finish button replaces it once no time remains.
                buildingButton.SetActive(_leftTime > 0 || _taskItem.buildFree);
                buildfinishButton.SetActive(!buildingButton.activeSelf);
                if (buildingButton.activeSelf)
                {
                    var buildCostText = buildingButton.GetComponentInChildren<Text>();
                    if (_taskItem.buildFree)
                    {
                        _buildCost = 0;
                        buildCostText.text = LangConfig.Current.GetLangByKey("timeSpeedUp.FREE");
                    }
                    else
                    {
                        // The cost for the remaining time comes from CommonConfig, and this is the
                        // value a click charges.
                        _buildCost = CommonConfig.GetBuildTimeCost(_leftTime);
                        buildCostText.text = string.Format("{0}", _buildCost);
                    }
                }

                if (buildView.activeSelf)
                {
                    // A negative remaining time is shown as 0.
                    buildView.GetComponentInChildren<Text>().text = StringUtil.FormatTime(Math.Max(0, (int)_leftTime));
                }
            }
        }
    }
}
