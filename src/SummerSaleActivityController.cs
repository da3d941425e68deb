/*
 * Provides the summer sale promotion's setup: the prefab paths for its entry, pre-open and buy
 * popups, the asset bundle to download, its activity type and a display name. It also holds the
 * activity's user model, which is created together with the controller and returned by
 * GetUserModel.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public class SummerSaleActivityController : PromotionActivityControllerBase
{
    public const string ENTRY_PREFAB_PATH = ResPath.SummerSaleDir + "SummerSaleEntry.prefab";
    public const string PREOPEN_UI_PREFAB_PATH = ResPath.SummerSaleDir + "SummerSale_ForeshownPopup.prefab";
    public const string MAINUI_PREFAB_PATH = ResPath.SummerSaleDir + "SummerSale_BuyPopup.prefab";

    private SummerSaleActivityUserModel _userModel = new SummerSaleActivityUserModel();

    protected override string[] GetDownloadResNames()
    {
        return new string[]{
            ResPath.SummerSaleAssetName
        };
    }
    
    public override ActivityType GetActivityType()
    {
        return ActivityType.Feature_Summer_Sale;
    }

    public override string GetActivityName()
    {
        return "夏日礼包促销活动";
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }
}
