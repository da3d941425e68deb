using System.Collections.Generic;
using EngineHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The levels past 5 of the data as a player reaches them: the cheat panel's Unlock Level
/// button, the map's play button, the start box, the level of levels.json and seeds_N.</summary>
[Collection("Engine")]
public class LevelsTests : LaunchedGame
{
    [Fact]
    public void AtLevelSixTheSpoonIsUnlockedSpentOnACellAndWithNoneLeftItsBuyBoxOpens()
    {
        MapPlayer.Cheat("6", "Unlock Level");
        Assert.Equal(6, GameManager.Instance.User.LevelStatus.Level);
        LevelController level = MapLevel.Play(startSeed: true);
        Assert.Equal(6, level.level.id);
        Assert.Equal(30, level.level.moves);
        UserModel user = GameManager.Instance.User;
        Assert.Equal(0, user.GetProp(PropsType.Spoon, true));

        // none yet: the spoon opens its buy box, which sells one for coins
        LevelBottomBarItem spoon = BoostersTests.BarItem(PropsType.Spoon);
        spoon.OnCliked();
        Frames.Run(30);
        PropBuyBox box = UnityEngine.Object.FindObjectOfType<PropBuyBox>();
        Assert.NotNull(box);
        int cash = user.Cash;
        box.OnBuyItem();
        Frames.Run(60);
        Assert.Equal(1, user.GetProp(PropsType.Spoon, true));
        Assert.True(user.Cash < cash);

        // used on the cell (2,2): its piece goes and the spoon is spent
        ElementModel target = level.level.currentGrid.GetCellAt(2, 2).element;
        spoon.OnCliked();
        Assert.Equal(PropsType.Spoon, LevelBottomBar.Current.ActiveProp);
        Vector3 p = MapLevel.ScreenPointOf(level, level.level.currentGrid.GetCellAt(2, 2));
        InputFeed.Drag(p.x, p.y, p.x, p.y);
        Frames.Run(200);
        Assert.True(target.isDead);
        Assert.Equal(0, user.GetProp(PropsType.Spoon, true));
    }

    // The swap whose matches hold the most pretzel cells (then target pieces, then cells), by a drag.
    static void BestSwap(LevelController level)
    {
        World.RunUntil(() => level.IsOperatable(), 600);
        SwapablePair best = null;
        int bestScore = -1;
        foreach (SwapablePair pair in Engine.Instance.GetAllSwapablePairs(level.level.currentGrid.activeRange))
        {
            int score = Weight(pair.activeMatchInfo) + Weight(pair.passiveMatchInfo);
            if (score > bestScore) { bestScore = score; best = pair; }
        }
        Vector3 from = MapLevel.ScreenPointOf(level, best.activeCell), to = MapLevel.ScreenPointOf(level, best.passiveCell);
        InputFeed.Drag(from.x, from.y, to.x, to.y);
        Frames.Run(150);
    }

    static int Weight(MatchInfo match)
    {
        if (match == null) return 0;
        int weight = match.matchCells.Count;
        foreach (CellModel cell in match.matchCells) if (cell.obstacle != null) weight += 10;
        return weight;
    }

    [Fact]
    public void LevelSevensPretzelsClearedWinTheLevel()
    {
        MapPlayer.Cheat("7", "Unlock Level");
        LevelController level = MapLevel.Play(startSeed: true);
        Assert.Equal(7, level.level.id);
        Assert.True(GameManager.Instance.User.GetDataModel<UserCommonDataModel>().IsTutorCompleted("Rope"));
        Assert.Equal(6, CountPretzels(level));

        for (int move = 0; move < 40 && !level.level.isComplete; move++) BestSwap(level);
        Assert.True(level.level.isComplete);
        Assert.Equal(0, CountPretzels(level));
        // jamming time: each bomb's blast, then the pieces falling cell by cell and their matches, before the next
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<UILevelReward>() != null, 6000);
        Assert.True(GameManager.Instance.User.LevelStatus.IsPass);
        // its moves left went off as bombs, the reward panel came, and no pretzel's view (nor its copy that flew to the
        // target) is left on the board; its tap leads to the map
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<Obstacle>());
        Assert.True(InputFeed.Click("continueWord"));
        World.RunUntil(() => Scenes.ActiveName == "MapScene" && GameManager.Instance.isMapScene(), 900);
        Assert.Equal(8, GameManager.Instance.User.LevelStatus.Level);
    }

    static int CountPretzels(LevelController level)
    {
        int count = 0;
        GridModel grid = level.level.currentGrid;
        for (int r = 0; r < grid.rowSpan; r++)
            for (int c = 0; c < grid.colSpan; c++)
                if (grid.GetCellAt(r, c) != null && grid.GetCellAt(r, c).obstacle != null && grid.GetCellAt(r, c).obstacle.type == ObstacleType.Pretzel) count++;
        return count;
    }

    [Fact]
    public void TheScoreBarMovesWithTheLevelsScore()
    {
        LevelController level = MapLevel.Play(startSeed: true);
        BestSwap(level);
        Assert.True(level.level.score > 0);
        Assert.Equal(level.level.score, LevelTopBar.Current.Score);
    }

    [Fact]
    public void QuitInALevelAfterAMoveGoesThroughTheQuitBoxToTheRetryBoxAndTheMap()
    {
        int energy = GameManager.Instance.User.EnergyStatus.Energy;
        LevelEndTests.Swap(MapLevel.Play(startSeed: true), false);
        SettingsBar.Current.OnQuitClick();
        Frames.Run(60);
        UnityEngine.Object.FindObjectOfType<LevelQuit>().OnQuitClick();
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<LevelStart>() != null, 300);
        Assert.True(LevelStartBase.IsRetry);
        UnityEngine.Object.FindObjectOfType<LevelStart>().OnClose();
        World.RunUntil(() => Scenes.ActiveName == "MapScene" && GameManager.Instance.isMapScene(), 900);
        Assert.Equal("MapScene", Scenes.ActiveName);
        Assert.False(GameManager.Instance.User.LevelStatus.IsPass);
        Assert.Equal(energy - 1, GameManager.Instance.User.EnergyStatus.Energy);
    }

    // A start prop bought in the retry box brings back the retry box, not a first start's box.
    [Fact]
    public void AStartPropBoughtInTheRetryBoxBringsTheRetryBoxBack()
    {
        MapPlayer.Cheat("12", "Unlock Level");
        MapPlayer.Cheat("", "+10000 Cash");
        LevelEndTests.Swap(MapLevel.Play(startSeed: true), false);
        SettingsBar.Current.OnQuitClick();
        Frames.Run(60);
        UnityEngine.Object.FindObjectOfType<LevelQuit>().OnQuitClick();
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<LevelStart>() != null, 300);
        Frames.Run(60);
        Assert.True(LevelStartBase.IsRetry);

        UnityEngine.Object.FindObjectOfType<LevelStart>().props[2].OnClick();
        Frames.Run(60);
        UnityEngine.Object.FindObjectOfType<PropBuyBox>().OnBuyItem();
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<LevelStart>() != null, 300);
        Frames.Run(60);
        LevelStart start = UnityEngine.Object.FindObjectOfType<LevelStart>();
        Assert.True(start.buttonRetry.gameObject.activeSelf);
        Assert.False(start.buttonPlay.gameObject.activeSelf);
    }

    // Before any move the quit asks nothing: the level is left for the map and its life given back.
    [Fact]
    public void QuitInALevelBeforeAnyMoveGoesStraightToTheMapWithTheLifeKept()
    {
        int energy = GameManager.Instance.User.EnergyStatus.Energy;
        MapLevel.Play(startSeed: true);
        Assert.Equal(energy - 1, GameManager.Instance.User.EnergyStatus.Energy);
        SettingsBar.Current.OnQuitClick();
        Frames.Run(60);
        Assert.Null(UnityEngine.Object.FindObjectOfType<LevelQuit>());
        World.RunUntil(() => Scenes.ActiveName == "MapScene" && GameManager.Instance.isMapScene(), 900);
        Assert.Equal("MapScene", Scenes.ActiveName);
        Assert.Equal(energy, GameManager.Instance.User.EnergyStatus.Energy);
        Assert.Equal(1, GameManager.Instance.User.LevelStatus.Level);
    }

    [Fact]
    public void FiveMovesBoughtWithCoinsFlyToTheTopBarsMoves()
    {
        MapPlayer.Cheat("", "+10000 Cash");
        MapPlayer.Cheat("5", "Unlock Level");
        LevelController level = MapLevel.Play(startSeed: true);
        // level 5's moves spent on swaps that match no red where one is to be had: its 20 reds are not reached
        while (level.level.moves > 0 && UnityEngine.Object.FindObjectOfType<AddFiveStep>() == null)
        {
            World.RunUntil(() => level.IsOperatable(), 600);
            List<SwapablePair> pairs = Engine.Instance.GetAllSwapablePairs(level.level.currentGrid.activeRange);
            SwapablePair pick = pairs.Find(p =>
                (p.activeMatchInfo == null || p.activeMatchInfo.color != ElementColor.Red) && (p.passiveMatchInfo == null || p.passiveMatchInfo.color != ElementColor.Red)) ?? pairs[0];
            Vector3 from = MapLevel.ScreenPointOf(level, pick.activeCell), to = MapLevel.ScreenPointOf(level, pick.passiveCell);
            InputFeed.Drag(from.x, from.y, to.x, to.y);
            Frames.Run(150);
        }
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<AddFiveStep>() != null, 300);
        int cash = GameManager.Instance.User.Cash;

        UnityEngine.Object.FindObjectOfType<AddFiveStep>().OnAdd5Moves();
        Frames.Run(120);
        Assert.Equal(cash - 900, GameManager.Instance.User.Cash);
        Assert.Equal(5, level.level.moves);
        Assert.Equal("5", LevelTopBar.Current.StepLeftLabel.text);
        Assert.Equal(LevelPlayStep.Playing, level.PlayStep);
    }

    [Fact]
    public void AtLevelTwelveAStartPropChosenInTheStartBoxIsSpentOnPlayAndOnTheBoard()
    {
        MapPlayer.Cheat("12", "Unlock Level");
        MapPlayer.Cheat("", "+10000 Cash");
        UserModel user = GameManager.Instance.User;
        UnityEngine.Object.FindObjectOfType<MapUINormal>().OnPlayClick();
        Frames.Run(120);
        LevelStart start = UnityEngine.Object.FindObjectOfType<LevelStart>();
        Prop colorBomb = start.props[2];
        Assert.Equal(StartPropType.ColorBomb, colorBomb.model.type);
        Assert.False(colorBomb.model.locked);

        // none yet: a tap opens the buy box, which sells one and brings the start box back
        Assert.Equal(0, user.GetStartProp(StartPropType.ColorBomb, true));
        colorBomb.OnClick();
        Frames.Run(60);
        UnityEngine.Object.FindObjectOfType<PropBuyBox>().OnBuyItem();
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<LevelStart>() != null, 300);
        Assert.Equal(1, user.GetStartProp(StartPropType.ColorBomb, true));
        Frames.Run(60);

        start = UnityEngine.Object.FindObjectOfType<LevelStart>();
        start.props[2].OnClick();
        Assert.True(start.props[2].model.isUsed);
        start.OnPlay();
        World.RunUntil(() => LevelController.Current != null, 600);
        LevelController level = LevelController.Current;
        TestLevel.Settle(level, () => level.PlayStep == LevelPlayStep.Playing && level.IsOperatable());
        Assert.Equal(12, level.level.id);
        Assert.Equal(0, user.GetStartProp(StartPropType.ColorBomb, true));
        int colourBombs = 0;
        GridModel grid = level.level.currentGrid;
        for (int r = 0; r < grid.rowSpan; r++)
            for (int c = 0; c < grid.colSpan; c++)
                if (grid.GetCellAt(r, c) != null && grid.GetCellAt(r, c).element != null && grid.GetCellAt(r, c).element.type == ElementType.Bomb && grid.GetCellAt(r, c).element.subType == 4) colourBombs++;
        Assert.Equal(1, colourBombs);
    }

    [Fact]
    public void ANewUsersLevelOneShowsItsTutorialStepUntilTheFirstSwap()
    {
        LevelController level = MapLevel.Play(startSeed: true);
        Assert.True(TutorManager.isTutorAct());
        GameObject step = GameObject.Find("TutorStep(Clone)");
        Assert.Equal(LangConfig.Current.GetLangByKey("tutor.level1.1"), step.GetComponentInChildren<Text>().text);

        BestSwap(level);
        Assert.False(TutorManager.isTutorAct());
        Assert.True(GameManager.Instance.User.GetDataModel<UserCommonDataModel>().IsTutorCompleted("level_1"));
    }

    [Fact]
    public void WithNoLifeLeftTheStartOpensTheEnergyBoxWhoseRefillWithCoinsLeadsBackToTheStartBox()
    {
        UserModel user = GameManager.Instance.User;
        while (user.EnergyStatus.Energy > 0)
        {
            LevelEndTests.Swap(MapLevel.Play(startSeed: true), false);
            SettingsBar.Current.OnQuitClick();
            Frames.Run(60);
            Assert.True(InputFeed.Click("ButtonQuit"));
            World.RunUntil(() => UnityEngine.Object.FindObjectOfType<LevelStart>() != null, 300);
            UnityEngine.Object.FindObjectOfType<LevelStart>().OnClose();
            World.RunUntil(() => Scenes.ActiveName == "MapScene" && GameManager.Instance.isMapScene(), 900);
            Frames.Run(600);
        }
        UnityEngine.Object.FindObjectOfType<MapUINormal>().OnPlayClick();
        Frames.Run(120);
        UnityEngine.Object.FindObjectOfType<LevelStart>().OnPlay();
        Frames.Run(120);
        EnergyBox box = UnityEngine.Object.FindObjectOfType<EnergyBox>();
        Assert.NotNull(box);
        Assert.True(box.countdownView.activeSelf);

        int cash = user.Cash;
        box.OnBuy();
        Frames.Run(200);
        Assert.Equal(cash - CommonConfig.diamondPriceOfFullEnergy, user.Cash);
        Assert.True(user.EnergyStatus.IsFull);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<LevelStart>());
    }

    /// <summary>Level 10, hard in data/config/HardLevelConf, reached and the game started again: the play button takes the
    /// hard look and the start box is the hard one.</summary>
    [Fact]
    public void AHardLevelOfTheTableShowsTheHardStartBox()
    {
        MapPlayer.Cheat("10", "Unlock Level");
        Player.Quit();
        World.Launch();
        Assert.True(HardLevelController.Instance.ShouldShowHardLevel());
        Assert.True(InputFeed.Click("ButtonPlay"));
        Frames.Run(120);
        Assert.NotNull(GameObject.Find("HardLevelStartbox"));
        Assert.True(InputFeed.Click("buttonPlay"));
        World.RunUntil(() => LevelController.Current != null, 600);
        Assert.Equal(10, LevelController.Current.level.id);
    }

    /// <summary>Hard level 10 won on the board: the reward panel raises the level's coins by its type's rate (150 in
    /// HardLevelCommonConf), the coins paid and the top bar's count.</summary>
    [Fact]
    public void AHardLevelWonPaysItsCoinsAtItsRate()
    {
        MapPlayer.Cheat("10", "Unlock Level");
        Player.Quit();
        World.Launch();
        int won = 0;
        System.Action<int> onWon = coins => won = coins;
        QuabeRex.EventManager.RegisterEvent<int>(LevelController.LEVEL_WIN_GOT_COIN, onWon);
        LevelController level = MapLevel.Play(startSeed: true);
        int cash = GameManager.Instance.User.Cash;
        for (int move = 0; move < 40 && !level.level.isComplete; move++) BestSwap(level);
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<UILevelReward>() != null, 1800);
        QuabeRex.EventManager.UnregisterEvent<int>(LevelController.LEVEL_WIN_GOT_COIN, onWon);
        Assert.True(won > 0);
        Assert.Equal(Mathf.CeilToInt(won * 1.5f), LevelTopBar.Current.CoinReward);
        Assert.Equal(cash + LevelTopBar.Current.CoinReward, GameManager.Instance.User.Cash);
    }
}
