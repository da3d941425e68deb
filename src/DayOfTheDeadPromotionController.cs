/*
 * Promotion controller for the Day of the Dead event: it supplies one download bundle, its
 * activity type and a display name, and keeps a user model that adds nothing to the promotion base
 * model.
 */
using UnityEngine;
using QuabeRex.Utils;

public class DayOfTheDeadPromotionController : PromotionActivityControllerBase
{
    DayOfTheDeadPromotionUserModel _userModel = new DayOfTheDeadPromotionUserModel();

    protected override string[] GetDownloadResNames()
    {
        return new string[]
        {
            "dayofthedead_gift.ab"
        };
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.Feature_DayofDead;
    }

    public override string GetActivityName()
    {
        return "亡灵节促销";
    }

	public override ActivityUserModel GetUserModel()
	{
		return _userModel;
	}
}


public class DayOfTheDeadPromotionUserModel : PromotionActivityUserModelBase
{
}
