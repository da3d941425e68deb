using EngineHost;
using Xunit;

/// <summary>The snowball fight as its server's schedule runs it from a minute ago for a week: its opening cutscene and
/// how-to, its entry, a won level's score flown into the entry, the rank box that then strikes the first score award
/// paid into the save.</summary>
[Collection("Engine")]
public class SnowballTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("SnowballEvent", 1011, -60, 10080, null)));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void AWonLevelScoresAndItsRankBoxPaysTheFirstAward()
    {
        PastThePostcard();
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
        World.RunUntil(() =>
        {
            if (!((box = UnityEngine.Object.FindObjectOfType<SnowBallActivityMainUI>()) == null)) return true;
            if (UnityEngine.Object.FindObjectOfType<CoinSaleGiftBoxPop>() != null) InputFeed.Click("CoinScaleGiftBox/closeBtn");
            if (UnityEngine.Object.FindObjectOfType<NewNeighbourActivityMainUI>() != null) InputFeed.Click("NewNeighbour_BuyPopup/closeBtn");
            return false;
        }, 3000);
        Assert.NotNull(box);
        // the player among the rivals of the rank list
        Assert.Equal(model.npcs.Count + 1, model.rankList.Count);
        int cash = GameManager.Instance.User.Cash;
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<CollectAwardsView>() != null, 900);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<CollectAwardsView>());
        Assert.True(model.getFirstScoreAward);
        Assert.False(model.getSecondScoreAward);
        Assert.Equal(cash + 20, GameManager.Instance.User.Cash);
        // kept in the save: a new start reads it back
        Player.Quit();
        World.Launch();
        Assert.Equal(cash + 20, GameManager.Instance.User.Cash);
    }

    [Fact]
    public void ItsSnowmanCountsTheSwapsDownThenThrowsTheLevelsBall()
    {
        var controller = OnTheMap();
        LevelController level = MapLevel.Play(startSeed: true);
        Assert.Equal(1, controller.GetSnowCount(true));
        // the config's two swaps: the first counts down, the second throws the level's one ball at a cell
        Assert.Contains("SnowBallCountDown", BallLevel.SwapSeeing(level));
        int bombs = level.levelLog.bombExplode;
        var seen = BallLevel.SwapSeeing(level);
        Assert.Contains("ManThrowSnowBall", seen);
        Assert.Contains("SnowBallHint", seen);
        Assert.Contains("LevelSnowBallBombEffect", seen);
        Assert.Contains("SnowBallText +" + controller.GetPerSnowScore(), seen);
        Assert.True(level.levelLog.bombExplode > bombs);
    }

    [Fact]
    public void ALevelQuitLosesItsBallSoTheNextThrowsNone()
    {
        var controller = OnTheMap();
        BallLevel.QuitLosesTheBall(() => controller.GetSnowCount(true), "SnowBallCountDown", "ManThrowSnowBall");
    }

    /// <summary>The opening cutscene's postcard tapped away once it has shown, and frames until the how-to opens.</summary>
    internal static void PastThePostcard()
    {
        World.RunUntil(() => SnowBallActivityPictureUI.Instance != null, 900);
        Frames.Run(60);
        Assert.True(InputFeed.Click("SnowBallPostcard/bg"));
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<SnowBallActivityTutoUI>() != null, 900);
    }

    /// <summary>The opening cutscene holds on its postcard (its item PopupSnowBallPicture) and the how-to waits; a tap closes
    /// the card, the cutscene ends and the how-to opens.</summary>
    [Fact]
    public void TheOpeningCutsceneHoldsOnItsPostcardUntilATapClosesIt()
    {
        World.RunUntil(() => SnowBallActivityPictureUI.Instance != null, 900);
        Assert.Equal(CinemaDirector.Cutscene.CutsceneState.Paused, Objects.Find("E_Seasonal_Snowball_Begin").GetComponent<CinemaDirector.Cutscene>().State);
        Frames.Run(600);
        Assert.NotNull(Objects.Find("SnowBallPostcard"));
        Assert.Null(UnityEngine.Object.FindObjectOfType<SnowBallActivityTutoUI>());
        Assert.True(InputFeed.Click("SnowBallPostcard/bg"));
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<SnowBallActivityTutoUI>() != null, 900);
        Assert.Null(Objects.Find("SnowBallPostcard"));
        Assert.True(ActivityManager.Instance.GetController<SnowBallActivityController>(ActivityType.SnowballEvent)
            .GetUserModel<SnowBallActivityUserModel>().isOpenCutsceneFinished);
    }

    /// <summary>The how-to that the launch opens closed.</summary>
    SnowBallActivityController OnTheMap()
    {
        PastThePostcard();
        Assert.True(InputFeed.Click("SnowBallNotice/closeBtn"));
        Frames.Run(60);
        return ActivityManager.Instance.GetController<SnowBallActivityController>(ActivityType.SnowballEvent);
    }
}

/// <summary>The balls that a ball event's thrower throws in a level.</summary>
internal static class BallLevel
{
    /// <summary>A swap that matches no red (level 1's target) and the frames until the board is still again: the objects
    /// that showed meanwhile, by their prefab's name ("(Clone)" dropped), a points text's with its text.</summary>
    internal static System.Collections.Generic.HashSet<string> SwapSeeing(LevelController level)
    {
        var seen = new System.Collections.Generic.HashSet<string>();
        World.RunUntil(() => level.IsOperatable(), 600);
        SwapablePair pick = Engine.Instance.GetAllSwapablePairs(level.level.currentGrid.activeRange)
            .Find(pair => !LevelEndTests.IsRed(pair.activeMatchInfo) && !LevelEndTests.IsRed(pair.passiveMatchInfo)
                && pair.activeCell.element.type != ElementType.Bomb && pair.passiveCell.element.type != ElementType.Bomb);
        UnityEngine.Vector3 from = MapLevel.ScreenPointOf(level, pick.activeCell), to = MapLevel.ScreenPointOf(level, pick.passiveCell);
        InputFeed.Drag(from.x, from.y, to.x, to.y);
        for (int i = 0; i < 600 && (i < 30 || !level.IsOperatable()); i++)
        {
            foreach (UnityEngine.Transform t in UnityEngine.Object.FindObjectsOfType<UnityEngine.Transform>())
            {
                string name = t.name.Replace("(Clone)", "");
                UnityEngine.UI.Text text = name.EndsWith("BallText") ? t.GetComponentInChildren<UnityEngine.UI.Text>() : null;
                seen.Add(text == null ? name : name + " " + text.text);
            }
            Frames.Run(1);
        }
        return seen;
    }

    /// <summary>A level started with the ball, counted down at its first swap and given up through its quit box, and played
    /// again from the retry box: the ball lost, its two swaps neither count down nor throw.</summary>
    internal static void QuitLosesTheBall(System.Func<int> balls, string countDown, string thrower)
    {
        LevelController level = MapLevel.Play(startSeed: true);
        Assert.Contains(countDown, SwapSeeing(level));
        SettingsBar.Current.OnQuitClick();
        Frames.Run(60);
        UnityEngine.Object.FindObjectOfType<LevelQuit>().OnQuitClick();
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<LevelStart>() != null, 300);
        Frames.Run(120);
        UnityEngine.Object.FindObjectOfType<LevelStart>().OnPlay();
        World.RunUntil(() => LevelController.Current != null && LevelController.Current != level && LevelController.Current.IsOperatable(), 900);
        Assert.Equal(0, balls());
        var seen = SwapSeeing(LevelController.Current);
        seen.UnionWith(SwapSeeing(LevelController.Current));
        Assert.DoesNotContain(countDown, seen);
        Assert.DoesNotContain(thrower, seen);
    }
}

/// <summary>A snowball fight of one minute: when its time is up on the map, its rank box opens on its end and the chest of
/// the rank reached is paid into the save; the fight and its entry then go.</summary>
[Collection("Engine")]
public class SnowballEndTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("SnowballEvent", 1011, -60, 1, null)));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void AtTheEndTheRankReachedIsPaidItsChest()
    {
        SnowballTests.PastThePostcard();
        var controller = ActivityManager.Instance.GetController<SnowBallActivityController>(ActivityType.SnowballEvent);
        var model = controller.GetUserModel<SnowBallActivityUserModel>();
        int cash = GameManager.Instance.User.Cash;
        bool overShown = false;
        World.RunUntil(() =>
        {
            if (!(UnityEngine.Object.FindObjectOfType<OpenGiftView>() == null)) return true;
            SnowBallActivityMainUI box = UnityEngine.Object.FindObjectOfType<SnowBallActivityMainUI>();
            overShown |= box != null && box.overText.activeSelf;
            return false;
        }, 6000);
        Assert.True(overShown);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<OpenGiftView>());
        Assert.True(model.hasGotOverAwards);
        int award = 0;
        foreach (SystemAwardItem item in SnowBallActivityConfig.Instance.GetLastAwardByRank(model.curRank)) award += item.num;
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
