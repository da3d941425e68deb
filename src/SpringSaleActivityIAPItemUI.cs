/*
 * Serializable bundle of UI references for one spring-tree in-app purchase offer. Refresh stores
 * the item and fills price texts and award slots from it. It also switches between the
 * not-purchased and purchased backgrounds. OnPurchaseStarted shows the loading image.
 * OnPurchaseFinished hides that image and switches the backgrounds based on the result.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Purchase;

[System.Serializable]
public class SpringSaleActivityIAPItemUI
{
    public SpringTreeType treeType;
    public Button purchaseBtn;
    public GameObject notPurchasedBg;
    public GameObject purchasedBg;
    public GameObject loadingImage;
    public Text textPrice;
    public Text textOriginalPrice;
    public UITextLanguage textOffPrice;
    public SystemAwardItemView goldAwardItemView;
    public List<SystemAwardItemView> awardItemViews = new List<SystemAwardItemView>();

    [System.NonSerialized]
    public IGameIapItem IapItem;

    public void Refresh(IGameIapItem thePayItem, bool canPurchase)
    {
        IapItem = thePayItem;
        textPrice.text = IapItem.priceString;
        textOriginalPrice.text = IapItem.originPriceString;
        textOffPrice.arg = IapItem.GetOffStr();
        // Any spinner left from an earlier purchase attempt is cleared on every refresh.
        loadingImage.gameObject.SetActive(false);

        notPurchasedBg.SetActive(canPurchase);
        purchasedBg.SetActive(!canPurchase);

        // All award views are hidden first, so slots left over from a previous item do not stay
        // visible.
        goldAwardItemView.gameObject.SetActive(false);
        for (int i = 0; i < awardItemViews.Count; i++)
        {
            awardItemViews[i].gameObject.SetActive(false);
        }
        // Diamond awards go to the single gold view, and a later diamond replaces an earlier one.
        // Other awards fill awardItemViews in order. The loop stops once those views are full:
        // with 3 views and awards [Diamond, A, B, C, D], the gold view shows Diamond, the views
        // show A, B and C, and D is skipped.
        for (int i = 0, j = 0; i < IapItem.awardItems.Count && j < awardItemViews.Count; i++)
        {
            var awardItem = IapItem.awardItems[i];
            if (awardItem.type == SysteItemType.Diamond)
            {
                goldAwardItemView.UpdateView(awardItem);
                goldAwardItemView.gameObject.SetActive(true);
            }
            else
            {
                awardItemViews[j].UpdateView(awardItem);
                awardItemViews[j].gameObject.SetActive(true);
                j++;
            }
        }
        if (!canPurchase)
        {
            // Once the item cannot be bought, its click listeners are dropped, and nothing here
            // adds them back.
            purchaseBtn.onClick.RemoveAllListeners();
        }
    }
    public void OnPurchaseStarted()
    {
        loadingImage.gameObject.SetActive(true);
    }
    public void OnPurchaseFinished(SolreTraResult result, bool canPurchase)
    {
        loadingImage.gameObject.SetActive(false);
        // Counts as purchased on success, or when the item was already unavailable; a failed
        // result while still purchasable keeps the not-purchased look.
        bool realPurchase = (result == SolreTraResult.Success || !canPurchase);
        notPurchasedBg.SetActive(!realPurchase);
        purchasedBg.SetActive(realPurchase);

        if (realPurchase)
        {
            purchaseBtn.onClick.RemoveAllListeners();
        }
    }
}
