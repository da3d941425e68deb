/*
 * Carries the pay source, optional extra data and back type for opening the diamond shop, and
 * takes the shop IAP item list from the config when constructed.
 */
using System.Collections.Generic;
using QuabeRex.Purchase;

public class DiamondShopBoxInfo
{
    public PaySourceVia paySourceVia;
    public object data;
    public System.Type backType;
    public List<IGameShopIapItem> shopItemList;

    public DiamondShopBoxInfo(PaySourceVia paySourceVia_, object data_ = null, System.Type backType_ = null)
    {
        paySourceVia = paySourceVia_;
        data = data_;
        backType = backType_;

        this.shopItemList = GameShopIAPConfig.Instance.shopIAPItems;
    }
}
