/*
 * Error popup for deep link awards. The popup data string becomes the message's language key tail,
 * and escape or OnClose hides the popup through the popup manager.
 */
using System.Timers;
using UnityEngine;
using UnityEngine.UI;

public class DeepLinkAwardErrorBox : PopupPanel
{
    public UITextLanguage textLangMsg;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        textLangMsg.langKeyTail = _popupPanelAnimInfo.data as string;
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape()) return false;

        OnClose();

        return true;
    }

    public void OnClose()
    {
        PopupPanelManager.Current.HideDeepLinkAwardErrorBox(this);
    }
}
