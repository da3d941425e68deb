/*
 * Registers the Valentine sale as a promotion activity. It reports the activity type and display
 * name, names the single asset bundle to download, and returns the one user model created with the
 * controller. The public prefab path constants give other code the entry icon, the preview popup
 * and the buy popup to load.
 */
using QuabeRex;

public class ValentineSaleActivityController : PromotionActivityControllerBase
{
    public const string ENTRY_PREFAB_PATH = "Assets/Art/AbResources/Activity/ValentineSale/ValentineSale_Icon1.prefab";
    public const string PREOPEN_UI_PREFAB_PATH = "Assets/Art/AbResources/Activity/ValentineSale/ValentineSale_ForeshownPopup.prefab";
    public const string MAINUI_PREFAB_PATH = "Assets/Art/AbResources/Activity/ValentineSale/ValentineSale_BuyPopup.prefab";
    public const string AB_RES_NAME = "valentinesale.ab";
    ValentineSaleActivityUserModel _userModel = new ValentineSaleActivityUserModel();

    /// <summary>
    /// Builds a new one-element array on every call, holding AB_RES_NAME.
    /// </summary>
    protected override string[] GetDownloadResNames()
    {
        return new string[] { AB_RES_NAME };
    }

    // 获取活动类型
    public override ActivityType GetActivityType()
    {
        return ActivityType.ValentineSale;
    }

    // 获取活动名称
    public override string GetActivityName()
    {
        return "情人节礼包促销活动";
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }
}
