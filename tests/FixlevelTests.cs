using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The way into a level from the map: play button, start box, loading screen, level.</summary>
[Collection("Engine")]
public class FixlevelTests
{
    [Fact]
    public void ThePlayButtonAndTheStartBoxLeadThroughTheLoadingScreenIntoLevelOne()
    {
        string saveDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "fixlevel-test-" + System.Guid.NewGuid().ToString("N"));
        System.IO.Directory.CreateDirectory(saveDir);
        System.Environment.SetEnvironmentVariable("GAME_SAVE_DIR", saveDir);
        World.Launch();
        Assert.Equal("MapScene", Scenes.ActiveName);

        Object.FindObjectOfType<MapUINormal>().OnPlayClick();
        Frames.Run(120);
        Object.FindObjectOfType<LevelStart>().OnPlay();
        Assert.True(LoadingTips.Instance.isLoading);
        for (int i = 0; i < 600 && LevelController.Current == null; i++) Frames.Run(1);

        Assert.Equal("LevelScene", Scenes.ActiveName);
        Assert.Equal(1, LevelController.Current.level.id);
        Assert.False(LoadingTips.Instance.isLoading);
    }
}
