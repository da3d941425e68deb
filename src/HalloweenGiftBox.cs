/*
 * Offers a Halloween gift pack and buys it through SolreTraManager. When shown, it takes the first
 * item of the IGameIapItem array passed as panel data, fills in prices and reward counts, and
 * tracks the show. Purchase starts the buy with this box as listener. OnPurchaseStarted then sets
 * _purchasing and swaps the button for a spinning loader, blocking Close and further purchases.
 * OnPurchaseFinished restores the button, shows the result prompt and closes the box.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Purchase;

public class HalloweenGiftBox : PopupPanel, SolreTraManagerPurchaseListener
{
    [SerializeField]
    private Transform _awardsView = null;
    [SerializeField]
    private GameObject _purchaseButton = null;
    [SerializeField]
    private GameObject _loadingImage = null;
    [SerializeField]
    private float _loadingAngleSpeed = 300f;
    [SerializeField]
    private Text _textPrice = null;
    [SerializeField]
    private Text _textOriginalPrice = null;
    
    private IGameIapItem _iapItem = null;
    private string _source = null;
    private bool _purchasing = false;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        IGameIapItem[] infos = _popupPanelAnimInfo.data as IGameIapItem[];
        // Only the first entry is used, so the data must be a non-empty IGameIapItem array.
        _iapItem = infos[0];
        _source = _popupPanelAnimInfo.trackV4;
        _purchasing = false;
        UpdateView();
        Tracker.Instance.Track("giftBox", "BoxShow", _source, _iapItem.iapKey, _iapItem.iapId);
    }

    private void UpdateView()
    {
        string priceString = _iapItem.priceString;
        _textPrice.text = priceString;
        string originalPriceString = _iapItem.originPriceString;
        // The original price is shown as given, with no fallback to the current price.
        _textOriginalPrice.text = originalPriceString;

        Text textGoldCount = _awardsView.Find("CoinText").GetComponent<Text>();
        List<SystemAwardItem> awardItems = _iapItem.awardItems;
        int propCount = 0;
        // Diamonds go to CoinText. Other rewards fill Award1Text, Award2Text and so on in order,
        // counting only non-diamonds, so the layout needs one text per such reward.
        for (int i = 0; i < awardItems.Count; i++) {
            SystemAwardItem awardItem = awardItems[i];
            if (awardItem.type == SysteItemType.Diamond) {
                textGoldCount.text = awardItem.numToString();
            } else {
                propCount++;
                Text textPropCount = _awardsView.Find("Award" + propCount + "Text").GetComponent<Text>();
                textPropCount.text = awardItem.numToString();
            }
        }

        _loadingImage.gameObject.SetActive(false);
        _purchaseButton.SetActive(true);
        Text textPurchasePrice = _purchaseButton.transform.Find("Text").GetComponent<Text>();
        textPurchasePrice.text = priceString;
    }

    /// <summary>
    /// Spins the loader at _loadingAngleSpeed degrees per second while it is active.
    /// </summary>
    void Update()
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

        PopupPanelManager.Current.HidePromotionUI(this, PopupPanelCloseType.Close, PromotionBase<PromotionHalloween>.Instance.MainUIType);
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
        if(!base.CanEscape())
            return false;
        
        Close();
        
        return true;
    }

    #region SolreTraManagerPurchaseListener
    public void OnPurchaseStarted(string key)
    {
        // Only callbacks for this gift's id change the state.
        if (key == _iapItem.iapId) {
            _purchasing = true;
            _loadingImage.gameObject.SetActive(true);
            _purchaseButton.gameObject.SetActive(false);
        }
    }

    public void OnPurchaseFinished(string key, SolreTraResult result)
    {
        if (key == _iapItem.iapId) {
            // Cleared before Close, which returns early while a purchase is in progress.
            _purchasing = false;
            _loadingImage.gameObject.SetActive(false);
            _purchaseButton.gameObject.SetActive(true);

            PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(result, _iapItem));

            Close();
        }
    }
    #endregion
}
