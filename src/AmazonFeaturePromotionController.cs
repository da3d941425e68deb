/// <summary>
/// Controller for the gift-card promotion; the sale itself (map button, box, purchase) is
/// PromotionAmazonGift's.
/// </summary>
public class AmazonFeaturePromotionController : PromotionActivityControllerBase
{
    private AmazonFeaturePromotionUserModel _userModel = new AmazonFeaturePromotionUserModel();

    public override ActivityType GetActivityType()
    {
        return ActivityType.feature_promotion_amazon;
    }

    public override string GetActivityName()
    {
        return "亚马逊礼品卡促销";
    }

    protected override string[] GetDownloadResNames()
    {
        return new string[] { "amazongift.ab" };
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }
}

/// <summary>
/// Adds no state beyond the base promotion model.
/// </summary>
public class AmazonFeaturePromotionUserModel : PromotionActivityUserModelBase
{

}
