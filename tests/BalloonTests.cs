using EngineHost;
using Xunit;

/// <summary>The balloon race as the server schedules it for a day: its box at the launch, its entry, the moves left
/// of a won level counted as balloons into its score on the map; its rivals made from the groups of the player's
/// group, named by the server's robots, their balloons growing over the race's days.</summary>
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
    public void AWonLevelsMovesLeftGoIntoTheScoreOnItsBoxAndMoveItsRankAmongTheServersRivals()
    {
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<BalloonActivityMainUI>() != null, 600);
        BalloonActivityMainUI box = UnityEngine.Object.FindObjectOfType<BalloonActivityMainUI>();
        var model = ActivityManager.Instance.GetController(ActivityType.DailyEvent_Balloon_A).GetUserModel() as BalloonActivityUserModel;
        Assert.Equal("0", box.scoreLabel.text);
        // the groups A, B and C of a player who passed no level a day: 4 + 3 + 2 rivals, named by the server's robots
        Assert.Equal(9, model.npcs.Count);
        Assert.Contains("\"cmd\":\"getEventCRobotsInfo\"", _server.Log.ToString());
        World.RunUntil(() => model.hasGotNPCHeadIconsAndNames, 300);
        Assert.Contains(model.npcs, npc => npc.name == "Amelia" && npc.fbID == "robot01");
        int rank = model.curRank;
        Assert.Equal("Rank: " + rank, box.rankLabel.text);
        Assert.Equal(1 + model.npcs.FindAll(npc => npc.score > 0).Count, rank);
        Assert.True(FireBalloon.instance != null && FireBalloon.instance.gameObject.activeInHierarchy);
        box.OnClose();
        Frames.Run(60);

        MapLevel.Win();
        Assert.True(model.playerScore > 0);
        Assert.Equal(0, model.bombCache);
        Assert.Equal(1 + model.npcs.FindAll(npc => npc.score > model.playerScore).Count, model.curRank);
        Assert.True(model.curRank < rank);
        Assert.True(InputFeed.Click("BalloonEntry(Clone)(Clone)"));
        Frames.Run(60);
        box = UnityEngine.Object.FindObjectOfType<BalloonActivityMainUI>();
        Assert.Equal(model.playerScore.ToString(), box.scoreLabel.text);
        Assert.Equal("Rank: " + model.curRank, box.rankLabel.text);
        // the rank list: the player's row and the rivals' rows about it, with the robots' names
        var rows = box.GetComponentsInChildren<AnimalBallActivityRankListCell>();
        Assert.Contains(rows, row => row.name == "self" && row.scoreText.text == model.playerScore.ToString());
        Assert.Contains(rows, row => row.userName.text == "Amelia");
    }

    [Fact]
    public void TheRivalsPassTheirGroupsLevelsEachRaceDay()
    {
        var model = ActivityManager.Instance.GetController(ActivityType.DailyEvent_Balloon_A).GetUserModel() as BalloonActivityUserModel;
        int[] start = model.npcs.ConvertAll(npc => npc.score).ToArray();
        // no group's first level comes in the race's first minute
        model.RefreshNPCs(model.startTime + 60);
        Assert.Equal(start, model.npcs.ConvertAll(npc => npc.score).ToArray());

        model.RefreshNPCs(model.startTime + QuabeRex.Utils.TimeUtil.SECONDS_PER_DAY - 1);
        for (int i = 0; i < start.Length; i++)
        {
            var npc = model.npcs[i];
            var group = BalloonActivityConfig.Current.GetNPCGroup(npc.category);
            int levels = npc.refreshCurCount;
            Assert.Equal(npc.refreshCountMax, levels);
            Assert.InRange(levels, System.Math.Min(group[KeyBalloonActivityNPCGroupEnum.minDailyPass],
                group[KeyBalloonActivityNPCGroupEnum.minRefreshTimeDuration] / group[KeyBalloonActivityNPCGroupEnum.refreshTimeGap]),
                group[KeyBalloonActivityNPCGroupEnum.maxDailyPass]);
            Assert.InRange(npc.score - start[i], levels * group[KeyBalloonActivityNPCGroupEnum.minBombCountPerMission],
                levels * group[KeyBalloonActivityNPCGroupEnum.maxBombCountPerMission] * (100 + group[KeyBalloonActivityNPCGroupEnum.maxComboBombPer]) / 100);
        }
        // the second day: group C (from minute 0, a level each 2 minutes) has passed one level at its third minute
        model.RefreshNPCs(model.startTime + QuabeRex.Utils.TimeUtil.SECONDS_PER_DAY + 180);
        Assert.All(model.npcs, npc => Assert.Equal(npc.category == "C" ? 1 : 0, npc.refreshCurCount));
    }

    [Fact]
    public void APlayerOfFifteenLevelsADayRacesTheRivalsOfGroupsBAndC()
    {
        var model = ActivityManager.Instance.GetController(ActivityType.DailyEvent_Balloon_A).GetUserModel() as BalloonActivityUserModel;
        Assert.Equal(new[] { "A", "B", "C" }, BalloonActivityConfig.Current.GetNPCGroups(14));
        model.CreateNPCs(BalloonActivityConfig.Current.GetNPCGroups(15));
        Assert.Equal(5, model.npcs.Count);
        Assert.DoesNotContain(model.npcs, npc => npc.category == "A");
    }

    [Fact]
    public void QuittingALostLevelWarnsThatItWinsNoBalloons()
    {
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<BalloonActivityMainUI>() != null, 600);
        UnityEngine.Object.FindObjectOfType<BalloonActivityMainUI>().OnClose();
        Frames.Run(60);
        MapLevel.LoseLevelOneThroughTheWarning<BalloonCollectPromptAddFive>(true, true);
    }
}

/// <summary>A balloon race of one minute: when its time is up on the map, the award of the rank reached among the
/// rivals is paid into the save and the race and its entry go.</summary>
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
        // the rank reached among the rivals, who stopped at the end, is paid its row's coins
        var model = controller.GetUserModel() as BalloonActivityUserModel;
        int paid = BalloonActivityConfig.Current.GetRankAward(model.curRank).awards.Find(award => award.type == SysteItemType.Diamond).num;
        Assert.Equal(1 + model.npcs.FindAll(npc => npc.score > model.playerScore).Count, model.curRank);
        Assert.Equal(cash + paid, GameManager.Instance.User.Cash);
        Frames.Run(600);
        Assert.Equal(ActivityPeriod.Closed, controller.GetPeriod());
        Assert.Null(UnityEngine.Object.FindObjectOfType<BalloonActivityEntry>());
        Assert.Null(FireBalloon.instance);
        Player.Quit();
        World.Launch();
        Assert.Equal(cash + paid, GameManager.Instance.User.Cash);
    }
}
