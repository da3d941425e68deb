using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>Buttons and toggles wired as the editor wires them (persistent calls), run by a player's click.</summary>
[Collection("Engine")]
public class WiringTests : LaunchedGame
{
    [Fact]
    public void OnTheMapTheClickedPlayButtonOpensTheStartBox()
    {
        Assert.True(InputFeed.Click("ButtonPlay"));
        Frames.Run(120);
        Assert.NotNull(Object.FindObjectOfType<LevelStart>());
    }
}
