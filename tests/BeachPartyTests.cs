using EngineHost;
using Xunit;

/// <summary>The beach levels (BranchLevelEvent) as the server schedules them with their level group: the entry on the map
/// and the intro box at the launch, its OK to the main box (wins in a row, shovels); its levels (side levels 120101-120108)
/// played from that box and won in a row, the third win paying the first stage's award (50 coins) into the save.</summary>
[Collection("Engine")]
public class BeachPartyTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("BranchLevelEvent", 1004, -60, 10080, "\"levelGroup\": 1")));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void ItsIntroLeadsToItsMainBox()
    {
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<BeachActivityIntroUI>() != null, 600);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<BeachActivityEntry>());
        Assert.True(InputFeed.Click("BeachParty_ExplainPopup/okBtn"));
        Frames.Run(60);
        BeachActivityMainUI box = UnityEngine.Object.FindObjectOfType<BeachActivityMainUI>();
        Assert.Equal("Wins in a row: 0", box.winLabel.text);
        Assert.Equal("Shovels: 3", box.energyLabel.text);
    }

    [Fact]
    public void ItsLevelsWonInARowPayTheFirstStagesAward()
    {
        BeachActivityUserModel model = OpenItsMainBox();
        int cash = GameManager.Instance.User.Cash;
        for (int win = 1; win <= 3; win++)
        {
            LevelController level = MapLevel.Play("Beachparty_MainPanel/playBtn", startSeed: true);
            Assert.Equal(120100 + win, GameManager.Instance.CurrLevelStatus.Level);
            Assert.True(GameManager.Instance.CurrLevelStatus.IsBeachActivityLevel());
            LevelEndTests.Swap(level, true);
            World.RunUntil(() => UnityEngine.Object.FindObjectOfType<UILevelReward>() != null, 900);
            cash += LevelTopBar.Current.CoinReward;
            UnityEngine.Object.FindObjectOfType<UILevelReward>().OnClick();
            World.RunUntil(() => Scenes.ActiveName == "MapScene" && GameManager.Instance.isMapScene(), 900);
            Frames.Run(300);
            Assert.Equal(MapType.BeachParty, GameManager.Instance.User.CurrentMap);
            Assert.Equal(win, model.winCount);
            Assert.Equal(3, model.energyLeft);
            Assert.True(InputFeed.Click("BeachPartyEntry(Clone)(Clone)"));
            Frames.Run(60);
        }
        Assert.Equal("Wins in a row: 3", UnityEngine.Object.FindObjectOfType<BeachActivityMainUI>().winLabel.text);
        Assert.Equal(1, model.rewardStatus);
        Assert.Equal(cash + 50, GameManager.Instance.User.Cash);

        // the award is in the save: a new start has it
        World.Launch();
        Assert.Equal(cash + 50, GameManager.Instance.User.Cash);
    }

    /// <summary>The intro box at the launch, its OK to the main box, its play to the beach map, and there the entry's
    /// tap to the main box again; the event's saved state.</summary>
    internal static BeachActivityUserModel OpenItsMainBox()
    {
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<BeachActivityIntroUI>() != null, 600);
        Assert.True(InputFeed.Click("BeachParty_ExplainPopup/okBtn"));
        Frames.Run(60);
        Assert.True(InputFeed.Click("Beachparty_MainPanel/playBtn"));
        OnItsMap();
        Assert.True(InputFeed.Click("BeachPartyEntry(Clone)(Clone)"));
        Frames.Run(60);
        return ActivityManager.Instance.GetController(ActivityType.BranchLevelEvent).GetUserModel() as BeachActivityUserModel;
    }

    /// <summary>The beach's loading screen, then the beach map (MapType.BeachParty) shown.</summary>
    internal static void OnItsMap()
    {
        Frames.Run(30);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<BeachAnim>());
        World.RunUntil(() => GameManager.Instance.User.CurrentMap == MapType.BeachParty && GameManager.Instance.IsActiveMapScene() && UnityEngine.Object.FindObjectOfType<BeachAnim>() == null);
        Frames.Run(120);
        Assert.Equal(HopEnvStatus.BeachPartyMap, HopEnvController.Current.Status);
    }

    [Fact]
    public void ItsMainBoxShowsTheTimeLeftAndItsCloseHidesIt()
    {
        OpenItsMainBox();
        Assert.Equal("6d 23h", UnityEngine.Object.FindObjectOfType<BeachActivityMainUI>().timeLabel.text);
        Assert.True(InputFeed.Click("Beachparty_MainPanel/closeBtn"));
        Frames.Run(60);
        Assert.Null(UnityEngine.Object.FindObjectOfType<BeachActivityMainUI>());
    }
}

/// <summary>The beach levels' end: a schedule row that closes a minute after the launch; once it has passed, the event is
/// closed and its entry gone from the map.</summary>
[Collection("Engine")]
public class BeachPartyEndTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("BranchLevelEvent", 1004, -60, 1, "\"levelGroup\": 1")));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void WhenItsWindowClosesItsEntryGoes()
    {
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<BeachActivityIntroUI>() != null, 600);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<BeachActivityEntry>());
        Assert.True(InputFeed.Click("BeachParty_ExplainPopup/closeBtn"));
        World.RunUntil(() => ActivityManager.Instance.GetPeriod(ActivityType.BranchLevelEvent) == ActivityPeriod.Closed, 40000);
        Assert.Equal(ActivityPeriod.Closed, ActivityManager.Instance.GetPeriod(ActivityType.BranchLevelEvent));
        Frames.Run(300);
        Assert.Null(UnityEngine.Object.FindObjectOfType<BeachActivityEntry>());
    }
}

/// <summary>A beach level lost (its three moves on swaps that match no red, its target) and its five more moves refused:
/// the beach's warning BeachParty_ShovelReduce; kept playing, the Add5 box is back; refused again and quit, the level is
/// lost (its retry box) and the shovel it took is spent: 2 left on the map, the wins in a row kept.</summary>
[Collection("Engine")]
public class BeachPartyShovelReduceTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("BranchLevelEvent", 1004, -60, 10080, "\"levelGroup\": 1")));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void ALostLevelGivenUpSpendsItsShovel()
    {
        BeachActivityUserModel model = BeachPartyTests.OpenItsMainBox();
        LevelController level = MapLevel.Play("Beachparty_MainPanel/playBtn", startSeed: true);
        Assert.Equal(120101, GameManager.Instance.CurrLevelStatus.Level);
        MapPlayer.Cheat("1", "Set Moves");
        LevelEndTests.Swap(level, false, true);
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<AddFiveStep>() != null, 300);
        UnityEngine.Object.FindObjectOfType<AddFiveStep>().OnClose();
        Frames.Run(60);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<BeachActivityQuitLevel>());
        Assert.Equal("Quit now and the shovel this level took is lost!", UnityEngine.GameObject.Find("BeachParty_ShovelReduce/text").GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(InputFeed.Click("keepButton"));
        Frames.Run(60);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<AddFiveStep>());
        UnityEngine.Object.FindObjectOfType<AddFiveStep>().OnClose();
        Frames.Run(60);
        Assert.True(InputFeed.Click("quitButton"));
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<LevelStartBase>() != null, 900);
        Assert.Null(UnityEngine.Object.FindObjectOfType<BeachActivityQuitLevel>());
        UnityEngine.Object.FindObjectOfType<LevelStartBase>().OnClose();
        World.RunUntil(() => Scenes.ActiveName == "MapScene" && GameManager.Instance.isMapScene(), 900);
        Assert.Equal(2, model.energyLeft);
        Assert.Equal(0, model.winCount);
    }
}

/// <summary>The beach's own map: its entry leads there; with no shovel left its main box's play opens the box for more
/// shovels in place of a level; its end while there shows the time-up box, whose OK goes home.</summary>
[Collection("Engine")]
public class BeachPartyMapTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("BranchLevelEvent", 1004, -60, 2, "\"levelGroup\": 1")));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void ItsEntryLeadsToItsMapAndItsEndThereShowsTheTimeUpBoxWhoseOkGoesHome()
    {
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<BeachActivityIntroUI>() != null, 600);
        Assert.True(InputFeed.Click("BeachParty_ExplainPopup/closeBtn"));
        Frames.Run(60);
        Assert.True(InputFeed.Click("BeachPartyEntry(Clone)(Clone)"));
        BeachPartyTests.OnItsMap();

        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<BeachActivityTimeUp>() != null, 12000);
        Frames.Run(60);
        Assert.Equal("The Beach Party is over. Back home you go!", UnityEngine.GameObject.Find("BeachParty_TimeUp/text").GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(InputFeed.Click("BeachParty_TimeUp/okBtn"));
        World.RunUntil(() => GameManager.Instance.User.CurrentMap == MapType.House && GameManager.Instance.IsActiveMapScene());
        Frames.Run(300);
        Assert.Equal(HopEnvStatus.Normal, HopEnvController.Current.Status);
        Assert.Null(UnityEngine.Object.FindObjectOfType<BeachActivityTimeUp>());
    }

    [Fact]
    public void WithNoShovelLeftItsPlayOpensTheBoxForMoreInPlaceOfALevel()
    {
        BeachActivityUserModel model = BeachPartyTests.OpenItsMainBox();
        // the cheat panel's shovels set to one, then a level lost spends it
        MapPlayer.Cheat("1", "BranchLevelEvent Set Energy");
        LevelController level = MapLevel.Play("Beachparty_MainPanel/playBtn", startSeed: true);
        MapPlayer.Cheat("1", "Set Moves");
        LevelEndTests.Swap(level, false, true);
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<AddFiveStep>() != null, 300);
        UnityEngine.Object.FindObjectOfType<AddFiveStep>().OnClose();
        Frames.Run(60);
        Assert.True(InputFeed.Click("quitButton"));
        World.RunUntil(() => Scenes.ActiveName == "MapScene" && GameManager.Instance.IsActiveMapScene());
        Frames.Run(300);
        Assert.Equal(0, model.energyLeft);

        Assert.True(InputFeed.Click("BeachPartyEntry(Clone)(Clone)"));
        Frames.Run(60);
        Assert.True(InputFeed.Click("Beachparty_MainPanel/playBtn"));
        Frames.Run(60);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<BeachActivityBuyEnergyUI>());
        Assert.Null(UnityEngine.Object.FindObjectOfType<LevelStartBase>());
    }
}
