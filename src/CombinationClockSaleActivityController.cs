/*
 * Registers the clock combination sale with the activity system. It supplies the activity type,
 * display name and prefab paths. It also lists two asset bundles to download, one shared with the
 * package sale, and holds a single user model.
 */
using UnityEngine;

public class CombinationClockSaleActivityController : PromotionActivityControllerBase
{
    public const string ENTRY_PREFAB_PATH = "Assets/Art/AbResources/Activity/ASetofNewSales_Clock/ASetofNewSales_ClockEntry.prefab";
    public const string MAINUI_PREFAB_PATH = "Assets/Art/AbResources/Activity/ASetofNewSales_Clock/ASetofNewSales_Clock.prefab";

    /// <summary>
    /// Created once; GetUserModel returns this same instance each time.
    /// </summary>
    private CombinationClockSaleActivityUserModel _userModel = new CombinationClockSaleActivityUserModel();

    protected override string[] GetDownloadResNames()
    {
        return new string[] { "combinationclocksaleactivity.ab", "combinationsaleactivitycommon.ab" };
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.Combination_Clock_Sale;
    }

    public override string GetActivityName()
    {
        return "Combination_Clock_Sale礼包促销活动";
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }
}
