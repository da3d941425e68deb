using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The video-ad buttons with the server's ad settings (the stand-in's getIncentiveAdsConfig: isOpen on;
/// getFunctionStatus: rewarded ads on) and the ad network's stand-in, whose blank ad loads at once and is watched to its end.</summary>
[Collection("Engine")]
public class AdsTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.NoActivities);

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    static int Bombs(LevelController level, int subType)
    {
        int count = 0;
        GridModel grid = level.level.currentGrid;
        for (int r = 0; r < grid.rowSpan; r++)
            for (int c = 0; c < grid.colSpan; c++)
                if (grid.GetCellAt(r, c) != null && grid.GetCellAt(r, c).element != null && grid.GetCellAt(r, c).element.type == ElementType.Bomb && grid.GetCellAt(r, c).element.subType == subType) count++;
        return count;
    }

    // The start box's ad: its reward box with its prize's text, the config's first award (a square bomb, AutoStartProp Square) on the board
    // at level 3's start; the level's own limit (levelMaxNum 1): the level's next start box has no ad button.
    [Fact]
    public void TheStartBoxsAdGrantsASquareBombOnTheBoardOnceALevel()
    {
        Assert.True(GameManager.Instance.User.videoAdsModel.config.isOpen);
        MapPlayer.Cheat("3", "Unlock Level");
        Assert.True(InputFeed.Click("ButtonPlay"));
        Frames.Run(120);
        Assert.True(InputFeed.Click("_adsButton"));
        Frames.Run(200);
        Assert.Null(Object.FindObjectOfType<LevelStart>());
        Assert.Equal("Start the level with a booster on the board!", Object.FindObjectOfType<StartBoxAdsRewardBox>().transform.Find("_textDes").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(1, GameManager.Instance.User.videoAdsModel.watchCountCurLevel);
        Assert.True(InputFeed.Click("_playButton"));
        World.RunUntil(() => LevelController.Current != null && LevelController.Current.PlayStep == LevelPlayStep.Playing && LevelController.Current.IsOperatable());
        Frames.Run(120);
        LevelController level = LevelController.Current;
        Assert.Equal(1, Bombs(level, 6));

        // quit after a move: the retry box of this level shows no ad button
        LevelEndTests.Swap(level, false);
        SettingsBar.Current.OnQuitClick();
        Frames.Run(60);
        Object.FindObjectOfType<LevelQuit>().OnQuitClick();
        World.RunUntil(() => Object.FindObjectOfType<LevelStart>() != null);
        Frames.Run(60);
        Assert.False(Object.FindObjectOfType<LevelStart>().GetComponentInChildren<AdsButtonStartBox>(true).gameObject.activeSelf);
        Assert.False(InputFeed.Click("_adsButton"));
    }

    // A lost level's +5 box: its wheel button (AdsButtonColdDownAdd5) opens the wheel, whose ad spins it to the
    // config's first prize, 5 moves, that the claim gives the level; once a lost level (watchTimes 1) the next +5 box
    // shows the wheel button no more.
    [Fact]
    public void ALostLevelsWheelSpunForAnAdGivesFiveMovesOnceALoss()
    {
        Random.InitState(0);
        LevelController level = MapLevel.Play();
        for (int move = 0; move < 3; move++) LevelEndTests.Swap(level, false);
        World.RunUntil(() => Object.FindObjectOfType<AddFiveStep>() != null);
        Frames.Run(60);
        Assert.True(InputFeed.Click("turnplateButton"));
        World.RunUntil(() => Object.FindObjectOfType<AddFiveTurnplateBox>() != null);
        Frames.Run(150);
        Assert.Null(Object.FindObjectOfType<AddFiveStep>());
        Assert.True(InputFeed.Click("_buttonGetReward"));
        World.RunUntil(() => InputFeed.Click("_buttonClaim"), 1200);
        World.RunUntil(() => Object.FindObjectOfType<AddFiveTurnplateBox>() == null);
        Frames.Run(120);
        Assert.Equal(5, level.level.moves);
        Assert.Equal(LevelPlayStep.Playing, level.PlayStep);
        Assert.Equal(1, GameManager.Instance.User.videoAdsModel.watchedCountAddFiveTurnplate);

        // the level lost again (its moves set to 1 by the cheat panel, a swap of no red)
        MapPlayer.Cheat("1", "Set Moves", 30);
        LevelEndTests.Swap(level, false);
        World.RunUntil(() => Object.FindObjectOfType<AddFiveStep>() != null);
        Frames.Run(60);
        Assert.False(Object.FindObjectOfType<AddFiveStep>().GetComponentInChildren<AdsButtonColdDownAdd5>(true).gameObject.activeSelf);
    }

    // A won level's reward panel (the config's levelWinCoins): its ad doubles the level's coins on the coin counter
    // and in the save, and the button fades away, no more to be clicked.
    [Fact]
    public void AWonLevelsDoubleCoinsAdDoublesItsCoinsOnce()
    {
        LevelController level = MapLevel.Play(startSeed: true);
        for (int n = 0; n < 3 && level.PlayStep == LevelPlayStep.Playing && level.level.moves > 0; n++) LevelEndTests.Swap(level, true);
        World.RunUntil(() => Object.FindObjectOfType<UILevelReward>() != null && Object.FindObjectOfType<UILevelReward>().continueWord.gameObject.activeSelf, 1800);
        int coins = LevelTopBar.Current.CoinReward, cash = GameManager.Instance.User.Cash;
        Assert.True(coins > 0);
        Assert.True(InputFeed.Click("doubleCoinsButton"));
        Frames.Run(60);
        Assert.Equal(2 * coins, LevelTopBar.Current.CoinReward);
        Assert.Equal((2 * coins).ToString(), LevelTopBar.Current.LabelCoinCount.text);
        Assert.Equal(cash + coins, GameManager.Instance.User.Cash);
        Assert.Equal(1, GameManager.Instance.User.videoAdsModel.watchedCountLevelWin);
        // faded away: a second click takes nothing
        Assert.False(Object.FindObjectOfType<AdsButtonColdDownDoubleLevelWinCoins>().GetComponent<UnityEngine.UI.Button>().interactable);
        InputFeed.Click("doubleCoinsButton");
        Frames.Run(60);
        Assert.Equal(cash + coins, GameManager.Instance.User.Cash);

        Object.FindObjectOfType<UILevelReward>().OnClick();
        World.RunUntil(() => Scenes.ActiveName == "MapScene" && GameManager.Instance.isMapScene(), 1800);
        Frames.Run(300);
        Assert.Equal((cash + coins).ToString(), UserInfo.Current.goldPropertyView.text.text);
    }

    // The task panel's ad (from level 3, the config's task row): its coins and the reward box, whose own ad
    // (AdsButtonTaskReward) gives them again; the day's count (dailyMaxNum 3) spent, the reward box's button hides
    // and the task panel's with it.
    [Fact]
    public void TheTaskPanelsAdGivesItsCoinsUntilTheDaysCountIsSpent()
    {
        MapPlayer.Cheat("3", "Unlock Level");
        int cash = GameManager.Instance.User.Cash;
        MapPlayer.OpenTaskList();
        AdsButtonTask task = Object.FindObjectOfType<AdsButtonTask>();
        Assert.NotNull(task);
        Assert.True(InputFeed.Click("MapUITask/holder/videoAds/_adsButton"));
        Frames.Run(60);
        Assert.Equal(cash + 20, GameManager.Instance.User.Cash);
        Assert.NotNull(Object.FindObjectOfType<VideoAdsRewardBox>());
        Frames.Run(180);
        Assert.True(InputFeed.Click("watchAnotherButton"));
        Frames.Run(120);
        Assert.Equal(cash + 40, GameManager.Instance.User.Cash);
        Frames.Run(180);
        Assert.True(InputFeed.Click("watchAnotherButton"));
        Frames.Run(180);
        Assert.Equal(cash + 60, GameManager.Instance.User.Cash);
        Assert.Equal(3, GameManager.Instance.User.videoAdsModel.watchedCountTask);
        Assert.Null(Object.FindObjectOfType<AdsButtonTaskReward>());
        Assert.False(InputFeed.Click("watchAnotherButton"));
        Assert.False(Object.FindObjectOfType<MapUITask>().GetComponentInChildren<AdsButtonTask>(true).transform.parent.gameObject.activeSelf);
    }

    // The lives box's ad (from level 3, the config's energyRecover row): none at full lives; with lives missing a life
    // each, the day's count (dailyMaxNum 3) then spent, the box opens without the ad button.
    [Fact]
    public void TheLivesBoxsAdAddsALifeThreeTimesADay()
    {
        MapPlayer.Cheat("3", "Unlock Level", 120);
        // the sales that level 3 opens, closed
        for (int i = 0; i < 4 && Object.FindObjectOfType<PopupPanel>() != null; i++)
        {
            Assert.True(InputFeed.Click(Object.FindObjectOfType<PopupPanel>().name + "/closeBtn"));
            Frames.Run(120);
        }
        // at full lives the box hides the ad with the buy and ask buttons
        Assert.True(InputFeed.Click("plusView"));
        World.RunUntil(() => Object.FindObjectOfType<EnergyBox>() != null);
        Frames.Run(60);
        Assert.False(Object.FindObjectOfType<EnergyBox>().GetComponentInChildren<AdsButtonEnergy>(true).gameObject.activeInHierarchy);
        Object.FindObjectOfType<EnergyBox>().OnClose();
        Frames.Run(120);
        for (int i = 0; i < 4; i++) MapPlayer.Cheat("", "-1 Life", 1);
        Assert.Equal(1, GameManager.Instance.User.EnergyStatus.Energy);
        for (int watched = 1; watched <= 3; watched++)
        {
            Assert.True(InputFeed.Click("plusView"));
            World.RunUntil(() => Object.FindObjectOfType<EnergyBox>() != null);
            Frames.Run(60);
            Assert.True(InputFeed.Click("EnergyBox/mainContent/countdownView/_adsButton"));
            Frames.Run(120);
            Assert.Equal(1 + watched, GameManager.Instance.User.EnergyStatus.Energy);
            Assert.Equal((1 + watched).ToString(), ((EnergyPropertyView)UserInfo.Current.energyPropertyView).heartNum.text);
            Object.FindObjectOfType<EnergyBox>().OnClose();
            Frames.Run(120);
        }
        Assert.True(InputFeed.Click("plusView"));
        World.RunUntil(() => Object.FindObjectOfType<EnergyBox>() != null);
        Frames.Run(60);
        Assert.False(Object.FindObjectOfType<EnergyBox>().GetComponentInChildren<AdsButtonEnergy>(true).gameObject.activeSelf);
        Assert.Equal(4, GameManager.Instance.User.EnergyStatus.Energy);
    }

    // A timed task's build (T_EntranceFixGate, an hour): its sign on the map (MapBuildingInfoObject) opens the speed-up
    // box, whose ad (AdsButtonBuildSpeedUp, the config's buildingSpeedUp row: 3600 s) takes the hour off, its time left shown.
    [Fact]
    public void TheBuildSignsSpeedUpAdTakesAnHourOffTheBuild()
    {
        MapPlayer.Cheat("3", "Unlock Level");
        MapPlayer.Cheat("T_DoorwayLayRug", "Finish Task", 120);
        for (int i = 0; i < 4 && Object.FindObjectOfType<PopupPanel>() != null; i++)
        {
            Assert.True(InputFeed.Click(Object.FindObjectOfType<PopupPanel>().name + "/closeBtn"));
            Frames.Run(120);
        }
        MapPlayer.DoFirstTask();
        TaskInfo gate = GameManager.Instance.User.GetTaskInfo("T_EntranceFixGate");
        Assert.Equal(TaskStatus.Build, gate.Status);
        long start = gate.SBuildTime;
        Assert.True(InputFeed.Click("T_EntranceFixGate"));
        World.RunUntil(() => Object.FindObjectOfType<TimeSpeedUpBox>() != null, 900);
        Frames.Run(60);
        UnityEngine.UI.Text left = GameObject.Find("TimeSpeedUpBox/_timeLeft").GetComponent<UnityEngine.UI.Text>();
        Assert.NotEqual("00:00", left.text);
        Assert.True(InputFeed.Click("TimeSpeedUpBox/adsButton"));
        Frames.Run(120);
        Assert.Equal(start - 3600, gate.SBuildTime);
        Assert.Equal(1, GameManager.Instance.User.videoAdsModel.watchedCountBuildingSpeedUp);
        Assert.Equal("00:00", left.text);
    }
}
