/*
 * Activity controller for the new-year sale. It reports the Feature_NewYear_Sale type, one asset
 * bundle to download, a display name and its own user model. It also holds the prefab paths,
 * including the entry path read by PromotionNewYear.MapButtonPath.
 */
using QuabeRex;
using UnityEngine;

public class NewYearActivityController : PromotionActivityControllerBase {
    public const string ENTRY_PREFAB_PATH = "Assets/Art/AbResources/Activity/NewYearSale/NewYearSaleEntry.prefab";
    public const string MAINUI_PREFAB_PATH = "Assets/Art/AbResources/Activity/NewYearSale/NewYearSale_BuyPopup.prefab";
    public const string PRE_OPEN_UI_PREFAB_PATH = "Assets/Art/AbResources/Activity/NewYearSale/NewYearSale_ForeshownPopup.prefab";
    /// <summary>
    /// A single instance is created per controller and returned on every GetUserModel call.
    /// </summary>
    private NewYearActivityUserModel _userModel = new NewYearActivityUserModel();

    protected override string[] GetDownloadResNames() {
        return new string[1] { "newyearsale.ab" };
    }

    public override ActivityType GetActivityType() {
        return ActivityType.Feature_NewYear_Sale;
    }

    public override string GetActivityName() {
        return "新年礼包促销活动";
    }

    public override ActivityUserModel GetUserModel() {
        return _userModel;
    }
}
