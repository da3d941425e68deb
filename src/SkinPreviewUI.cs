/*
 * Drives a skin preview popup. The back button and tips stay hidden while the show effect plays.
 * When the effect finishes, the button animates in, true is broadcast on ActiveUpdateEvent, and
 * the string passed as the popup's anim data fills the tips box. Back click or escape broadcasts
 * false and asks the panel manager to hide the box.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinPreviewUI : PopupPanel
{
    public UIElementEffect backButton;
    public GameObject tipsContent;
    public Text tipsText;
    public static string ActiveUpdateEvent = "MapUIPreviewActiveUpdate";

    public override bool CanEscape()
    {
        // Escape closes the preview through the back-click path, so listeners also receive false.
        if (!base.CanEscape()) return false;

        OnBackClick();
        return true;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        backButton.gameObject.SetActive(false);
        tipsContent.SetActive(false);
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
        backButton.gameObject.SetActive(true);
        backButton.ShowAnim();

        QuabeRex.EventManager.ExecuteEvent<bool>(ActiveUpdateEvent, true);

        // The popup data is cast to string; a null or empty value keeps the tips box hidden.
        string tips = (string)_popupPanelAnimInfo.data;
        if(string.IsNullOrEmpty(tips))
        {
            tipsContent.SetActive(false);
        }
        else
        {
            tipsContent.SetActive(true);
            tipsText.text = tips;
        }

    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        backButton.HideAnim();
        tipsContent.SetActive(false);
    }

    public void OnBackClick()
    {
        QuabeRex.EventManager.ExecuteEvent<bool>(ActiveUpdateEvent, false);

        SoundManager.Instance.ButtonOff();
        PopupPanelManager.Current.HideSkinPreviewBox(this);
    }
}
