using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The start box's title, the level to play.</summary>
public class StartBoxTitleTests : LaunchedGame
{
    [Fact]
    public void TheStartBoxOfANewPlayerIsTitledLevel1()
    {
        Object.FindObjectOfType<MapUINormal>().OnPlayClick();
        Frames.Run(120);
        LevelStart box = Object.FindObjectOfType<LevelStart>();
        Assert.Equal("Level 1", box.levelTitle.textStr);

        // closed, the box is gone (and with it its listeners of the player's level)
        box.OnClose();
        World.RunUntil(() => box == null, 300);
        Assert.True(box == null);
    }
}
