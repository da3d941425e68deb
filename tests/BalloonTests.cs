using EngineHost;
using Xunit;

/// <summary>The balloon race as the server schedules it for a day: its box at the launch, its entry, the moves left
/// of a won level counted as balloons into its score on the map.</summary>
[Collection("Engine")]
public class BalloonTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("DailyEvent_Balloon_A", 201, -60, 1440, null)));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void AWonLevelsMovesLeftGoIntoTheScoreOnItsBox()
    {
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<BalloonActivityMainUI>() != null, 600);
        BalloonActivityMainUI box = UnityEngine.Object.FindObjectOfType<BalloonActivityMainUI>();
        Assert.Equal("0", box.scoreLabel.text);
        Assert.Equal("Rank: 1", box.rankLabel.text);
        Assert.Contains("\"cmd\":\"getEventCRobotsInfo\"", _server.Log.ToString());
        Assert.True(FireBalloon.instance != null && FireBalloon.instance.gameObject.activeInHierarchy);
        box.OnClose();
        Frames.Run(60);

        var model = ActivityManager.Instance.GetController(ActivityType.DailyEvent_Balloon_A).GetUserModel() as BalloonActivityUserModel;
        MapLevel.Win();
        Assert.True(model.playerScore > 0);
        Assert.Equal(0, model.bombCache);
        Assert.True(InputFeed.Click("BalloonEntry(Clone)(Clone)"));
        Frames.Run(60);
        Assert.Equal(model.playerScore.ToString(), UnityEngine.Object.FindObjectOfType<BalloonActivityMainUI>().scoreLabel.text);
    }

    [Fact]
    public void QuittingALostLevelWarnsThatItWinsNoBalloons()
    {
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<BalloonActivityMainUI>() != null, 600);
        UnityEngine.Object.FindObjectOfType<BalloonActivityMainUI>().OnClose();
        Frames.Run(60);
        MapLevel.LoseLevelOneThroughTheWarning<BalloonCollectPromptAddFive>(true);
    }
}

/// <summary>A balloon race of one minute: when its time is up on the map, the award of the rank reached is paid into
/// the save and the race and its entry go.</summary>
[Collection("Engine")]
public class BalloonEndTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("DailyEvent_Balloon_A", 201, -60, 1, null)));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void AtTheEndTheFirstRankIsPaidItsAward()
    {
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<BalloonActivityMainUI>() != null, 600);
        UnityEngine.Object.FindObjectOfType<BalloonActivityMainUI>().OnClose();
        Frames.Run(60);
        var controller = ActivityManager.Instance.GetController(ActivityType.DailyEvent_Balloon_A);
        MapLevel.Win();
        int cash = GameManager.Instance.User.Cash;
        // the two sales that a first won level opens (good neighbour, new neighbour) closed as they show
        World.RunUntil(() =>
        {
            if (!(UnityEngine.Object.FindObjectOfType<CollectAwardsView>() == null)) return true;
            if (UnityEngine.Object.FindObjectOfType<CoinSaleGiftBoxPop>() != null) InputFeed.Click("CoinScaleGiftBox/closeBtn");
            if (UnityEngine.Object.FindObjectOfType<NewNeighbourActivityMainUI>() != null) InputFeed.Click("NewNeighbour_BuyPopup/closeBtn");
            return false;
        }, 5000);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<CollectAwardsView>());
        Assert.Equal(cash + 300, GameManager.Instance.User.Cash);
        Frames.Run(600);
        Assert.Equal(ActivityPeriod.Closed, controller.GetPeriod());
        Assert.Null(UnityEngine.Object.FindObjectOfType<BalloonActivityEntry>());
        Assert.Null(FireBalloon.instance);
        Player.Quit();
        World.Launch();
        Assert.Equal(cash + 300, GameManager.Instance.User.Cash);
    }
}
