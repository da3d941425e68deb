/*
 * Promotion controller for the Christmas sale. It reports the `Feature_Christmas_Sale` type and
 * the "christmassale.ab" bundle to download. It owns one user model, created with the controller
 * and returned by GetUserModel. The constants give the prefab paths for the entry, the purchase UI
 * and the pre-start tip box.
 */
using System;
using QuabeRex.Utils;
using UnityEngine;
using Object = UnityEngine.Object;

#pragma warning disable 1591

public class ChristmasSaleActivityController : PromotionActivityControllerBase
{
    
    public const string ENTRY_PREFAB_PATH = "Assets/Art/AbResources/Activity/ChristmasSale/ChristmasSaleEntry.prefab";
    public const string MAINUI_PREFAB_PATH = "Assets/Art/AbResources/Activity/ChristmasSale/ChristmasSalePurchase.prefab";
    public const string PRE_START_TIP_BOX_PATH = "Assets/Art/AbResources/Activity/ChristmasSale/ChristmasSaleBeforeStart.prefab";

    private ChristmasSaleActivityUserModel _userModel = new ChristmasSaleActivityUserModel();
    
    protected override string[] GetDownloadResNames()
    {
        return new[] {"christmassale.ab"};
    }
    
    public override ActivityType GetActivityType()
    {
        return ActivityType.Feature_Christmas_Sale;
    }

    public override string GetActivityName()
    {
        return "圣诞节礼包促销活动";
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

}
