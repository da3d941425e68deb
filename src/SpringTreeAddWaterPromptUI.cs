/*
 * Shows a prompt that sends the player to play a level, with a button that closes the prompt and
 * opens the start box for the level chosen by MapUINormal.GetPlayLevelID. When the spring tree
 * controller is open at show time, the prompt subscribes to its close event. When the show effect
 * finishes, the prompt closes itself if there is no controller or if passing a level would not
 * earn a tree reward. The subscription is removed when the hide effect is done.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 发现可领取的树时.弹出该提示框,点击去闯关会关闭该提示框并打开开始界面.
/// </summary>
public class SpringTreeAddWaterPromptUI : PopupPanel
{
    public static void OpenView()
    {
        // Nothing is shown when the manager gives back no anim info for this panel type.
        var popupPanelAnimInfo = PopupPanelManager.Current.CreateDefaultPopupPanelAnimInfo(typeof(SpringTreeAddWaterPromptUI));
        if (popupPanelAnimInfo != null)
        {
            PopupPanelManager.Current.ShowBox(popupPanelAnimInfo);
        }
    }
    
    public void CloseView()
    {
        // IsHiding guards against a second hide, for example when the close event and a button
        // press both reach CloseView.
        if (!IsHiding())
        {
            var popupPanelAnimInfo = PopupPanelManager.Current.CreateDefaultPopupPanelAnimInfo(typeof(SpringTreeAddWaterPromptUI));
            if (popupPanelAnimInfo != null)
            {
                HidePopupPanel(popupPanelAnimInfo);
            }
        }
    }

    public void OnButtonPlayClick()
    {
        CloseView();
        PopupPanelManager.Current.ShowStartBox(
            MapUINormal.GetPlayLevelID(),
            PopupPanelWayType.Normal,ShowStartBoxReason.fromSpringTreeAddWaterPromptUI, null
        );
    }
    
    void RegisterEvents()
    {
        // Unregistering first keeps the handler from being added twice if this runs again.
        UnregisterEvents();
        QuabeRex.EventManager.RegisterEvent(SpringTreeController.EventID_Close, OnSpringTreeClosed);
    }
    void UnregisterEvents()
    {
        QuabeRex.EventManager.UnregisterEvent(SpringTreeController.EventID_Close, OnSpringTreeClosed);
    }
    void OnSpringTreeClosed()
    {
        CloseView();
    }
    void ClearView()
    {
        UnregisterEvents();
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        if (SpringTreeController.instance != null && SpringTreeController.instance.isOpen)
        {
            RegisterEvents();
        }
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
        // The check runs after the show effect is done, so a prompt with nothing to earn appears
        // briefly and then closes.
        if (SpringTreeController.instance == null || !SpringTreeController.instance.CanGetRewardWhenPassLevel())
        {            
            CloseView();
        }
    }

    protected override void OnHideEffectDone()
    {
        // The subscription is removed before the base hide completes.
        ClearView();
        base.OnHideEffectDone();
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        CloseView();
        return true;
    }
}
