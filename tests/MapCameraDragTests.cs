using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>A drag on the map pans the map camera (MapCamera reads the pointer), and `scene` prints where it stands.</summary>
public class MapCameraDragTests : LaunchedGame
{
    [Fact]
    public void ADragOnTheMapMovesTheMainCameraTheOtherWay()
    {
        Frames.Run(60);
        Vector3 before = Camera.main.transform.position;
        Assert.Contains("camera Main Camera at (", Objects.Describe());

        InputFeed.Drag(500, 900, 700, 1100);
        Frames.Run(5);

        Vector3 after = Camera.main.transform.position;
        Assert.True(after.x < before.x && after.y < before.y, before + " -> " + after);
        Assert.Same(HopEnvController.Current.mapCamera.camera, Camera.main);
    }
}
