/*
 * Promotion controller for the Easter sale, built like the Day of the Dead controller: one
 * download bundle, its activity type, a display name and a user model created with the controller
 * and returned on every call.
 */
using UnityEngine;
using QuabeRex.Utils;
using UnityEngine.Events;

public class EasterSaleActivityController : PromotionActivityControllerBase
{
    // prefab paths
    public const string ENTRY_PREFAB_PATH = "Assets/Art/AbResources/Activity/EasterSale/EasterSaleEntry.prefab";
    /// <summary>
    /// Pre-open and purchase prefab paths, exposed as public constants next to the entry path so
    /// that loading code can reference them.
    /// </summary>
    public const string PREOPEN_UI_PREFAB_PATH = "Assets/Art/AbResources/Activity/EasterSale/EasterSaleBeforeStart.prefab";
    public const string MAINUI_PREFAB_PATH = "Assets/Art/AbResources/Activity/EasterSale/EasterSalePurchase.prefab";
    
    EasterSaleActivityUserModel _userModel = new EasterSaleActivityUserModel();

    protected override string[] GetDownloadResNames()
    {
        return new string[]
        {
            "eastersale.ab"
        };
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.Feature_Easter_Sale;
    }

    public override string GetActivityName()
    {
        return "复活节礼包促销活动";
    }

	public override ActivityUserModel GetUserModel()
	{
		return _userModel;
	}
}
