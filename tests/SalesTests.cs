using EngineHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The sales as a player meets them on the map. PromotionManager's own: the new-neighbour sale (data/config
/// NewNeighbourSaleConf: one level passed, 1800 seconds; IAPConf newneighborsale99 at 0.99, 300 coins) and the
/// good-neighbour coin sale (CommonConf: one level passed, under 1000 coins; GoodNeighbourIAPConf's grade-0 gift
/// goodneighbour099 at 0.99, 150 coins, for 1800 seconds), both opened once level 1 is won.</summary>
[Collection("Engine")]
public class SalesTests : LaunchedGame
{
    [Fact]
    public void NewNeighbourSaleOpensAtItsLevelAnUnpaidBuyGrantsNothingAndItClosesAfterItsDuration()
    {
        // a new user has passed no level: no sale
        Assert.Null(Object.FindObjectOfType<NewNeighbourActivityEntry>());

        MapLevel.Win();
        // the good-neighbour box comes first (PromotionCommon's order); closed, the new-neighbour popup follows
        Shown<CoinSaleGiftBoxPop>().Close();
        NewNeighbourActivityMainUI popup = Shown<NewNeighbourActivityMainUI>();
        Assert.NotNull(popup);
        Assert.NotNull(Object.FindObjectOfType<NewNeighbourActivityEntry>());
        Assert.Equal("$0.99", popup.textPrice.text);
        Assert.Equal("300", popup.textGoldCount.text);

        // the buy button: the store answers unpaid, nothing is granted and the sale stays open
        BuyEndsUnpaid(popup.purchaseBtn.onClick.Invoke);
        Assert.True(PromotionNewNeighbour.Instance.IsOpen);

        // its duration later the sale has closed and its entry is gone
        Frames.Run(1800 * 30 + 60);
        Assert.False(PromotionNewNeighbour.Instance.IsOpen);
        Assert.Null(Object.FindObjectOfType<NewNeighbourActivityEntry>());
    }

    [Fact]
    public void GoodNeighbourCoinSaleOpensForAUserUnderItsCoinsAndAnUnpaidBuyGrantsNothing()
    {
        Assert.Null(Object.FindObjectOfType<HopUIDiamondGiftEntry>());

        MapLevel.Win();
        CoinSaleGiftBoxPop box = Shown<CoinSaleGiftBoxPop>();
        Assert.NotNull(box);
        Assert.NotNull(Object.FindObjectOfType<HopUIDiamondGiftEntry>());
        Assert.Equal(GameNames.IapKey("goodneighbour099"), PromotionGoodNeighbour.Instance.CurrentGift.iapKey);
        Assert.Equal("$0.99", box.Price2.text);
        Assert.Equal("150", box.Gold.text);

        BuyEndsUnpaid(box.Purchase);
        Assert.True(PromotionGoodNeighbour.Instance.IsOpen);
    }

    // A popup that the game shows by itself, once it is up.
    internal static T Shown<T>() where T : Object
    {
        World.RunUntil(() => Object.FindObjectOfType<T>() != null, 900);
        return Object.FindObjectOfType<T>();
    }

    // A buy that the store answers unpaid: the game's failed prompt, no coins and no boosters granted.
    internal static void BuyEndsUnpaid(System.Action buy)
    {
        int cash = GameManager.Instance.User.Cash, spoons = GameManager.Instance.User.GetProp(PropsType.Spoon, true);
        buy();
        Frames.Run(60);
        Assert.Equal("The purchase did not go through.", Object.FindObjectOfType<PurchasePromptBox>().GetComponentInChildren<Text>().text);
        Assert.Equal(cash, GameManager.Instance.User.Cash);
        Assert.Equal(spoons, GameManager.Instance.User.GetProp(PropsType.Spoon, true));
    }
}

/// <summary>The sales that the server's schedule runs (the stand-in): the sofa combination sale (its discountIAP
/// combinationsofa499: 600 coins and a spoon at 4.99; its discountTitle's text) and the monkey box sale
/// (MonkeyBoxSaleCommon/Weight: 100 coins a box, four prizes, five boxes), each with its entry on the side bar and its
/// popup at the store's price; a buy ends unpaid with nothing granted.</summary>
[Collection("Engine")]
public class ScheduledSalesTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(
        ("Combination_Sofa_Sale", 201, -60, 1440, "\"discountIAP\": \"" + GameNames.IapKey("combinationsofa499") + "\", \"discountTitle\": \"Combination_Sofa_Sale_Title\""),
        ("MonkeyBoxSale", 202, -60, 1440, null)));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void TheScheduledCombinationSaleShowsItsEntryAndItsContentsAndAnUnpaidBuyGrantsNothing()
    {
        CombinationSofaSaleActivityMainUI popup = SalesTests.Shown<CombinationSofaSaleActivityMainUI>();
        Assert.NotNull(popup);
        Assert.NotNull(Object.FindObjectOfType<CombinationSofaSaleEntry>());
        Assert.Equal("Sofa Sale", popup.textTitle.text);
        Assert.Equal("$4.99", popup.textPrice.text);
        Assert.Equal("600", popup.textAwardGold.text);
        Assert.True(popup.awardItemViews[0].gameObject.activeSelf);
        Assert.Equal(PropsType.Spoon, popup.awardItemViews[0].AwardItem.subType);
        Assert.False(popup.awardItemViews[1].gameObject.activeSelf);

        SalesTests.BuyEndsUnpaid(popup.purchaseBtn.onClick.Invoke);
    }

    [Fact]
    public void TheScheduledMonkeyBoxSaleShowsItsPrizesAndAnUnpaidBuyLeavesItsBoxes()
    {
        // the sofa sale's popup comes first (PromotionCommon's order); closed, the monkey box's follows
        SalesTests.Shown<CombinationSofaSaleActivityMainUI>().closeBtn.onClick.Invoke();
        MonkeyBoxSaleMain popup = SalesTests.Shown<MonkeyBoxSaleMain>();
        Assert.NotNull(popup);
        Assert.NotNull(Object.FindObjectOfType<MonkeyBoxSaleEntry>());
        Assert.Equal("100", popup.transform.Find("gold").GetComponent<Text>().text);
        Assert.Equal("Boxes left: 5", popup.transform.Find("remainTimes").GetComponent<Text>().text);
        Assert.Equal("$0.99", popup.transform.Find("purchaseBtn/price").GetComponent<Text>().text);
        // one view a prize of MonkeyBoxSaleWeight: two spoons, a colour bomb, 300 coins, an hour of unlimited lives
        string[] prizes = System.Array.ConvertAll(popup.transform.Find("awards").GetComponentsInChildren<SystemAwardItemView>(), view => view.AwardItem.type + " " + view.AwardItem.num);
        Assert.Equal(new[] { "Prop 2", "StartProp 1", "Diamond 300", "UnlimitEnergy 60" }, prizes);

        int cash = GameManager.Instance.User.Cash;
        popup.transform.Find("purchaseBtn").GetComponent<Button>().onClick.Invoke();
        Frames.Run(60);
        Assert.Equal(5, PromotionMonkeySaleBox.Instance.RemainPurchaseTimes);
        Assert.Equal(0, PromotionMonkeySaleBox.Instance.serverUserModel.boxNotOpenCount);
        Assert.Equal(cash, GameManager.Instance.User.Cash);
    }
}

/// <summary>The Thanksgiving sale as the server's schedule runs it alone: its entry and its popup by itself with the four
/// gifts of PromotionThanksGiving (IAPConf thanksgivingfree, thanksgiving399, thanksgiving999, thanksgivingfinal), the
/// paid ones at the store's price; a paid buy ends unpaid with nothing granted, and the final gift takes no buy before
/// the three before it are bought.</summary>
[Collection("Engine")]
public class ThanksgivingSaleTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("Feature_Thanksgiving_Sale", 1023, -60, 1440, null)));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void TheThanksgivingSaleShowsItsFourGiftsAndAnUnpaidBuyGrantsNothing()
    {
        ThanksGivingSaleActivityMainUI popup = SalesTests.Shown<ThanksGivingSaleActivityMainUI>();
        Assert.NotNull(popup);
        Assert.NotNull(Object.FindObjectOfType<ThanksGivingSaleActivityEntry>());
        Assert.Equal("$3.99", popup.priceTexts[1].text);
        Assert.Equal("$9.99", popup.priceTexts[2].text);
        string[] awards = System.Array.ConvertAll(popup.awardsViews, view => string.Join(" ", System.Array.ConvertAll(view.GetComponentsInChildren<SystemAwardItemView>(), award => award.AwardItem.type + " " + award.AwardItem.num)));
        Assert.Equal(new[] { "Diamond 50", "Diamond 450 Prop 1", "Diamond 1300 Prop 2", "Diamond 200" }, awards);
        Assert.False(popup.payBtns[3].enabled);

        SalesTests.BuyEndsUnpaid(popup.payBtns[1].onClick.Invoke);
        Assert.Empty(PromotionThanksGiving.Instance.userModel.PurchasedIAPKeys);
    }
}

/// <summary>The Valentine sale as the server's schedule runs it alone: its entry and its popup by itself (IAPConf
/// valentinesday999: 1300 coins and two of each of three boosters at 9.99); the popup's info button opens the love-bird
/// box with the five days' rewards of ValentineBirdRewardsConf, whose close brings the popup back; a buy ends unpaid with
/// nothing granted and no bird (the birds come only with a bought gift).</summary>
[Collection("Engine")]
public class ValentineSaleTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("ValentineSale", 1027, -60, 1440, null)));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void TheValentineSaleShowsItsGiftAndItsBirdsRewardsAndAnUnpaidBuyGrantsNothing()
    {
        ValentineSaleActivityMainUI popup = SalesTests.Shown<ValentineSaleActivityMainUI>();
        Assert.NotNull(popup);
        Assert.NotNull(Object.FindObjectOfType<ValentineSaleActivityEntry>());
        Assert.Equal("$9.99", popup.textPrice.text);

        popup.infoBtn.onClick.Invoke();
        BirdLoginMainUI birds = SalesTests.Shown<BirdLoginMainUI>();
        string[] days = birds.loginStateList.ConvertAll(day => day.curDay + ": " + string.Join(" ", System.Array.ConvertAll(System.Array.FindAll(day.awardItemViews, view => view.gameObject.activeSelf), view => view.AwardItem.type + " " + view.AwardItem.num))).ToArray();
        Assert.Equal(new[] { "1: Diamond 100", "2: Diamond 100 UnlimitEnergy 30", "3: Diamond 200 Prop 1", "4: Diamond 200 StartProp 1", "5: Diamond 500 StartProp 1" }, days);
        Frames.Run(60);
        birds.bgBtn.onClick.Invoke();

        popup = SalesTests.Shown<ValentineSaleActivityMainUI>();
        SalesTests.BuyEndsUnpaid(popup.purchaseBtn.onClick.Invoke);
        Assert.False(BirdLoginController.Instance.GetUserModel().purchaseGift);
        Assert.Null(ValentineSaleMapBirdController.Instance);
    }
}

/// <summary>The Valentine sale in its preview (the schedule's previewStartAt passed, startAt a day on, level 1): its entry
/// counts down to the opening and opens the notice ValentineSale_ForeshownPopup with the opening level; no gift popup.</summary>
[Collection("Engine")]
public class ValentineSalePreviewTests : LaunchedGame
{
    private static readonly long Now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("ValentineSale", 1027, QuabeRex.Utils.TimeUtil.SECONDS_PER_DAY, 1440, "\"previewStartAt\": " + (Now - 60) + ", \"level\": 1")));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void TheValentineSaleInItsPreviewShowsItsNoticeFromItsEntry()
    {
        ValentineSaleActivityEntry entry = SalesTests.Shown<ValentineSaleActivityEntry>();
        Assert.NotNull(entry);
        Assert.True(PromotionValentine.Instance.IsPreOpen);
        Assert.Null(Object.FindObjectOfType<ValentineSaleActivityMainUI>());

        entry.OnClick();
        ValentineSaleActivityPreopenUI notice = SalesTests.Shown<ValentineSaleActivityPreopenUI>();
        Assert.NotNull(notice);
        Frames.Run(2);
        Assert.Equal("The Valentine's Day Sale opens soon, for players from level 1!", notice.transform.Find("Content/Text/DesText").GetComponent<Text>().text);
        Assert.StartsWith("23:", notice.textTimeLeft.text);
    }
}

/// <summary>Every sale of the shipped schedule running at once: each entry on the side bar shows its countdown.</summary>
[Collection("Engine")]
public class AllScheduledSalesTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(SalesOfTheShippedSchedule());

    private static string SalesOfTheShippedSchedule()
    {
        string[] sales = { "Feature_", "feature_", "Apple_", "Combination_", "MonkeyBoxSale", "ValentineSale", "SaveMoney_B" };
        System.Text.Json.Nodes.JsonNode schedule = System.Text.Json.Nodes.JsonNode.Parse(System.IO.File.ReadAllText(
            System.IO.Path.Combine(System.AppContext.BaseDirectory, "GameServerData", "activities.json")));
        System.Text.Json.Nodes.JsonArray rows = schedule["activities"].AsArray();
        for (int i = rows.Count - 1; i >= 0; i--)
            if (!System.Array.Exists(sales, prefix => ((string)rows[i]["type"]).StartsWith(prefix))) rows.RemoveAt(i);
        return schedule.ToJsonString();
    }

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void EverySaleEntryShowsItsCountdown()
    {
        Frames.Run(2400);
        MapButtonEntry[] entries = Object.FindObjectsOfType<MapButtonEntry>();
        Assert.Equal(17, entries.Length);
        foreach (MapButtonEntry entry in entries)
            Assert.True(System.Array.Exists(entry.GetComponentsInChildren<Text>(), text => System.Text.RegularExpressions.Regex.IsMatch(text.text, @"^\d+d \d+h$")), entry.name);
    }
}
