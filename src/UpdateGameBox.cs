/*
 * Popup prompting a game update that reports each interaction to Tracker: action 0 when the show
 * effect starts, 1 on close, and 2 on confirm before opening the store and closing, so confirming
 * logs 2 then 1.
 */
using UnityEngine;
using QuabeRex;

public class UpdateGameBox : PopupPanel
{
    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        Track(0);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
            return false;
        OnClose();
        return true;
    }

    public void OnClose()
    {
        Track(1);
        PopupPanelManager.Current.HideUpdateGameBox(this);
    }

    public void OnConfirm()
    {
        Track(2);
        GameManager.Instance.GotoStore();
        OnClose();
    }

    private void Track(int action)
    {
        // An empty id is sent when no HopEnvController is current.
        string hightFriendFbid = string.Empty;
        if (HopEnvController.Current != null)
        {
            hightFriendFbid = HopEnvController.Current.hightFriendFbid;
        }
        Tracker.Instance.TrackVisitUpdatePanel(action, hightFriendFbid);
    }
}
