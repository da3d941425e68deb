/*
 * Declares the iOS feature promotion: its activity type, its display name and the one asset bundle
 * it downloads. Its user model adds nothing to the base promotion model.
 */
using QuabeRex;

public class IOSFeaturePromotionController : PromotionActivityControllerBase
{
    public override ActivityType GetActivityType()
    {
        return ActivityType.Apple_Feature_0801;
    }

    public override string GetActivityName()
    {
        return "IOS_20180801_促销礼包";
    }

    protected override string[] GetDownloadResNames()
    {
        return new string[] { "commonfeature.ab"};
    }

    private IOSFeaturePromotionUserModel _userModel = new IOSFeaturePromotionUserModel();

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }
}

public class IOSFeaturePromotionUserModel : PromotionActivityUserModelBase
{

}
