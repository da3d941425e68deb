using System;
using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The skin panel of the map's edit mode: a built object's marker opens it, the skin picked is shown
/// and kept after a restart.</summary>
public class SkinPanelTests : LaunchedGame
{
    [Fact]
    public void TheDoorsSkinPickedInThePanelIsKeptAfterARestart()
    {
        MapPlayer.DoFirstTask();
        MapLevel.Win();
        MapPlayer.DoFirstTask();

        UnityEngine.Object.FindObjectOfType<MapUINormal>().OnEditorClick();
        Frames.Run(120);
        Assert.True(InputFeed.Click("S_DoorwayDoor"));
        Frames.Run(60);
        SkinChoiceItem[] choices = Array.FindAll(SkinCustomizePanel.Current.GetComponentsInChildren<SkinChoiceItem>(), c => c.gameObject.activeInHierarchy);
        Assert.Equal(3, choices.Length);
        choices[2].OnClick();
        SkinCustomizePanel.Current.OnConfirmClick();
        Assert.Equal(2, MapManager.Current.GetMapEnviromentObject("O_DoorwayDoor").CurrentSkinIndex);

        // the program closed and started again on the same save folder
        Player.Quit();
        World.Launch();
        Assert.Equal(2, GameManager.Instance.User.GetSkinStatus("S_DoorwayDoor", false).CurrSkin);
        Assert.Equal(2, MapManager.Current.GetMapEnviromentObject("O_DoorwayDoor").CurrentSkinIndex);
    }
}
