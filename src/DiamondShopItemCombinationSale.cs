/*
 * Draws a bundle offer row in the diamond shop: a prefab icon chosen by the item's icon name, a
 * discount label, the diamond amount and up to four other rewards in fixed slots.
 * UpdateItemInternal replaces the base drawing entirely, so the base InfoList boxes are not used
 * here. UpdateAwardItems splits diamonds from the other rewards and asks GetVisibleAwardItemViews
 * for the slots that match their count. It then toggles the two slot groups and fills the slots in
 * award order.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using QuabeRex.Purchase;
using System;

public class DiamondShopItemCombinationSale : DiamondShopItem
{
    [SerializeField] private Transform _transIconContainer = null;
    [SerializeField] private Text _textDiamondCount = null;
    [SerializeField] private UITextLanguage _textDiscount = null;
    [SerializeField] private GameObject _awardItemGroup1 = null;
    [SerializeField] private GameObject _awardItemGroup2 = null;
    /// <summary>
    /// Needs at least four entries: slots 0 to 3 are picked by GetVisibleAwardItemViews, and slot 2
    /// decides the second group.
    /// </summary>
    [SerializeField] private List<SystemAwardItemView> _awardItemViews = new List<SystemAwardItemView>();
    /// <summary>
    /// Instance of the current icon prefab, named after item.icon so the next update can tell
    /// whether it can be kept.
    /// </summary>
    private GameObject _iconObj = null;
    /// <summary>
    /// Reused buffer returned by GetVisibleAwardItemViews; its contents are replaced on every call.
    /// </summary>
    private List<SystemAwardItemView> _visibleAwardItemViews = new List<SystemAwardItemView>();

    protected override void UpdateItemInternal(IGameIapItem item)
    {
        price.text = item.priceString;
        Text_name.langKeyTail = item.iapKey;
        hotIcon.SetActive(item.iapTag == IAPTag.Hot);
        bestValueIcon.SetActive(item.iapTag == IAPTag.BestValue);
        if (limitedIcon != null) {
            limitedIcon.SetActive(item.iapTag == IAPTag.TimeLimited);
        }

        Text_name.langKeyTail = item.iapKey;
        _textDiscount.arg = item.GetOffStr();

        string path = null;
        // The icon prefix picks the asset folder. Tea and Sofa icons load a prefab named after the
        // icon plus "Shop"; Package and Clock icons load one named after the icon itself. For
        // example, "ASetofNewSales_TeaIcon1" resolves to
        // ASetofNewSales_Tea/ASetofNewSales_TeaIcon1Shop.prefab.
        if (item.icon.StartsWith("ASetofNewSales_TeaIcon")) {
            path = string.Format("Assets/Art/AbResources/Activity/ASetofNewSales_Tea/{0}Shop.prefab", item.icon);
        } else if (item.icon.StartsWith("ASetofNewSales_SofaIcon")) {
            path = string.Format("Assets/Art/AbResources/Activity/ASetofNewSales_Sofa/{0}Shop.prefab", item.icon);
        } else if (item.icon.StartsWith("ASetofNewSales_PackageIcon")) {
            path = string.Format("Assets/Art/AbResources/Activity/ASetofNewSales_Package/{0}.prefab", item.icon);
        } else if (item.icon.StartsWith("ASetofNewSales_ClockIcon")) {
            path = string.Format("Assets/Art/AbResources/Activity/ASetofNewSales_Clock/{0}.prefab", item.icon);
        }
        // A cached icon for a different item is destroyed so it is rebuilt below; an icon with the
        // same name is kept as is.
        if (_iconObj != null && _iconObj.name != item.icon) {
            GameObject.DestroyObject(_iconObj);
            _iconObj = null;
        }
        if (_iconObj == null) {
            _iconObj = AssetUtility.InstantiatePrefab(path);
            // The local transform is reset after reparenting so the prefab sits at the container's
            // origin at unit scale with no rotation.
            _iconObj.transform.SetParent(_transIconContainer);
            _iconObj.transform.localPosition = Vector3.zero;
            _iconObj.transform.localScale = Vector3.one;
            _iconObj.transform.localRotation = Quaternion.identity;
            _iconObj.name = item.icon;
        }

        UpdateAwardItems(item);
    }

    private void UpdateAwardItems(IGameIapItem item)
    {
        int awardCount = 0;
        // Diamond awards go to their own text (the last one wins if there are several), and only
        // the rest are counted for slots.
        for (int i = 0; i < item.awardItems.Count; i++) {
            SystemAwardItem awardItem = item.awardItems[i];
            if (awardItem.type == SysteItemType.Diamond) {
                _textDiamondCount.text = awardItem.numToString();
            } else {
                awardCount++;
            }
        }

        List<SystemAwardItemView> visibleAwardItemViews = GetVisibleAwardItemViews(awardCount);
        // Group one is shown whenever slot 0 is used, and group two whenever slot 2 is used. With
        // one award, only group one is on.
        _awardItemGroup1.SetActive(visibleAwardItemViews.Contains(_awardItemViews[0]));
        _awardItemGroup2.SetActive(visibleAwardItemViews.Contains(_awardItemViews[2]));

        // All slots are hidden first so slots left from a previous item with more rewards do not
        // stay visible.
        for (int i = 0; i < _awardItemViews.Count; i++) {
            _awardItemViews[i].gameObject.SetActive(false);
        }

        int index = 0;
        // Non-diamond awards fill the chosen slots in order. For example, with awards [Diamond, A,
        // B], A goes to slot 0 and B to slot 2.
        for (int i = 0; i < item.awardItems.Count; i++) {
            SystemAwardItem awardItem = item.awardItems[i];
            if (awardItem.type != SysteItemType.Diamond) {
                SystemAwardItemView assemblyItemview = visibleAwardItemViews[index];
                assemblyItemview.UpdateView(awardItem);
                assemblyItemview.gameObject.SetActive(true);
                RectTransform rectTransform = assemblyItemview.transform.Find("PropIcon") as RectTransform;
                if (rectTransform != null) {
                    // Unlimited energy icons get a shorter 105 by 80 box; every other reward uses
                    // 105 by 123.
                    rectTransform.sizeDelta = awardItem.type == SysteItemType.UnlimitEnergy ? new Vector2(105f, 80f) : new Vector2(105f, 123f);
                }                
                index++;
            }
        }
    }

    private List<SystemAwardItemView> GetVisibleAwardItemViews(int awardCount)
    {
        _visibleAwardItemViews.Clear();

        // Maps the reward count to slots: 1 uses slot 0; 2 uses 0 and 2; 3 uses 0, 2 and 3; 4 uses
        // all four. Any other count gives an empty list, so more than four non-diamond rewards
        // cannot be placed.
        if (awardCount == 1) {
            _visibleAwardItemViews.Add(_awardItemViews[0]);
        } else if (awardCount == 2) {
            _visibleAwardItemViews.Add(_awardItemViews[0]);
            _visibleAwardItemViews.Add(_awardItemViews[2]);
        } else if (awardCount == 3) {
            _visibleAwardItemViews.Add(_awardItemViews[0]);
            _visibleAwardItemViews.Add(_awardItemViews[2]);
            _visibleAwardItemViews.Add(_awardItemViews[3]);
        } else if (awardCount == 4) {
            _visibleAwardItemViews.Add(_awardItemViews[0]);
            _visibleAwardItemViews.Add(_awardItemViews[1]);
            _visibleAwardItemViews.Add(_awardItemViews[2]);
            _visibleAwardItemViews.Add(_awardItemViews[3]);
        }

        return _visibleAwardItemViews;
    }
}
