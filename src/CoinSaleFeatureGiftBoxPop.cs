/*
 * Feature sale popup for one in-app purchase item taken from the panel data. It shows the
 * manager's price string on both price labels, an original price and a discount label. It puts the
 * diamond award in the gold label and fills the item slots in order with the other awards.
 * Purchase logs a buy event and passes the item id to the purchase manager with this popup as the
 * listener. Callbacks that match the id swap the button content for a spinning loader and set the
 * purchasing flag, which blocks Close and repeat purchases. Finishing shows a result prompt and
 * closes the popup.
 */
using QuabeRex.Purchase;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class CoinSaleFeatureGiftBoxPop : PopupPanel, SolreTraManagerPurchaseListener
{
    public Text Price1;
    public Text Price2;
    public Text OriginalPrice;
    public UITextLanguage PriceOff;
    public Text Gold;
    public Transform[] Items;
    public GameObject LoadingImage;
    public float Speed;
    public GameObject ButtonContent;

    public string sourse;
    private IGameIapItem _iapItem;
    private bool Purchasing;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        var data = _popupPanelAnimInfo.data as IGameIapItem[];
        _iapItem = data[0];
        // The tracking source is read from the panel info on each show and is used for both the
        // show event and the buy event.
        sourse = _popupPanelAnimInfo.trackV4;

        LoadingImage.gameObject.SetActive(false);
        ButtonContent.SetActive(true);
        Purchasing = false;

        UpdateView();
        Tracker.Instance.Track("giftBox", "BoxShow", sourse, _iapItem.iapKey, _iapItem.iapId);
    }

    void Update()
    {
        if (LoadingImage.activeSelf)
        {
            var euleRotate = LoadingImage.transform.localEulerAngles;
            euleRotate.z += Time.deltaTime * Speed;
            LoadingImage.transform.localEulerAngles = euleRotate;
        }
    }

    void UpdateView()
    {
        if (_iapItem == null) return;

        var key = _iapItem.iapId;
        // The displayed price comes from the purchase manager by item id, not from the item's own
        // price string.
        var price = SolreTraManager.Instance.PriceStringOfItem(key);

        Price1.text = price;
        Price2.text = price;

        string priceString = _iapItem.originPriceString;
        // With no original price, the original label repeats the current price.
        priceString = string.IsNullOrEmpty(priceString) ? price : priceString;
        OriginalPrice.text = priceString;
        PriceOff.arg = _iapItem.GetOffStr();

        int itemCnt = 0;
        var Awards = _iapItem.awardItems;
        for (int i = 0; i < Awards.Count; i++)
        {
            var item = Awards[i];
            // Only the diamond award goes to the gold label, and if several diamond awards exist,
            // the last one wins.
            if (item.type == SysteItemType.Diamond)
            {
                Gold.text = item.numToString();
                Gold.resizeTextForBestFit = true;
            }
            else
            {
                // Items must have at least as many slots as there are non-diamond awards.
                Transform tr = Items[itemCnt];
                tr.gameObject.SetActive(true);
                Image icon = tr.Find("PropIcon").GetComponent<Image>();
                icon.sprite = AssetUtility.CreateSystemItem(item.type, item.subType);
                icon.SetNativeSize();

                Text cnt = tr.Find("Text").GetComponent<Text>();
                cnt.text = item.numToString();
                cnt.resizeTextForBestFit = true;

                ++itemCnt;
            }
        }
        // Leftover slots are hidden. For example, 2 prop awards with 4 slots hide slots 2 and 3.
        while(itemCnt < Items.Length)
        {
            Items[itemCnt].gameObject.SetActive(false);
            ++itemCnt;
        }
    }

    public void Close()
    {
        if (Purchasing)
        {
            return;
        }
        // Closing goes through the feature promotion's main UI type.
        PopupPanelManager.Current.HidePromotionUI(this, PopupPanelCloseType.Close, PromotionFeature.Instance.MainUIType);
    }

    public void Purchase()
    {
        if (Purchasing)
        {
            return;
        }
        Tracker.Instance.Track("giftBox", "GiftBuy", sourse, _iapItem.iapKey, _iapItem.iapId);
        if (_iapItem != null)
        {
            SolreTraManager.Instance.PurchaseItem(_iapItem.iapId, PaySourceVia.GiftBox.ToString(), this);
        }
    }

    override public bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        Close();
        return true;
    }

    public void OnPurchaseStarted(string key)
    {
        // Callbacks for other item ids are ignored.
        if (key == _iapItem.iapId)
        {
            Purchasing = true;
            LoadingImage.gameObject.SetActive(true);
            ButtonContent.gameObject.SetActive(false);
        }
    }
    public void OnPurchaseFinished(string key, SolreTraResult result)
    {
        if (key == _iapItem.iapId)
        {
            Purchasing = false;
            LoadingImage.gameObject.SetActive(false);
            ButtonContent.gameObject.SetActive(true);

            PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(result, _iapItem));
            Close();
        }
    }
}
