/*
 * Offers the current find-ducks gift pack and buys it through SolreTraManager. When shown, it
 * takes the gift from the promotion singleton, picks the mama or baby layout and fills in prices
 * and rewards. Purchase starts the buy with this box as listener. OnPurchaseStarted then sets
 * _purchasing and swaps the button for a spinning loader, which blocks Close and further
 * purchases. OnPurchaseFinished restores the button, shows the result and closes the box.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Purchase;

public class FindDucksGiftBox : PopupPanel, SolreTraManagerPurchaseListener
{
    [SerializeField] private GameObject _babyView = null;
    [SerializeField] private GameObject _mamaView = null;
    [SerializeField] private GameObject _purchaseButton = null;
    [SerializeField] private GameObject _loadingImage = null;
    /// <summary>
    /// Loader spin speed in degrees per second: at 300 and 60 frames per second it turns 5 degrees
    /// a frame.
    /// </summary>
    [SerializeField] private float _loadingAngleSpeed = 300f;
    private IGameIapItem _iapItem = null;
    private string _source = null;
    /// <summary>
    /// True between the start and finish callbacks for this gift; Close and Purchase do nothing
    /// while it is set.
    /// </summary>
    private bool _purchasing = false;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        _iapItem = PromotionBase<PromotionFindDucks>.Instance.currentGift;
        // The tracking source comes from the panel's show info and is reused for the buy event.
        _source = _popupPanelAnimInfo.trackV4;
        _purchasing = false;
        UpdateView();
        Tracker.Instance.Track("giftBox", "BoxShow", _source, _iapItem.iapKey, _iapItem.iapId);
    }

    private void UpdateView()
    {
        GameObject viewObj = null;
        // Only the icon "duck2" selects the mama layout; any other icon uses the baby layout.
        if (_iapItem.icon == "duck2") {
            _babyView.SetActive(false);
            _mamaView.SetActive(true);
            viewObj = _mamaView;
        } else {
            _babyView.SetActive(true);
            _mamaView.SetActive(false);
            viewObj = _babyView;
        }
        Text textCurrentPrice = viewObj.transform.Find("CurrentPrice").GetComponent<Text>();
        string priceString = _iapItem.priceString;
        textCurrentPrice.text = priceString;
        Text textOriginalPrice = viewObj.transform.Find("OriginalPrice").GetComponent<Text>();
        string originalPriceString = _iapItem.originPriceString;
        // With no original price, the current price is shown in its place.
        originalPriceString = string.IsNullOrEmpty(originalPriceString) ? priceString : originalPriceString;
        textOriginalPrice.text = originalPriceString;
        Text textGoldCount = viewObj.transform.Find("GoldInfo/Num").GetComponent<Text>();
        List<SystemAwardItem> awardItems = _iapItem.awardItems;
        int propCount = 0;
        // Diamonds go to GoldInfo/Num. Other rewards fill PropItem1, PropItem2 and so on in order,
        // counting only non-diamonds: with [Diamond, A, B], A lands in PropItem1 and B in
        // PropItem2. The layout must have a slot for each such reward.
        for (int i = 0; i < awardItems.Count; i++) {
            SystemAwardItem awardItem = awardItems[i];
            if (awardItem.type == SysteItemType.Diamond) {
                textGoldCount.text = awardItem.numToString();
            } else {
                propCount++;
                Image imageProp = viewObj.transform.Find("PropItem" + propCount + "/Icon").GetComponent<Image>();
                imageProp.sprite = AssetUtility.CreateSystemItem(awardItem.type, awardItem.subType);
                imageProp.SetNativeSize();
                Text textPropCount = viewObj.transform.Find("PropItem" + propCount + "/Num").GetComponent<Text>();
                textPropCount.text = awardItem.numToString();
            }
        }

        // Each show starts with the buy button visible and the loader hidden.
        _loadingImage.gameObject.SetActive(false);
        _purchaseButton.SetActive(true);
        Text textPurchasePrice = _purchaseButton.transform.Find("Content/Text").GetComponent<Text>();
        textPurchasePrice.text = priceString;
    }

    private void Update()
    {
        if (_loadingImage.activeSelf) {
            Vector3 eulerAngles = _loadingImage.transform.localEulerAngles;
            eulerAngles.z += Time.deltaTime * _loadingAngleSpeed;
            _loadingImage.transform.localEulerAngles = eulerAngles;
        }
    }

    public void Close()
    {
        if (_purchasing)
            return;

        PopupPanelManager.Current.HidePromotionUI(this, PopupPanelCloseType.Close, PromotionBase<PromotionFindDucks>.Instance.MainUIType);
    }

    public void Purchase()
    {
        if (_purchasing)
            return;

        Tracker.Instance.Track("giftBox", "GiftBuy", _source, _iapItem.iapKey, _iapItem.iapId);
        // _purchasing is set only when OnPurchaseStarted arrives, not here.
        SolreTraManager.Instance.PurchaseItem(_iapItem.iapId, PaySourceVia.GiftBox.ToString(), this);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
            return false;

        Close();

        return true;
    }

    public void OnPurchaseStarted(string key)
    {
        // Callbacks for other items are ignored.
        if (key == _iapItem.iapId) {
            _purchasing = true;
            _loadingImage.gameObject.SetActive(true);
            _purchaseButton.gameObject.SetActive(false);
        }
    }

    public void OnPurchaseFinished(string key, SolreTraResult result)
    {
        if (key == _iapItem.iapId) {
            // _purchasing must be cleared before Close, which returns early while it is set.
            _purchasing = false;
            _loadingImage.gameObject.SetActive(false);
            _purchaseButton.gameObject.SetActive(true);

            PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(result, _iapItem));

            Close();
        }
    }
}
