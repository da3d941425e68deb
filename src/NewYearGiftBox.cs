/*
 * Purchase popup for the PromotionNewYear gift. OnShowEffectStart takes the first item from the
 * popup data, and UpdateView fills the prices and the diamond, energy and spoon-prop labels before
 * a BoxShow event is tracked. Purchase sends the item to SolreTraManager with this panel as
 * listener. OnPurchaseStarted sets _purchasing and shows the spinner. OnPurchaseFinished clears
 * the flag, shows the result prompt and closes. Update turns the spinner, rewrites the countdown
 * only when its value changes, and closes once the time reaches zero.
 */
using QuabeRex;
using QuabeRex.Purchase;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NewYearGiftBox : PopupPanel, SolreTraManagerPurchaseListener {
    [SerializeField]
    private Transform _awardsView;

    [SerializeField]
    private Button _purchaseButton;

    [SerializeField]
    private Button _closeButton;

    [SerializeField]
    private GameObject _loadingImage;

    /// <summary>
    /// Spinner speed in degrees per second, set in the inspector; a value of zero leaves the
    /// spinner still.
    /// </summary>
    [SerializeField]
    private float _loadingAngleSpeed;

    [SerializeField]
    private Text _textPrice;

    [SerializeField]
    private Text _textOriginalPrice;

    [SerializeField]
    private UITextLanguage _textOffPrice;

    [SerializeField]
    private Text _textTimeLeft;

    private IGameIapItem _iapItem;

    private string _source;

    private bool _purchasing;

    /// <summary>
    /// Starts at -1 so the first positive time always gets written.
    /// </summary>
    private int _lastTimeLeft = -1;

    protected override void Awake() {
        base.Awake();
        _purchaseButton.onClick.AddListener(Purchase);
        _closeButton.onClick.AddListener(Close);
    }

    protected override void OnShowEffectStart() {
        base.OnShowEffectStart();

        IGameIapItem[] iapItem = _popupPanelAnimInfo.data as IGameIapItem[];
        if (iapItem != null && iapItem.Length > 0) {
            // With no items in the data, _iapItem keeps its previous value and there is no default
            // gift.
            _iapItem = iapItem[0];
        }
        _source = _popupPanelAnimInfo.trackV4;
        _purchasing = false;

        UpdateView();
        Tracker.Instance.Track("giftBox", "BoxShow", _source, _iapItem.iapKey, _iapItem.iapId);
    }

    private void UpdateView() {
        string priceString = _iapItem.priceString;
        _textPrice.text = priceString;
        string originPriceString = _iapItem.originPriceString;
        _textOriginalPrice.text = originPriceString;
        _textOffPrice.arg = _iapItem.GetOffStr();

        // These are fixed child names under _awardsView. A missing child makes Find return null
        // and GetComponent throw.
        Text tfDiamond = _awardsView.Find("3000Coin").GetComponent<Text>();
        Text tfEnergy = _awardsView.Find("1Hour").GetComponent<Text>();
        Text tfProp = _awardsView.Find("X6").GetComponent<Text>();
        tfDiamond.text = "--";
        tfEnergy.text = "--";
        tfProp.text = "--";

        List<SystemAwardItem> awards = _iapItem.awardItems;
        for (int i = 0; i < awards.Count; ++i) {
            var award = awards[i];
            if (award.type == SysteItemType.Diamond) {
                tfDiamond.text = award.numToString();
            } else if (award.type == SysteItemType.UnlimitEnergy) {
                tfEnergy.text = award.numToString();
            } else if (award.type == SysteItemType.Prop && award.subType is PropsType && (PropsType)award.subType == PropsType.Spoon) {
                tfProp.text = award.numToString();
            }
        }

        _loadingImage.gameObject.SetActive(false);
        _purchaseButton.gameObject.SetActive(true);
    }

    private void Update() {
        // The spinner is active only during a purchase, so it turns only then.
        if (_loadingImage.activeSelf) {
            var euler = _loadingImage.transform.localEulerAngles;
            euler.z += Time.deltaTime * _loadingAngleSpeed;
            _loadingImage.transform.localEulerAngles = euler;
        }

        int timeLeft = PromotionNewYear.Instance.GetCurrentGiftLeftTime();
        if (timeLeft > 0) {
            if (_lastTimeLeft != timeLeft) {
                _textTimeLeft.text = UserInfo.FormatUnlimitedTime(Mathf.Max(0, timeLeft));
                _lastTimeLeft = timeLeft;
            }
        } else {
            // Close refuses while _purchasing is set, so the panel closes on the first frame after
            // the purchase ends.
            Close();
        }
    }

    public void Close() {
        // Unity's overloaded null test makes calls on a destroyed panel do nothing.
        if (!_purchasing && this != null && gameObject != null) {
            PopupPanelManager.Current.HidePromotionUI(this, PopupPanelCloseType.Close, PromotionNewYear.Instance.MainUIType);
        }
    }

    public void Purchase() {
        if (!_purchasing) {
            Tracker.Instance.Track("giftBox", "GiftBuy", _source, _iapItem.iapKey, _iapItem.iapId);
            SolreTraManager.Instance.PurchaseItem(_iapItem.iapId, PaySourceVia.NewYearGiftBox.ToString(), this);
        }
    }

    public override bool CanEscape() {
        // When the base allows escape, this returns true even during a purchase. In that case
        // Close itself leaves the panel open.
        if (!base.CanEscape())
            return false;
        Close();
        return true;
    }

    // SolreTraManagerPurchaseListener

    public void OnPurchaseStarted(string key) {
        // Callbacks for other item ids are ignored.
        if (key == _iapItem.iapId) {
            _purchasing = true;
            _loadingImage.gameObject.SetActive(true);
            _purchaseButton.gameObject.SetActive(false);
        }
    }

    public void OnPurchaseFinished(string key, SolreTraResult result) {
        if (this != null && gameObject != null && key == _iapItem.iapId) {
            // The flag is cleared before Close, since Close refuses while it is set.
            _purchasing = false;
            _loadingImage.gameObject.SetActive(false);
            _purchaseButton.gameObject.SetActive(true);

            PopupPanelManager.Current.ShowPurchasePromptBox(
                new PurchasePromptBoxInfo(result, _iapItem, null, null));
            Close();
        }
    }
}
