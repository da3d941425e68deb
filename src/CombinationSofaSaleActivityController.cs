/// <summary>
/// Activity controller for the sofa combination sale. It reports the Combination_Sofa_Sale type and
/// a display name, and names two asset bundles to download: one for the sofa sale and one shared
/// with other combination sales. GetUserModel returns the controller's own user model instance.
/// </summary>
public class CombinationSofaSaleActivityController : PromotionActivityControllerBase
{
    public const string ENTRY_PREFAB_PATH =
        "Assets/Art/AbResources/Activity/ASetofNewSales_Sofa/ASetofNewSales_SofaEntry.prefab";
    public const string MAINUI_PREFAB_PATH =
        "Assets/Art/AbResources/Activity/ASetofNewSales_Sofa/ASetofNewSales_Sofa.prefab";

    private CombinationSofaSaleActivityUserModel _userModel = new CombinationSofaSaleActivityUserModel();

    protected override string[] GetDownloadResNames()
    {
        return new[] {"combinationsofasaleactivity.ab", "combinationsaleactivitycommon.ab"};
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.Combination_Sofa_Sale;
    }

    public override string GetActivityName()
    {
        return "Combination_Sofa_Sale礼包促销活动";
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }
}
