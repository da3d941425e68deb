/*
 * Presents a single in-app purchase offer for the PromotionMothersDay promotion. When the show
 * effect starts, it takes the item from the popup data, or the promotion's Gift if none is given.
 * It then fills the price and award labels and tracks a BoxShow event. Purchase passes the item to
 * SolreTraManager with this panel as listener. The started and finished callbacks toggle
 * _purchasing and swap the spinner and button, and the finish callback opens a result prompt and
 * then closes. Update turns the spinner, rewrites the countdown only when its value changes, and
 * closes when time runs out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MothersDaySaleMainUI : PopupPanel, QuabeRex.Purchase.SolreTraManagerPurchaseListener {
    public Transform awardsView;
    public Button purchaseBtn;
    public Button closeBtn;
    public GameObject loadingImage;
    public Text textPrice;
    public Text textOriginalPrice;
    public UITextLanguage textOffPrice;
    public Text textTimeLeft;

    private IGameIapItem _payItem;
    private string _source;
    private bool _purchasing;
    /// <summary>
    /// Degrees per second added to the spinner's z angle in Update; at 60 fps each frame subtracts
    /// about 3.3 degrees.
    /// </summary>
    private float _loadingAngleSpeed = -200f;
    /// <summary>
    /// Starts at -1 so the first Update that sees a positive time always writes the countdown text.
    /// </summary>
    private int _lastTimeLeft = -1;


    public void Close() {
        // The this/gameObject checks rely on Unity's overloaded null test, so a call reaching a
        // destroyed panel does nothing. Closing is refused while _purchasing is set, so the panel
        // stays until OnPurchaseFinished.
        if (!_purchasing && this != null && gameObject != null) {
            PopupPanelManager.Current.HidePromotionUI(this, PopupPanelCloseType.Close, PromotionMothersDay.Instance.MainUIType);
        }
    }

    public void Purchase() {
        if (!_purchasing) {
            // The show event must have run first, because _payItem is only assigned in
            // OnShowEffectStart.
            Tracker.Instance.Track("giftBox", "GiftBuy", _source, _payItem.iapKey, _payItem.iapId);
            QuabeRex.Purchase.SolreTraManager.Instance.PurchaseItem(_payItem.iapId, PaySourceVia.MotherSaleBox.ToString(), this);
        }
    }

    public void OnPurchaseStarted(string key) {
        // Callbacks for any other item id are ignored. Only this callback sets _purchasing, so the
        // flag does not block taps made before it arrives.
        if (key == _payItem.iapId) {
            _purchasing = true;
            loadingImage.gameObject.SetActive(true);
            purchaseBtn.gameObject.SetActive(false);
        }
    }

    public void OnPurchaseFinished(string key, QuabeRex.Purchase.SolreTraResult result) {
        // _purchasing is cleared before Close is called, since Close does nothing while it is set.
        if (this != null && gameObject != null && key == _payItem.iapId) {
            _purchasing = false;
            loadingImage.gameObject.SetActive(false);
            purchaseBtn.gameObject.SetActive(true);

            PopupPanelManager.Current.ShowPurchasePromptBox(
                new PurchasePromptBoxInfo(result, _payItem, null, null));
            Close();
        }
    }

    protected override void Awake() {
        base.Awake();
        purchaseBtn.onClick.AddListener(Purchase);
        closeBtn.onClick.AddListener(Close);
    }

    void Update() {
        // The spinner is active only between OnPurchaseStarted and OnPurchaseFinished (UpdateView
        // hides it), so it turns only during a purchase.
        if (loadingImage.activeSelf) {
            var euler = loadingImage.transform.localEulerAngles;
            euler.z += Time.deltaTime * _loadingAngleSpeed;
            loadingImage.transform.localEulerAngles = euler;
        }

        int timeLeft = PromotionMothersDay.Instance.GetCurrentGiftLeftTime();
        if (timeLeft > 0) {
            if (_lastTimeLeft != timeLeft) {
                textTimeLeft.text = UserInfo.FormatUnlimitedTime(Mathf.Max(0, timeLeft));
                _lastTimeLeft = timeLeft;
            }
        } else {
            // At zero or below, the panel asks to close every frame. During a purchase Close
            // refuses, so closing happens on the first frame after the purchase finishes.
            Close();
        }
    }

    protected override void OnShowEffectStart() {
        base.OnShowEffectStart();

        // When the data is not an IGameIapItem array or is empty, the promotion's default Gift is
        // used instead.
        var iapItem = _popupPanelAnimInfo.data as IGameIapItem[];
        if (iapItem != null && iapItem.Length > 0) {
            _payItem = iapItem[0];
        } else {
            _payItem = PromotionMothersDay.Instance.Gift;
        }
        _source = _popupPanelAnimInfo.trackV4;
        _purchasing = false;

        UpdateView();
        Tracker.Instance.Track("giftBox", "BoxShow", _source, _payItem.iapKey, _payItem.iapId);
    }

    public override bool CanEscape() {
        // Escape is refused while a purchase is pending. Otherwise the panel closes and reports
        // the key as handled.
        if (!base.CanEscape() || _purchasing)
            return false;
        Close();
        return true;
    }

    void UpdateView() {
        textPrice.text = QuabeRex.Purchase.SolreTraManager.Instance.PriceStringOfItem(_payItem.iapId);
        textOriginalPrice.text = _payItem.originPriceString;
        textOffPrice.arg = _payItem.GetOffStr();

        // These are fixed child paths under awardsView. If a child is missing, Find returns null
        // and the GetComponent call throws.
        var tfDiamond = awardsView.Find("Coin/3000Coin").GetComponent<Text>();
        var tfEnergy = awardsView.Find("1Hour").GetComponent<Text>();
        var tfProp = awardsView.Find("X3").GetComponent<Text>();
        // "--" remains for any award type the item lacks. If a type appears twice, the later
        // entry's number wins.
        tfDiamond.text = "--";
        tfEnergy.text = "--";
        tfProp.text = "--";

        List<SystemAwardItem> awards = _payItem.awardItems;
        for (int i = 0; i < awards.Count; ++i) {
            var award = awards[i];
            if (award.type == SysteItemType.Diamond) {
                tfDiamond.text = award.numToString();
            } else if (award.type == SysteItemType.UnlimitEnergy) {
                tfEnergy.text = award.numToString();
            } else if (award.type == SysteItemType.Prop) {
                tfProp.text = award.numToString();
            }
        }

        loadingImage.gameObject.SetActive(false);
        purchaseBtn.gameObject.SetActive(true);
    }
}
