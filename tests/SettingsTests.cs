using EngineHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The settings box of the map (its button on the top bar): the sound and music switches, kept in the user's save;
/// the level's settings bar.</summary>
public class SettingsTests : LaunchedGame
{
    private static SettingBox OpenSettings()
    {
        PopupPanelManager.Current.ShowSettingBox();
        Frames.Run(60);
        return Object.FindObjectOfType<SettingBox>();
    }

    [Fact]
    public void SoundAndMusicSwitchedOffAreSavedAndShownOffAtTheNextStart()
    {
        SettingBox box = OpenSettings();
        Assert.True(box.transform.Find("_sound").GetComponent<Toggle>().isOn);
        box.OnSound(false);
        box.OnMusic(false);
        box.OnClose();
        Frames.Run(60);
        Player.Quit();

        World.Launch();
        Assert.False(GameManager.Instance.User.SoundEnabled);
        Assert.False(GameManager.Instance.User.MusicEnabled);
        box = OpenSettings();
        Assert.False(box.transform.Find("_sound").GetComponent<Toggle>().isOn);
        Assert.False(box.transform.Find("_music").GetComponent<Toggle>().isOn);
        Assert.Equal(CommonConfig.GameVersion, box.transform.Find("_version").GetComponent<Text>().text);
    }

    // The level's bar is the one the level hides at its win (LevelController.settingBar): its music switch mutes the
    // music at once, and its quit after a move opens the quit box.
    [Fact]
    public void InALevelTheSettingsBarsMusicAndQuitAnswerClicks()
    {
        LevelController level = MapLevel.Play(startSeed: true);   // its swap of no red wins nothing
        Assert.Same(level.settingBar, Object.FindObjectOfType<SettingsBar>());
        Assert.Single(Object.FindObjectsOfType<SettingsBar>());
        Assert.True(InputFeed.Click("settingsBarButton"));
        Assert.True(InputFeed.Click("_music"));
        Assert.False(GameManager.Instance.User.MusicEnabled);
        Frames.Run(1);
        Assert.True(SoundManager.Instance.GetComponent<AudioSource>().mute);
        Assert.True(InputFeed.Click("_overlay"));
        LevelEndTests.Swap(level, false);
        Assert.Equal(2, level.level.moves);
        Assert.True(InputFeed.Click("settingsBarButton"));
        Assert.True(InputFeed.Click("quitButton"));
        Frames.Run(60);
        Assert.NotNull(Object.FindObjectOfType<LevelQuit>());
    }

    // On the map the top bar's settings button opens the settings box.
    [Fact]
    public void OnTheMapTheSettingsButtonOpensTheBox()
    {
        Assert.True(InputFeed.Click("settingButton"));
        Frames.Run(60);
        Assert.NotNull(Object.FindObjectOfType<SettingBox>());
    }
}
