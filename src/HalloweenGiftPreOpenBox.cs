/// <summary>
/// Popup that, on show, takes the first IGameIapItem from its animation data and tracks a "0" event
/// with the item's key and id. On hide it tracks a "1" event, which relies on show having set the
/// item first. Close hides it with the Halloween pre-open UI type.
/// </summary>
public class HalloweenGiftPreOpenBox : PopupPanel
{
    private IGameIapItem _iapItem;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        IGameIapItem[] items = _popupPanelAnimInfo.data as IGameIapItem[];
        _iapItem = items[0];
        Tracker.Instance.Track("giftBoxPre", new string[] { "0", _iapItem.iapKey, _iapItem.iapId });
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        Tracker.Instance.Track("giftBoxPre", new string[] { "1", _iapItem.iapKey, _iapItem.iapId });
    }

    public void Close()
    {
        PopupPanelManager.Current.HidePromotionUI(this, PopupPanelCloseType.Close, PromotionBase<PromotionHalloween>.Instance.PreopenUIType);
    }
}
