/// <summary>
/// Intro box shown when the baking event opens (BakingEventStart): how to play; closed, it opens the
/// event's main box when it was asked to.
/// </summary>
public class BakeActivityIntroUI : PopupPanel
{
    /// <summary>What PopupPanelManager.ShowBakeActivityIntroUI passes in the box's data.</summary>
    public class BakeActivityIntroUIParams
    {
        public bool isAutoShow;
        public bool isAutoOpenMainPanel;
    }

    public void OnClose()
    {
        if (IsShowingOrHiding())
        {
            return;
        }
        BakeActivityIntroUIParams data = _popupPanelAnimInfo.data as BakeActivityIntroUIParams;
        PopupPanelManager.Current.HideBakeActivityIntroUI(this);
        if (data != null && data.isAutoOpenMainPanel)
        {
            PopupPanelManager.Current.ShowBakeActivityMainUI(false);
        }
    }
}
