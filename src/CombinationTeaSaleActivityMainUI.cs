/*
 * Popup for the tea combination sale that shows one IAP item's price, discount, rewards and
 * countdown, and runs its purchase. On show it takes the first IAP item from the panel data and
 * fills the view. The buy button starts a purchase with this panel as the listener, and the start
 * and finish callbacks switch the _purchasing flag, the spinner and the button. While _purchasing
 * is true, Close does nothing and escape is refused. Each frame the countdown is refreshed, and
 * the panel tries to close once the time has run out.
 */
using QuabeRex.Purchase;
using UnityEngine;
using UnityEngine.UI;

public class CombinationTeaSaleActivityMainUI : PopupPanel, SolreTraManagerPurchaseListener
{
    public Button purchaseBtn;
    public Button closeBtn;
    public GameObject loadingImage;
    public Text textPrice;
    public Text textOriginalPrice;
    public UITextLanguage textOffPrice;
    public Text textTimeLeft;
    public Text textTitle;
    public Text textAwardGold;
    public System.Collections.Generic.List<SystemAwardItemView> awardItemViews =
        new System.Collections.Generic.List<SystemAwardItemView>();
        
    /// <summary>
    /// Set in OnShowEffectStart from the first element of the panel data; Purchase, both callbacks
    /// and UpdateView all read it.
    /// </summary>
    private IGameIapItem _iapItem;
    private string _source;
    /// <summary>
    /// Blocks closing and repeat purchases between OnPurchaseStarted and OnPurchaseFinished.
    /// </summary>
    private bool _purchasing = false;

    /// <summary>
    /// Degrees per second added to the spinner's z angle, scaled by frame time; at 60 fps that is
    /// about -3.3 degrees a frame.
    /// </summary>
    private float _loadingAngleSpeed = -200f;
    /// <summary>
    /// The last countdown value shown. Starting at -1 forces the first refresh, and the text is
    /// only rebuilt when the value changes.
    /// </summary>
    private int _lastTimeLeft = -1;

    public void Close()
    {
        // The null checks cover a destroyed panel, since a destroyed Unity object compares equal
        // to null.
        if (!_purchasing && this != null && gameObject != null)
        {
            PopupPanelManager.Current.HidePromotionUI(this, PopupPanelCloseType.Close,
                PromotionBase<PromotionCombinationTeaSale>.Instance.MainUIType);
        }
    }

    public void Purchase()
    {
        if (!_purchasing)
        {
            Tracker.Instance.Track("giftBox", "GiftBuy", _source, _iapItem.iapKey, _iapItem.iapId);
            SolreTraManager.Instance.PurchaseItem(_iapItem.iapId, PaySourceVia.CombinationTeaSaleBox.ToString(),
                this);
        }
    }

    public void OnPurchaseStarted(string key)
    {
        // Callbacks for other items are ignored by comparing the IAP id.
        if (key == _iapItem.iapId)
        {
            _purchasing = true;
            loadingImage.gameObject.SetActive(true);
            purchaseBtn.gameObject.SetActive(false);
        }
    }

    public void OnPurchaseFinished(string key, SolreTraResult result)
    {
        if (this != null && gameObject != null && key == _iapItem.iapId)
        {
            // _purchasing is cleared before Close, which would otherwise be blocked; the result
            // prompt is shown and then the panel closes.
            _purchasing = false;
            loadingImage.gameObject.SetActive(false);
            purchaseBtn.gameObject.SetActive(true);
            PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(result, _iapItem));
            Close();
        }
    }
    
    protected override void Awake()
    {
        base.Awake();

        purchaseBtn.onClick.AddListener(Purchase);
        closeBtn.onClick.AddListener(Close);
    }

    void Update()
    {
        if (loadingImage.activeSelf)
        {
            Vector3 rotation = loadingImage.transform.localEulerAngles;
            rotation.z += Time.deltaTime * _loadingAngleSpeed;
            loadingImage.transform.localEulerAngles = rotation;
        }

        // A countdown of zero or less calls Close every frame, and Close does nothing while a
        // purchase is in progress.
        int timeLeft = PromotionBase<PromotionCombinationTeaSale>.Instance.GetCurrentGiftLeftTime();
        if (timeLeft > 0)
        {
            if (_lastTimeLeft != timeLeft)
            {
                textTimeLeft.text = UserInfo.FormatUnlimitedTime(Mathf.Max(0, timeLeft));
                _lastTimeLeft = timeLeft;
            }
        }
        else
        {
            //失效了
            Close();
        }
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        IGameIapItem[] iapItems = _popupPanelAnimInfo.data as IGameIapItem[];
        // If the data is not a non-empty IGameIapItem array, _iapItem keeps its previous value.
        if (iapItems != null && iapItems.Length > 0)
        {
            _iapItem = iapItems[0];
        }
        _source = _popupPanelAnimInfo.trackV4;
        _purchasing = false;
        UpdateView();
        //打点
        Tracker.Instance.Track("giftBox", "BoxShow", _source, _iapItem.iapKey, _iapItem.iapId);
    }

    public override bool CanEscape()
    {
        // Escape is refused while a purchase is in progress; otherwise the panel closes and true
        // reports that escape was handled.
        if (!base.CanEscape() || _purchasing)
        {
            return false;
        }

        Close();
        return true;
    }
    
    /// <summary>
    ///     只能在收到消息的时候刷新
    /// </summary>
    private void UpdateView()
    {
        var conf = ActivityManager.Instance.GetConfig(ActivityType.Combination_Tea_Sale);
        // The title comes from the activity's localisation key. Without a config, the title text
        // is left as it is.
        if (conf != null)
        {
            textTitle.text = LangConfig.Current.GetLangByKey(conf.PromotionSaleTitleKey);
        }

        textPrice.text = _iapItem.priceString;
        textOriginalPrice.text = _iapItem.originPriceString;
        textOffPrice.arg = _iapItem.GetOffStr();

        // Diamond rewards go to the gold text and the others fill the award views in order.
        // Rewards beyond the number of views are dropped, and unused views are hidden. For
        // example, rewards [Diamond, A, B] with three views fill views 0 and 1 and hide view 2.
        var awardData = _iapItem.awardItems;
        int idx = 0;
        for (int i = 0; i < awardData.Count; i++)
        {
            var data = awardData[i];
            if (data.type == SysteItemType.Diamond)
            {
                textAwardGold.text = data.numToString();
            }
            else
            {
                if (idx < awardItemViews.Count)
                {
                    awardItemViews[idx].UpdateView(data);
                    awardItemViews[idx].gameObject.SetActive(true);

                    var image = awardItemViews[idx].transform.GetComponentInChildren<Image>();
                    if (image != null)
                    {
                        // UnlimitEnergy icons are sized 105x80 and all other icons 105x123.
                        image.rectTransform.sizeDelta = data.type == SysteItemType.UnlimitEnergy
                            ? new Vector2(105, 80)
                            : new Vector2(105, 123);
                    }
                    idx++;
                }
            }
        }
        for (int i = idx; i < awardItemViews.Count; i++)
        {
            awardItemViews[i].gameObject.SetActive(false);
        }
        
        // Starts the view in the not-purchasing state, with the spinner hidden and the button
        // shown.
        loadingImage.gameObject.SetActive(false);
        purchaseBtn.gameObject.SetActive(true);
    }
}
