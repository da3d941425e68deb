/*
 * Drives the Christmas sale popup, a ladder of four gifts. The first three gifts can be bought in
 * any order. The fourth can only be bought once those three are owned. Each button sets
 * _currentIndex before calling Purchase. The purchase callbacks compare their key with the item at
 * that index, then show or hide the loading spinner and close the panel. RefreshView reads
 * purchase state from PromotionChristmas when the panel is shown and whenever the purchase-state
 * event fires. The Spine animations compare the owned count with lastPurchasedNum on the user
 * model, so a rise plays once and is then stored.
 */
using System.Collections.Generic;
using QuabeRex.Purchase;
using QuabeRex.Utils;
using QuabeRex;
using Spine.Unity;
using UnityEngine.UI;
using UnityEngine;


public class ChristmasSaleActivityMainUI : PopupPanel, QuabeRex.Purchase.SolreTraManagerPurchaseListener
{
    public Button closeBtn;
    public Button firstPayBtn;
    public GameObject firstPayObj;
    public GameObject firstAlreadyPayObj;
    public Button secondPayBtn;
    public GameObject secondPayObj;
    public GameObject secondAlreadyPayObj;
    public UITextLanguage secondPriceOff;
    public Text secondCurPriceText;
    public Text secondOriginPriceText;
    public Button thirdPayBtn;
    public GameObject thirdPayObj;
    public GameObject thirdAlreadyPayObj;
    public UITextLanguage thirdPriceOff;
    public Text thirdCurPriceText;
    public Text thirdOriginPriceText;
    public Button fourthPayBtn;
    public SkeletonGraphic fourthPaySpine;
    public SkeletonGraphic progressSpine;
    public Button preViewBtn;
    public Text _leftTimeText;
    public GameObject loadingImg;
    
    private IGameIapItem _firstIapItem;
    private bool _isFirstPurchase;
    private IGameIapItem _secondIapItem;
    private bool _isSecondPurchase;
    private IGameIapItem _thirdIapItem;
    private bool _isThirdPurchase;
    private IGameIapItem _fourthIapItem;
    private bool _isFourthPurchase;
    private string _source;
    /// <summary>
    /// Slot of the gift the player last tapped, counted from 1. GetCurPurchaseItem and
    /// SyncLoadingImgPos read it. A value outside 1 to 4 falls back to the first gift, or leaves
    /// the spinner where it is.
    /// </summary>
    private int _currentIndex = 1;
    /// <summary>
    /// Set from OnPurchaseStarted until OnPurchaseFinished or UpdateView clears it. While it is
    /// set, the buttons, Purchase and Close do nothing.
    /// </summary>
    private bool _purchasing;
    /// <summary>
    /// Spinner rotation in degrees per second, applied in Update; at 60 frames per second the image
    /// turns about 3.3 degrees each frame.
    /// </summary>
    private float _loadingAngleSpeed = -200f;
    /// <summary>
    /// isFree only chooses the last argument given to PurchaseItem: Succ for the first and fourth
    /// gifts, None for the second and third. The tap is tracked with code "2" and the slot number
    /// before the request.
    /// </summary>
    public void Purchase(IGameIapItem itemValue, bool isFree)
    {
        // Ignores taps while a purchase is pending or while the panel is animating in or out.
        if (_purchasing || IsShowingOrHiding())
        { 
            return;
        }
        Tracker.Instance.TrackChristmasSaleBox("2", _source, _currentIndex.ToString());
        if (isFree)
        {
            SolreTraManager.Instance.PurchaseItem(itemValue.iapId, PaySourceVia.ChristmasSaleBox.ToString(), this, SolreTraResult.Succ);
        }
        else
        {
            SolreTraManager.Instance.PurchaseItem(itemValue.iapId, PaySourceVia.ChristmasSaleBox.ToString(), this, SolreTraResult.None);
        }
    }

    public void OnPurchaseStarted(string key)
    {
        // Reacts only when the started purchase belongs to the slot last tapped, so callbacks for
        // other items leave the spinner alone.
        if (key == GetCurPurchaseItem().iapId)
        {
            _purchasing = true;
            SyncLoadingImgPos();
        }
    }

    public void OnPurchaseFinished(string key, SolreTraResult result)
    {
        // The callback can arrive after the panel is destroyed. Unity's overloaded equality
        // reports a destroyed object as null, so this returns before touching any UI.
        if (this == null || this.gameObject == null)
        {
            return;
        }
        
        if (key == GetCurPurchaseItem().iapId)
        {
            // Must be cleared before Close, because Close returns early while a purchase is marked
            // as running.
            _purchasing = false;
            loadingImg.SetActive(false);
            // The prompt is built from the item _currentIndex points at, the same item whose key
            // was matched above.
            PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(result, GetCurPurchaseItem()));
            Close();
        }
    }
    
    public void Close()
    {
        if (_purchasing)
        {
            return;
        }
        if (this == null || this.gameObject == null)
        {
            return;
        }
        // Tracked with code "4" and no slot. The hide uses the Close type, while the preview path
        // uses Goto.
        Tracker.Instance.TrackChristmasSaleBox("4", _source, string.Empty);
        PopupPanelManager.Current.HideChristmasSaleMainUI(this, PopupPanelCloseType.Close);
    }
    
    protected override void Awake()
    {
        base.Awake();
        closeBtn.onClick.AddListener(Close);
        // The first and fourth gifts go through Purchase with isFree true, the second and third
        // with false.
        firstPayBtn.onClick.AddListener(()=>
        {
            if (_purchasing)
                return;
            _currentIndex = 1;
            Purchase(_firstIapItem, true);
        });
        secondPayBtn.onClick.AddListener(()=>
        {
            if (_purchasing)
                return;
            _currentIndex = 2;
            Purchase(_secondIapItem, false);
        });
        thirdPayBtn.onClick.AddListener(()=>
        {
            if (_purchasing)
                return;
            _currentIndex = 3;
            Purchase(_thirdIapItem, false);
        });
        
        fourthPayBtn.onClick.AddListener(()=>
        {
            if (_purchasing)
                return;
            // If any of the first three gifts is still unowned, tapping the fourth slot opens the
            // skin preview instead of buying.
            if (_isFirstPurchase && _isSecondPurchase && _isThirdPurchase)
            {
                _currentIndex = 4;
                Purchase(_fourthIapItem, true);
            }
            else
            {
                OnClickPreview();
            }
        });
        preViewBtn.onClick.AddListener(OnClickPreview);
        EventManager.RegisterEvent("PromotionChristmas.PurchaseStateChanged", RefreshView);
    }
    

    /// <summary>
    /// Collects the subtype of every Skin award in the fourth gift, starts the skin preview and
    /// hides this panel with the Goto type. When the preview's callback runs, it reopens the main
    /// UI only if PromotionChristmas still exists and can show. A gift with no skin awards starts
    /// the preview with an empty list.
    /// </summary>
    private void OnClickPreview()
    {
        Tracker.Instance.TrackChristmasSaleBox("3",_source, "4");
        List<string> skins = new List<string>();
        for (int i = 0; i < _fourthIapItem.awardItems.Count; ++i)
        {
            if (_fourthIapItem.awardItems[i].type == SysteItemType.Skin)
            {
                skins.Add(_fourthIapItem.awardItems[i].subType.ToString());
            }
        }
        
        HopEnvController.Current.StartPreviewSkins(true, skins, ()=>
        {
                if (PromotionChristmas.Instance!=null && PromotionChristmas.Instance.CanShow)
                {
                    PromotionChristmas.Instance.OpenMainUI(1,false);
                }

        }, "ChristmasSale", string.Empty);
        PopupPanelManager.Current.HideChristmasSaleMainUI(this, PopupPanelCloseType.Goto);
    }

    /// <summary>
    /// Redraws the countdown every frame, clamping negative remaining time to zero, so an expired
    /// gift shows zero. This method never closes the panel.
    /// </summary>
    void Update()
    {
        if (loadingImg.activeSelf)
        {
            Vector3 eulerAngles = loadingImg.transform.localEulerAngles;
            eulerAngles.z += Time.deltaTime * _loadingAngleSpeed;
            loadingImg.transform.localEulerAngles = eulerAngles;
        }
        if (_leftTimeText != null)
        {
            int leftTime = PromotionChristmas.Instance.GetCurrentGiftLeftTime();
            leftTime = Mathf.Max(0, leftTime);
            _leftTimeText.text = UserInfo.FormatUnlimitedTime(leftTime);
        }
    }

    protected override void OnDestroy()
    {
        // Pairs with the registration in Awake so the event no longer calls RefreshView on a
        // destroyed panel.
        EventManager.UnregisterEvent("PromotionChristmas.PurchaseStateChanged", RefreshView);
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // Closes before any field reads the promotion when PromotionChristmas has no instance.
        if (PromotionChristmas.Instance == null)
        {
            Close();
            return;
        }
        _currentIndex = 1;
        // Source is "1" when the panel was opened with trackV4 "ClickBtn" and "0" otherwise. It is
        // sent with every tracking call this panel makes.
        _source = _popupPanelAnimInfo.trackV4 == "ClickBtn" ? "1" : "0";
        RefreshView();
        Tracker.Instance.TrackChristmasSaleBox("1", _source, string.Empty);
    }

    /// <summary>
    /// Counts owned gifts among the first three (0 to 3) and animates against the stored
    /// lastPurchasedNum. Example: with 1 stored and 2 now owned, it plays "1_2", loops "still_2"
    /// and stores 2. A jump from 0 to 2 also plays only "1_2".
    /// </summary>
    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
        int purchasedNum = 0;
        if (_isFirstPurchase)
        {
            ++purchasedNum;
        }
        if (_isSecondPurchase)
        {
            ++purchasedNum;
        }
        if (_isThirdPurchase)
        {
            ++purchasedNum;
        }
        fourthPayBtn.enabled = true;
        // Must run before lastPurchasedNum is updated below. Otherwise the stored value would
        // already be 3 and "strike_1" would never play.
        if (((ChristmasSaleActivityUserModel)PromotionChristmas.Instance.userModel).lastPurchasedNum != 3 && purchasedNum == 3)
        {
            fourthPaySpine.AnimationState.Data.DefaultMix = 0.0f;
            fourthPaySpine.AnimationState.SetAnimation(0, "strike_1", false);
            fourthPaySpine.AnimationState.Data.DefaultMix = 0.0f;
            fourthPaySpine.AnimationState.AddAnimation(0, "still_2", true,0.0f);
        }
        
        // The purchasedNum > 0 check keeps the transition name from ever becoming "-1_0".
        if (purchasedNum > 0 && purchasedNum > ((ChristmasSaleActivityUserModel)PromotionChristmas.Instance.userModel).lastPurchasedNum)
        {
            progressSpine.AnimationState.Data.DefaultMix = 0.0f;
            progressSpine.AnimationState.SetAnimation(0, (purchasedNum - 1).ToString() + "_" + purchasedNum, false);
            progressSpine.AnimationState.Data.DefaultMix = 0.0f;
            progressSpine.AnimationState.AddAnimation(0, "still_" + purchasedNum, true,0.0f);
            ((ChristmasSaleActivityUserModel)PromotionChristmas.Instance.userModel).lastPurchasedNum = purchasedNum;
        }
        else
        {
            // When nothing new was bought, jumps straight to the looping still pose for the
            // current count, with no blend.
            progressSpine.AnimationState.Data.DefaultMix = 0f;
            progressSpine.AnimationState.SetAnimation(0, "still_" + purchasedNum, true);
        }
    }

    /// <summary>
    /// Reports the escape as handled after asking the panel to close; Close still does nothing
    /// while a purchase is pending.
    /// </summary>
    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        Close();
        return true;
    }

    /// <summary>
    /// Re-reads the gift data first. Once the fourth gift is owned, the panel closes instead of
    /// redrawing.
    /// </summary>
    private void RefreshView()
    {
        InitGift();
        if (_isFourthPurchase)
        {
            Close();
            return;
        }
        UpdateView();
    }

    /// <summary>
    /// Takes a snapshot of all four gifts and their purchased flags, which PromotionChristmas keys
    /// "1" to "4".
    /// </summary>
    private void InitGift()
    {
        _firstIapItem = PromotionChristmas.Instance.FirstGift;
        _isFirstPurchase = PromotionChristmas.Instance.HasPurchasedGift("1");
        _secondIapItem = PromotionChristmas.Instance.SecondGift;
        _isSecondPurchase = PromotionChristmas.Instance.HasPurchasedGift("2");
        _thirdIapItem = PromotionChristmas.Instance.ThirdGift;
        _isThirdPurchase = PromotionChristmas.Instance.HasPurchasedGift("3");
        _fourthIapItem = PromotionChristmas.Instance.FourthGift;
        _isFourthPurchase = PromotionChristmas.Instance.HasPurchasedGift("4");
    }

    /// <summary>
    /// Clears any pending purchase and hides the spinner. Then switches each of the first three
    /// slots between its buy object and its already-bought object.
    /// </summary>
    private void UpdateView()
    {
        loadingImg.SetActive(false);
        _purchasing = false;
        if (_isFirstPurchase)
        {
            firstPayBtn.enabled = false;
            firstAlreadyPayObj.SetActive(true);
            firstPayObj.SetActive(false);
        }
        else
        {
            firstPayBtn.enabled = true;
            firstAlreadyPayObj.SetActive(false);
            firstPayObj.SetActive(true);
        }

        if (_isSecondPurchase)
        {
            secondPayBtn.enabled = false;
            secondAlreadyPayObj.SetActive(true);
            secondPayObj.SetActive(false);
        }
        else
        {
            secondPayBtn.enabled = true;
            secondAlreadyPayObj.SetActive(false);
            secondPayObj.SetActive(true);
        }
        string secondItemPrice = _secondIapItem.priceString;
        secondCurPriceText.text = secondItemPrice;
        string secondItemOriginPrice = _secondIapItem.originPriceString;
        // Falls back to the current price when no original price is set, so the original-price
        // label is never blank.
        secondItemOriginPrice = string.IsNullOrEmpty(secondItemOriginPrice) ? secondItemPrice : secondItemOriginPrice;
        secondOriginPriceText.text = secondItemOriginPrice;
        secondPriceOff.arg = _secondIapItem.GetOffStr();

        if (_isThirdPurchase)
        {
            thirdPayBtn.enabled = false;
            thirdAlreadyPayObj.SetActive(true);
            thirdPayObj.SetActive(false);
        }
        else
        {
            thirdPayBtn.enabled = true;
            thirdAlreadyPayObj.SetActive(false);
            thirdPayObj.SetActive(true);
        }
        string thirdItemPrice = _thirdIapItem.priceString;
        thirdCurPriceText.text = thirdItemPrice;
        string thirdItemOriginPrice = _thirdIapItem.originPriceString;
        thirdItemOriginPrice = string.IsNullOrEmpty(thirdItemOriginPrice) ? thirdItemPrice : thirdItemOriginPrice;
        thirdOriginPriceText.text = thirdItemOriginPrice;
        thirdPriceOff.arg = _thirdIapItem.GetOffStr();
        
        progressSpine.AnimationState.Data.DefaultMix = 0.0f;
        // Uses the stored lastPurchasedNum, not the fresh count, so OnShowEffectDone can animate
        // from the previous state to the current one.
        progressSpine.AnimationState.SetAnimation(0, "still_" + ((ChristmasSaleActivityUserModel)PromotionChristmas.Instance.userModel).lastPurchasedNum, true);
        fourthPaySpine.AnimationState.Data.DefaultMix = 0.0f;
        // Shows "still_2" once three purchases have been recorded and "still_1" otherwise,
        // matching the "strike_1" to "still_2" sequence in OnShowEffectDone.
        if (((ChristmasSaleActivityUserModel)PromotionChristmas.Instance.userModel).lastPurchasedNum == 3)
        {
            fourthPaySpine.AnimationState.SetAnimation(0, "still_2", true);
        }
        else
        {
            fourthPaySpine.AnimationState.SetAnimation(0, "still_1", true);
        }
    }

    /// <summary>
    /// Maps _currentIndex to its gift; for example, 3 gives _thirdIapItem. Any other value returns
    /// the first gift.
    /// </summary>
    private IGameIapItem GetCurPurchaseItem()
    {
        if (_currentIndex == 1)
        {
            return _firstIapItem;
        }
        else if (_currentIndex == 2)
        {
            return _secondIapItem;
        }
        else if (_currentIndex == 3)
        {
            return _thirdIapItem;
        }
        else if (_currentIndex == 4)
        {
            return _fourthIapItem;
        }
        return _firstIapItem;
    }

    /// <summary>
    /// Moves the spinner over the tapped slot and shows it. The x position runs from -671 for slot
    /// 1 to 642 for slot 4, all at y -310. An index outside 1 to 4 keeps the previous position.
    /// </summary>
    private void SyncLoadingImgPos()
    {
        if (_currentIndex == 1)
        {
            loadingImg.GetComponent<RectTransform>().anchoredPosition = new Vector2(-671, -310);
        }
        else if (_currentIndex == 2)
        {
            loadingImg.GetComponent<RectTransform>().anchoredPosition = new Vector2(-276, -310);
        }
        else if (_currentIndex == 3)
        {
            loadingImg.GetComponent<RectTransform>().anchoredPosition = new Vector2(135, -310);
        }
        else if (_currentIndex == 4)
        {
            loadingImg.GetComponent<RectTransform>().anchoredPosition = new Vector2(642, -310);
        }
        loadingImg.SetActive(true);
    }
}
