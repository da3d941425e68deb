/// <summary>
/// Popup in which escape or close hides the box through the panel manager, while OK first hides it
/// and then sends the game to the map scene with a fresh-scene action.
/// </summary>
public class AreaResourcesReadyBox : PopupPanel
{
    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        this.OnClose();
        return true;
    }

    public void OnClose()
    {
        PopupPanelManager.Current.HideAreaResourcesReadyBox(this);
    }

    public void OnOk()
    {
        this.OnClose();
        QuabeRex.Singleton<GameManager>.Instance.GotoMapScene(TrackChangeMapActionType.FreshScene);
    }
}
