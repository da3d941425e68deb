/// <summary>
/// One queued popup: the panel type, a way type defaulting to Normal, and two untyped arguments
/// whose meaning depends on the panel type.
/// </summary>
public class AutoShowRequest
{
    public PopupPanelType panelType;
    public PopupPanelWayType wayType;

    public object data1;
    public object data2;

    public AutoShowRequest(PopupPanelType pType, object d1 = null, object d2 = null, PopupPanelWayType wType = PopupPanelWayType.Normal)
    {
        this.panelType = pType;
        this.wayType = wType;
        this.data1 = d1;
        this.data2 = d2;
    }
}
