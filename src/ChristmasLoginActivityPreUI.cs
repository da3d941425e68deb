/*
 * Runs a popup with two views, chosen by a bool passed in when the panel opens: a pre-opening view
 * with level and task check marks, or a start view. Awake resolves the activity controller and its
 * user model. OnShowEffectStart picks the view and computes `_status`. Update closes the panel
 * once the matching countdown runs out. Every close path goes through ClosePanel, which hides the
 * panel through `PopupPanelManager.Current`. The "let's go" button first opens the start box for
 * the current play level.
 */
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


public class ChristmasLoginActivityPreUI : PopupPanel
{
    public GameObject preOpenObj;
    public GameObject levelCheckMark;
    public GameObject taskCheckMark;
    public GameObject startTotuObj;
    public Button closeBtn;
    public Button letsGoBtn;

    // isPreopen为true请点关闭打点
    bool isPreopen;
    // 前置完成情况：0关卡未达成，1关卡达成
    string _status;

    private ChristmasLoginActivityController _controller;
    private ChristmasLoginActivityUserModel _userModel;

    /// <summary>
    /// Returns early while the panel is already hiding, so repeated calls from Update, the buttons
    /// or the escape key hide it and send the pre-open tracking event only once. It does nothing if
    /// there is no current panel manager.
    /// </summary>
    public void ClosePanel()
    {
        if(IsHiding())return;
        if(PopupPanelManager.Current != null)
        {
            if (isPreopen)
            {
                // 假漏斗战备（上）
                Tracker.Instance.TrackBeforeChristmas("2", _status);
            }
            PopupPanelManager.Current.HideChristmasLoginActivityPreUI(this);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // The lookup can return null, and then `_userModel` stays null, so the first Update closes
        // the panel.
        _controller = ActivityManager.Instance.GetController<ChristmasLoginActivityController>(ActivityType.ChristmasLogin, false);
        if(_controller != null)
            _userModel = _controller.GetUserModel<ChristmasLoginActivityUserModel>();
    }

    void Start()
    {
        // In the start view, the close button sends tracking event "1" before closing. In the
        // pre-open view, its tracking happens inside ClosePanel instead.
        closeBtn.onClick.AddListener(()=>{
            if(isPreopen)
            {
                ClosePanel();
            }
            else
            {
                Tracker.Instance.TrackChristmasTotuPanel("1");
                ClosePanel();
            }
        });
        // Both views open the same start box before closing. Only the start view sends event "2"
        // here; the pre-open view's event comes from ClosePanel.
        letsGoBtn.onClick.AddListener(()=>{
            if (isPreopen) {
                if(PopupPanelManager.Current != null)
                {
                    PopupPanelManager.Current.ShowStartBox(MapUINormal.GetPlayLevelID(), PopupPanelWayType.Normal, ShowStartBoxReason.fromChristmasLoginActivity);
                }
                ClosePanel();
            }
            else
            {
                if(PopupPanelManager.Current != null)
                {
                    PopupPanelManager.Current.ShowStartBox(MapUINormal.GetPlayLevelID(), PopupPanelWayType.Normal, ShowStartBoxReason.fromChristmasLoginActivity);
                }
                // 假漏斗战备（下）
                Tracker.Instance.TrackChristmasTotuPanel("2");
                ClosePanel();
            }
        });
    }

    /// <summary>
    /// Runs every frame and closes the panel when there is no model or when the countdown for the
    /// current view has reached zero or below. The pre-open view uses `preStartTimeLeft` and the
    /// start view uses `timeLeft`.
    /// </summary>
    void Update()
    {
        if (isPreopen)
        {
            if (_userModel == null || _userModel.preStartTimeLeft <= 0)
            {
                ClosePanel();
            }            
        }
        else 
        {
            if (_userModel == null || _userModel.timeLeft <= 0)
            {
                ClosePanel();
            }
        }
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // The panel's open data must be a boxed bool, or this cast throws.
        isPreopen = (bool)_popupPanelAnimInfo.data;
        if (isPreopen)
        {
            var config = _controller != null ? _controller.GetConfig() : null;
            bool isLevelPass = false;
            bool isTaskPass = false;
            if (_controller != null && config != null)
            {
                // 满足关卡: 1, 不满足关卡满足任务：2, 两个都不满足：0
                isLevelPass = _controller.GetIsLevelConditionPassed(config.Level);
                isTaskPass = _controller.GetIsTaskConditionPassed(config.Tasks);
                // Passing the level takes precedence over passing the task. Level and task both
                // passed gives "1", only the task gives "2", and neither gives "0". The check
                // marks are set from each flag separately, so both can show while the status is
                // "1".
                if (isLevelPass)
                {
                    _status = "1";
                }
                else if (isTaskPass)
                {
                    _status = "2";
                }
                else
                {
                    _status = "0";
                }            
            }
            else
            {
                // With no controller or config, both flags stay false, so both check marks are
                // hidden.
                _status = "0";
            }
            levelCheckMark.SetActive(isLevelPass);
            taskCheckMark.SetActive(isTaskPass);

            // 假漏斗战备（上）
            Tracker.Instance.TrackBeforeChristmas("1", _status);

            startTotuObj.SetActive(false);
            preOpenObj.SetActive(true);
        }
        else 
        {
            Tracker.Instance.TrackChristmasTotuPanel("0");
            startTotuObj.SetActive(true);
            preOpenObj.SetActive(false);
        }
    }

    /// <summary>
    /// When the base class allows escape, the panel closes itself and reports the escape as
    /// handled.
    /// </summary>
    public override bool CanEscape()
    {
        if (!base.CanEscape()) {
            return false;
        }
        ClosePanel();
        return true;
    }
}
