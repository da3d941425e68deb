using EngineHost;
using Xunit;

/// <summary>The animal ball as its server's schedule runs it from a minute ago for a week, the server having seen another
/// player with a name: its opening cutscene and how-to, its entry, the rank list with that player among the rivals, a won
/// level's score and the first score award paid into the save.</summary>
[Collection("Engine")]
public class AnimalBallTests : LaunchedGame
{
    private readonly ServerStandIn _server = Seen(new ServerStandIn(ServerStandIn.Schedule(("AnimalballEvent", 1015, -60, 10080, null))));

    /// <summary>Another player the server kept, with Facebook id and name.</summary>
    internal static ServerStandIn Seen(ServerStandIn server)
    {
        System.IO.File.WriteAllText(System.IO.Path.Combine(server.StateDir, "users", "rival-1.json"),
            "{\"devId\": \"rival-1\", \"fbId\": \"1001\", \"data\": {\"fbName\": \"Rosa\"}}");
        return server;
    }

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void AWonLevelScoresAmongTheServersRivalsAndPaysTheFirstAward()
    {
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<AnimalBallActivityTutoUI>() != null, 900);
        var controller = ActivityManager.Instance.GetController<AnimalBallActivityController>(ActivityType.AnimalballEvent);
        var model = controller.GetUserModel<AnimalBallActivityUserModel>();
        Assert.True(model.isOpenCutsceneFinished);
        Assert.True(InputFeed.Click("AnimalBallNotice/closeBtn"));
        Frames.Run(60);
        Assert.True(model.hasGotNPCHeadIconsAndNames);
        Assert.Contains(model.npcs, npc => npc.name == "Rosa" && npc.fbID == "1001");

        MapLevel.Win();
        Assert.Equal(AnimalBallActivityConfig.Instance.GetBallTotalScore(1), model.playerScore);
        // the rank box opens by itself over the map; the first award's strike pays it with its collect view
        AnimalBallActivityMainUI box = null;
        World.RunUntil(() =>
        {
            if (!(UnityEngine.Object.FindObjectOfType<CollectAwardsView>() == null)) return true;
            if (UnityEngine.Object.FindObjectOfType<CoinSaleGiftBoxPop>() != null) InputFeed.Click("CoinScaleGiftBox/closeBtn");
            return false;
        }, 3000);
        box = UnityEngine.Object.FindObjectOfType<AnimalBallActivityMainUI>();
        Assert.NotNull(box);
        Assert.Equal(model.npcs.Count + 1, model.rankList.Count);
        Assert.True(model.getFirstScoreAward);
        Assert.Equal("20", UnityEngine.GameObject.Find("CollectAwardsView/itemsHolder").GetComponentInChildren<SystemAwardItemView>().GetComponentsInChildren<UnityEngine.UI.Text>()[0].text);
        int cash = GameManager.Instance.User.Cash;

        // the entry opens the rank box again
        Assert.True(InputFeed.Click("CollectAwardsView/mainContent"));
        Frames.Run(120);
        box.ClosePanel();
        // the two sales that a first won level opens (good neighbour, new neighbour) closed as they show
        for (int i = 0; i < 600; i++)
        {
            if (UnityEngine.Object.FindObjectOfType<CoinSaleGiftBoxPop>() != null) InputFeed.Click("CoinScaleGiftBox/closeBtn");
            if (UnityEngine.Object.FindObjectOfType<NewNeighbourActivityMainUI>() != null) InputFeed.Click("NewNeighbour_BuyPopup/closeBtn");
            Frames.Run(1);
        }
        Assert.True(InputFeed.Click("AnimalBallEntry(Clone)(Clone)"));
        Frames.Run(60);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<AnimalBallActivityMainUI>());
        // the coins kept in the save: a new start reads them back
        Player.Quit();
        World.Launch();
        Assert.Equal(cash, GameManager.Instance.User.Cash);
    }

    [Fact]
    public void ItsPetCountsTheSwapsDownThenThrowsTheLevelsBall()
    {
        var controller = OnTheMap();
        LevelController level = MapLevel.Play(startSeed: true);
        Assert.Equal(1, controller.GetBallCount(true));
        // the config's two swaps: the first counts down, the second throws the level's one ball at a cell
        Assert.Contains("AnimalBallCountDown", BallLevel.SwapSeeing(level));
        int bombs = level.levelLog.bombExplode;
        var seen = BallLevel.SwapSeeing(level);
        Assert.Contains("ManThrowAnimalBall", seen);
        Assert.Contains("AnimalBallHint", seen);
        Assert.Contains("LevelAnimalFlyBall", seen);
        Assert.Contains("LevelAnimalBallBombEffect", seen);
        Assert.Contains("AnimalBallText +" + AnimalBallActivityConfig.Instance.GetPerBallScore(), seen);
        Assert.True(level.levelLog.bombExplode > bombs);
    }

    [Fact]
    public void ALevelQuitLosesItsBallSoTheNextThrowsNone()
    {
        var controller = OnTheMap();
        BallLevel.QuitLosesTheBall(() => controller.GetBallCount(true), "AnimalBallCountDown", "ManThrowAnimalBall");
    }

    /// <summary>The how-to that the launch opens closed.</summary>
    AnimalBallActivityController OnTheMap()
    {
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<AnimalBallActivityTutoUI>() != null, 900);
        Assert.True(InputFeed.Click("AnimalBallNotice/closeBtn"));
        Frames.Run(60);
        return ActivityManager.Instance.GetController<AnimalBallActivityController>(ActivityType.AnimalballEvent);
    }
}

/// <summary>An animal ball of one minute: when its time is up on the map, its rank box opens on its end and the award of
/// the rank reached is paid into the save in its collect view; the event and its entry then go.</summary>
[Collection("Engine")]
public class AnimalBallEndTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("AnimalballEvent", 1015, -60, 1, null)));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void AtTheEndTheRankReachedIsPaidItsAward()
    {
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<AnimalBallActivityTutoUI>() != null, 900);
        var controller = ActivityManager.Instance.GetController<AnimalBallActivityController>(ActivityType.AnimalballEvent);
        var model = controller.GetUserModel<AnimalBallActivityUserModel>();
        int cash = GameManager.Instance.User.Cash;
        bool overShown = false;
        World.RunUntil(() =>
        {
            if (!(UnityEngine.Object.FindObjectOfType<CollectAwardsView>() == null)) return true;
            AnimalBallActivityMainUI box = UnityEngine.Object.FindObjectOfType<AnimalBallActivityMainUI>();
            overShown |= box != null && box.overText.activeSelf;
            return false;
        }, 6000);
        Assert.True(overShown);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<CollectAwardsView>());
        Assert.True(model.hasGotOverAwards);
        int award = 0;
        foreach (SystemAwardItem item in AnimalBallActivityConfig.Instance.GetLastAwardByRank(model.curRank)) award += item.num;
        Assert.True(award > 0);
        Assert.Equal(cash + award, GameManager.Instance.User.Cash);
        Assert.True(InputFeed.Click("CollectAwardsView/mainContent"));
        Frames.Run(600);
        Assert.Equal(ActivityPeriod.Closed, controller.GetPeriod());
        Assert.Null(UnityEngine.Object.FindObjectOfType<AnimalBallActivityEntry>());
        Player.Quit();
        World.Launch();
        Assert.Equal(cash + award, GameManager.Instance.User.Cash);
    }
}
