/*
 * Shows one gift from the clock combination sale and buys it. OnShowEffectStart takes the gift
 * from the first element of the panel's data. UpdateView then fills the price, discount, title and
 * award slots. During a purchase, the listener callbacks replace the buy button with a spinning
 * loading image until the result arrives. Update keeps the countdown current and closes the panel
 * when the sale time runs out.
 */
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Purchase;
using UnityEngine;
using UnityEngine.UI;

public class CombinationClockSaleActivityMainUI : PopupPanel, SolreTraManagerPurchaseListener
{
    public Button purchaseBtn;           // 购买按钮
    public Button closeBtn;              // 关闭按钮
    public GameObject loadingImage;      // 购买等待显示
    public Text textPrice;       // 显示价格
    public Text textOriginalPrice;       // 显示原价格
    public UITextLanguage textOffPrice;  // 显示折扣
    public Text textTimeLeft;    // 显示剩余时间
    public Text textTitle;       // 显示活动标题
    public Text textAwardGold;  
    public List<SystemAwardItemView> awardItemViews = new List<SystemAwardItemView>(); // 奖励列表
    
    private IGameIapItem _iapItem;
    private string _source;
    private bool _purchasing;
    
    private float _loadingAngleSpeed = -200.0F;  // 购买等待图片转动速度
    /// <summary>
    /// Last remaining time drawn. The starting value of -1 forces the first positive value to be
    /// drawn.
    /// </summary>
    private int _lastTimeLeft = -1;

    public void Close()
    {
        // Skips closing while a purchase is pending and when the panel has already been destroyed.
        if (!_purchasing && this != null && this.gameObject != null)
        {
            PopupPanelManager.Current.HidePromotionUI(this, PopupPanelCloseType.Close, PromotionCombinationClockSale.Instance.MainUIType);
        }
    }
    
    public void Purchase()
    {
        if (_purchasing)
            return;
        // Tracks GiftBuy with the source, key and id before the store request.
        Tracker.Instance.Track("giftBox", "GiftBuy", _source, _iapItem.iapKey, _iapItem.iapId);
        SolreTraManager.Instance.PurchaseItem(_iapItem.iapId, PaySourceVia.CombinationClockSaleBox.ToString(), this, SolreTraResult.None);
    }

    public void OnPurchaseStarted(string key)
    {
        // Only a purchase of the gift shown here switches on the loading state.
        if (key == _iapItem.iapId)
        {
            _purchasing = true;
            loadingImage.gameObject.SetActive(true);
            purchaseBtn.gameObject.SetActive(false);
        }
    }

    public void OnPurchaseFinished(string key, SolreTraResult result)
    {
        if (this == null || this.gameObject == null)
        {
            return;
        }
        
        if (key == _iapItem.iapId)
        {
            // Cleared first so that the Close call below is not ignored.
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
            Vector3 eulerAngles = loadingImage.transform.localEulerAngles;
            eulerAngles.z += Time.deltaTime * _loadingAngleSpeed;
            loadingImage.transform.localEulerAngles = eulerAngles;
        }
        // The text is rewritten only when the whole-second value changes. A value of zero or less
        // calls Close, which Close ignores while a purchase is pending, so Update retries every
        // frame.
        var leftTime = PromotionCombinationClockSale.Instance.GetCurrentGiftLeftTime();
        if (leftTime > 0)
        {
            if (_lastTimeLeft != leftTime)
            {
                textTimeLeft.text = UserInfo.FormatUnlimitedTime(Mathf.Max(0, leftTime));
                _lastTimeLeft = leftTime;
            }
        }
        else
        {
            Close();
            return;
        }
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // If the data is not an IGameIapItem array or is empty, _iapItem keeps its earlier value.
        var datas = _popupPanelAnimInfo.data as IGameIapItem[];
        if (datas != null && datas.Length > 0)
        {
            _iapItem = datas[0];
        }
        _source = _popupPanelAnimInfo.trackV4;
        _purchasing = false;
        UpdateView();
        Tracker.Instance.Track("giftBox", "BoxShow", _source, _iapItem.iapKey ,_iapItem.iapId);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape() || _purchasing)
        {
            return false;
        }
        Close();
        return true;
    }

    private void UpdateView()
    {
        var savingStatusItem = QuabeRex.Singleton<ActivityManager>.Instance.GetConfig(ActivityType.Combination_Clock_Sale);
        if (savingStatusItem != null)
        {
            textTitle.text = LangConfig.Current.GetLangByKey(savingStatusItem.PromotionSaleTitleKey);
        }
        
        textPrice.text = _iapItem.priceString;
        textOriginalPrice.text = _iapItem.originPriceString;
        textOffPrice.arg = _iapItem.GetOffStr();
        List<SystemAwardItem> items = _iapItem.awardItems;
        int nextItemIndex = 0;
        // Diamond awards set the gold text, and a later one overwrites an earlier one. Other
        // awards fill awardItemViews in order, and any beyond the view count are skipped. Example:
        // one diamond and two other awards with three views sets the gold text, fills views 0 and
        // 1, and hides view 2.
        for (int i = 0; i < items.Count; i++)
        {
            SystemAwardItem item = items[i];
            if (item.type == SysteItemType.Diamond)
            {
                textAwardGold.text = item.numToString();
            }
            else if (nextItemIndex < awardItemViews.Count)
            {
                awardItemViews[nextItemIndex].UpdateView(item);
                awardItemViews[nextItemIndex].gameObject.SetActive(true);
                //体力奖励展示使用体力图片
                Image image = awardItemViews[nextItemIndex].transform.GetComponentInChildren<Image>();
                if (image != null)
                {
                    // Unlimited energy icons get a size of 105 by 80; every other award gets 105
                    // by 123.
                    image.rectTransform.sizeDelta = item.type == SysteItemType.UnlimitEnergy? new Vector2(105f, 80f): new Vector2(105f,123f);
                }
                ++nextItemIndex;
            }
        }

        for (int i = nextItemIndex; i < awardItemViews.Count; i++)
        {
            awardItemViews[i].gameObject.SetActive(false);
        }
        loadingImage.gameObject.SetActive(false);
        purchaseBtn.gameObject.SetActive(true);
    }
}
