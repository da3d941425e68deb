/*
 * Description popup that closes through the popup manager on escape. It sends panel tracking
 * events, 1 on show and 2 on hide, tagged with the controller's unit id.
 */
using QuabeRex;
using UnityEngine;

public class BoardGameActivityIntroUI : PopupPanel
{
    private BoardGameActivityController _controller;

    public void ClosePanel()
    {
        PopupPanelManager.Current.HideBoardGameActivityIntroUI(this);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }

        ClosePanel();
        return true;
    }

    protected override void OnShowEffectStart()
    {
        _controller = ActivityManager.Instance.GetController(ActivityType.BoardGame, false) as BoardGameActivityController;
        Tracker.Instance.TrackBoardGameBoardPanel(1, _controller.UnitId());
        base.OnShowEffectStart();
    }

    protected override void OnHideEffectStart()
    {
        // Reuses the controller fetched on show, so hiding relies on show having run first.
        Tracker.Instance.TrackBoardGameBoardPanel(2, _controller.UnitId());
        base.OnHideEffectStart();
    }
}
