/// <summary>
/// Intro box shown when the baking event opens.
/// </summary>
public class BakeActivityIntroUI : PopupPanel
{
    /// <summary>What PopupPanelManager.ShowBakeActivityIntroUI passes in the box's data.</summary>
    public class BakeActivityIntroUIParams
    {
        public bool isAutoShow;
        public bool isAutoOpenMainPanel;
    }
}
