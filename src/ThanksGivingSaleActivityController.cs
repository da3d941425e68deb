/// <summary>
/// Controller for the Thanksgiving gift-set sale; the four gifts, the entry and the main UI are
/// PromotionThanksGiving's.
/// </summary>
public class ThanksGivingSaleActivityController : PromotionActivityControllerBase
{
    ThanksGivingSaleActivityUserModel _userModel = new ThanksGivingSaleActivityUserModel();

    protected override string[] GetDownloadResNames()
    {
        return new string[] { "thanksgivingsale.ab" };
    }

    // 获取活动类型
    public override ActivityType GetActivityType()
    {
        return ActivityType.Feature_Thanksgiving_Sale;
    }

    // 获取活动名称
    public override string GetActivityName()
    {
        return "感恩节礼包促销活动";
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }
}
