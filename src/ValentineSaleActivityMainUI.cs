/*
 * Buy popup for the Valentine gift pack. When the show effect starts, it takes the first in-app
 * item from the panel data, fills in the prices and reward counts, and logs the display. The buy
 * button disables every button and starts a purchase with this panel as the listener. Purchase
 * callbacks that match the item id set or clear _purchasing, swap the spinner and the buy button,
 * turn the buttons back on, show a result prompt and close the panel. While _purchasing is set,
 * Close and Escape do nothing, and Update spins the spinner every frame and refreshes the
 * countdown.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using QuabeRex.Purchase;

public class ValentineSaleActivityMainUI : PopupPanel, SolreTraManagerPurchaseListener
{
    public Transform goldAwardsView;
    public Transform propAwardsView;
    public Button purchaseBtn;
    public Button closeBtn;
    public Button infoBtn;
    public GameObject loadingImage;
    public Text textPrice;
    public Text textOriginalPrice;
    public UITextLanguage textOffPrice;
    public Text textTimeLeft;
    public Button birdBtn;
    public Button bird2Btn;
    IGameIapItem _iapItem;
    string _source;
    bool _purchasing;

    /// <summary>
    /// Degrees per second added to the spinner's z angle. The value is negative, so the angle
    /// falls: at 0.02 s per frame it drops 4 degrees each frame.
    /// </summary>
    float _loadingAngleSpeed = -200f;
    /// <summary>
    /// The last countdown value written to textTimeLeft. Because it starts at -1, the first
    /// positive value is always drawn; after that the text is rewritten only when the integer
    /// changes.
    /// </summary>
    int _lastTimeLeft = -1;

    public void Close()
    {
        // The null checks skip calls that reach a destroyed panel. While a purchase is in progress
        // the panel stays open.
        if(!_purchasing && this!=null && this.gameObject!=null)
        {
            PopupPanelManager.Current.HidePromotionUI(this, PopupPanelCloseType.Close, PromotionValentine.Instance.PreopenUIType);
            // Logs a close with action "4". The second argument is "1" only when _source is
            // "ClickBtn", and "0" otherwise.
            Tracker.Instance.TrackValentineSalePanel("4", _source == "ClickBtn" ? "1" : "0", GetActivityID());

        }
    }

    public void Purchase()
    {
        // Ignored once OnPurchaseStarted has set _purchasing, so a second purchase cannot start
        // while the first is pending.
        if (!_purchasing)
        {
            Tracker.Instance.Track("giftBox", "GiftBuy", _source, _iapItem.iapKey, _iapItem.iapId);
            // Passes this panel as the listener, which is why the key-matching OnPurchaseStarted
            // and OnPurchaseFinished callbacks exist. _purchasing is set in OnPurchaseStarted, not
            // here.
            SolreTraManager.Instance.PurchaseItem(_iapItem.iapId, PaySourceVia.ValentineSaleBox.ToString(), this);
            Tracker.Instance.TrackValentineSalePanel("2", _source == "ClickBtn" ? "1" : "0", GetActivityID());
        }
    }

    public void OnPurchaseStarted(string key)
    {
        // Only a key equal to this panel's item id changes the panel's state.
        if(key == _iapItem.iapId)
        {
            _purchasing = true;
            loadingImage.gameObject.SetActive(true);
            purchaseBtn.gameObject.SetActive(false);
        }
    }

    public void OnPurchaseFinished(string key, SolreTraResult result)
    {
        // Besides the key match, this checks that the panel still exists, so a result that arrives
        // after the panel is destroyed is ignored.
        if (this != null && this.gameObject != null && key == _iapItem.iapId)
        {
            _purchasing = false;
            // Turns back on the five buttons that the click handler in Awake disabled, for every
            // result.
            purchaseBtn.enabled = true;
            closeBtn.enabled = true;
            birdBtn.enabled = true;
            infoBtn.enabled = true;
            bird2Btn.enabled = true;
            loadingImage.gameObject.SetActive(false);
            purchaseBtn.gameObject.SetActive(true);
            // Only a successful purchase passes PlaySetBirdCutscene to the prompt box as a
            // callback.
            if(result == SolreTraResult.Success)
            {
                PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(result, _iapItem, PlaySetBirdCutscene));
            }
            else
            {
                PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(result, _iapItem));
            }
            // _purchasing was cleared above, so the purchase guard in Close lets this call
            // through.
            Close();
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Disables all five buttons before purchasing, so no second tap, close or bird panel can
        // start while the purchase is pending. OnPurchaseFinished turns them back on.
        purchaseBtn.onClick.AddListener(() =>
        {
            purchaseBtn.enabled = false;
            closeBtn.enabled = false;
            birdBtn.enabled = false;
            infoBtn.enabled = false;
            bird2Btn.enabled = false;
            Purchase();
        });
        closeBtn.onClick.AddListener(Close);
        birdBtn.onClick.AddListener(ShowBirdUI);
        infoBtn.onClick.AddListener(ShowBirdUI);
        bird2Btn.onClick.AddListener(ShowBirdUI);
    }

    private void Update()
    {
        if(loadingImage.activeSelf)
        {
            Vector3 angles = loadingImage.transform.localEulerAngles;
            angles.z += Time.deltaTime * _loadingAngleSpeed;
            loadingImage.transform.localEulerAngles = angles;
        }
        // At zero or below the panel closes. During a purchase Close does nothing, so it is tried
        // again every frame until the purchase finishes.
        int timeLeft = PromotionValentine.Instance.GetCurrentGiftLeftTime();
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
        // Needs the panel data to be a non-empty IGameIapItem array, and uses only the first item.
        // Any other data makes as return null, and indexing it throws.
        IGameIapItem[] array = _popupPanelAnimInfo.data as IGameIapItem[];
        _iapItem = array[0];
        // _source sets the "1" or "0" flag sent with every TrackValentineSalePanel call from this
        // panel.
        _source = _popupPanelAnimInfo.trackV4;
        // Cleared every time the panel is shown, so it always opens unblocked.
        _purchasing = false;
        UpdateView();
        Tracker.Instance.Track("giftBox", "BoxShow", _source, _iapItem.iapKey, _iapItem.iapId);
        Tracker.Instance.TrackValentineSalePanel("1", _source == "ClickBtn" ? "1" : "0", GetActivityID());
    }

    public override bool CanEscape()
    {
        // Escape is refused during a purchase. Otherwise it closes the panel itself and returns
        // true.
        if (!base.CanEscape() || _purchasing)
        {
            return false;
        }
        Close();
        return true;
    }

    private string GetActivityID()
    {
        // Falls back to id "0" when no Valentine controller is registered.
        var controller = ActivityManager.Instance.GetController<ValentineSaleActivityController>(ActivityType.ValentineSale);
        string id = "0";
        if(controller != null)
        {
            id = controller.GetConfig().Id.ToString();
        }
        return id;
    }

    private void UpdateView()
    {
        textPrice.text = _iapItem.priceString;
        textOriginalPrice.text = _iapItem.originPriceString;
        textOffPrice.arg = _iapItem.GetOffStr();
        // Finds the reward labels by child path on every refresh. A missing child makes Find
        // return null, and GetComponent then throws.
        Text goldAwards = goldAwardsView.Find("Text").GetComponent<Text>();
        Text prop0 = propAwardsView.Find("PropItem1/Text").GetComponent<Text>();
        Text prop1 = propAwardsView.Find("PropItem2/Text").GetComponent<Text>();
        Text prop2 = propAwardsView.Find("PropItem3/Text").GetComponent<Text>();
        // Resets every label to "--", so rewards the item lacks show a placeholder instead of old
        // text.
        goldAwards.text = "--";
        prop0.text = "--";
        prop1.text = "--";
        prop2.text = "--";
        List<SystemAwardItem> awards = _iapItem.awardItems;
        for (int i = 0; i < awards.Count; ++i)
        {
            SystemAwardItem systemAward = awards[i];
            // Diamonds fill the gold label, and start props fill one of three labels chosen by
            // subtype; other types are skipped. If two items land on the same label, the later
            // count wins.
            if (systemAward.type == SysteItemType.Diamond)
            {
                goldAwards.text = systemAward.numToString();
            }
            else if (systemAward.type == SysteItemType.StartProp)
            {
                // The is test stops the cast from throwing when subType holds some other type.
                if (systemAward.subType is StartPropType && ((StartPropType)systemAward.subType == StartPropType.Stripe))
                {
                    prop0.text = systemAward.numToString();
                }
                else if (systemAward.subType is StartPropType && ((StartPropType)systemAward.subType == StartPropType.Square))
                {
                    prop1.text = systemAward.numToString();
                }
                else if (systemAward.subType is StartPropType && ((StartPropType)systemAward.subType == StartPropType.ColorBomb))
                {
                    prop2.text = systemAward.numToString();
                }
            }
        }
        // Every refresh starts with the spinner hidden and the buy button shown.
        loadingImage.gameObject.SetActive(false);
        purchaseBtn.gameObject.SetActive(true);
    }

    private void ShowBirdUI()
    {
        // Hides this popup, then opens the bird login panel with source SalePanel and logs action
        // "3".
        Close();
        if(PopupPanelManager.Current != null)
        {
            PopupPanelManager.Current.ShowBirdLoginMainUI(ValentineLoveGiftPanelSource.SalePanel, "Yes");
            Tracker.Instance.TrackValentineSalePanel("3", _source == "ClickBtn" ? "1" : "0", GetActivityID());
        }
    }

    /// <summary>
    /// Runs after a successful purchase, and acts only on the main map. It shows the existing bird
    /// controller or creates its prefab, then plays the day 1 cutscene. The second null check
    /// covers the case where CreatePrefab loads nothing. It returns false on every path.
    /// </summary>
    private bool PlaySetBirdCutscene(object parameter)
    {
        if(GameManager.Instance.IsActiveMainMapScene())
        {
            if (ValentineSaleMapBirdController.Instance != null)
            {
                ValentineSaleMapBirdController.Instance.gameObject.SetActive(true);
            }
            else
            {
                ValentineSaleMapBirdController.CreatePrefab();
            }
            if (ValentineSaleMapBirdController.Instance != null)
            {
                ValentineSaleMapBirdController.Instance.PlayCutscene(1);
            }
        }
        return false;
    }
}
