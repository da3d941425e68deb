using EngineHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The ducks' activity and its sale as the server's schedule (the stand-in) runs them: at start the ducks'
/// screen, its entry and the ducks hidden on the map; a won level or a tap on a hidden duck finds a duck (five bring a
/// reward); once a level has been played the duck sale's gift box (IAPConf littleduck499: 600 coins and a spoon at
/// 4.99) and its entry; a buy ends unpaid with nothing granted.</summary>
[Collection("Engine")]
public class DucksSaleTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("DailyEvent_Ducks", 201, -60, 1440, null)));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void TheDuckSaleShowsItsGiftOnceALevelIsPlayedAndAnUnpaidBuyGrantsNothing()
    {
        FindDucksActivityMainUI ducks = SalesTests.Shown<FindDucksActivityMainUI>();
        Assert.NotNull(ducks);
        Assert.NotNull(Object.FindObjectOfType<FindDucksActivityEntry>());
        Assert.Equal(7, System.Array.FindAll(FindDucksActivityMapDucksManager.instance.EggPoints, point => point.spineParent.childCount > 0).Length);
        // no level played yet: no sale
        Assert.Null(Object.FindObjectOfType<FindDucksGiftEntry>());
        ducks.ClosePanel();
        Frames.Run(60);

        // level 1 started, a move made and given up, back on the map
        LevelEndTests.Swap(MapLevel.Play(startSeed: true), false);
        SettingsBar.Current.OnQuitClick();
        Frames.Run(60);
        Object.FindObjectOfType<LevelQuit>().OnQuitClick();
        World.RunUntil(() => Object.FindObjectOfType<LevelStart>() != null, 300);
        Object.FindObjectOfType<LevelStart>().OnClose();

        FindDucksGiftBox box = SalesTests.Shown<FindDucksGiftBox>();
        Assert.NotNull(box);
        Assert.NotNull(Object.FindObjectOfType<FindDucksGiftEntry>());
        Assert.Equal("$4.99", box.transform.Find("babyView/CurrentPrice").GetComponent<Text>().text);
        Assert.Equal("600", box.transform.Find("babyView/GoldInfo/Num").GetComponent<Text>().text);
        Assert.Equal("1", box.transform.Find("babyView/PropItem1/Num").GetComponent<Text>().text);
        Assert.Equal("$4.99", box.transform.Find("purchaseButton/Content/Text").GetComponent<Text>().text);

        SalesTests.BuyEndsUnpaid(box.Purchase);
        Assert.Equal(PromotionFindDucks.IAP_KEY_BABY_GIFT, PromotionFindDucks.Instance.currentGift.iapKey);
    }

    [Fact]
    public void AWonLevelFindsADuckThatTheEntryCountsTowardItsReward()
    {
        SalesTests.Shown<FindDucksActivityMainUI>().ClosePanel();
        Frames.Run(60);
        MapLevel.Win();
        Frames.Run(600);
        FindDucksActivityUserModel ducks = QuabeRex.Singleton<ActivityManager>.Instance.GetUserModel<FindDucksActivityUserModel>(ActivityType.DailyEvent_Ducks);
        Assert.Equal(1, ducks.ducksCount);
        Assert.Equal(0, ducks.ducksCache);
        Assert.Equal("1/5", Object.FindObjectOfType<FindDucksActivityEntry>().transform.Find("Content/count").GetComponent<Text>().text);
    }

    [Fact]
    public void ADuckTappedOnTheMapFliesToTheEntry()
    {
        SalesTests.Shown<FindDucksActivityMainUI>().ClosePanel();
        Frames.Run(60);
        FindDucksMapItem duck = System.Array.Find(FindDucksActivityMapDucksManager.instance.EggPoints, point => point.gameObject.activeInHierarchy && point.spineParent.childCount > 0);
        // the map's tap at the duck's place on the screen
        MapManager.Current.ShootingMap(Camera.main.WorldToScreenPoint(duck.transform.Find("Point/collider").position));
        Frames.Run(300);
        Assert.False(duck.gameObject.activeSelf);
        Assert.Equal(1, QuabeRex.Singleton<ActivityManager>.Instance.GetUserModel<FindDucksActivityUserModel>(ActivityType.DailyEvent_Ducks).ducksCount);
        Assert.Equal("1/5", Object.FindObjectOfType<FindDucksActivityEntry>().transform.Find("Content/count").GetComponent<Text>().text);
    }

    [Fact]
    public void FiveMoreDucksAfterTwoAwardsShownTogetherBringOneAwardsTime()
    {
        SalesTests.Shown<FindDucksActivityMainUI>().ClosePanel();
        Frames.Run(60);
        // ten ducks: two awards, shown together by the lives' popup once the map is back
        MapPlayer.Cheat("10", "Add Found Ducks");
        MapLevel.Win();
        FindDucksActivityMapEnergyUI popup = null;
        World.RunUntil(() =>
        {
            popup = Object.FindObjectOfType<FindDucksActivityMapEnergyUI>();
            if (popup != null) return true;
            if (Object.FindObjectOfType<CoinSaleGiftBoxPop>() != null) InputFeed.Click("CoinScaleGiftBox/closeBtn");
            if (Object.FindObjectOfType<NewNeighbourActivityMainUI>() != null) InputFeed.Click("NewNeighbour_BuyPopup/closeBtn");
            if (Object.FindObjectOfType<FindDucksGiftBox>() != null) Object.FindObjectOfType<FindDucksGiftBox>().Close();
            return false;
        }, 3000);
        Assert.Equal("120h", popup.heartTime.text);

        // five more ducks: one award, its own time (less the half second of the cheat panel)
        EnergyStatus lives = GameManager.Instance.User.EnergyStatus;
        int before = lives.UnLimitEnergyRemainTime;
        MapPlayer.Cheat("5", "Add Found Ducks", 0);
        Assert.InRange(lives.UnLimitEnergyRemainTime - before, FindDucksActivityController.ENEGY_TIME * 60 - 2, FindDucksActivityController.ENEGY_TIME * 60);
        // and the ducks' screen tells of one award's time
        PopupPanelManager.Current.ShowFindDucksActivityMainUI();
        Assert.Equal("60h", SalesTests.Shown<FindDucksActivityMainUI>().unlimitEnergyTimeLabel.text);
    }
}
