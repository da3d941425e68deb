/*
 * Popup that invites the player to play a level to earn inspiration, and closes itself when the
 * activity is not running. When the show effect starts, it subscribes to the activity-closed event
 * only if the controller reports the Started period. When the show effect finishes, it closes if
 * there is no controller or the period is not Started. The end of the hide effect unsubscribes and
 * drops the cached controller. Escape closes the popup whenever the base panel allows escaping.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

/// <summary>
/// 限时装饰活动添加灵感窗口
/// 1.显示活动倒计时
/// 2.引导进入关卡玩
/// 3.关闭按钮
/// </summary>
public class TimeLimitedDecorActivityAddInspirationPromptUI : PopupPanel
{
    #region Controller
    private TimeLimitedDecorActivityController _controller;
    private TimeLimitedDecorActivityController controller
    {
        get
        {
            if (_controller == null)
            {
                _controller = Singleton<ActivityManager>.Instance.GetController<TimeLimitedDecorActivityController>(ActivityType.TimeLimitedDecor, false);
            }
            return _controller;
        }
    }
    #endregion
    
    #region Click
    /// <summary>
    /// 打开窗口 注意不要存起来ui对象 可能会被Destory掉
    /// </summary>
    public static void OpenView()
    {
        PopupPanelAnimInfo animInfo = PopupPanelManager.Current.CreateDefaultPopupPanelAnimInfo(typeof(TimeLimitedDecorActivityAddInspirationPromptUI));
        if (animInfo == null)
        {
            return;
        }

        PopupPanelManager.Current.ShowBox(animInfo);
    }

    public void CloseView()
    {
        if (IsHiding())
        {
            return;
        }

        PopupPanelAnimInfo animInfo = PopupPanelManager.Current.CreateDefaultPopupPanelAnimInfo(typeof(TimeLimitedDecorActivityAddInspirationPromptUI));
        if (animInfo != null)
        {
            HidePopupPanel(animInfo);
        }
    }

    public void OnButtonPlayClick()
    {
        CloseView();
		// The popup starts hiding before the start box for the current play level is opened.
		PopupPanelManager.Current.ShowStartBox(MapUINormal.GetPlayLevelID(), PopupPanelWayType.Normal, ShowStartBoxReason.fromTimeLimitedDecorActivity);
    }
    #endregion

    #region SIGNAL
    private void RegisterEvents()
    {
        // Unregistering first keeps the handler registered at most once if the panel is shown
        // again.
        UnregisterEvents();
        EventManager.RegisterEvent("TLDActivity.Closed", OnActivityClosed);
    }

    private void UnregisterEvents()
    {
        EventManager.UnregisterEvent("TLDActivity.Closed", OnActivityClosed);
    }

    private void OnActivityClosed()
    {
        CloseView();
    }
    #endregion

    #region VIEW
    private void ClearView()
    {
        UnregisterEvents();
        // Dropped so the next opening fetches the controller again.
        _controller = null;
    }
    #endregion
    
    #region PopupPanel
    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        if(controller != null && controller.GetPeriod() == ActivityPeriod.Started)
        {
            RegisterEvents();
        }
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();

        if(controller == null || controller.GetPeriod() != ActivityPeriod.Started)
        {
            CloseView();
        }
    }

    protected override void OnHideEffectDone()
    {
        ClearView();
        base.OnHideEffectDone();
    }

    public override bool CanEscape()
    {
        // When the base refuses, escape is blocked and the popup stays; otherwise the popup starts
        // closing and escape counts as handled.
        if (!base.CanEscape())
        {
            return false;
        }

        CloseView();
        return true;
    }
    #endregion
}
