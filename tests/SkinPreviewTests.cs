using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The skin preview that the activities' screens start (HopEnvController.StartPreviewSkins, e.g. the
/// Christmas login's day): the map shows the skin to be had under Popup/SkinPreviewUI with its tip; its back
/// button ends the preview and hands back to the screen that started it.</summary>
public class SkinPreviewTests : LaunchedGame
{
    [Fact]
    public void ThePreviewShowsTheSkinAndItsBackButtonEndsItLeavingTheDoorUnbuilt()
    {
        bool ended = false;
        MapEnviromentObject door = MapManager.Current.GetMapEnviromentObject("O_DoorwayDoor");
        Assert.True(HopEnvController.Current.StartPreviewSkins(false, new System.Collections.Generic.List<string> { "O_DoorwayDoor" }, () => ended = true, "Christmas_1", "A gift for the door"));
        Frames.Run(120);
        SkinPreviewUI box = Object.FindObjectOfType<SkinPreviewUI>();
        Assert.NotNull(box);
        Assert.Equal("A gift for the door", box.tipsText.text);
        Assert.Equal(1, door.CurrentSkinIndex);

        Assert.True(InputFeed.Click("backButton"));
        Frames.Run(120);
        Assert.True(ended);
        Assert.Null(Object.FindObjectOfType<SkinPreviewUI>());
        Assert.Equal(-1, door.CurrentSkinIndex);
        Assert.Null(door.CurrSkin);
    }

    [Fact]
    public void AnObjectOutOfTheTableShowsNoPreview()
    {
        Assert.False(HopEnvController.Current.StartPreviewSkins(false, new System.Collections.Generic.List<string> { "O_Nowhere" }, null, "Christmas_1"));
        Frames.Run(120);
        Assert.Null(Object.FindObjectOfType<SkinPreviewUI>());
    }

    [Fact]
    public void ThePreviewOfABuiltDoorGivesItsBuiltLookBack()
    {
        MapPlayer.Cheat("T_DoorwayFixDoor", "Finish Task");
        MapEnviromentObject door = MapManager.Current.GetMapEnviromentObject("O_DoorwayDoor");
        Assert.Equal(0, door.CurrentSkinIndex);
        Assert.True(HopEnvController.Current.StartPreviewSkins(false, new System.Collections.Generic.List<string> { "O_DoorwayDoor" }, null, "Christmas_1"));
        Frames.Run(120);
        Assert.Equal(1, door.CurrentSkinIndex);
        Assert.True(InputFeed.Click("backButton"));
        Frames.Run(120);
        Assert.Equal(0, door.CurrentSkinIndex);
        Assert.True(door.CurrSkin.activeSelf);
    }
}
