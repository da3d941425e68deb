using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Purchase;

/// <summary>
/// Purchase box of the Thanksgiving gift set: PromotionThanksGiving's four gifts in its order (the free gift, two paid
/// ones and the final gift), each with its button, price, awards and bought mark. As in the Christmas box, the first is
/// free and the final one is free once the three before it are bought; the others go through the store.
/// </summary>
public class ThanksGivingSaleActivityMainUI : PopupPanel, SolreTraManagerPurchaseListener
{
    public Button closeBtn;
    public Button[] payBtns;
    public Text[] priceTexts;
    public GameObject[] alreadyPayObjs;
    public Transform[] awardsViews;
    public GameObject loadingImage;
    public Text textTimeLeft;

    IGameIapItem[] _gifts;
    int _currentIndex;
    string _source;
    bool _purchasing;
    float _loadingAngleSpeed = -200f;
    int _lastTimeLeft = -1;

    public void Close()
    {
        if (!_purchasing && this != null && this.gameObject != null)
        {
            PopupPanelManager.Current.HidePromotionUI(this, PopupPanelCloseType.Close, PromotionThanksGiving.Instance.MainUIType);
        }
    }

    public void Purchase(int index)
    {
        if (_purchasing || IsShowingOrHiding() || !payBtns[index].enabled)
        {
            return;
        }
        _currentIndex = index;
        IGameIapItem gift = _gifts[index];
        Tracker.Instance.Track("giftBox", "GiftBuy", _source, gift.iapKey, gift.iapId);
        SolreTraManager.Instance.PurchaseItem(gift.iapId, PaySourceVia.ThanksGivingSaleBox.ToString(), this, IsFree(index) ? SolreTraResult.Succ : SolreTraResult.None);
    }

    public void OnPurchaseStarted(string key)
    {
        if (key == _gifts[_currentIndex].iapId)
        {
            _purchasing = true;
            loadingImage.SetActive(true);
        }
    }

    public void OnPurchaseFinished(string key, SolreTraResult result)
    {
        if (this != null && this.gameObject != null && key == _gifts[_currentIndex].iapId)
        {
            _purchasing = false;
            loadingImage.SetActive(false);
            PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(result, _gifts[_currentIndex]));
            Close();
        }
    }

    protected override void Awake()
    {
        base.Awake();
        closeBtn.onClick.AddListener(Close);
        for (int i = 0; i < payBtns.Length; i++)
        {
            int index = i;
            payBtns[i].onClick.AddListener(() => Purchase(index));
        }
        EventManager.RegisterEvent(PromotionThanksGiving.EVENT_PURCHASE_STATE_CHANGED, UpdateView);
    }

    protected override void OnDestroy()
    {
        EventManager.UnregisterEvent(PromotionThanksGiving.EVENT_PURCHASE_STATE_CHANGED, UpdateView);
    }

    private void Update()
    {
        if (loadingImage.activeSelf)
        {
            Vector3 angles = loadingImage.transform.localEulerAngles;
            angles.z += Time.deltaTime * _loadingAngleSpeed;
            loadingImage.transform.localEulerAngles = angles;
        }
        int timeLeft = PromotionThanksGiving.Instance.GetCurrentGiftLeftTime();
        if (timeLeft > 0)
        {
            if (_lastTimeLeft != timeLeft)
            {
                textTimeLeft.text = UserInfo.FormatUnlimitedTime(timeLeft);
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
        _gifts = _popupPanelAnimInfo.data as IGameIapItem[];
        _source = _popupPanelAnimInfo.trackV4;
        _purchasing = false;
        UpdateView();
        Tracker.Instance.Track("giftBox", "BoxShow", _source, _gifts[0].iapKey, _gifts[0].iapId);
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

    private bool IsFree(int index)
    {
        return index == 0 || index == _gifts.Length - 1;
    }

    private bool IsPurchased(int index)
    {
        return PromotionThanksGiving.Instance.userModel.PurchasedIAPKeys.Contains(_gifts[index].iapKey);
    }

    /// <summary>
    /// A bought gift shows its mark and takes no click; the final gift takes one only once the three before it are bought.
    /// </summary>
    private void UpdateView()
    {
        bool othersBought = true;
        for (int i = 0; i < _gifts.Length; i++)
        {
            bool bought = IsPurchased(i);
            payBtns[i].enabled = !bought && (i < _gifts.Length - 1 || othersBought);
            alreadyPayObjs[i].SetActive(bought);
            if (!IsFree(i))
            {
                priceTexts[i].text = _gifts[i].priceString;
            }
            SystemAwardItemView[] views = awardsViews[i].GetComponentsInChildren<SystemAwardItemView>(true);
            for (int v = 0; v < views.Length; v++)
            {
                views[v].gameObject.SetActive(v < _gifts[i].awardItems.Count);
                if (v < _gifts[i].awardItems.Count)
                {
                    views[v].UpdateView(_gifts[i].awardItems[v]);
                }
            }
            othersBought = othersBought && bought;
        }
        loadingImage.SetActive(false);
    }
}
