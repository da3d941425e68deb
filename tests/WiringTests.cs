using EngineHost;
using UnityEngine;
using UnityEngine.UI;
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

    // The toggle hands its new value to SettingsBar.OnSound; the user saved on quit keeps it.
    [Fact]
    public void TheSettingsBarsSoundToggleTurnsSoundOffForTheNextStart()
    {
        Assert.True(InputFeed.Click("settingsBarButton"));
        Assert.True(InputFeed.Click("_sound"));
        Assert.False(GameManager.Instance.User.SoundEnabled);
        Assert.True(GameManager.Instance.User.MusicEnabled);

        Player.Quit();
        World.Launch();
        Assert.False(GameManager.Instance.User.SoundEnabled);
        Assert.False(Object.FindObjectOfType<SettingsBar>().transform.Find("_menu/_sound").GetComponent<Toggle>().isOn);
    }

    // Every cheat button is a copy of one template wired to onButtonClick with the button itself, so each
    // copy runs its own label's action.
    [Fact]
    public void EachCopyOfTheCheatButtonRunsItsOwnLabel()
    {
        PopupPanelManager.Current.ShowCheatBox();   // the dev scene's button, which nothing creates
        Frames.Run(30);
        int cash = GameManager.Instance.User.Cash;

        Assert.True(InputFeed.Click("+10000 Cash"));
        Assert.Equal(cash + 10000, GameManager.Instance.User.Cash);
        Assert.True(InputFeed.Type("_inputField", "3"));
        Assert.True(InputFeed.Click("Unlock Level"));
        Assert.Equal(3, GameManager.Instance.User.LevelStatus.Level);
        Assert.Equal(cash + 10000, GameManager.Instance.User.Cash);
    }

    // The editor's tabs hand themselves to LEMainUI.OnTabButtonClick, its operation buttons to OnOperationButtonClick.
    [Fact]
    public void TheLevelEditorsTabsAndOperationButtonsAnswerClicks()
    {
        GameManager.Instance.GotoLevelEditorScene(1);
        World.RunUntil(() => LevelEditor.LevelEditorController.current != null, 600);
        Frames.Run(10);

        Assert.True(InputFeed.Click("tabEditor"));
        Assert.NotNull(GameObject.Find("panelEditor"));
        Assert.Null(GameObject.Find("panelLevel"));
        Assert.True(InputFeed.Click("tabLevel"));
        Assert.NotNull(GameObject.Find("panelLevel"));
        Assert.Null(GameObject.Find("panelEditor"));
        // the mode in use is lit
        Assert.True(InputFeed.Click("buttonSetGrid"));
        Assert.Equal((Color)new Color32(228, 228, 228, 255), GameObject.Find("buttonSetGrid").GetComponent<Image>().color);
    }
}
