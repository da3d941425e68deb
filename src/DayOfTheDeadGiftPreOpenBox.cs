/*
 * Pre-open popup for the Day of the Dead promotion. On show it keeps the first IAP item from the
 * popup data, hides the time info and logs a giftBoxPre "0" event. On hide it logs "1", and Close
 * hides it under the pre-open UI type.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;

public class DayOfTheDeadGiftPreOpenBox : PopupPanel
{
    private IGameIapItem _iapItem;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        IGameIapItem[] iapItems = _popupPanelAnimInfo.data as IGameIapItem[];
        // With missing or empty data the item stays unset, and the hide tracking is skipped.
        if (iapItems != null && iapItems.Length > 0)
        {
            _iapItem = iapItems[0];

            transform.Find("Content/TimeInfo").gameObject.SetActive(false);

            Tracker.Instance.Track("giftBoxPre", "0", _iapItem.iapKey, _iapItem.iapId);
        }
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();

        if (_iapItem != null)
            Tracker.Instance.Track("giftBoxPre", "1", _iapItem.iapKey, _iapItem.iapId);
    } 

    public void Close()
    {
        PopupPanelManager.Current.HidePromotionUI(this, PopupPanelCloseType.Close, PromotionDayOfTheDead.Instance.PreopenUIType);
    }
}
