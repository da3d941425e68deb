using EngineHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The settings box of the map: the sound and music switches, kept in the user's save.</summary>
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
}
