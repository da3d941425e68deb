/*
 * Shows a single-item gift box purchase popup for the Day of the Dead promotion and listens for
 * its purchase events. On show it takes the first IAP item from the popup data, fills the prices,
 * diamond amount and button text, and logs a show event. Purchase logs the tap and requests the
 * buy. The started callback swaps the button for a spinning loading image. The finished callback
 * restores the button, shows the result prompt and closes the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Purchase;

public class DayOfTheDeadGiftBox : PopupPanel, SolreTraManagerPurchaseListener
{
    [SerializeField]
    private Transform _awardsView;
    [SerializeField]
    private GameObject _purchaseButton;
    [SerializeField]
    private GameObject _loadingImage;
    [SerializeField]
    private float _loadingAngleSpeed;
    [SerializeField]
    private Text _textPrice;
    [SerializeField]
    private Text _textOriginalPrice;

    private IGameIapItem _iapItem;
    private string _source;
    /// <summary>
    /// True between the started and finished callbacks for this item. While set, Close and Purchase
    /// return at once.
    /// </summary>
    private bool _purchasing;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        IGameIapItem[] iapItems = _popupPanelAnimInfo.data as IGameIapItem[];

        _iapItem = iapItems[0];
        _source = _popupPanelAnimInfo.trackV4;
        _purchasing = false;

        UpdateView();

        Tracker.Instance.Track("giftBox", "BoxShow", _source, _iapItem.iapKey, _iapItem.iapId);
    }

    private void UpdateView()
    {
        // Price
        string priceString = _iapItem.priceString;
        _textPrice.text = priceString;
        string originPriceString = _iapItem.originPriceString;
        _textOriginalPrice.text = originPriceString;

        // Reward
        Text coinText = _awardsView.Find("CoinText").GetComponent<Text>();
        List<SystemAwardItem> rewards = _iapItem.awardItems;
        for (int i = 0; i < rewards.Count; i++)
        {
            SystemAwardItem award = rewards[i];
            // Only diamond rewards write the coin text. With several, the last one wins; with
            // none, the text keeps its previous value.
            if (award.type == SysteItemType.Diamond)
            {
                coinText.text = award.numToString();
            }
        }

        //Button
        _loadingImage.gameObject.SetActive(false);
        _purchaseButton.SetActive(true);
        Text textButton = _purchaseButton.transform.Find("Content/txt").GetComponent<Text>();
        textButton.text = priceString;
        //Time        
        transform.Find("Content/TimeInfo").gameObject.SetActive(false);
    }

    private void Update()
    {
        // Spins the loading image at _loadingAngleSpeed degrees per second while it is active.
        if (_loadingImage.activeSelf)
        {
            Vector3 euler = _loadingImage.transform.localEulerAngles;
            euler.z += Time.deltaTime * _loadingAngleSpeed;
            _loadingImage.transform.localEulerAngles = euler;
        }
    }

    public void Close()
    {
        if (_purchasing) return;

        PopupPanelManager.Current.HidePromotionUI(this, PopupPanelCloseType.Close, PromotionDayOfTheDead.Instance.MainUIType);
    }

    public void Purchase()
    {
        if (_purchasing) return;

        Tracker.Instance.Track("giftBox", "GiftBuy", _source, _iapItem.iapKey, _iapItem.iapId);
        SolreTraManager.Instance.PurchaseItem(_iapItem.iapId, PaySourceVia.GiftBox.ToString(), this);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape()) return false;

        // Escape goes through Close, so during a purchase it still returns true while the popup
        // stays open.
        Close();
        return true;
    }

    public void OnPurchaseStarted(string key)
    {
        // Callbacks for other product ids are ignored.
        if (key == _iapItem.iapId)
        {
            _purchasing = true;
            _loadingImage.gameObject.SetActive(true);
            _purchaseButton.gameObject.SetActive(false);
        }
    }

    public void OnPurchaseFinished(string key, SolreTraResult result)
    {
        if (key == _iapItem.iapId)
        {
            // Cleared before Close so the close request isn't blocked.
            _purchasing = false;
            _loadingImage.gameObject.SetActive(false);
            _purchaseButton.gameObject.SetActive(true);

            PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(result, _iapItem));

            Close();
        }
    }
}
