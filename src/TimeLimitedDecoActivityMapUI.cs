/*
 * Drives the map HUD inside the activity house. A countdown and rule button appear only when the
 * current map is the activity's default house and the activity is not closed; there is also a play
 * or bonus-play button, a new-message indicator, and show/hide animations run across all child
 * UIElementEffect components. Awake binds the user level property plus the overlay and
 * activity-closed events, then runs Refresh; OnDestroy undoes these bindings. Update keeps the
 * countdown ticking and switches itself off once the countdown is no longer needed. The static
 * Instance points at the live map UI, and the static enterSource decides where the home button
 * returns to.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using Spine.Unity;

/// <summary>
/// 限时装饰活动大地图UI
/// </summary>
public class TimeLimitedDecoActivityMapUI : MapUIBase {

    [SerializeField]
    private GameObject _objRuleButton;              // 活动规则按钮
    [SerializeField]
    private GameObject _objActivityCountdownRoot;   // 活动倒计时根节点
    [SerializeField]
    private TimeText _textActivityCountdown;        // 活动倒计时
    [SerializeField]
    private GameObject _buttonPlay;                 // 关卡按键
    [SerializeField]
    private GameObject _buttonPlayBonus;            //关卡Bonus按键
    [SerializeField]
    private SkeletonGraphic _newMessageAnim; 	// 新消息
    private static TimeLimitedDecoActivityMapUI _instance = null;

    #region MODEL
    private TimeLimitedDecorHouseUserDataModel _houseDataModel;
    private TimeLimitedDecorHouseUserDataModel houseDataModel
    {
        get
        {
            if (_houseDataModel == null)
            {
                _houseDataModel = Singleton<GameManager>.Instance.User.GetDataModel<TimeLimitedDecorHouseUserDataModel>();
            }
            return _houseDataModel;
        }
    }

    private TimeLimitedDecorActivityUserModel _userModel;
    private TimeLimitedDecorActivityUserModel userModel
    {
        get
        {
            if (_userModel == null)
            {
                _userModel = Singleton<ActivityManager>.Instance.GetUserModel<TimeLimitedDecorActivityUserModel>(ActivityType.TimeLimitedDecor);
            }
            return _userModel;
        }
    }
    #endregion

    #region Controller

    private TimeLimitedDecorActivityController _controller;
    private TimeLimitedDecorActivityController controller
    {
        get
        {
            if(_controller == null)
            {
                _controller = Singleton<ActivityManager>.Instance.GetController<TimeLimitedDecorActivityController>(ActivityType.TimeLimitedDecor, false);
            }
            return _controller;
        }
    }
    #endregion

    public static TimeLimitedDecoActivityMapUI Instance
    {
        get
        {
            return _instance;
        }
    }


    /// <summary>
    /// Read by the home button: when it equals MultiHouseUI, ExitHouseScene gets true. Being
    /// static, the value outlives any one map UI instance.
    /// </summary>
    public static EnterTLDActivityHouseSource enterSource;


    #region Lifecycle
    private bool _hasBox;
    protected override void Awake()
    {
        base.Awake();
        // Remembers whether an overlay box is open so OnUIBoxOverlayInfoChangedEvent reacts only
        // when that state flips.
        _hasBox = UIBoxOverlay.HasBox();

        ModelBinder.BindProp(ModelPropKey.UserLevel.ToString(), OnLevelChanged);
        EventManager.RegisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, OnUIBoxOverlayInfoChangedEvent);
        EventManager.RegisterEvent("TLDActivity.Closed", OnActivityClosed);

        _instance = this;
        // Makes sure Update runs; Update turns the component off again when there is no countdown
        // to tick.
        enabled = true;
        Refresh();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        ModelBinder.UnbindProp(ModelPropKey.UserLevel.ToString(), OnLevelChanged);
        EventManager.UnregisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, OnUIBoxOverlayInfoChangedEvent);
        EventManager.UnregisterEvent("TLDActivity.Closed", OnActivityClosed);

        _instance = null;
    }

    /// <summary>
    /// 刷新全部UI元素
    /// </summary>
    private void Refresh()
    {
        RefreshCountdownAndRuleButton();
        RefreshPlayButton();
    }

    /// <summary>
    /// 刷新规则按钮和倒计时
    /// </summary>
    private void RefreshCountdownAndRuleButton()
    {
        _objActivityCountdownRoot.SetActive(false);

        string curMapId = Singleton<GameManager>.Instance.User.CurrentMap.ToString();  // 当前地图

        // 是否是限时装饰房间
        bool isTimeLimitedDecorRoom = false;
        
        // 活动是否未关闭
        bool notClosed = userModel != null && !userModel.isClosed;

        if (controller != null)
        {
            TimeLimitedDecorHouseInfo defaultHouseInfo = controller.GetDefaultHouseInfo();
            // Map ids are matched case-insensitively, so a current map "House01" matches a
            // configured "house01".
            if (defaultHouseInfo != null && curMapId.Equals(defaultHouseInfo.config.houseId, StringComparison.OrdinalIgnoreCase))
            {
                isTimeLimitedDecorRoom = true;
            }
        }

        _objActivityCountdownRoot.SetActive(isTimeLimitedDecorRoom && notClosed);
        _objRuleButton.SetActive(isTimeLimitedDecorRoom && notClosed);

        // activeSelf here equals isTimeLimitedDecorRoom && notClosed, so userModel is non-null
        // when it is read.
        if (_objActivityCountdownRoot.activeSelf)
        {
            _textActivityCountdown.SetTime(userModel.timeLeftForDisplay);
        }
    }

    private void RefreshPlayButton()
    {
        // Exactly one of the two play buttons is visible, chosen by the bonus flag.
        bool bonusStage = BonusDataManager.Instance.isBonus;
        _buttonPlayBonus.SetActive(bonusStage);
        _buttonPlay.SetActive(!bonusStage);
    }


    /// <summary>
    /// 活动结束
    /// </summary>
    private void OnActivityClosed()
    {
        // Only hides the countdown and rule button; Update sees the hidden countdown root on its
        // next frame and disables itself.
        _objRuleButton.SetActive(false);
        _objActivityCountdownRoot.SetActive(false);
    }

    /// <summary>
    /// （玩家等级）数据变化的回调
    /// </summary>
    /// <param name="changeValue"></param>
    private void OnLevelChanged(object changeValue)
    {
        // The level change is used only as a trigger to re-check the bonus flag; changeValue is
        // not read.
        RefreshPlayButton();
    }
    #endregion

    #region 显示隐藏
    public override void Show()
    {
        base.Show();
        PlayShowAnimation();
    }

    private void PlayShowAnimation()
    {
        UIElementEffect[] uIElementEffects = GetComponentsInChildren<UIElementEffect>();
        for (int i = 0; i < uIElementEffects.Length; i++)
        {
            uIElementEffects[i].ShowAnim();
        }
    }

    public override void Hide(HopEnvStatus status, string cutscene, CutsceneStartType type)
    {
        float delay = 0f;
        // PlayHideAnimation returns the longest hide time and never less than 0, so the base Hide
        // waits for the slowest effect; e.g. effects taking 0.3 and 0.5 seconds give a 0.5-second
        // delay.
        float t = PlayHideAnimation();
        delay = Mathf.Max(delay, t);
        Hide(delay, status, cutscene, type);
    }
    public float PlayHideAnimation()
    {
        float delay = 0f;
        UIElementEffect[] uIElementEffects = GetComponentsInChildren<UIElementEffect>();
        for (int i = 0; i < uIElementEffects.Length; i++)
        {
            delay = Mathf.Max(uIElementEffects[i].HideAnim(), delay);
        }
        return delay;
    }
    public bool IsHideAnimation()
    {
        UIElementEffect[] uIElementEffects = GetComponentsInChildren<UIElementEffect>();
        for (int i = 0; i < uIElementEffects.Length; i++)
        {
            if (uIElementEffects[i].IsHideAction)
            {
                return true;
            }
        }
        return false;
    }
    public bool IsShowAnimation()
    {
        UIElementEffect[] uIElementEffects = GetComponentsInChildren<UIElementEffect>();
        for (int i = 0; i < uIElementEffects.Length; i++)
        {
            if (uIElementEffects[i].IsShowAction)
            {
                return true;
            }
        }
        return false;
    }
    #endregion

    public override void OnHopEnvStatusChanged(HopEnvStatus status)
    {
        base.OnHopEnvStatusChanged(status);
    }

    #region EVENT
    public void OnUIBoxOverlayInfoChangedEvent()
    {
        // Ignored while the map UI is inactive or while the houses-list status is current.
        if (IsActive() && HopEnvController.Current.Status != HopEnvStatus.TimeLimitedDecorHousesList)
        {
            if (_hasBox != UIBoxOverlay.HasBox())
            {
                _hasBox = UIBoxOverlay.HasBox();
                // When a box opens, the hide animation plays without calling Hide, unless one is
                // already running; when the box closes, Show runs again unless a show animation is
                // already running.
                if (_hasBox)
                {
                    //Hide current mapUI
                    if (!IsHideAnimation())
                        PlayHideAnimation();
                }
                else
                {
                    //Show current mapUI
                    if (!IsShowAnimation())
                        Show();
                }
            }
        }
    }
    #endregion

    #region Update
    private void Update()
    {
        if (userModel != null && !userModel.isClosed && _objActivityCountdownRoot.activeSelf)
        {
            // Runs every frame while the activity is open and the countdown is visible.
            _textActivityCountdown.SetTime(userModel.timeLeftForDisplay);
        }
        else
        {
            // Once disabled, Update no longer runs, so the new-message check below also stops
            // until enabled is set again, as Awake does.
            enabled = false;
        }

        // Toggles the indicator only when its visibility differs from the message flag, so
        // SetActive is not called every frame.
        if ((HopHelpshift.Instance != null && HopHelpshift.Instance.hasNewMessage) != _newMessageAnim.gameObject.activeSelf) {
            _newMessageAnim.gameObject.SetActive(HopHelpshift.Instance != null && HopHelpshift.Instance.hasNewMessage);
        }
    }
    #endregion

    #region Click
    public void OnSettingBtnClicked()
    {
		SoundManager.Instance.MapLevelButtonOn();
        PopupPanelManager.Current.ShowSettingBox();
    }

    /// <summary>
    /// 返回按钮
    /// </summary>
    public void OnHomeBtnClocked()
    {
        // Passes true only when the house was entered from the multi-house UI.
        TimeLimitedDecorHouseUserDataModel.ExitHouseScene(enterSource == EnterTLDActivityHouseSource.MultiHouseUI);
    }

    /// <summary>
    /// 点击玩
    /// </summary>
    public void OnPlayBtnClicked()
    {
        Singleton<TutorManager>.Instance.TutoDone();
        SoundManager.Instance.MapLevelButtonOn();
		
        PopupPanelManager.Current.ShowStartBox(MapUINormal.GetPlayLevelID(), PopupPanelWayType.Normal, ShowStartBoxReason.fromTimeLimitedDecorActivity);

        // Only the hide animation plays; Hide is not called, so the map UI stays active behind the
        // start box.
        PlayHideAnimation();
    }

    /// <summary>
    /// 点击编辑路线
    /// </summary>
    public void OnEditorClick()
    {
        SoundManager.Instance.MapLevelButtonOn();
        // Switches the environment status to Editer; the inspiration property view ignores clicks
        // while this status is set.
        HopEnvController.Current.Status = HopEnvStatus.Editer;
    }


    public void OnButtonRuleClick()
    {
        SoundManager.Instance.MapLevelButtonOn();

        TimeLimitedDecorActivityRuleUI.OpenView();
    }
    #endregion
}
