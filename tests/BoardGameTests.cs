using EngineHost;
using Xunit;

/// <summary>The board game as its server's schedule runs it from a minute ago for a week: its opening cutscene, its entry
/// and the board on the map, the start cell's award and the day's roll moved to the cell it pays, a won level's roll.</summary>
[Collection("Engine")]
public class BoardGameTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("BoardGame", 1012, -60, 10080, null)));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    /// <summary>Frames until the collect view of a board's award shows; its coins, then a tap on it. paid: the coins that
    /// came into the save from the call to its close.</summary>
    static int NextAward(out int paid)
    {
        int before = GameManager.Instance.User.Cash;
        World.RunUntil(() =>
        {
            if (!(UnityEngine.Object.FindObjectOfType<CollectAwardsView>() == null)) return true;
            if (UnityEngine.Object.FindObjectOfType<CoinSaleGiftBoxPop>() != null) InputFeed.Click("CoinScaleGiftBox/closeBtn");
            if (UnityEngine.Object.FindObjectOfType<NewNeighbourActivityMainUI>() != null) InputFeed.Click("NewNeighbour_BuyPopup/closeBtn");
            return false;
        }, 3000);
        CollectAwardsView view = UnityEngine.Object.FindObjectOfType<CollectAwardsView>();
        World.RunUntil(() => view.continueView.activeSelf, 300);
        int coins = int.Parse(view.GetComponentInChildren<SystemAwardItemView>().GetComponentsInChildren<UnityEngine.UI.Text>()[0].text);
        Assert.True(InputFeed.Click("CollectAwardsView/mainContent"));
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<CollectAwardsView>() == null, 300);
        paid = GameManager.Instance.User.Cash - before;
        return coins;
    }

    [Fact]
    public void TheDaysRollAndAWonLevelsRollMoveThePiece()
    {
        var controller = ActivityManager.Instance.GetController<BoardGameActivityController>(ActivityType.BoardGame);
        var model = controller.GetUserModel<BoardGameActivityUserModel>();
        Assert.True(model.isOpenCutsceneFinished);
        Assert.NotNull(BoardGameActivityEntry.Instance);
        Assert.NotNull(BoardGameActivityMapController.Current);
        Assert.NotNull(BoardGameActivityMainUI.Current);
        // the start cell's award, then the day's roll (its policy's first: 3 or 5) to the cell that pays it
        int paid;
        Assert.Equal(10, NextAward(out paid));
        int coins = NextAward(out paid);
        Assert.True(model.CurrIndex == 3 || model.CurrIndex == 5);
        Assert.Equal(BoardGameActivityConfig.Current.GetGridConfig(model.CurrIndex).Award.num, coins);
        Assert.Equal(coins, paid);
        // the board closes by itself once it has nothing left to roll
        World.RunUntil(() => BoardGameActivityMainUI.Current == null, 600);
        Assert.Null(BoardGameActivityMainUI.Current);

        // a won level's roll: the board opens by itself and the piece moves on
        int from = model.CurrIndex;
        MapLevel.Win();
        World.RunUntil(() => model.CurrIndex != from, 3000);
        Assert.NotEqual(from, model.CurrIndex);
        Assert.Equal(1, model.DailyPassLevelCount);
    }
}

/// <summary>A board game of one minute: once its time is up on the map, its closing cutscene plays and the game, its
/// entry and its board on the map go.</summary>
[Collection("Engine")]
public class BoardGameEndTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("BoardGame", 1012, -60, 1, null)));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void AtTheEndItsClosingCutscenePlaysAndItGoes()
    {
        var controller = ActivityManager.Instance.GetController<BoardGameActivityController>(ActivityType.BoardGame);
        var model = controller.GetUserModel<BoardGameActivityUserModel>();
        World.RunUntil(() =>
        {
            if (!(!model.isCloseCutsceneFinished)) return true;
            if (UnityEngine.Object.FindObjectOfType<CollectAwardsView>() != null) InputFeed.Click("CollectAwardsView/mainContent");
            return false;
        }, 6000);
        Assert.True(model.isCloseCutsceneFinished);
        Frames.Run(600);
        Assert.Equal(ActivityPeriod.Closed, controller.GetPeriod());
        Assert.Null(UnityEngine.Object.FindObjectOfType<BoardGameActivityEntry>());
        Assert.Null(BoardGameActivityMapController.Current);
    }
}
