/*
 * Registers the package combination sale with the activity system. It supplies its type, display
 * name and the entry and main prefab paths. It also lists two bundles to download, one shared with
 * the clock sale, and holds one user model.
 */
using UnityEngine;

public class CombinationPackageSaleActivityController : PromotionActivityControllerBase
{
    public const string ENTRY_PREFAB_PATH =
        "Assets/Art/AbResources/Activity/ASetofNewSales_Package/ASetofNewSales_PackageEntry.prefab";

    public const string MAINUI_PREFAB_PATH =
        "Assets/Art/AbResources/Activity/ASetofNewSales_Package/ASetofNewSales_Package.prefab";

    /// <summary>
    /// Created once; GetUserModel returns this same instance on every call.
    /// </summary>
    private CombinationPackageSaleActivityUserModel _userModel = new CombinationPackageSaleActivityUserModel();

    protected override string[] GetDownloadResNames()
    {
        return new string[] { "combinationpackagesaleactivity.ab", "combinationsaleactivitycommon.ab" };
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.Combination_Package_Sale;
    }

    public override string GetActivityName()
    {
        return "Combination_Package_Sale礼包促销活动";
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }
}
