/*
 * Sells the first IAP item handed to the popup when it is shown, fills in its price and reward
 * counts, and runs the purchase through SolreTraManager with the popup as listener. The
 * _purchasing flag is set when the store reports the start and cleared on finish. While it is set,
 * repeat buys and every close path are blocked. Update closes the popup once the gift's time runs
 * out.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Purchase;

public class FathersDaySaleActivityMainUI : PopupPanel, SolreTraManagerPurchaseListener
{
    public Button purchaseBtn;
    public Button closeBtn;

    public GameObject loadingImage;
    public Text textPrice;
    public Text textOriginalPrice;
    public UITextLanguage textOffPrice;
    public TimeText textTimeLeft;
    public Text textGoldCount;
    public Text textStripeBombCount;
    public Text textSquareBombCount;
    public Text textColorBombCount;
    public Text textUnlimitedEnergyCount;

    private IGameIapItem _iapItem;
    private string _source;

    /// <summary>
    /// True only between OnPurchaseStarted and OnPurchaseFinished for this item; Purchase, Close
    /// and CanEscape return early while it is set.
    /// </summary>
    private bool _purchasing;

    protected override void Awake()
    {
        base.Awake();
        purchaseBtn.onClick.AddListener(Purchase);
        closeBtn.onClick.AddListener(Close);
    }

    void Update()
    {
        // Polled every frame; a left time of zero or less calls Close, which still does nothing
        // during a purchase.
        int leftTime = PromotionBase<PromotionFathersDaySale>.Instance.GetCurrentGiftLeftTime();
        if (leftTime > 0)
        {
            textTimeLeft.SetTime(leftTime);
        }
        else
        {
            Close();
        }
    }

	protected override void OnShowEffectStart()
	{
		SoundManager.Instance.PlaySoundBundle( FathersDaySaleActivityController.UI_SOUND_PATH );
	    base.OnShowEffectStart();
        // The show data is expected to be an IGameIapItem array, and only its first element is
        // used.
        var iapItems = _popupPanelAnimInfo.data as IGameIapItem[];
        if (iapItems != null && iapItems.Length > 0)
        {
            _iapItem = iapItems[0];
        }
        _source = _popupPanelAnimInfo.trackV4;
        // Reset on each show so a reopened popup starts out able to buy and close.
        _purchasing = false;
        UpdateView();
        Tracker.Instance.Track("giftBox", "BoxShow", _source, _iapItem.iapKey, _iapItem.iapId);
    }

    void UpdateView()
    {
        textPrice.text = _iapItem.priceString;
        textOriginalPrice.text = _iapItem.originPriceString;
        textOffPrice.arg = _iapItem.GetOffStr();

        loadingImage.gameObject.SetActive(false);
        purchaseBtn.gameObject.SetActive(true);

        // Each reward row asks the item for the count of one award type; the start prop kind picks
        // stripe, square or color bombs, and null means no subtype.
        textGoldCount.text = SystemAwardItem.GetNumString(SysteItemType.Diamond,
            _iapItem.GetAwardItemCount(SysteItemType.Diamond, null));
        textStripeBombCount.text = SystemAwardItem.GetNumString(SysteItemType.StartProp,
            _iapItem.GetAwardItemCount(SysteItemType.StartProp, StartPropType.Stripe));
        textSquareBombCount.text = SystemAwardItem.GetNumString(SysteItemType.StartProp,
            _iapItem.GetAwardItemCount(SysteItemType.StartProp, StartPropType.Square));
        textColorBombCount.text = SystemAwardItem.GetNumString(SysteItemType.StartProp,
            _iapItem.GetAwardItemCount(SysteItemType.StartProp, StartPropType.ColorBomb));
        textUnlimitedEnergyCount.text = SystemAwardItem.GetNumString(SysteItemType.UnlimitEnergy,
            _iapItem.GetAwardItemCount(SysteItemType.UnlimitEnergy, null));
    }

    public void Purchase()
    {
        if (_purchasing) return;

        Tracker.Instance.Track("giftBox", "GiftBuy", _source, _iapItem.iapKey, _iapItem.iapId);

        SolreTraManager.Instance.PurchaseItem(_iapItem.iapId, PaySourceVia.FathersDaySaleActivityMainUI.ToString(),this);
    }

    public void OnPurchaseStarted(string key)
    {
        // Store callbacks can be for other items, so only a matching iapId swaps the button for
        // the loading image.
        if (key == _iapItem.iapId)
        {
            _purchasing = true;
            loadingImage.gameObject.SetActive(true);
            purchaseBtn.gameObject.SetActive(false);
        }
    }

    public void OnPurchaseFinished(string key, SolreTraResult result)
    {
        // Unity's overloaded equality makes a destroyed popup compare equal to null, so a store
        // callback that arrives after teardown stops here.
        if (this == null || gameObject == null) return;

        if (key == _iapItem.iapId)
        {
            // Cleared before Close is called, because Close returns early while a purchase is in
            // progress.
            _purchasing = false;
            loadingImage.gameObject.SetActive(false);
            purchaseBtn.gameObject.SetActive(true);

            PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(result, _iapItem));

            Close();
        }
    }

    public void Close()
    {
        if (_purchasing) return;
        if (this == null || gameObject == null) return;

        PopupPanelManager.Current.HidePromotionUI(this, PopupPanelCloseType.Close, PromotionBase<PromotionFathersDaySale>.Instance.MainUIType);
    }

    public override bool CanEscape()
    {
        // Escape is refused while buying; otherwise the popup closes and the escape counts as
        // handled.
        if (!base.CanEscape() || _purchasing) return false;

        Close();
        return true;
    }
}
