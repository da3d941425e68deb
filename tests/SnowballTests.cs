using EngineHost;
using Xunit;

/// <summary>The snowball fight as its server's schedule runs it from a minute ago for a week: its opening cutscene and
/// how-to, its entry, a won level's score flown into the entry, the rank box that then strikes the first score award
/// paid into the save.</summary>
[Collection("Engine")]
public class SnowballTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.RunningAlone("SnowballEvent", 1011, 10080));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void AWonLevelScoresAndItsRankBoxPaysTheFirstAward()
    {
        for (int i = 0; i < 900 && UnityEngine.Object.FindObjectOfType<SnowBallActivityTutoUI>() == null; i++) Frames.Run(1);
        var controller = ActivityManager.Instance.GetController<SnowBallActivityController>(ActivityType.SnowballEvent);
        var model = controller.GetUserModel<SnowBallActivityUserModel>();
        Assert.True(model.isOpenCutsceneFinished);
        Assert.NotNull(SnowBallActivityEntry.Instance);
        Assert.Contains("\"cmd\":\"getEventCRobotsInfo\"", _server.Log.ToString());
        Assert.True(InputFeed.Click("SnowBallNotice/closeBtn"));
        Frames.Run(60);

        MapLevel.Win();
        // level 1's ball won its score and grew a level
        Assert.Equal(SnowBallActivityConfig.Instance.GetSnowTotalScore(1), model.playerScore);
        Assert.Equal(2, model.playerSnowLevel);
        SnowBallActivityMainUI box = null;
        // the two sales that a first won level opens (good neighbour, new neighbour) closed as they show
        for (int i = 0; i < 3000 && (box = UnityEngine.Object.FindObjectOfType<SnowBallActivityMainUI>()) == null; i++)
        {
            if (UnityEngine.Object.FindObjectOfType<CoinSaleGiftBoxPop>() != null) InputFeed.Click("CoinScaleGiftBox/closeBtn");
            if (UnityEngine.Object.FindObjectOfType<NewNeighbourActivityMainUI>() != null) InputFeed.Click("NewNeighbour_BuyPopup/closeBtn");
            Frames.Run(1);
        }
        Assert.NotNull(box);
        // the player among the rivals of the rank list
        Assert.Equal(model.npcs.Count + 1, model.rankList.Count);
        int cash = GameManager.Instance.User.Cash;
        for (int i = 0; i < 900 && UnityEngine.Object.FindObjectOfType<CollectAwardsView>() == null; i++) Frames.Run(1);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<CollectAwardsView>());
        Assert.True(model.getFirstScoreAward);
        Assert.False(model.getSecondScoreAward);
        Assert.Equal(cash + 20, GameManager.Instance.User.Cash);
        // kept in the save: a new start reads it back
        Player.Quit();
        World.Launch();
        Assert.Equal(cash + 20, GameManager.Instance.User.Cash);
    }
}

/// <summary>A snowball fight of one minute: when its time is up on the map, its rank box opens on its end and the chest of
/// the rank reached is paid into the save; the fight and its entry then go.</summary>
[Collection("Engine")]
public class SnowballEndTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.RunningAlone("SnowballEvent", 1011, 1));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void AtTheEndTheRankReachedIsPaidItsChest()
    {
        for (int i = 0; i < 900 && UnityEngine.Object.FindObjectOfType<SnowBallActivityTutoUI>() == null; i++) Frames.Run(1);
        var controller = ActivityManager.Instance.GetController<SnowBallActivityController>(ActivityType.SnowballEvent);
        var model = controller.GetUserModel<SnowBallActivityUserModel>();
        int cash = GameManager.Instance.User.Cash;
        bool overShown = false;
        for (int i = 0; i < 6000 && UnityEngine.Object.FindObjectOfType<OpenGiftView>() == null; i++)
        {
            SnowBallActivityMainUI box = UnityEngine.Object.FindObjectOfType<SnowBallActivityMainUI>();
            overShown |= box != null && box.overText.activeSelf;
            Frames.Run(1);
        }
        Assert.True(overShown);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<OpenGiftView>());
        Assert.True(model.hasGotOverAwards);
        int award = 0;
        foreach (SystemAwardItem item in SnowBallActivityConfig.Instance.GetLastAwardByRank(model.curRank)) award += (int)item.num;
        Assert.True(award > 0);
        Assert.Equal(cash + award, GameManager.Instance.User.Cash);
        UnityEngine.Object.FindObjectOfType<OpenGiftView>().OnClick();
        Frames.Run(600);
        Assert.Equal(ActivityPeriod.Closed, controller.GetPeriod());
        Assert.Null(UnityEngine.Object.FindObjectOfType<SnowBallActivityEntry>());
        Player.Quit();
        World.Launch();
        Assert.Equal(cash + award, GameManager.Instance.User.Cash);
    }
}
