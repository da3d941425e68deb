/*
 * Registers the Father's Day sale as an activity. It names the asset bundle to download, reports
 * its activity type and display name, and hands out one user model that lives as long as the
 * controller. The popups read the path constants, such as the sound played when they open.
 */
using UnityEngine;

public class FathersDaySaleActivityController : PromotionActivityControllerBase
{
    public const string MAIN_UI_PREFAB_PATH = "Assets/Art/AbResources/Activity/FatherDaySale/FatherDaySale_BuyPopup.prefab";
    public const string PREOPEN_UI_PREFAB_PATH = "Assets/Art/AbResources/Activity/FatherDaySale/FatherDaySale_Preopen.prefab";
    public const string ENTRY_PREFAB_PATH = "Assets/Art/AbResources/Activity/FatherDaySale/FatherDaySaleEntry.prefab";
	public const string UI_SOUND_PATH = "Assets/Art/AbResources/Activity/FatherDaySale/Sound/Yarn_Ball_Scale_A_Ver_1.wav";

    private FathersDaySaleActivityUserModel _userModel = new FathersDaySaleActivityUserModel();

    protected override string[] GetDownloadResNames()
    {
        return new string[] { "fathersdaysale.ab" };
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.Feature_Father_Sale;
    }

    public override string GetActivityName()
    {
        return "父亲节促销";
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }
}
