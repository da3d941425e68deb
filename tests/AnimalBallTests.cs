using EngineHost;
using Xunit;

/// <summary>The animal ball as its server's schedule runs it from a minute ago for a week, the server having seen another
/// player with a name: its opening cutscene and how-to, its entry, the rank list with that player among the rivals, a won
/// level's score and the first score award paid into the save.</summary>
[Collection("Engine")]
public class AnimalBallTests : LaunchedGame
{
    private readonly ServerStandIn _server = Seen(new ServerStandIn(ServerStandIn.RunningAlone("AnimalballEvent", 1015, 10080)));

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
        for (int i = 0; i < 900 && UnityEngine.Object.FindObjectOfType<AnimalBallActivityTutoUI>() == null; i++) Frames.Run(1);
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
        for (int i = 0; i < 3000 && UnityEngine.Object.FindObjectOfType<CollectAwardsView>() == null; i++)
        {
            if (UnityEngine.Object.FindObjectOfType<CoinSaleGiftBoxPop>() != null) InputFeed.Click("CoinScaleGiftBox/closeBtn");
            Frames.Run(1);
        }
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
}
