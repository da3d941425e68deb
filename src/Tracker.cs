using System.Collections.Generic;
using QuabeRex;
using UnityEngine;

/// <summary>
/// The game's event tracker: each TrackX call (and the few named otherwise) records the event X
/// with its values, as MTTracker.Track does, while tracking is on. TrackId is the id the device is
/// known by; a change of it since the last start is itself tracked.
/// </summary>
public class Tracker : MTTracker
{
    public const string PREF_TRACK_ID = "Tracker.trackId";

    /// <summary>Where a Facebook picture is shown, for the picture download's tracking.</summary>
    public enum GetFacebookPicLocation
    {
        MailBox,
        SocialPanel,
        VisitFriend,
        SendOrRequestEnergyPanel,
        BoardGameActivity,
    }

    private static Tracker _instance;
    private DeviceID _trackId;

    /// <summary>Version of the configs the events are made under.</summary>
    public int confVersion = -1;

    public static Tracker Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new Tracker();
            }
            return _instance;
        }
    }

    public DeviceID TrackId
    {
        get
        {
            if (_trackId == null)
            {
                _trackId = new DeviceID();
                _trackId.id = SystemInfo.deviceUniqueIdentifier;
                _trackId.type = DeviceIDType.IDFV;
            }
            return _trackId;
        }
    }

    public string GetClientType()
    {
        return Application.platform.ToString();
    }

    /// <summary>Tracks "changeId" when the device's id differs from the one of the last start, and keeps the new one.</summary>
    public void CheckTrackChangeId()
    {
        string last = PlayerPrefs.GetString(PREF_TRACK_ID, string.Empty);
        if (last != TrackId.id)
        {
            if (!string.IsNullOrEmpty(last))
            {
                Track("changeId", last, TrackId.id);
            }
            PlayerPrefs.SetString(PREF_TRACK_ID, TrackId.id);
            PlayerPrefs.Save();
        }
    }

    protected override void AddCommonValues(List<string> values)
    {
        values.Add(TrackId.id);
        values.Add(confVersion.ToString());
    }

    public void AddFriends(params object[] values)
    {
        Track("AddFriends", values);
    }

    public void FriendsCount(params object[] values)
    {
        Track("FriendsCount", values);
    }

    public void TrackADDownloadResult(params object[] values)
    {
        Track("ADDownloadResult", values);
    }

    public void TrackActivityOpen(params object[] values)
    {
        Track("ActivityOpen", values);
    }

    public void TrackAddFiveDetail(params object[] values)
    {
        Track("AddFiveDetail", values);
    }

    public void TrackAdsPreLevelReward(params object[] values)
    {
        Track("AdsPreLevelReward", values);
    }

    public void TrackAnimalBallPanel(params object[] values)
    {
        Track("AnimalBallPanel", values);
    }

    public void TrackAnimalGiveUp(params object[] values)
    {
        Track("AnimalGiveUp", values);
    }

    public void TrackAnimalMainPanel(params object[] values)
    {
        Track("AnimalMainPanel", values);
    }

    public void TrackBeachGuide(params object[] values)
    {
        Track("BeachGuide", values);
    }

    public void TrackBeachLostPanel(params object[] values)
    {
        Track("BeachLostPanel", values);
    }

    public void TrackBeachPartyRewardPanel(params object[] values)
    {
        Track("BeachPartyRewardPanel", values);
    }

    public void TrackBeforeChristmas(params object[] values)
    {
        Track("BeforeChristmas", values);
    }

    public void TrackBeforeHalloween(params object[] values)
    {
        Track("BeforeHalloween", values);
    }

    public void TrackBoardGameBoardPanel(params object[] values)
    {
        Track("BoardGameBoardPanel", values);
    }

    public void TrackBoardGameBoardRoute(params object[] values)
    {
        Track("BoardGameBoardRoute", values);
    }

    public void TrackBoardGameBoardgamePanel(params object[] values)
    {
        Track("BoardGameBoardgamePanel", values);
    }

    public void TrackBoardGameGotBoardRewards(params object[] values)
    {
        Track("BoardGameGotBoardRewards", values);
    }

    public void TrackBoardGameOpenBoard(params object[] values)
    {
        Track("BoardGameOpenBoard", values);
    }

    public void TrackChristmasDecoration(params object[] values)
    {
        Track("ChristmasDecoration", values);
    }

    public void TrackChristmasLogin(params object[] values)
    {
        Track("ChristmasLogin", values);
    }

    public void TrackChristmasSalPreOpen(params object[] values)
    {
        Track("ChristmasSalPreOpen", values);
    }

    public void TrackChristmasSaleBox(params object[] values)
    {
        Track("ChristmasSaleBox", values);
    }

    public void TrackChristmasSaleGift(params object[] values)
    {
        Track("ChristmasSaleGift", values);
    }

    public void TrackChristmasShop(params object[] values)
    {
        Track("ChristmasShop", values);
    }

    public void TrackChristmasTotuPanel(params object[] values)
    {
        Track("ChristmasTotuPanel", values);
    }

    public void TrackClickMail(params object[] values)
    {
        Track("ClickMail", values);
    }

    public void TrackCloseActivity(params object[] values)
    {
        Track("CloseActivity", values);
    }

    public void TrackCloseLovegift(params object[] values)
    {
        Track("CloseLovegift", values);
    }

    public void TrackCloseTree(params object[] values)
    {
        Track("CloseTree", values);
    }

    public void TrackDailyWinGetPaper(params object[] values)
    {
        Track("DailyWinGetPaper", values);
    }

    public void TrackDailyWinLevelStartIcon(params object[] values)
    {
        Track("DailyWinLevelStartIcon", values);
    }

    public void TrackDailyWinPanel(params object[] values)
    {
        Track("DailyWinPanel", values);
    }

    public void TrackDailyWinRewards(params object[] values)
    {
        Track("DailyWinRewards", values);
    }

    public void TrackDailybonus(params object[] values)
    {
        Track("Dailybonus", values);
    }

    public void TrackDebugASTC(params object[] values)
    {
        Track("DebugASTC", values);
    }

    public void TrackDeleteFriend(params object[] values)
    {
        Track("DeleteFriend", values);
    }

    public void TrackDeviceInfo(params object[] values)
    {
        Track("DeviceInfo", values);
    }

    public void TrackDuckPanel(params object[] values)
    {
        Track("DuckPanel", values);
    }

    public void TrackEasterSalPreOpen(params object[] values)
    {
        Track("EasterSalPreOpen", values);
    }

    public void TrackEasterSaleBox(params object[] values)
    {
        Track("EasterSaleBox", values);
    }

    public void TrackEasterSaleGift(params object[] values)
    {
        Track("EasterSaleGift", values);
    }

    public void TrackElementSoftGuide(params object[] values)
    {
        Track("ElementSoftGuide", values);
    }

    public void TrackEnterHalloweenMap(params object[] values)
    {
        Track("EnterHalloweenMap", values);
    }

    public void TrackEnterMap(params object[] values)
    {
        Track("EnterMap", values);
    }

    public void TrackEvaluation(params object[] values)
    {
        Track("Evaluation", values);
    }

    public void TrackFPS(params object[] values)
    {
        Track("FPS", values);
    }

    public void TrackGDPRCheckStep(params object[] values)
    {
        Track("GDPRCheckStep", values);
    }

    public void TrackGDPRConsentUI(params object[] values)
    {
        Track("GDPRConsentUI", values);
    }

    public void TrackGDPRStatus(params object[] values)
    {
        Track("GDPRStatus", values);
    }

    public void TrackGameLaunchStep(params object[] values)
    {
        Track("GameLaunchStep", values);
    }

    public void TrackGameServerCmdCheck(params object[] values)
    {
        Track("GameServerCmdCheck", values);
    }

    public void TrackGameServerSignError(params object[] values)
    {
        Track("GameServerSignError", values);
    }

    public void TrackGetAnimalScorePerAward(params object[] values)
    {
        Track("GetAnimalScorePerAward", values);
    }

    public void TrackGetDuck(params object[] values)
    {
        Track("GetDuck", values);
    }

    public void TrackGetDuckRewards(params object[] values)
    {
        Track("GetDuckRewards", values);
    }

    public void TrackGetEnergy(params object[] values)
    {
        Track("GetEnergy", values);
    }

    public void TrackGetIceRewards(params object[] values)
    {
        Track("GetIceRewards", values);
    }

    public void TrackGetRankAward(params object[] values)
    {
        Track("GetRankAward", values);
    }

    public void TrackGetScorePerAward(params object[] values)
    {
        Track("GetScorePerAward", values);
    }

    public void TrackGotCash(params object[] values)
    {
        Track("GotCash", values);
    }

    public void TrackGotGiftBox(params object[] values)
    {
        Track("GotGiftBox", values);
    }

    public void TrackGotHalloweenRewards(params object[] values)
    {
        Track("GotHalloweenRewards", values);
    }

    public void TrackGotJuiceCountReward(params object[] values)
    {
        Track("GotJuiceCountReward", values);
    }

    public void TrackGotJuiceElements(params object[] values)
    {
        Track("GotJuiceElements", values);
    }

    public void TrackGotJuiceReward(params object[] values)
    {
        Track("GotJuiceReward", values);
    }

    public void TrackGotLSRewards(params object[] values)
    {
        Track("GotLSRewards", values);
    }

    public void TrackGotLovegift(params object[] values)
    {
        Track("GotLovegift", values);
    }

    public void TrackGotMSRewards(params object[] values)
    {
        Track("GotMSRewards", values);
    }

    public void TrackGotNewTreee(params object[] values)
    {
        Track("GotNewTreee", values);
    }

    public void TrackGotPiggyCoin2(params object[] values)
    {
        Track("GotPiggyCoin2", values);
    }

    public void TrackGotProp(params object[] values)
    {
        Track("GotProp", values);
    }

    public void TrackGotSnowScore(params object[] values)
    {
        Track("GotSnowScore", values);
    }

    public void TrackGotTreeAward(params object[] values)
    {
        Track("GotTreeAward", values);
    }

    public void TrackGotWater(params object[] values)
    {
        Track("GotWater", values);
    }

    public void TrackHalloweenAttemptsPanel(params object[] values)
    {
        Track("HalloweenAttemptsPanel", values);
    }

    public void TrackHalloweenChallenge(params object[] values)
    {
        Track("HalloweenChallenge", values);
    }

    public void TrackHalloweenGotEnergy(params object[] values)
    {
        Track("HalloweenGotEnergy", values);
    }

    public void TrackHalloweenGuide(params object[] values)
    {
        Track("HalloweenGuide", values);
    }

    public void TrackHalloweenHowToPlay(params object[] values)
    {
        Track("HalloweenHowToPlay", values);
    }

    public void TrackHalloweenInfo(params object[] values)
    {
        Track("HalloweenInfo", values);
    }

    public void TrackHalloweenLostPanel(params object[] values)
    {
        Track("HalloweenLostPanel", values);
    }

    public void TrackHalloweenPanel(params object[] values)
    {
        Track("HalloweenPanel", values);
    }

    public void TrackHandleMail(params object[] values)
    {
        Track("HandleMail", values);
    }

    public void TrackIceTruckPanel(params object[] values)
    {
        Track("IceTruckPanel", values);
    }

    public void TrackInfoPanel(params object[] values)
    {
        Track("InfoPanel", values);
    }

    public void TrackInstall(params object[] values)
    {
        Track("Install", values);
    }

    public void TrackInterstitialAds(params object[] values)
    {
        Track("InterstitialAds", values);
    }

    public void TrackJuiceGuide(params object[] values)
    {
        Track("JuiceGuide", values);
    }

    public void TrackJuicerActivityGiveup(params object[] values)
    {
        Track("JuicerActivityGiveup", values);
    }

    public void TrackJuicerActivityHowToPlay(params object[] values)
    {
        Track("JuicerActivityHowToPlay", values);
    }

    public void TrackJuicerActivityMainUI(params object[] values)
    {
        Track("JuicerActivityMainUI", values);
    }

    public void TrackJuicerCreateJuiceOrder(params object[] values)
    {
        Track("JuicerCreateJuiceOrder", values);
    }

    public void TrackLSPanel(params object[] values)
    {
        Track("LSPanel", values);
    }

    public void TrackLeavelMap(params object[] values)
    {
        Track("LeavelMap", values);
    }

    public void TrackLevelDetail(params object[] values)
    {
        Track("LevelDetail", values);
    }

    public void TrackLevelEnd(params object[] values)
    {
        Track("LevelEnd", values);
    }

    public void TrackLevelJellyEliminate(params object[] values)
    {
        Track("LevelJellyEliminate", values);
    }

    public void TrackLevelSkipJammingTime(params object[] values)
    {
        Track("LevelSkipJammingTime", values);
    }

    public void TrackLevelStart(params object[] values)
    {
        Track("LevelStart", values);
    }

    public void TrackLoginPush(params object[] values)
    {
        Track("LoginPush", values);
    }

    public void TrackLovegiftPanel(params object[] values)
    {
        Track("LovegiftPanel", values);
    }

    public void TrackMSPanel(params object[] values)
    {
        Track("MSPanel", values);
    }

    public void TrackMailLetterGot(params object[] values)
    {
        Track("MailLetterGot", values);
    }

    public void TrackMailLetterPaperPanel(params object[] values)
    {
        Track("MailLetterPaperPanel", values);
    }

    public void TrackMakeJuice(params object[] values)
    {
        Track("MakeJuice", values);
    }

    public void TrackMedonEnterMap(params object[] values)
    {
        Track("MedonEnterMap", values);
    }

    public void TrackMedonGotInspiration(params object[] values)
    {
        Track("MedonGotInspiration", values);
    }

    public void TrackMedonHouseBriefUI(params object[] values)
    {
        Track("MedonHouseBriefUI", values);
    }

    public void TrackMedonHouseComplete(params object[] values)
    {
        Track("MedonHouseComplete", values);
    }

    public void TrackMedonMultiHouseUI(params object[] values)
    {
        Track("MedonMultiHouseUI", values);
    }

    public void TrackMedonOpenMailUI(params object[] values)
    {
        Track("MedonOpenMailUI", values);
    }

    public void TrackMedonUnlockFurniture(params object[] values)
    {
        Track("MedonUnlockFurniture", values);
    }

    public void TrackMedonUseInspiration(params object[] values)
    {
        Track("MedonUseInspiration", values);
    }

    public void TrackMonkeyBoxSaleGotGift(params object[] values)
    {
        Track("MonkeyBoxSaleGotGift", values);
    }

    public void TrackMonkeyBoxSaleMainUI(params object[] values)
    {
        Track("MonkeyBoxSaleMainUI", values);
    }

    public void TrackMonkeyBoxSalePreOpenUI(params object[] values)
    {
        Track("MonkeyBoxSalePreOpenUI", values);
    }

    public void TrackNeedUploadData(params object[] values)
    {
        Track("NeedUploadData", values);
    }

    public void TrackNotifySetting(params object[] values)
    {
        Track("NotifySetting", values);
    }

    public void TrackOpenHalloween(params object[] values)
    {
        Track("OpenHalloween", values);
    }

    public void TrackOpenIceTruck(params object[] values)
    {
        Track("OpenIceTruck", values);
    }

    public void TrackOpenLS(params object[] values)
    {
        Track("OpenLS", values);
    }

    public void TrackOpenLovegift(params object[] values)
    {
        Track("OpenLovegift", values);
    }

    public void TrackOpenMS(params object[] values)
    {
        Track("OpenMS", values);
    }

    public void TrackOpenPiggyBank2(params object[] values)
    {
        Track("OpenPiggyBank2", values);
    }

    public void TrackOpenPresentGotPresent(params object[] values)
    {
        Track("OpenPresentGotPresent", values);
    }

    public void TrackOpenPresentMainUI(params object[] values)
    {
        Track("OpenPresentMainUI", values);
    }

    public void TrackOpenPresentOpen(params object[] values)
    {
        Track("OpenPresentOpen", values);
    }

    public void TrackOpenSnowball(params object[] values)
    {
        Track("OpenSnowball", values);
    }

    public void TrackOppspiggyinfo(params object[] values)
    {
        Track("Oppspiggyinfo", values);
    }

    public void TrackPackLocalData(params object[] values)
    {
        Track("PackLocalData", values);
    }

    public void TrackPanelClose(params object[] values)
    {
        Track("PanelClose", values);
    }

    public void TrackPanelOpen(params object[] values)
    {
        Track("PanelOpen", values);
    }

    public void TrackPastMail(params object[] values)
    {
        Track("PastMail", values);
    }

    public void TrackPayCheck(params object[] values)
    {
        Track("PayCheck", values);
    }

    public void TrackPayFailed(params object[] values)
    {
        Track("PayFailed", values);
    }

    public void TrackPiggyBankPanel2(params object[] values)
    {
        Track("PiggyBankPanel2", values);
    }

    public void TrackPiggyBankinfo(params object[] values)
    {
        Track("PiggyBankinfo", values);
    }

    public void TrackPiggyClick2(params object[] values)
    {
        Track("PiggyClick2", values);
    }

    public void TrackPromotionStarted(params object[] values)
    {
        Track("PromotionStarted", values);
    }

    public void TrackPurchaseInitEvent(params object[] values)
    {
        Track("PurchaseInitEvent", values);
    }

    public void TrackPurchasePurchaseEvent(params object[] values)
    {
        Track("PurchasePurchaseEvent", values);
    }

    public void TrackPushLocal(params object[] values)
    {
        Track("PushLocal", values);
    }

    public void TrackRateUsPanel(params object[] values)
    {
        Track("RateUsPanel", values);
    }

    public void TrackReceivedMail(params object[] values)
    {
        Track("ReceivedMail", values);
    }

    public void TrackRewardsTips(params object[] values)
    {
        Track("RewardsTips", values);
    }

    public void TrackSkinCustomize(params object[] values)
    {
        Track("SkinCustomize", values);
    }

    public void TrackSkinsPreview(params object[] values)
    {
        Track("SkinsPreview", values);
    }

    public void TrackSnowBallPanel(params object[] values)
    {
        Track("SnowBallPanel", values);
    }

    public void TrackSnowLevelStart(params object[] values)
    {
        Track("SnowLevelStart", values);
    }

    public void TrackSnowMainPanel(params object[] values)
    {
        Track("SnowMainPanel", values);
    }

    public void TrackSpringSaleMainUI(params object[] values)
    {
        Track("SpringSaleMainUI", values);
    }

    public void TrackSpringSalePreopenUI(params object[] values)
    {
        Track("SpringSalePreopenUI", values);
    }

    public void TrackSpringTreeInfoUI(params object[] values)
    {
        Track("SpringTreeInfoUI", values);
    }

    public void TrackTechLog(params object[] values)
    {
        Track("TechLog", values);
    }

    public void TrackTreeStateChange(params object[] values)
    {
        Track("TreeStateChange", values);
    }

    public void TrackUpdateTips(params object[] values)
    {
        Track("UpdateTips", values);
    }

    public void TrackUploadLocalData(params object[] values)
    {
        Track("UploadLocalData", values);
    }

    public void TrackUseCash(params object[] values)
    {
        Track("UseCash", values);
    }

    public void TrackUseProp(params object[] values)
    {
        Track("UseProp", values);
    }

    public void TrackUseWater(params object[] values)
    {
        Track("UseWater", values);
    }

    public void TrackValentineSalePanel(params object[] values)
    {
        Track("ValentineSalePanel", values);
    }

    public void TrackVideoAds(params object[] values)
    {
        Track("VideoAds", values);
    }

    public void TrackVisitFriends(params object[] values)
    {
        Track("VisitFriends", values);
    }

    public void TrackVisitUpdatePanel(params object[] values)
    {
        Track("VisitUpdatePanel", values);
    }

    public void VisitCount(params object[] values)
    {
        Track("VisitCount", values);
    }
}
