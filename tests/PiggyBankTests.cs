using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The piggy bank (SaveMoney_B) as its server's schedule runs it from a minute ago for a week: a level won saves
/// its coins into the bank (ten times the level's coins), shown in the level's piggy box; one level stays below the first target;
/// past it (two levels won), its break buy goes to the store, which answers unpaid.</summary>
[Collection("Engine")]
public class PiggyBankTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("SaveMoney_B", 1014, -60, 10080, null)));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void ALevelWonSavesItsCoinsInTheBank()
    {
        var model = (SaveMoneyActivityUserModel)PromotionSaveMoney.Instance.userModel;
        Assert.Equal(0, model.curMoneyCount);
        Assert.True(InputFeed.Click("PiggyBank_Buypoup/closeBtn"));
        Frames.Run(60);

        LevelController level = MapLevel.Play(startSeed: true);
        LevelEndTests.Swap(level, true);
        bool boxShown = false;
        World.RunUntil(() =>
        {
            if (!(UnityEngine.Object.FindObjectOfType<UILevelReward>() == null)) return true;
            boxShown |= UnityEngine.Object.FindObjectOfType<PiggyLevelReward>() != null;
            return false;
        }, 900);
        Assert.True(boxShown);
        // the level's coin reward, ten times over
        Assert.Equal(LevelTopBar.Current.CoinReward * 10, model.curMoneyCount);
        Assert.True(model.curMoneyCount < SaveMoneyConfig.Instance.staticItem.firstTargetCount);
        Assert.False(model.firstTargetArrive);
    }

    [Fact]
    public void ItsInfoButtonExplainsTheFirstTargetAndClosesBackToTheSale()
    {
        Assert.True(InputFeed.Click("PiggyBank_Buypoup/infoBtn"));
        Frames.Run(10);
        // its close waits for the pig's strike
        Assert.False(InputFeed.Click("PiggyBank_Explainpoup/closeBtn"));
        Frames.Run(120);
        Assert.Equal(LangConfig.Current.GetLangByKey("PiggyBank_explain", SaveMoneyConfig.Instance.staticItem.firstTargetCount.ToString()),
            GameObject.Find("PiggyBank_Explainpoup/titleText").GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(InputFeed.Click("PiggyBank_Explainpoup/closeBtn"));
        Frames.Run(120);
        Assert.Null(Object.FindObjectOfType<SaveMoneyActivityInfoUI>());
        Assert.NotNull(Object.FindObjectOfType<SaveMoneyActivityMainUI>());
    }

    [Fact]
    public void PastItsFirstTargetItsBreakBuyGoesToTheStoreAndEndsUnpaid()
    {
        var model = (SaveMoneyActivityUserModel)PromotionSaveMoney.Instance.userModel;
        Assert.True(InputFeed.Click("PiggyBank_Buypoup/closeBtn"));
        Frames.Run(60);
        // levels won from the map, each by the swaps that take most of its target pieces, until the bank holds its first target
        for (int n = 0; n < 6 && !model.firstTargetArrive; n++) MapLevel.Win();
        Assert.True(model.firstTargetArrive);
        int saved = model.curMoneyCount, cash = GameManager.Instance.User.Cash;
        Assert.True(saved >= SaveMoneyConfig.Instance.staticItem.firstTargetCount);

        // the new neighbour's sale that level 2 opens, closed; the won coins fly into the pig's entry
        InputFeed.Click("NewNeighbour_BuyPopup/closeBtn");
        var controller = (SaveMoneyActivityController)PromotionSaveMoney.Instance.controller;
        World.RunUntil(() => controller.FlyScore == 0, 900);
        Frames.Run(60);
        Object.FindObjectOfType<SaveMoneyActivityEntry>().OnClick();
        World.RunUntil(() => Object.FindObjectOfType<SaveMoneyActivityMainUI>() != null, 120);
        Assert.True(InputFeed.Click("PiggyBank_Buypoup/purchaseBtn"));
        World.RunUntil(() => Object.FindObjectOfType<PurchasePromptBox>() != null, 300);
        // the store answers unpaid: nothing bought, the bank still holds its coins
        Assert.NotNull(Object.FindObjectOfType<PurchasePromptBox>());
        Assert.Null(Object.FindObjectOfType<SaveMoneyActivityNotifyUI>());
        Assert.Equal(cash, GameManager.Instance.User.Cash);
        Assert.Equal(saved, model.curMoneyCount);
    }
}

/// <summary>The piggy bank's end: a schedule that closes a minute after the launch; once it has passed, its entry leaves the map.</summary>
[Collection("Engine")]
public class PiggyBankEndTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("SaveMoney_B", 1014, -60, 1, null)));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void ItsWindowClosedItsEntryLeavesTheMap()
    {
        Assert.True(InputFeed.Click("PiggyBank_Buypoup/closeBtn"));
        Frames.Run(60);
        Assert.NotNull(Object.FindObjectOfType<SaveMoneyActivityEntry>());
        World.RunUntil(() => Object.FindObjectOfType<SaveMoneyActivityEntry>() == null, 40000);
        Assert.Null(Object.FindObjectOfType<SaveMoneyActivityEntry>());
        Assert.NotEqual(ActivityPeriod.Started, PromotionSaveMoney.Instance.controller.GetPeriod());
    }
}
