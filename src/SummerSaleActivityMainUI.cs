/*
 * Shows the summer sale popup for one IAP gift: its price, original price, discount, a countdown
 * and reward counts shown in two columns. On show, the panel takes the first item from the array
 * passed in its data and fills the view. Purchase starts the buy through SolreTraManager with this
 * panel as listener. The started callback sets _purchasing and swaps the buy button for a spinning
 * loading image. The finished callback restores them, shows the result prompt and closes. While
 * _purchasing is set, Close does nothing.
 */
using QuabeRex;
using QuabeRex.Purchase;
using System.Collections.Generic;
using System.Linq;
using Tracking;
using UnityEngine;
using UnityEngine.UI;

public class SummerSaleActivityMainUI : PopupPanel, SolreTraManagerPurchaseListener
{
    public Text coinOneText;
    public Text coinTwoText;
    public Text fangBombOneText;
    public Text fangBombTwoText;
    public Text lineBombOneText;
    public Text lineBombTwoText;
    public Text ballBombOneText;
    public Text ballBombTwoText;
    public Text spoonBombOneText;
    public Text spoonBombTwoText;

    public Button purchaseBtn;
    public Button closeBtn;
    public GameObject loadingImage;
    public Text textPrice;
    public Text textOriginalPrice;
    public UITextLanguage textOffPrice;
    public Text textTimeLeft;

    private IGameIapItem _iapItem;
    private string _source;
    private bool _purchasing;
    /// <summary>
    /// The loading image's spin speed in degrees per second. The negative sign turns it the other
    /// way around the z axis.
    /// </summary>
    private float _loadingAngleSpeed = -200.0f;
    /// <summary>
    /// Starts at -1 so the first countdown value is always written to the label.
    /// </summary>
    private int _lastTimeLeft = -1;

    public void Close()
    {
        if (!_purchasing)
        {
            if (this != null && gameObject != null)
            {
                PopupPanelManager.Current.HidePromotionUI(this, PopupPanelCloseType.Close, PromotionSummer.Instance.MainUIType);
            }
        }
    }

    public void Purchase()
    {
        // _purchasing is set later, in OnPurchaseStarted, not here. A second tap before that
        // callback arrives passes this check.
        if (!_purchasing)
        {
            Tracking.Tracker.Instance.Track(TrackingConst.GiftBox_Event, TrackingConst.GiftBox_GiftBuy_Action, _source, _iapItem.iapKey, _iapItem.iapId);
            SolreTraManager.Instance.PurchaseItem(_iapItem.iapId, PaySourceVia.SummerSaleActivityMainUI.ToString(),
                this, SolreTraResult.None);
        }
    }

    public void OnPurchaseStarted(string key)
    {
        // Callbacks for other keys are ignored.
        if (key == _iapItem.iapId)
        {
            _purchasing = true;
            loadingImage.gameObject.SetActive(true);
            purchaseBtn.gameObject.SetActive(false);
        }
    }

    public void OnPurchaseFinished(string key, SolreTraResult result)
    {
        // The Unity null check covers a callback that arrives after the popup has been destroyed.
        if (this != null && gameObject != null)
        {
            if (key == _iapItem.iapId)
            {
                // The flag is cleared before Close(), because Close() is blocked while a purchase
                // is marked as running.
                _purchasing = false;
                loadingImage.gameObject.SetActive(false);
                purchaseBtn.gameObject.SetActive(true);

                PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(result, _iapItem, null, null));
                Close();
            }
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
        // The spin is applied only while the loading image is active, which is between the started
        // and finished callbacks.
        if (loadingImage.activeSelf)
        {
            var rot = loadingImage.transform.localEulerAngles;
            rot.z += UnityEngine.Time.deltaTime * _loadingAngleSpeed;
            loadingImage.transform.localEulerAngles = rot;
        }

        int currentLeftTime = PromotionSummer.Instance.GetCurrentGiftLeftTime();
        // A countdown of zero or less closes the popup, except during a purchase. The label is
        // redrawn only when the value changes.
        if (currentLeftTime > 0)
        {
            if (_lastTimeLeft != currentLeftTime)
            {
                textTimeLeft.text = UserInfo.FormatUnlimitedTime(Mathf.Max(0, currentLeftTime));
                _lastTimeLeft = currentLeftTime;
            }
        }
        else
        {
            Close();
        }
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // The data is expected to be a non-empty IGameIapItem[] and only element 0 is used.
        // _iapItem has to be set before UpdateView and the tracking call, since both read it.
        IGameIapItem[] iapItems = _popupPanelAnimInfo.data as IGameIapItem[];
        _iapItem = iapItems[0];
        _source = _popupPanelAnimInfo.trackV4;
        _purchasing = false;

        UpdateView();

        Tracking.Tracker.Instance.Track(TrackingConst.GiftBox_Event, TrackingConst.GiftBox_BoxShow_Action, _source, _iapItem.iapKey, _iapItem.iapId);
    }

    public override bool CanEscape()
    {
        // During a purchase this reports escape as handled without calling Close().
        if (_purchasing)
        {
            return true;
        }
        else if (!base.CanEscape())
        {
            return false;
        }
        Close();
        return true;
    }

    private void UpdateView()
    {
        textPrice.text = _iapItem.priceString;
        textOriginalPrice.text = _iapItem.originPriceString;
        textOffPrice.arg = _iapItem.GetOffStr();

        // Every slot is reset to "--" first, so a reward type the item does not contain shows a
        // dash instead of a value left from an earlier show.
        coinOneText.text = "--";
        coinTwoText.text = "--";
        fangBombOneText.text = "--";
        fangBombTwoText.text = "--";
        lineBombOneText.text = "--";
        lineBombTwoText.text = "--";
        ballBombOneText.text = "--";
        ballBombTwoText.text = "--";
        spoonBombOneText.text = "--";
        spoonBombTwoText.text = "--";

        List<SystemAwardItem> awardItems = _iapItem.awardItems;
        for (int i = 0; i < awardItems.Count; ++i)
        {
            SystemAwardItem item = awardItems[i];
            if (item.type == SysteItemType.Diamond)
            {
                // Each amount is split evenly over the two columns with integer division. For
                // example, 10 diamonds shows 5 in each column, and 7 shows 3 in each.
                coinOneText.text = SystemAwardItem.GetNumString(item.type, item.num / 2);
                coinTwoText.text = SystemAwardItem.GetNumString(item.type, item.num / 2);
            }
            else if (item.type == SysteItemType.Prop)
            {
                // Props whose subtype is not Spoon, and start props other than Square, Stripe and
                // ColorBomb, are not shown.
                if (item.subType is PropsType && (PropsType)item.subType == PropsType.Spoon)
                {
                    spoonBombOneText.text = SystemAwardItem.GetNumString(item.type, item.num / 2);
                    spoonBombTwoText.text = SystemAwardItem.GetNumString(item.type, item.num / 2);
                }
            }
            else if (item.type == SysteItemType.StartProp)
            {
                if (item.subType is StartPropType && (StartPropType)item.subType == StartPropType.Square)
                {
                    fangBombOneText.text = SystemAwardItem.GetNumString(item.type, item.num / 2);
                    fangBombTwoText.text = SystemAwardItem.GetNumString(item.type, item.num / 2);
                }
                else if (item.subType is StartPropType && (StartPropType)item.subType == StartPropType.Stripe)
                {
                    lineBombOneText.text = SystemAwardItem.GetNumString(item.type, item.num / 2);
                    lineBombTwoText.text = SystemAwardItem.GetNumString(item.type, item.num / 2);
                }
                else if (item.subType is StartPropType && (StartPropType)item.subType == StartPropType.ColorBomb)
                {
                    ballBombOneText.text = SystemAwardItem.GetNumString(item.type, item.num / 2);
                    ballBombTwoText.text = SystemAwardItem.GetNumString(item.type, item.num / 2);
                }
            }
        }
        // The loading image is hidden and the buy button is shown, so each new show starts in the
        // idle state.
        loadingImage.gameObject.SetActive(false);
        purchaseBtn.gameObject.SetActive(true);
    }
}
