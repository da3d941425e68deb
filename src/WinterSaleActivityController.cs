/*
 * Registers the winter sale as a promotion activity with type Feature_Winter_Sale and its display
 * name. It also names one asset bundle to download and returns a single user model created with
 * the controller. The public prefab paths point at its entry, preview and buy popups.
 */
using QuabeRex;

public class WinterSaleActivityController : PromotionActivityControllerBase
{
    public const string ENTRY_PREFAB_PATH = "Assets/Art/AbResources/Activity/WinterSale/WinterSaleEntry.prefab";
    public const string PREOPEN_UI_PREFAB_PATH = "Assets/Art/AbResources/Activity/WinterSale/WinterSale_ForeshownPopup.prefab";
    public const string MAINUI_PREFAB_PATH = "Assets/Art/AbResources/Activity/WinterSale/WinterSale_BuyPopup.prefab";

    WinterSaleActivityUserModel _userModel = new WinterSaleActivityUserModel();

    protected override string[] GetDownloadResNames()
    {
        // Builds a new one-element array on every call.
        return new string[] { "wintersale.ab" };
    }

    // 获取活动类型
    public override ActivityType GetActivityType()
    {
        return ActivityType.Feature_Winter_Sale;
    }

    // 获取活动名称
    public override string GetActivityName()
    {
        return "冬季礼包促销活动";
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }
}
