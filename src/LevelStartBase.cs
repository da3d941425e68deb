/*
 * Drives the pre-level popup. When it starts showing, it reads the LevelConfig passed as the
 * panel's animation data, records the level id, resets the per-slot selection flags, registers the
 * start tutorial and fills the target previews. Start-prop slots are rebuilt by SetProps on the
 * next Update after a show or after a change to the user's start props, so several changes in one
 * frame cause one rebuild. Touching a slot toggles its selection, shows its description, or hands
 * over to the prop-buy popup. OnPlay then spends energy, moves props into the user's active lists
 * and loads the level scene.
 */
using System;
using System.Collections.Generic;
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reason passed as text when this box hides to open another popup; this class passes PropBuy when
/// the player has none of a prop and Energy when there is no energy left.
/// </summary>
public enum LevelStartGotoType
{
    Null,
    PropBuy,
    Energy,
    Diamond,
    Pass,
}

public abstract class LevelStartBase : PopupPanel
{
    /// <summary>
    /// Static, so it is shared by every start box and keeps the last shown level after the box
    /// hides; it is set in OnShowEffectStart.
    /// </summary>
    public static int LevelId { get { return _levelid; } }
	/// <summary>
	/// Added to the play button's click listener on each show, so a click on play also tells the
	/// tutorial manager that the step is done.
	/// </summary>
	private void OnTutorDone(GameObject obj)
	{
		Singleton<TutorManager>.Instance.TutoDone();
	}
    // 1. Private Fields
    #region Private Fields

    protected static int _levelid = 0;

    #endregion

    // 2. Public Fields

    #region Public Fields

    public UITextLanguage levelTitle;
    public Button buttonPlay;
    public Button buttonRetry;

    /// <summary>
    /// Slot views matched by index to StartPropTypeList; entries 0 to 2 are also the tutorial
    /// anchors, so the array needs at least three entries.
    /// </summary>
    public Prop[] props;
    /// <summary>
    /// Target preview widgets; any entries beyond the level's target count are hidden on show.
    /// </summary>
    public Require[] ItemCollections;
    private List<StartPropType> _startPropList;
    /// <summary>
    /// Selection flag per slot index, all reset to false on each show; SetProps copies it into the
    /// new models so a rebuild keeps the player's choices.
    /// </summary>
    private List<bool> _itemsSelected;
    private Prop _lastShowDesProp;
    /// <summary>
    /// Dirty flag consumed by Update, so rebuilds happen in the main loop at most once per frame.
    /// </summary>
    private bool _updateProps;
    private const string TUTOR_START_NAME = "start";
    /// <summary>
    /// Static switch read on show and close: it picks the play or retry button and makes OnClose
    /// always return to the map.
    /// </summary>
    public static bool IsRetry;
	/// <summary>
	/// Slot order, filled with three types in Awake.
	/// </summary>
	public List<StartPropType> StartPropTypeList;
    /// <summary>
    /// Implemented by each subclass to report its concrete start-box type.
    /// </summary>
    public abstract Type GetStartBoxType();

    #endregion

    // 3. Constructor

    #region Constructor

    protected LevelStartBase() { }

    #endregion

    // 4. Unity Methods

    #region Unity Methods

    protected override void Awake()
    {
        base.Awake();
        // The panel stays inactive until the popup system shows it.
        gameObject.SetActive(false);
        // Both bindings are removed in OnDestroy with the same keys and handlers.
        ModelBinder.BindProp(ModelPropKey.UserStartProps.ToString(), OnStartPropsChanged);
		ModelBinder.BindProp(ModelPropKey.UserLevel.ToString(),OnLevelInfoChanged);
        // Index 0 is stripe, 1 is square and 2 is colour bomb, matching the tutorial anchor names
        // registered on show.
        StartPropTypeList = new List<StartPropType>() { StartPropType.Stripe, StartPropType.Square, StartPropType.ColorBomb };
    }

    protected override void OnDestroy()
    {
        ModelBinder.UnbindProp(ModelPropKey.UserStartProps.ToString(), OnStartPropsChanged);
		ModelBinder.UnbindProp(ModelPropKey.UserLevel.ToString(),OnLevelInfoChanged);
        base.OnDestroy();
    }

	private void OnLevelInfoChanged(object changeValue)
	{
		// The title shows CurrMaxLevel + 1 (40 gives 41), not the id of the level being opened.
		levelTitle._arg = (Singleton<GameManager>.Instance.User.CurrMaxLevel+1).ToString();
		levelTitle.Refresh();
	}
    private void OnStartPropsChanged(object changeValue)
    {
        // Only marks the slots dirty; Update does the rebuild.
        _updateProps = true;
    }

    private void Update()
    {
        if (_updateProps)
        {
            _updateProps = false;
            SetProps();
        }
    }
    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // The popup manager supplies the level config as the animation data; any other type here
        // throws InvalidCastException.
        LevelConfig data = (LevelConfig)_popupPanelAnimInfo.data;
        _levelid = data.id;
        // Requests a rebuild on the next Update, by which time _itemsSelected below exists for
        // SetProps to index.
        _updateProps = true;

        _startPropList = data.startPropList;
        // Clears the user's selected start props so each show starts with nothing chosen, matching
        // the all-false flags below.
        Singleton<GameManager>.Instance.User.ClearSelectedStartProp();
        _itemsSelected = new List<bool>();
		for (int i = 0; i < StartPropTypeList.Count; i++)
        {
            _itemsSelected.Add(false);
        }

        // Registers the start tutorial with the play button and the first three slots as named
        // anchors; it is unregistered in OnHideEffectStart.
        TutorObj tutorObj = new TutorObj(TUTOR_START_NAME);
        tutorObj.AddObject(TUTOR_START_NAME, buttonPlay.gameObject);
        tutorObj.AddObject("startStrip", props[0].gameObject);
        tutorObj.AddObject("startSquare", props[1].gameObject);
        tutorObj.AddObject("startColor", props[2].gameObject);
        Singleton<TutorManager>.Instance.Register(TUTOR_START_NAME, tutorObj);
        EventTriggerListener.Get(buttonPlay.gameObject).onClick += OnTutorDone;
        Singleton<TutorManager>.Instance.CheckActive(1, 0.5f, _levelid, -1, false);
        mainContent.localScale = new Vector3(1, 1, 1);

        // Exactly one of play and retry is visible.
        buttonPlay.gameObject.SetActive(!IsRetry);
        buttonRetry.gameObject.SetActive(IsRetry);

        // Targets fill widgets in order; targets beyond the widget count are not shown, and when
        // there are more targets than widgets the hiding loop below does nothing.
        for (int i = 0; i < data.targets.Count && i < ItemCollections.Length; i++)
        {
            TargetConfig conf = data.targets[i];
            TargetModel require = new TargetModel(conf);
            ItemCollections[i].gameObject.SetActive(true);
            ItemCollections[i].InitView(RequireType.LevelStartPreview, require, GetLevelSkinType());
        }
        for (int i = data.targets.Count; i < ItemCollections.Length; i++)
        {
            ItemCollections[i].gameObject.SetActive(false);
        }
        Singleton<GameManager>.Instance.User.videoAdsModel.config.enterLevelAfterWatchAds = false;
    }

    protected virtual LevelSkinType GetLevelSkinType()
    {
        return LevelSkinType.Normal;
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        // Closes any open prop description before the box goes away.
        ShowDes(null);
        TutorManager.UnRegist(TUTOR_START_NAME);
    }

    // 旧道具系统开始游戏按钮事件响应
    public void OnPlay()
    {
		var userModel = Singleton<GameManager>.Instance.User;

	    // 小关卡大关卡的体力处理
	    if (!BonusDataManager.Instance.isBonus && _levelid > userModel.CurrMaxLevel + 1
	                                           && Singleton<ActivityManager>.Instance.GetLevelStatus(_levelid) == null
	                                           && LevelEditor.LevelEditorController.testLevelConf == null)
	    {
		    // A level beyond the next unlocked one is not started when not in bonus mode and when
		    // it has no activity status and no editor test config; the box just closes.
		    OnClose();
			return;
		}

	    var levelStatus = Singleton<GameManager>.Instance.GetLevelStatus(_levelid);
	    // Only main or bonus levels cost energy. One point is taken before any props are consumed.
	    if (levelStatus.IsMainOrBonusLevel())
	    {
		    if (userModel.EnergyStatus.Energy > 0)
		    {
			    userModel.EnergyStatus.ReduceEnergy(1);
		    }
		    else
		    {
			    // With no energy, the energy popup opens and this box hides with the Energy
			    // reason. In that case no props are moved and the scene is not loaded.
			    PopupPanelManager.Current.ShowEnergyBox(new EnergyBoxInfo(typeof(LevelStartBase)), PopupPanelWayType.Normal);
			    PopupPanelManager.Current.HideStartBox(this, PopupPanelWayType.Recover, PopupPanelCloseType.Goto, LevelStartGotoType.Energy.ToString());
			    return;
		    }
	    }

	    // Locked slots are skipped. A slot with unlimited time left goes into both active lists
	    // whether or not it was selected. Otherwise only selected slots are added, and their
	    // start-prop tutorial id is marked completed unless it is -1.
	    foreach (var prop in props)
        {
		    if (prop.model.locked)
		    {
			    continue;
		    }
			
             // 消耗玩家道具，添加该关卡道具：有限时的同时添加到限时道具队列中
            if (prop.model.unlimitedRemainTime > 0)
            {
                Singleton<GameManager>.Instance.User.activeStartProps.Add(prop.model.type);
                Singleton<GameManager>.Instance.User.activeUnlimitedStartProps.Add(prop.model.type);
            }
			else if (prop.model.isUsed)
            {
                Singleton<GameManager>.Instance.User.activeStartProps.Add(prop.model.type);
				int tutorId = GameConfig.GetTutorIdStartProp(prop.model.type);
				if (tutorId != -1)
				{
					Singleton<GameManager>.Instance.User.AddCompletedTutorialId(tutorId);
				}
            }
        }
        // Order: load the level, hide this box, then notify activities with GameManager's current
        // level status.
        Singleton<GameManager>.Instance.GotoLevelScene(_levelid);
        PopupPanelManager.Current.HideStartBox(this, PopupPanelWayType.Recover, PopupPanelCloseType.OK, string.Empty);
        Singleton<ActivityManager>.Instance.OnLevelStart(Singleton<GameManager>.Instance.CurrLevelStatus);
    }

    /// <summary>
    /// An escape request is accepted only if the base allows it, and it then goes through OnClose.
    /// </summary>
    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        OnClose();
        return true;
    }

    // 关闭界面
    public void OnClose()
    {
        // In retry mode, closing always leaves the level for the map.
        if (IsRetry)
        {
            Singleton<GameManager>.Instance.GotoMapScene(TrackChangeMapActionType.Invalid);
            PopupPanelManager.Current.HideStartBox(this, PopupPanelWayType.Normal, PopupPanelCloseType.Close, string.Empty);
            return;
        }

		// Outside retry mode, closing is ignored while a tutorial is active. Otherwise it returns
		// to the map only if a level scene is loaded, and then hides.
		if (!TutorManager.isTutorAct())
	    {
			if (Singleton<GameManager>.Instance.isLevelScene())
			{
				Singleton<GameManager>.Instance.GotoMapScene(TrackChangeMapActionType.Invalid);
			}
			PopupPanelManager.Current.HideStartBox(this, PopupPanelWayType.Normal, PopupPanelCloseType.Close, string.Empty);
		}
    }

    #endregion

    // 5. Public Methods

    #region Public Methods

    public void SetProps()
    {
		// Builds a new StartPropModel per slot from the unlock check for _levelid, the user's
		// remaining time for that type and the saved selection flag, then hands it to the matching
		// Prop. It needs _itemsSelected from OnShowEffectStart.
		for (int i = 0; i < StartPropTypeList.Count; i++)
        {
            StartPropType type = StartPropTypeList[i];
			bool isUnlock = Singleton<GameConfig>.Instance.IsStartPropUnlock(type, _levelid);
			int remainTime = Singleton<GameManager>.Instance.User.GetStartProp(type, true);
            StartPropModel model = new StartPropModel(type, remainTime);
            model.locked = !isUnlock;
            model.isUsed = _itemsSelected[i];

            Prop prop = props[i];
            prop.uiIndex = i;
            prop.RegistTouchHander(onPropTouch);
            prop.SetModel(model);
        }
    }

    #endregion

    // 6. Private Methods

    #region Private Methods

    private void ShowDes(Prop prop)
    {
        // Keeps at most one description open by hiding the previous one before showing the new
        // one; passing null only hides.
        if (_lastShowDesProp != null)
        {
            _lastShowDesProp.description.Hide();
        }

        _lastShowDesProp = prop;
        if (prop != null)
        {
            prop.description.Show(prop.model);
        }
    }

    private void onPropTouch(Prop prop)
    {
        // Locked slots and slots with unlimited time left only show their description and cannot
        // be toggled.
        if (prop.model.locked)
        {
            ShowDes(prop);
            return;
        }
		
        if (prop.model.unlimitedRemainTime > 0)
		{
            ShowDes(prop);
			return;
		}
		
        // A selected slot is deselected in both the model and the flag list, so the next SetProps
        // keeps it off.
        if(_itemsSelected[prop.uiIndex])
        {
            prop.model.isUsed = false;
            _itemsSelected[prop.uiIndex] = false;
            prop.UpdateView();
            SoundManager.Instance.PropButtonSelect();
        }
        else if(prop.model.num <= 0)
        {
            //弹出购买道具界面
            PopupPanelManager.Current.ShowPropBuyBox(new PropBuyInfo((int)prop.model.type, 1, typeof(LevelStartBase)), PopupPanelWayType.Normal);
            // An unselected slot with no stock hands over to the prop-buy popup, and this box
            // hides with the PropBuy reason.
            PopupPanelManager.Current.HideStartBox(this, PopupPanelWayType.Recover, PopupPanelCloseType.Goto, LevelStartGotoType.PropBuy.ToString());
		}
		else
        {
            // With stock, the slot is selected and the tutorial step is marked done.
            prop.model.isUsed = true;
            _itemsSelected[prop.uiIndex] = true;
            prop.UpdateView();
			Singleton<TutorManager>.Instance.TutoDone();
            SoundManager.Instance.PropButtonSelect();
		}
    }

    /// <summary>
    /// Returns the models last set by SetProps, in props order, including any selection changes
    /// made by touches.
    /// </summary>
    public List<StartPropModel> GetPropData()
    {
        List<StartPropModel> list = new List<StartPropModel>();
        foreach (Prop prop in props)
        {
            list.Add(prop.model);
        }
        return list;
    }

    #endregion
}
