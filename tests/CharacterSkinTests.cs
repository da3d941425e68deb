using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The map characters' skins: a character wears the skin that CharactorSkinConfig gives it for the tasks
/// the player has done (its body takes the skin prefab's material, CharactorModelPathConfig), kept after a restart.</summary>
public class CharacterSkinTests : LaunchedGame
{
    private static string Skin(string charactorId)
    {
        Material material = MapManager.Current.GetMapCharactorObject(charactorId).transform.Find("body").GetComponent<SkinnedMeshRenderer>().sharedMaterial;
        return material == null ? "" : material.name;
    }

    [Fact]
    public void ACharactersSkinFollowsTheTaskDoneAndIsKeptAfterARestart()
    {
        // no task done: both wear their own look
        Assert.Equal("", Skin("C1"));
        Assert.Equal("", Skin("C2"));
        MapPlayer.DoFirstTask();

        // the program closed and started again on the same save folder: C1's rule (the CleanUp task) holds, C2's
        // (the FixDoor task, not done) does not
        Player.Quit();
        World.Launch();
        Assert.Equal("C1_1", Skin("C1"));
        Assert.Equal("", Skin("C2"));
    }
}
