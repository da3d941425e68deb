/*
 * Confirmation popup shown when a decor activity task finishes. Its callbacks and cancel-button
 * visibility come from a BoxParamInfo passed as the panel's data and read when the show effect
 * starts. Showing broadcasts a visibility event with true. Whichever button is pressed first runs
 * its callback, broadcasts false, and asks the popup manager to hide this box.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 装饰活动完成任务提示框
/// </summary>
public class TimeLimitedDecorActivityTaskFinishView : PopupPanel
{
    public const string TIMELIMTEDDECOR_ACTIVITY_TASKFINISHBOX_VISIABLE_CHANGE = "TimeLimitedDecor_Activity_TaskFinishBox_Visiable_Change";

    [SerializeField]
    private Button _cancleBtn;
    [SerializeField]
    private Button _confirmBtn;

    private System.Action<bool> _onConfirmCallback;
    private System.Action _onCancleCallback;
    private bool _hideCancel;
    private bool _isClosing;

    protected override void Awake()
    {
        base.Awake();
        _cancleBtn.onClick.AddListener(OnCancle);
        _confirmBtn.onClick.AddListener(OnConfirm); 
    }
    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // info is dereferenced without a check, so the panel must be opened with a BoxParamInfo as
        // its data.
        BoxParamInfo info = _popupPanelAnimInfo.data as BoxParamInfo;
        _onCancleCallback = info.cancleAction;
        _onConfirmCallback = info.confirmAction;
        _hideCancel = info.hideCancel;
        _cancleBtn.gameObject.SetActive(!_hideCancel);
        QuabeRex.EventManager.ExecuteEvent<bool>(TIMELIMTEDDECOR_ACTIVITY_TASKFINISHBOX_VISIABLE_CHANGE, true);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        // Back or escape behaves exactly like pressing cancel.
        OnCancle();
        return true;
    }
    private void OnCancle()
    {
        // Set on the first press and never cleared, so later clicks or escapes while hiding do
        // nothing.
        if (_isClosing)
        {
            return;
        }
        _isClosing = true;
        if (_onCancleCallback != null)
        {
            _onCancleCallback();
        }
        QuabeRex.EventManager.ExecuteEvent<bool>(TIMELIMTEDDECOR_ACTIVITY_TASKFINISHBOX_VISIABLE_CHANGE, false);
        PopupPanelManager.Current.HideTimeLimitedDecorFinishTaskBox(this);
    }
    private void OnConfirm()
    {
        if (_isClosing)
        {
            return;
        }
        _isClosing = true;
        if (_onConfirmCallback != null)
        {
            // The callback receives true when the cancel button was visible and false when it was
            // hidden.
            _onConfirmCallback(!_hideCancel);
        }
        QuabeRex.EventManager.ExecuteEvent<bool>(TIMELIMTEDDECOR_ACTIVITY_TASKFINISHBOX_VISIABLE_CHANGE, false);
        PopupPanelManager.Current.HideTimeLimitedDecorFinishTaskBox(this);
    }

    /// <summary>
    /// Filled by whoever opens the box. Either callback may be null and is then skipped.
    /// </summary>
    public class BoxParamInfo
    {
        public System.Action cancleAction;
        public System.Action<bool> confirmAction;
        public bool hideCancel;
    }
}
