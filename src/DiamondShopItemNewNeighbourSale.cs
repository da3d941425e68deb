/*
 * Draws a new-neighbour sale row with price, name, icon, tag badges and a discount label from
 * GetOffStr. It overrides the base drawing without calling it, so the reward boxes are never
 * filled.
 */
using QuabeRex.Utils;
using QuabeRex.Purchase;
using UnityEngine;
using UnityEngine.UI;

public class DiamondShopItemNewNeighbourSale : DiamondShopItem
{
    [SerializeField] private UITextLanguage _textDiscount;
    protected override void UpdateItemInternal(IGameIapItem item)
    {
        price.text = item.priceString;
        Text_name.langKeyTail = item.iapKey;
        icon.SetImageWithSpriteNativeSize(AssetUtility.CreateIconImage(item.icon, "IAPDefault"));
        hotIcon.SetActive(item.iapTag == IAPTag.Hot);
        bestValueIcon.SetActive(item.iapTag == IAPTag.BestValue);
        if (limitedIcon != null) {
            limitedIcon.SetActive(item.iapTag == IAPTag.TimeLimited);
        }

        Text_name.langKeyTail = item.iapKey;
        _textDiscount.arg = item.GetOffStr();
    }
}
