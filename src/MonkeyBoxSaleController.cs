/*
 * Activity controller for the monkey box sale promotion: it reports the activity type and name,
 * owns the per-activity user model and lists the one asset bundle to download. The public
 * constants hold the asset paths for the entry, preopen, main and gift panels, the purchase item
 * key and the box sound clips. Other code loads assets by these paths; the gift view reads
 * SOUND_BOX_SHAKING_PATH for its shaking music.
 */
using UnityEngine;
using QuabeRex.Purchase;
using QuabeRex.Utils;
using QuabeRex;

public class MonkeyBoxSaleController : PromotionActivityControllerBase
{
    private const string _AB_NAME = "monkeyboxsale.ab";
    public const string ENTRY_PREFAB_PATH = "Assets/Art/AbResources/Activity/MonkeyBoxSale/MonkeyBoxSale_Entry.prefab";
    public const string PREOPEN_PREFAB_PATH = "Assets/Art/AbResources/Activity/MonkeyBoxSale/MonkeyBoxSale_Preopen.prefab";
    public const string MAIN_PREFAB_PATH = "Assets/Art/AbResources/Activity/MonkeyBoxSale/MonkeyBoxSale_Main.prefab";
    public const string GIFT_VIEW_PREFAB_PATH = "Assets/Art/AbResources/Activity/MonkeyBoxSale/MonkeyBoxSale_GiftView.prefab";

    public const string IAP_KEY = "com.matchington.mansion.monkeyboxsale099";

    public const string SOUND_BOX_CLICK_PATH = "Assets/Art/AbResources/Activity/MonkeyBoxSale/MonkeyBox_Click.wav";
    public const string SOUND_BOX_OPEN_PATH = "Assets/Art/AbResources/Activity/MonkeyBoxSale/MonkeyBox_Open.wav";
    public const string SOUND_BOX_SHAKING_PATH = "Assets/Art/AbResources/Activity/MonkeyBoxSale/MonkeyBox_Shaking.wav";
    public const string SOUND_BOX_REWARD_PATH = "Assets/Art/AbResources/Activity/MonkeyBoxSale/MonkeyBox_ShowRewards.wav";

	/// <summary>
	/// One model per controller instance, handed out unchanged by GetUserModel.
	/// </summary>
	private MonkeyBoxSaleUserModel _userModel = new MonkeyBoxSaleUserModel();

    public override string GetActivityName()
    {
        return "猴子盒子礼包";
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.MonkeyBoxSale;
    }

    protected override string[] GetDownloadResNames()
    {
        // Only the bundle named by _AB_NAME is requested.
        return new string[] { _AB_NAME };
    }
}
