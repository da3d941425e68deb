/// <summary>
/// Order action that shows one queued auto-show popup and reports whether one was dequeued.
/// </summary>
public class OrderActionAutoShowPopupPanel : IOrderAction
{
    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.AutoShowPopupPanel;
    }
    public bool Execute()
    {
        return PopupPanelManager.Current.AutoShowHelper.UpdateAutoShowPanel();
    }
}
