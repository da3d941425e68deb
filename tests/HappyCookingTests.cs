using EngineHost;
using Xunit;

/// <summary>The baking event as the server schedules it for a day: its intro box at the launch, its badge on the start
/// box and its box, the cake pieces a won level collects baking a cake whose prize is kept in the save.</summary>
[Collection("Engine")]
public class HappyCookingTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("HappyCooking", 201, -60, 1440, null)));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void AWonLevelsCakePiecesBakeACake()
    {
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<BakeActivityIntroUI>() != null, 600);
        Assert.True(InputFeed.Click("okButton"));
        Frames.Run(60);
        var model = ActivityManager.Instance.GetUserModel<BakeActivityUserModel>(ActivityType.HappyCooking);
        // level 1, a tutorial level, drops no cake piece; the sales a first won level opens closed
        MapLevel.Win();
        for (int i = 0; i < 300; i++)
        {
            if (UnityEngine.Object.FindObjectOfType<CoinSaleGiftBoxPop>() != null) InputFeed.Click("CoinScaleGiftBox/closeBtn");
            if (UnityEngine.Object.FindObjectOfType<NewNeighbourActivityMainUI>() != null) InputFeed.Click("NewNeighbour_BuyPopup/closeBtn");
            Frames.Run(1);
        }
        Assert.Equal(0, model.totalCakesCount);

        // level 2: the swaps that match the cake pieces the board holds first; until the cake is whole, none that
        // takes a piece of the level's target (the level would end before)
        int cash = GameManager.Instance.User.Cash;
        MapLevel.Win(pair => HasCake(pair.activeMatchInfo) || HasCake(pair.passiveMatchInfo)
            || !LevelController.Current.levelLog.BakingEventCollectCompeleted() && !OfTarget(pair.activeMatchInfo) && !OfTarget(pair.passiveMatchInfo));
        Assert.Equal(1, model.totalCakesCount);
        Assert.Equal(1, model.cakesCountOneDay);
        int paid = GameManager.Instance.User.Cash;
        Assert.True(paid >= cash + 40);

        // its badge on the start box opens its box: the cakes baked today and in all
        UnityEngine.Object.FindObjectOfType<MapUINormal>().OnPlayClick();
        Frames.Run(120);
        Assert.True(InputFeed.Click("HappyCookingEntry(Clone)(Clone)"));
        Frames.Run(60);
        BakeActivityMainUI box = UnityEngine.Object.FindObjectOfType<BakeActivityMainUI>();
        Assert.Equal("Cakes baked today: 1", box.todayLabel.text);
        Assert.Equal("1", box.totalLabel.text);
        Player.Quit();
        World.Launch();
        Assert.Equal(paid, GameManager.Instance.User.Cash);
    }

    [Fact]
    public void QuittingALostLevelWarnsThatItsCakeIsNotBaked()
    {
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<BakeActivityIntroUI>() != null, 600);
        Assert.True(InputFeed.Click("okButton"));
        Frames.Run(60);
        UnityEngine.Random.InitState(0);
        MapLevel.LoseLevelOneThroughTheWarning<BakeEventLevelQuitConfirm>();
    }

    static bool OfTarget(MatchInfo match)
    {
        return match != null && LevelController.Current.level.targets.Exists(t => !t.isComplete && t.color == match.color);
    }

    static bool HasCake(MatchInfo match)
    {
        return match != null && match.matchCells.Exists(cell => cell.element != null && cell.element.type == ElementType.BakeEventElement);
    }
}

/// <summary>A baking event of one minute: when its time is up on the map it closes, and its badge leaves the start
/// box.</summary>
[Collection("Engine")]
public class HappyCookingEndTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("HappyCooking", 201, -60, 1, null)));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void AtTheEndItClosesAndItsBadgeGoes()
    {
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<BakeActivityIntroUI>() != null, 600);
        Assert.True(InputFeed.Click("okButton"));
        var controller = ActivityManager.Instance.GetController(ActivityType.HappyCooking);
        Frames.Run(4000);
        Assert.Equal(ActivityPeriod.Closed, controller.GetPeriod());
        UnityEngine.Object.FindObjectOfType<MapUINormal>().OnPlayClick();
        Frames.Run(120);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<LevelStart>());
        Assert.Null(UnityEngine.Object.FindObjectOfType<BakeActivityLevelEntry>());
    }
}
