/*
 * A popup that only closes: escape hides it when the base panel allows it, and OnClose asks the
 * panel manager to hide it.
 */
using UnityEngine;

public class CommingSoon : PopupPanel
{

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
    }

    public override bool CanEscape()
    {
        if (base.CanEscape())
        {
            OnClose();
            return true;
        }
        else
        {
            return false;
        }
    }

    
    public void OnClose()
    {
        PopupPanelManager.Current.HideCommingSoonPanel(this);
    }
}
