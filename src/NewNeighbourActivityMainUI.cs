/*
 * Purchase popup for the PromotionNewNeighbour gift. On show it takes the first item from the
 * popup data, fills the price, discount and diamond count, and tracks a BoxShow event. Purchases
 * go through SolreTraManager with this panel as listener. The started and finished callbacks flip
 * _purchasing and swap the spinner and button, and the finish callback opens a result prompt and
 * then closes. Update passes the remaining time to the TimeText each frame and closes at zero.
 * Close and escape are refused while a purchase is pending.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewNeighbourActivityMainUI : PopupPanel, QuabeRex.Purchase.SolreTraManagerPurchaseListener {
    public Button purchaseBtn;
    public Button closeBtn;
    public GameObject loadingImage;
    public Text textPrice;
    public Text textOriginalPrice;
    public UITextLanguage textOffPrice;
    public TimeText textTimeLeft;
    public Text textGoldCount;

    public Text textSpoonCount;
    public Text textColorBombCount;
    public Text textSquareBombCount;
    public Text textStripeBombCount;

    private IGameIapItem _iapItem;
    private string _source;
    private bool _purchasing;

    public void Close() {
        // Unity's overloaded null test makes calls on a destroyed panel do nothing. The
        // _purchasing check keeps the panel open until the purchase result arrives.
        if (!_purchasing && this != null && gameObject != null) {
            PopupPanelManager.Current.HidePromotionUI(this, PopupPanelCloseType.Close, PromotionNewNeighbour.Instance.MainUIType);
        }
    }

    public void Purchase() {
        if (!_purchasing) {
            Tracker.Instance.Track("giftBox", "GiftBuy", _source, _iapItem.iapKey, _iapItem.iapId);
            QuabeRex.Purchase.SolreTraManager.Instance.PurchaseItem(_iapItem.iapId, PaySourceVia.NewNeighbourActivityMainUI.ToString(), this);
        }
    }

    public void OnPurchaseStarted(string key) {
        // Callbacks for other item ids are ignored.
        if (key == _iapItem.iapId) {
            _purchasing = true;
            loadingImage.gameObject.SetActive(true);
            purchaseBtn.gameObject.SetActive(false);
        }
    }

    public void OnPurchaseFinished(string key, QuabeRex.Purchase.SolreTraResult result) {
        if (this != null && gameObject != null && key == _iapItem.iapId) {
            // The flag is cleared first, because Close refuses while _purchasing is set.
            _purchasing = false;
            loadingImage.gameObject.SetActive(false);
            purchaseBtn.gameObject.SetActive(true);

            PopupPanelManager.Current.ShowPurchasePromptBox(
                new PurchasePromptBoxInfo(result, _iapItem, null, null));
            Close();
        }
    }

    protected override void Awake() {
        base.Awake();
        purchaseBtn.onClick.AddListener(Purchase);
        closeBtn.onClick.AddListener(Close);
    }

    void Update() {
        int timeLeft = PromotionNewNeighbour.Instance.GetCurrentGiftLeftTime();
        if (timeLeft > 0) {
            // SetTime is called every frame, with no check for whether the value changed.
            textTimeLeft.SetTime(timeLeft);
        } else {
            Close();
        }
    }

    protected override void OnShowEffectStart() {
        base.OnShowEffectStart();

        var iapItem = _popupPanelAnimInfo.data as IGameIapItem[];
        if (iapItem != null && iapItem.Length > 0) {
            // There is no fallback here: without items in the data, _iapItem keeps whatever value
            // it already had.
            _iapItem = iapItem[0];
        }
        _source = _popupPanelAnimInfo.trackV4;
        _purchasing = false;

        UpdateView();
        Tracker.Instance.Track("giftBox", "BoxShow", _source, _iapItem.iapKey, _iapItem.iapId);
    }

    public override bool CanEscape() {
        if (!base.CanEscape() || _purchasing)
            return false;
        Close();
        return true;
    }

    void UpdateView() {
        // The price text comes from the item's own priceString, not from SolreTraManager.
        textPrice.text = _iapItem.priceString;
        textOriginalPrice.text = _iapItem.originPriceString;
        textOffPrice.arg = _iapItem.GetOffStr();

        // The count of Diamond awards is what appears in the gold label.
        int iGoldCount =  _iapItem.GetAwardItemCount(SysteItemType.Diamond, null);
        textGoldCount.text = iGoldCount.ToString();      
        
        loadingImage.gameObject.SetActive(false);
        purchaseBtn.gameObject.SetActive(true);
    }
}
