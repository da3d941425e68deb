using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The piggy bank (SaveMoney_B) as its server's schedule runs it from a minute ago for a week: a level won saves
/// its coins into the bank (ten times the level's coins), shown in the level's piggy box; one level stays below the first target;
/// past it (two levels won), its break buy goes to the store, which answers unpaid.</summary>
[Collection("Engine")]
public class PiggyBankTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.RunningAlone("SaveMoney_B", 1014, 10080));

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

        LevelController level = LevelEndTests.PlayLevelOne();
        LevelEndTests.Swap(level, true);
        bool boxShown = false;
        for (int i = 0; i < 900 && UnityEngine.Object.FindObjectOfType<UILevelReward>() == null; i++)
        {
            boxShown |= UnityEngine.Object.FindObjectOfType<PiggyLevelReward>() != null;
            Frames.Run(1);
        }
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
        for (int n = 0; n < 6 && !model.firstTargetArrive; n++) WinTheMapsLevel();
        Assert.True(model.firstTargetArrive);
        int saved = model.curMoneyCount, cash = GameManager.Instance.User.Cash;
        Assert.True(saved >= SaveMoneyConfig.Instance.staticItem.firstTargetCount);

        // the new neighbour's sale that level 2 opens, closed; the won coins fly into the pig's entry
        InputFeed.Click("NewNeighbour_BuyPopup/closeBtn");
        var controller = (SaveMoneyActivityController)PromotionSaveMoney.Instance.controller;
        for (int i = 0; i < 900 && controller.FlyScore != 0; i++) Frames.Run(1);
        Frames.Run(60);
        Object.FindObjectOfType<SaveMoneyActivityEntry>().OnClick();
        for (int i = 0; i < 120 && Object.FindObjectOfType<SaveMoneyActivityMainUI>() == null; i++) Frames.Run(1);
        Assert.True(InputFeed.Click("PiggyBank_Buypoup/purchaseBtn"));
        for (int i = 0; i < 300 && Object.FindObjectOfType<PurchasePromptBox>() == null; i++) Frames.Run(1);
        // the store answers unpaid: nothing bought, the bank still holds its coins
        Assert.NotNull(Object.FindObjectOfType<PurchasePromptBox>());
        Assert.Null(Object.FindObjectOfType<SaveMoneyActivityNotifyUI>());
        Assert.Equal(cash, GameManager.Instance.User.Cash);
        Assert.Equal(saved, model.curMoneyCount);
    }

    private static void WinTheMapsLevel()
    {
        LevelController level = LevelEndTests.PlayFrom("ButtonPlay");
        for (int move = 0; move < 60 && !level.level.isComplete && level.PlayStep == LevelPlayStep.Playing; move++)
        {
            for (int i = 0; i < 600 && !level.IsOperatable(); i++) Frames.Run(1);
            SwapablePair best = null;
            int bestScore = -1;
            foreach (SwapablePair pair in Engine.Instance.GetAllSwapablePairs(level.level.currentGrid.activeRange))
            {
                int score = Targets(level, pair.activeMatchInfo) + Targets(level, pair.passiveMatchInfo);
                if (score > bestScore) { bestScore = score; best = pair; }
            }
            Vector3 from = MapLevel.ScreenPointOf(level, best.activeCell), to = MapLevel.ScreenPointOf(level, best.passiveCell);
            InputFeed.Drag(from.x, from.y, to.x, to.y);
            Frames.Run(150);
        }
        for (int i = 0; i < 1800 && Object.FindObjectOfType<UILevelReward>() == null; i++) Frames.Run(1);
        Object.FindObjectOfType<UILevelReward>().OnClick();
        for (int i = 0; i < 1800 && !(Scenes.ActiveName == "MapScene" && GameManager.Instance.isMapScene() && MapManager.Current != null
            && !LoadingTips.Instance.isLoading); i++) Frames.Run(1);
        Frames.Run(300);
    }

    // the pieces of the level's target colours that a match takes (then any match)
    private static int Targets(LevelController level, MatchInfo match)
    {
        if (match == null) return 0;
        int weight = match.matchCells.Count;
        foreach (TargetModel target in level.level.targets) if (target.color == match.color) weight += 10 * match.matchCells.Count;
        return weight;
    }
}

/// <summary>The piggy bank's end: a schedule that closes a minute after the launch; once it has passed, its entry leaves the map.</summary>
[Collection("Engine")]
public class PiggyBankEndTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.RunningAlone("SaveMoney_B", 1014, 1));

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
        for (int i = 0; i < 40000 && Object.FindObjectOfType<SaveMoneyActivityEntry>() != null; i++) Frames.Run(1);
        Assert.Null(Object.FindObjectOfType<SaveMoneyActivityEntry>());
        Assert.NotEqual(ActivityPeriod.Started, PromotionSaveMoney.Instance.controller.GetPeriod());
    }
}
