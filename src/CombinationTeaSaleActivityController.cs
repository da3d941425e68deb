/// <summary>
/// Activity controller for the tea combination sale. It reports the Combination_Tea_Sale type and a
/// display name, and names two asset bundles to download: one for the tea sale and one shared with
/// other combination sales. GetUserModel returns the controller's own user model instance.
/// </summary>
public class CombinationTeaSaleActivityController : PromotionActivityControllerBase
{
    public const string ENTRY_PREFAB_PATH =
        "Assets/Art/AbResources/Activity/ASetofNewSales_Tea/ASetofNewSales_TeaEntry.prefab";
    public const string MAINUI_PREFAB_PATH =
        "Assets/Art/AbResources/Activity/ASetofNewSales_Tea/ASetofNewSales_Tea.prefab";
    
    private CombinationTeaSaleActivityUserModel _userModel = new CombinationTeaSaleActivityUserModel();
    
    protected override string[] GetDownloadResNames()
    {
        return new[] {"combinationteasaleactivity.ab", "combinationsaleactivitycommon.ab"};
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.Combination_Tea_Sale;
    }

    public override string GetActivityName()
    {
        return "Combination_Tea_Sale礼包促销活动";
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }
}
