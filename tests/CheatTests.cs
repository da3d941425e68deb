using EngineHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The cheat panel, opened as its draggable button opens it (PopupPanelManager.ShowCheatBox).</summary>
[Collection("Engine")]
public class CheatTests : LaunchedGame
{
    private static CheatPanel OpenFromTheMap()
    {
        Assert.Equal("MapScene", Scenes.ActiveName);
        PopupPanelManager.Current.ShowCheatBox();
        Frames.Run(30);
        return Object.FindObjectOfType<CheatPanel>();
    }

    [Fact]
    public void FromTheLaunchedMapTheCheatPanelOpensAndItsLevelEditorButtonLeadsToTheEditorsScene()
    {
        Assert.NotNull(OpenFromTheMap());

        Assert.True(InputFeed.Click("levelEditorBtn"));
        Assert.Equal(SceneType.LevelEditorScene, GameManager.Instance.CurrSceneType);
        World.RunUntil(() => Scenes.ActiveName != "MapScene", 300);
        Assert.Equal("LoadingScene", Scenes.ActiveName);
    }

    // The time server is out of reach: the panel shows the error, and setting a user time sends nothing
    // (the reply would empty the field) while no user time is known.
    [Fact]
    public void WithoutTheTimeServerTheUserTimeSetButtonLeavesTheTypedTime()
    {
        CheatPanel panel = OpenFromTheMap();
        Assert.Equal("Time:Cannot connect to destination host", panel.timeText.text);
        Assert.Equal("Cannot connect to destination host", panel.userTimeText.placeholder.GetComponent<Text>().text);

        Assert.True(InputFeed.Type("userTimeText", "2026/01/01 00:00:00"));
        Assert.True(InputFeed.Click("userTimeSetButton"));
        Frames.Run(5);
        Assert.Equal("2026/01/01 00:00:00", panel.userTimeText.text);
    }
}
