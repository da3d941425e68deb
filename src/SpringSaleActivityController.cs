/*
 * Binds the promotion controller base to the spring sale activity type, to its asset bundle list
 * in SpringSaleActivityResource, and to a user model instance created with the controller.
 */
using UnityEngine;

public class SpringSaleActivityController : PromotionActivityControllerBase
{
    SpringSaleActivityUserModel _userModel = new SpringSaleActivityUserModel();

    protected override string[] GetDownloadResNames()
    {
        return SpringSaleActivityResource.AB_NAMES;
    }

    public override ActivityType GetActivityType() { return ActivityType.Feature_Spring_Sale; }
    public override string GetActivityName() { return "春季促销礼包促销活动"; }
    public override ActivityUserModel GetUserModel() { return _userModel;}
}
