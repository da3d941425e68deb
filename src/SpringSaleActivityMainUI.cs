/*
 * Shows the spring sale purchase popup, with one item view per tree gift, a countdown and a help
 * button. On show, UpdateView looks up each tree's IAP item, wires its buy button only while that
 * gift is still unbought, and fills in the remaining time. A click starts the purchase through
 * SolreTraManager with this panel as listener. The callbacks then match the returned key against
 * the item views. The _isPurchasing flag is shared by all of these: it blocks closing, escape,
 * help and further buys until OnPurchaseFinished clears it.
 */
using System;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Purchase;
using Tracking;
using UnityEngine;
using UnityEngine.UI;

public class SpringSaleActivityMainUI : PopupPanel, SolreTraManagerPurchaseListener
{
    public Text textTimeLeft;
    private string _source;
    private bool _isPurchasing = false;
    /// <summary>
    /// Starts at -1 so the first time value read always differs from it and gets written to the
    /// label.
    /// </summary>
    private int _lastTimeLeft = -1;

    public List<SpringSaleActivityIAPItemUI> iapItemUIs = new List<SpringSaleActivityIAPItemUI>();

    public void OnPurchaseStarted(string key)
    {
        // Only the item whose IapItem.iapId equals the key shows the started state, and the first
        // match ends the search. A key for no shown item changes nothing.
        for (int i = 0; i < iapItemUIs.Count; ++i)
        {
            if (iapItemUIs[i].IapItem != null && key == iapItemUIs[i].IapItem.iapId)
            {
                iapItemUIs[i].OnPurchaseStarted();
                _isPurchasing = true;
                break;
            }
        }
    }
    
    /// <summary>
    /// iap支付回调,表示扣费流程已经结束.
    /// </summary>
    public void OnPurchaseFinished(string key, SolreTraResult result)
    {
        // The Unity null check covers a callback that arrives after this panel's object has been
        // destroyed.
        if (this != null && gameObject != null)
        {
            for (int i = 0; i < iapItemUIs.Count; ++i)
            {
                if (iapItemUIs[i].IapItem != null && key == iapItemUIs[i].IapItem.iapId)
                {
                    iapItemUIs[i].OnPurchaseFinished(result, CanPurchaseGift(iapItemUIs[i].treeType));
                    // The flag is cleared before Close(), because Close() does nothing while a
                    // purchase is marked as running.
                    _isPurchasing = false;
                    Close();
                    PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(result, iapItemUIs[i].IapItem, null, null));
                    break;
                }
            }
        }
    }
    
    public void Close()
    {
        // While a purchase is in flight the close request is dropped. Update keeps calling Close()
        // every frame once time runs out, so the panel closes on the first frame after the
        // purchase ends.
        if (!purchasing)
        {
            if (this != null && gameObject != null)
            {
                PopupPanelManager.Current.HidePromotionUI(this, PopupPanelCloseType.Close, PromotionSpring.Instance.MainUIType);
            }
        }
    }
    
    public void OnButtonHelpClick()
    {
        if (!purchasing)
        {
            Tracker.Instance.TrackSpringSaleMainUI(TrackingConst.SpringSale_MainUI_Help_Action, _source, string.Empty);
            // This panel closes first. The info panel is told it came from here, so its own
            // CloseView can reopen this promotion.
            Close();
            SpringTreeInfoUI.OpenView(TrackingConst.SpringSale_TreeInfo_Source_MainUI);
        }
    }
    
	void Update()
    {
        int currentLeftTime = PromotionSpring.Instance.GetCurrentGiftLeftTime();
        // A left time of zero or less closes the panel. Otherwise the label is rewritten only when
        // the whole-number value changes, not on every frame.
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
        // The tracking source comes from the anim info the panel was opened with. The show, close
        // and pay events all reuse it.
        _source = _popupPanelAnimInfo.trackV4;
        UpdateView();
        Tracker.Instance.TrackSpringSaleMainUI(TrackingConst.SpringSale_MainUI_Show_Action, _source, string.Empty);
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        Tracker.Instance.TrackSpringSaleMainUI(TrackingConst.SpringSale_MainUI_Close_Action, _source, string.Empty);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }

        // Escape is refused during a purchase. Otherwise the panel closes itself and reports that
        // escape was handled.
        if (purchasing)
        {
            return false;
        }
        Close();
        return true;
    }

    private void UpdateView()
    {
        for (int i = 0; i < iapItemUIs.Count; ++i)
        {
            // Tree types with no configured IAP item are skipped, so their view keeps whatever it
            // showed before.
            var item = GetPayItemForTree(iapItemUIs[i].treeType);
            if (item != null)
            {
                // Old listeners are removed first, so showing the panel again does not stack
                // handlers and buy twice per click. A gift that was already bought ends up with no
                // listener at all.
                iapItemUIs[i].purchaseBtn.onClick.RemoveAllListeners();
                bool active = CanPurchaseGift(iapItemUIs[i].treeType);
                if (active)
                {
                    // Because item is declared inside the loop, each lambda captures its own
                    // tree's item.
                    iapItemUIs[i].purchaseBtn.onClick.AddListener(() => { OnButtonPurchaseClicked(item); });
                }
                iapItemUIs[i].Refresh(item, active);
            }
        }

        // The label is set once here, so it is correct before the first Update runs.
        int currentLeftTime = PromotionSpring.Instance.GetCurrentGiftLeftTime();
        if (_lastTimeLeft != currentLeftTime)
        {
            textTimeLeft.text = UserInfo.FormatUnlimitedTime(Mathf.Max(0, currentLeftTime));
            _lastTimeLeft = currentLeftTime;
        }
    }

    public bool CanPurchaseGift(SpringTreeType treeType)
    {
        // Returns false when the user model is missing, when the tree's key is already in
        // PurchasedIAPKeys, or for any tree type other than Apple, Cherry and Cacao.
        var _userModel = QuabeRex.Singleton<ActivityManager>.Instance.GetUserModel<SpringSaleActivityUserModel>(ActivityType.Feature_Spring_Sale);
        if (treeType == SpringTreeType.Apple)
        {
            return _userModel != null && !_userModel.PurchasedIAPKeys.Contains(PromotionSpring.IAP_KEY_GIFT_APPLE);
        }
        else if (treeType == SpringTreeType.Cherry)
        {
            return _userModel != null && !_userModel.PurchasedIAPKeys.Contains(PromotionSpring.IAP_KEY_GIFT_CHERRY);
        }
        else if (treeType == SpringTreeType.Cacao)
        {
            return _userModel != null && !_userModel.PurchasedIAPKeys.Contains(PromotionSpring.IAP_KEY_GIFT_CACAO);
        }
        return false;
    }

    /// <summary>
    /// Maps each tree to the same key CanPurchaseGift checks: Apple, Cherry and Cacao to their
    /// PromotionSpring keys.
    /// </summary>
    IGameIapItem GetPayItemForTree(SpringTreeType treeType)
    {
        if (treeType == SpringTreeType.Apple) 
            { return GameIAPConfig.Instance.GetIAPItemByKey(PromotionSpring.IAP_KEY_GIFT_APPLE); }
        if (treeType == SpringTreeType.Cherry) 
            { return GameIAPConfig.Instance.GetIAPItemByKey(PromotionSpring.IAP_KEY_GIFT_CHERRY); }
        if (treeType == SpringTreeType.Cacao) 
            { return GameIAPConfig.Instance.GetIAPItemByKey(PromotionSpring.IAP_KEY_GIFT_CACAO); }
        return null;
    }
    
    private bool purchasing
    {
        get { return _isPurchasing; }
    }
    
    void OnButtonPurchaseClicked(IGameIapItem iapItem)
    {
        // The flag is set before PurchaseItem is called, so a second tap before OnPurchaseStarted
        // arrives is ignored.
        if (!_isPurchasing)
        {
            if (iapItem != null)
            {
                _isPurchasing = true;
                Tracker.Instance.TrackSpringSaleMainUI(TrackingConst.SpringSale_MainUI_Pay_Action, _source, iapItem.iapKey);
                SolreTraManager.Instance.PurchaseItem(iapItem.iapId, PaySourceVia.SpringSaleBox.ToString(), 
                    this, SolreTraResult.None);
            }
        }
    }
}
