using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>Level 1 of the data (three moves, three reds) as the player reaches it: from the map's play
/// button through the start box and the loading screen, won or lost through LevelController's end steps,
/// its popups and the way back to the map.</summary>
[Collection("Engine")]
public class LevelEndTests : LaunchedGame
{
    [Fact]
    public void AWonLevelBringsThePlayerBackToTheMapAtTheNextLevelSaved()
    {
        LevelController level = MapLevel.Play(startSeed: true);
        Assert.Equal(1, level.level.id);
        int stars = GameManager.Instance.User.StarInfo.Star, cash = GameManager.Instance.User.Cash;

        Swap(level, true);
        World.RunUntil(() => Object.FindObjectOfType<UILevelReward>() != null, 900);
        Assert.True(GameManager.Instance.User.LevelStatus.IsPass);
        Assert.Equal(stars + 1, GameManager.Instance.User.StarInfo.Star);
        // the coins: the pass reward and those of the bombs that the two moves left became
        Assert.Equal(0, level.level.moves);
        Assert.True(LevelTopBar.Current.CoinReward > LevelSetConfig.Current.PassLevelReward);
        Assert.Equal(cash + LevelTopBar.Current.CoinReward, GameManager.Instance.User.Cash);

        // the reward panel waits for a tap, then the level's end goes on through the ads to the map
        Object.FindObjectOfType<UILevelReward>().OnClick();
        World.RunUntil(() => Scenes.ActiveName == "MapScene" && GameManager.Instance.isMapScene(), 900);
        Assert.Equal("MapScene", Scenes.ActiveName);
        Assert.Equal(2, GameManager.Instance.User.LevelStatus.Level);

        // a new start from the same save folder is at level 2
        World.Launch();
        Assert.Equal(2, GameManager.Instance.User.LevelStatus.Level);
    }

    [Fact]
    public void ALostLevelMovesOutAndGivenUpLeavesTheLevelNotPassed()
    {
        int energy = GameManager.Instance.User.EnergyStatus.Energy;
        LevelController level = MapLevel.Play(startSeed: true);
        Assert.Equal(energy - 1, GameManager.Instance.User.EnergyStatus.Energy);

        // each swap that matches spends a move
        int moves = level.level.moves;
        for (int move = 0; move < 3; move++)
        {
            Swap(level, false);
            Assert.Equal(moves - move - 1, level.level.moves);
        }
        World.RunUntil(() => Object.FindObjectOfType<AddFiveStep>() != null, 300);
        Assert.Equal(LevelPlayStep.Ended, level.PlayStep);

        // no five more moves: the level is failed and its start box comes again; closed, the map
        Object.FindObjectOfType<AddFiveStep>().OnClose();
        World.RunUntil(() => Object.FindObjectOfType<LevelStart>() != null, 300);
        Assert.True(LevelStartBase.IsRetry);
        Object.FindObjectOfType<LevelStart>().OnClose();
        World.RunUntil(() => Scenes.ActiveName == "MapScene" && GameManager.Instance.isMapScene(), 900);
        Assert.Equal("MapScene", Scenes.ActiveName);
        Assert.False(GameManager.Instance.User.LevelStatus.IsPass);
        Assert.Equal(1, GameManager.Instance.User.LevelStatus.Level);
        Assert.Equal(energy - 1, GameManager.Instance.User.EnergyStatus.Energy);
    }

    // A drag between the cells of a swap that matches reds (the target) or one that matches none; the lowest such swap,
    // or the topmost (after which the pieces below stay as they were: on some boards only that leaves a swap of no red).
    internal static void Swap(LevelController level, bool red, bool topmost = false)
    {
        World.RunUntil(() => level.IsOperatable(), 600);
        System.Predicate<SwapablePair> match = pair => red == (IsRed(pair.activeMatchInfo) || IsRed(pair.passiveMatchInfo));
        System.Collections.Generic.List<SwapablePair> pairs = Engine.Instance.GetAllSwapablePairs(level.level.currentGrid.activeRange);
        SwapablePair pick = topmost ? pairs.FindLast(match) : pairs.Find(match);
        Vector3 from = MapLevel.ScreenPointOf(level, pick.activeCell), to = MapLevel.ScreenPointOf(level, pick.passiveCell);
        InputFeed.Drag(from.x, from.y, to.x, to.y);
        Frames.Run(150);
    }

    internal static bool IsRed(MatchInfo match)
    {
        return match != null && match.color == ElementColor.Red;
    }
}
