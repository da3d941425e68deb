/*
 * Activity controller for the Mother's Day sale: it reports its type and name, owns its user model
 * and requests one asset bundle. The constants hold the paths of the entry, preopen and purchase
 * popup prefabs.
 */
using QuabeRex.Purchase;
using UnityEngine;

public class MothersDaySaleController : PromotionActivityControllerBase
{
    public const string ENTRY_PREFAB_PATH = "Assets/Art/AbResources/Activity/MothersDaySale/MothersDaySaleEntry.prefab";
    public const string PREOPEN_UI_PREFAB_PATH = "Assets/Art/AbResources/Activity/MothersDaySale/MothersDaySale_ForeshownPopup.prefab";
    public const string MAINUI_PREFAB_PATH = "Assets/Art/AbResources/Activity/MothersDaySale/MothersDaySale_BuyPopup.prefab";

    private MothersDaySaleUserModel _userModel = new MothersDaySaleUserModel();

    protected override string[] GetDownloadResNames()
    {
        // "mothersale.ab" is the only bundle listed.
        return new[] { "mothersale.ab" };
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.Feature_Mother_Sale;
    }

    public override string GetActivityName()
    {
        return "母亲节礼包促销活动";
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }
}
