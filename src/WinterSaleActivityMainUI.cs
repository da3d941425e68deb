/*
 * Buy popup for the winter gift pack. On show it reads the first in-app item from the panel data,
 * fills the price and three reward labels, and logs the display. The buy button starts a purchase
 * with this panel as the listener. Callbacks that match the item id set or clear _purchasing and
 * swap the spinner and the buy button; the finish callback shows a result prompt for every outcome
 * and closes. Update spins the spinner and refreshes the countdown, closing the panel once it
 * reaches zero.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using QuabeRex.Purchase;

public class WinterSaleActivityMainUI : PopupPanel, SolreTraManagerPurchaseListener
{
    public Transform awardsView;
    public Button purchaseBtn;
    public Button closeBtn;
    public GameObject loadingImage;
    public Text textPrice;
    public Text textOriginalPrice;
    public UITextLanguage textOffPrice;
    public Text textTimeLeft;
    IGameIapItem _iapItem;
    string _source;
    bool _purchasing;

    float _loadingAngleSpeed = -200f;
    int _lastTimeLeft = -1;

    public void Close()
    {
        // Does nothing during a purchase or once the object is destroyed, and hides the panel as
        // the promotion's MainUIType.
        if(!_purchasing && this!=null && this.gameObject!=null)
        {
            PopupPanelManager.Current.HidePromotionUI(this, PopupPanelCloseType.Close, PromotionWinter.Instance.MainUIType);
        }
    }

    public void Purchase()
    {
        // Blocks a second purchase only after OnPurchaseStarted has set _purchasing; the click
        // handler disables no buttons.
        if (!_purchasing)
        {
            Tracker.Instance.Track("giftBox", "GiftBuy", _source, _iapItem.iapKey, _iapItem.iapId);
            SolreTraManager.Instance.PurchaseItem(_iapItem.iapId, PaySourceVia.WinterSaleBox.ToString(), this);
        }
    }

    public void OnPurchaseStarted(string key)
    {
        if(key == _iapItem.iapId)
        {
            _purchasing = true;
            loadingImage.gameObject.SetActive(true);
            purchaseBtn.gameObject.SetActive(false);
        }
    }

    public void OnPurchaseFinished(string key, SolreTraResult result)
    {
        if (this != null && this.gameObject != null && key == _iapItem.iapId)
        {
            _purchasing = false;
            loadingImage.gameObject.SetActive(false);
            purchaseBtn.gameObject.SetActive(true);
            // The prompt gets no callback, whatever the result.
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

    private void Update()
    {
        if(loadingImage.activeSelf)
        {
            Vector3 angles = loadingImage.transform.localEulerAngles;
            angles.z += Time.deltaTime * _loadingAngleSpeed;
            loadingImage.transform.localEulerAngles = angles;
        }
        // At zero or below, Close is tried every frame, and it waits until any purchase has
        // finished.
        int timeLeft = PromotionWinter.Instance.GetCurrentGiftLeftTime();
        if(timeLeft>0)
        {
            if(_lastTimeLeft != timeLeft)
            {
                textTimeLeft.text = UserInfo.FormatUnlimitedTime(Mathf.Max(0,timeLeft));
                _lastTimeLeft = timeLeft;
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
        // Needs a non-empty IGameIapItem array as panel data, and uses only the first item.
        IGameIapItem[] array = _popupPanelAnimInfo.data as IGameIapItem[];
        _iapItem = array[0];
        _source = _popupPanelAnimInfo.trackV4;
        _purchasing = false;
        UpdateView();
        Tracker.Instance.Track("giftBox", "BoxShow", _source, _iapItem.iapKey, _iapItem.iapId);
    }

    public override bool CanEscape()
    {
        // Escape is refused during a purchase; otherwise it closes the panel and returns true.
        if (!base.CanEscape() || _purchasing)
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
        // Labels are found by child name. A missing child makes Find return null, and GetComponent
        // then throws.
        Text gem = awardsView.Find("3000Coin").GetComponent<Text>();
        Text time = awardsView.Find("30min").GetComponent<Text>();
        Text boost = awardsView.Find("X3").GetComponent<Text>();
        gem.text = "--";
        time.text = "--";
        boost.text = "--";
        List<SystemAwardItem> awards = _iapItem.awardItems;
        for (int i = 0; i < awards.Count; ++i)
        {
            SystemAwardItem systemAward = awards[i];
            // Diamond, UnlimitEnergy and StartProp each fill one label, whatever the subtype. A
            // later item of the same type overwrites the earlier count, and types that never
            // appear keep "--".
            if (systemAward.type == SysteItemType.Diamond)
            {
                gem.text = systemAward.numToString();
            }
            else if (systemAward.type == SysteItemType.UnlimitEnergy)
            {
                time.text = systemAward.numToString();
            }
            else if (systemAward.type == SysteItemType.StartProp)
            {
                boost.text = systemAward.numToString();
            }
        }
        loadingImage.gameObject.SetActive(false);
        purchaseBtn.gameObject.SetActive(true);
    }
}
