using EngineHost;
using Xunit;

/// <summary>The juicer as the server schedules it for a day: its opening cutscene, its cart and entry on the map, its box
/// by itself with its guide, whose juice pays the first customer into the save; a won level's pieces become its fruit.</summary>
[Collection("Engine")]
public class JuicerTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("JuicerEvent", 201, -60, 1440, null)));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void TheGuidesJuicePaysItsCustomerAndAWonLevelBringsFruit()
    {
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<JuicerActivityMainUI>() != null, 900);
        Frames.Run(60);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<JuicerActivityEntry>());
        Assert.NotNull(JuicerActivityMapCar.Instance);
        var model = ActivityManager.Instance.GetUserModel<JuicerActivityUserModel>(ActivityType.JuicerEvent);
        Assert.Equal("5", Text("fruits/red/count"));

        // the guide: three taps, then the make-juice button: the first customer's juice, 20 coins; its box stays open
        // until the guide is over
        int cash = GameManager.Instance.User.Cash;
        foreach (string step in new[] { "step1", "step2", "step3" })
        {
            Assert.True(InputFeed.Click(step));
            Frames.Run(10);
        }
        Assert.True(InputFeed.Click("makeJuice"));
        World.RunUntil(() => UnityEngine.GameObject.Find("step5") != null, 900);
        Assert.Equal(1, model.completedOrdersCount);
        Assert.Equal(cash + 20, GameManager.Instance.User.Cash);
        Assert.Equal("0", Text("fruits/red/count"));
        Assert.True(InputFeed.Click("step5"));
        Frames.Run(10);
        Assert.True(InputFeed.Click("makeJuice"));
        Frames.Run(120);
        Assert.True(model.isTutoShown);
        Assert.Null(UnityEngine.Object.FindObjectOfType<JuicerActivityMainUI>());
        UnityEngine.Object.FindObjectOfType<AddStarBox>().OnClose();
        Frames.Run(60);

        // a won level's red, yellow and green pieces are the juicer's fruit: its box shows them
        MapLevel.Win();
        CloseTheSales();
        int red = model.elementsData[ElementColor.Red];
        Assert.True(red > 0);
        if (UnityEngine.Object.FindObjectOfType<JuicerActivityMainUI>() == null)
        {
            Assert.True(InputFeed.Click("Juicer_Entry(Clone)(Clone)"));
            Frames.Run(120);
        }
        Assert.Equal(red.ToString(), Text("fruits/red/count"));

        int paid = GameManager.Instance.User.Cash;
        Player.Quit();
        World.Launch();
        Assert.Equal(paid, GameManager.Instance.User.Cash);
    }

    [Fact]
    public void QuittingALostLevelWarnsThatItsFruitIsLost()
    {
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<JuicerActivityMainUI>() != null, 900);
        Frames.Run(60);
        DoTheGuide();
        MapLevel.LoseLevelOneThroughTheWarning<JuicerLevelQuitConfirm>(true);
    }

    /// <summary>The guide on the box that opened by itself: three taps, the make-juice button, the empty juicer's tap, the
    /// make-juice button again (no fruit: the box closes for the add-star box, closed).</summary>
    internal static void DoTheGuide()
    {
        foreach (string step in new[] { "step1", "step2", "step3", "makeJuice" })
        {
            Assert.True(InputFeed.Click(step));
            Frames.Run(10);
        }
        World.RunUntil(() => UnityEngine.GameObject.Find("step5") != null, 900);
        Assert.True(InputFeed.Click("step5"));
        Frames.Run(10);
        Assert.True(InputFeed.Click("makeJuice"));
        Frames.Run(60);
        UnityEngine.Object.FindObjectOfType<AddStarBox>().OnClose();
        Frames.Run(60);
    }

    /// <summary>The sales that a first won level opens on the map (the good-neighbour coins, the new neighbour), closed
    /// as they come.</summary>
    internal static void CloseTheSales()
    {
        for (int i = 0; i < 600; i++)
        {
            if (UnityEngine.Object.FindObjectOfType<CoinSaleGiftBoxPop>() != null) InputFeed.Click("CoinScaleGiftBox/closeBtn");
            if (UnityEngine.Object.FindObjectOfType<NewNeighbourActivityMainUI>() != null) InputFeed.Click("NewNeighbour_BuyPopup/closeBtn");
            Frames.Run(1);
        }
    }

    static string Text(string path)
    {
        return UnityEngine.Object.FindObjectOfType<JuicerActivityMainUI>().transform.Find(path).GetComponent<UnityEngine.UI.Text>().text;
    }
}

/// <summary>The juicer played to its goal: levels won for fruit, juices made for the customers who can be served, the
/// special order's and the milestones' chests opened, until its goal of 6 orders ends it.</summary>
[Collection("Engine")]
public class JuicerGoalTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("JuicerEvent", 201, -60, 1440, null)));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void TheMilestonesPayAndTheGoalEndsIt()
    {
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<JuicerActivityMainUI>() != null, 900);
        Frames.Run(60);
        JuicerTests.DoTheGuide();
        var controller = ActivityManager.Instance.GetController<JuicerActivityController>(ActivityType.JuicerEvent);
        var model = (JuicerActivityUserModel)controller.GetUserModel();
        for (int level = 0; level < 8 && model.completedOrdersCount < 6; level++)
        {
            MapLevel.Win();
            JuicerTests.CloseTheSales();
            if (!controller.CanMakeJuice()) continue;
            if (UnityEngine.Object.FindObjectOfType<JuicerActivityMainUI>() == null)
            {
                Assert.True(InputFeed.Click("Juicer_Entry(Clone)(Clone)"));
                Frames.Run(120);
            }
            int cash = GameManager.Instance.User.Cash, completed = model.completedOrdersCount;
            Assert.True(InputFeed.Click("makeJuice"));
            // each chest (a special order's, a milestone's) opened as it shows, until the juices' round is over
            for (int i = 0; i < 1500 && (controller.juicerProcessingState != JuicerActivityController.JuicerProcessingState.None
                || UnityEngine.Object.FindObjectOfType<OpenGiftView>() != null); i++)
            {
                Frames.Run(1);
                OpenGiftView chest = UnityEngine.Object.FindObjectOfType<OpenGiftView>();
                if (chest != null && !chest.IsShowingOrHiding()) chest.OnClick();
            }
            Assert.Equal(JuicerActivityController.JuicerProcessingState.None, controller.juicerProcessingState);
            Assert.True(model.completedOrdersCount > completed);
            Assert.True(GameManager.Instance.User.Cash > cash);
            if (UnityEngine.Object.FindObjectOfType<JuicerActivityMainUI>() != null) UnityEngine.Object.FindObjectOfType<JuicerActivityMainUI>().OnCloseBtnClicked();
            JuicerTests.CloseTheSales();
        }
        Assert.True(model.completedOrdersCount >= 6);
        Assert.True(model.rewardsTakenFlag[0]);
        Assert.Equal(ActivityPeriod.Closed, controller.GetPeriod());
        Assert.Null(UnityEngine.Object.FindObjectOfType<JuicerActivityEntry>());
    }
}

/// <summary>A juicer of one minute: when its time is up on the map (its guide done), its closing cutscene plays and its
/// cart and entry go.</summary>
[Collection("Engine")]
public class JuicerEndTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("JuicerEvent", 201, -60, 1, null)));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void AtTheEndItsClosingCutscenePlaysAndItGoes()
    {
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<JuicerActivityMainUI>() != null, 900);
        Frames.Run(60);
        var controller = ActivityManager.Instance.GetController(ActivityType.JuicerEvent);
        JuicerTests.DoTheGuide();

        Frames.Run(4000);
        Assert.Equal(ActivityPeriod.Closed, controller.GetPeriod());
        Assert.True(controller.GetUserModel().isCloseCutsceneFinished);
        Assert.Null(UnityEngine.Object.FindObjectOfType<JuicerActivityEntry>());
        Assert.Null(JuicerActivityMapCar.Instance);
    }
}
