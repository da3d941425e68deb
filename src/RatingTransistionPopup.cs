/*
 * Popup whose OK hides it and then opens a support conversation when contact is possible, or shows
 * a feedback box otherwise. A flag set in OnOK carries that choice to the hide-effect callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class RatingTransistionPopup : PopupPanel
{
    bool _showHelpShiftAfterClose;

    public RatingTransistionPopup() { }

    public override bool CanEscape()
    {
        // Escape closes the popup only when no tutorial is active; otherwise it reports false.
        if (!TutorManager.isTutorAct())
        {
            OnClose();
            return true;
        }
        else return false;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _showHelpShiftAfterClose = false;
    }
    protected override void OnHideEffectDone()
    {
        base.OnHideEffectDone();
        if (_showHelpShiftAfterClose)
        {
            HopHelpshift.Instance.ShowConversation();
        }
        // Cleared after use so a later hide does not reopen the conversation.
        _showHelpShiftAfterClose = false;
    }

    public void OnOK()
    {
        PopupPanelManager.Current.HideRatingTransistionPopup(this);
        if (HopHelpshift.Instance.IsCanContactUs())
        {
            _showHelpShiftAfterClose = true;
        }
        else
        {
            _showHelpShiftAfterClose = false;
            PopupPanelManager.Current.ShowRatingGameFeedbackBox();
        }
    }
    public void OnClose()
    {
        PopupPanelManager.Current.HideRatingTransistionPopup(this);
        _showHelpShiftAfterClose = false;
    }
}
