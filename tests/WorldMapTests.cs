using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The world map from the normal map panel's button: the house open, the island and downtown locked
/// until their areas' tasks are done (here by the cheat panel's Finish Task), then the island entered.</summary>
public class WorldMapTests : LaunchedGame
{
    private static WorldMapBox Open()
    {
        Assert.True(InputFeed.Click("ButtonWorldMap"));
        Frames.Run(60);
        return Object.FindObjectOfType<WorldMapBox>();
    }

    [Fact]
    public void ALockedMapStaysShutAndTheIslandIsEnteredOnceItsTaskIsDone()
    {
        Frames.Run(60);
        WorldMapBox box = Open();
        Assert.NotNull(box);
        Assert.True(box.transform.Find("_houseMark").gameObject.activeSelf);
        Assert.False(box.transform.Find("_islandMark").gameObject.activeSelf);

        // locked: the tap does nothing, the box stays
        Assert.True(InputFeed.Click("islandButton"));
        Frames.Run(60);
        Assert.Equal(MapType.House, GameManager.Instance.User.CurrentMap);
        Assert.True(box != null && box.gameObject.activeSelf);
        Assert.True(InputFeed.Click("MapUIWorldMap/closeButton"));
        Frames.Run(60);

        MapPlayer.Cheat("T_EntranceFixGate", "Finish Task");

        Open();
        Assert.True(InputFeed.Click("downtownButton"));
        Frames.Run(60);
        Assert.Equal(MapType.House, GameManager.Instance.User.CurrentMap);
        Assert.True(InputFeed.Click("islandButton"));
        Frames.Run(600);
        Assert.Equal(MapType.Island, GameManager.Instance.User.CurrentMap);
        Assert.True(MapManager.Current.mapArea["IslandBeach"].IsUnlock);
    }

    [Fact]
    public void TheHousesCharactersStayBehindWhenTheIslandIsEntered()
    {
        Frames.Run(600);
        Assert.Equal(2, MapManager.Current.Charactors.Count);
        Open();
        Assert.True(InputFeed.Click("islandButton"));
        Frames.Run(60);
        Assert.True(InputFeed.Click("MapUIWorldMap/closeButton"));
        Frames.Run(60);
        MapPlayer.Cheat("T_EntranceFixGate", "Finish Task");
        Open();

        // the house's map is left while its walkers are free: its last frame must not move them on
        System.IO.TextWriter console = System.Console.Out;
        System.IO.StringWriter log = new System.IO.StringWriter();
        System.Console.SetOut(log);
        try
        {
            Assert.True(InputFeed.Click("islandButton"));
            Frames.Run(60);
        }
        finally { System.Console.SetOut(console); }
        Assert.DoesNotContain("EXCEPTION", log.ToString());
        Assert.Equal(MapType.Island, GameManager.Instance.User.CurrentMap);
        Assert.Empty(MapManager.Current.Charactors);
    }

    [Fact]
    public void DowntownAndTheIslandHaveTheirPedestriansWalkingTheirPaths()
    {
        MapPlayer.Cheat("T_EntrancePlantFlowers", "Finish Task");
        foreach (string button in new[] { "downtownButton", "islandButton" })
        {
            Open();
            Assert.True(InputFeed.Click(button));
            Frames.Run(600);
            MapNPCManager manager = Object.FindObjectOfType<MapNPCManager>();
            MapNPCController walker = null;
            World.RunUntil(() => (walker = System.Array.Find(manager.GetComponentsInChildren<MapNPCController>(), c => c.CurrentState == MapNPCController.ActionState.GoStraigth)) != null, 900);
            Assert.NotNull(walker);
            Transform npc = manager.transform.Find(walker.NPCName);
            Vector3 at = npc.position;
            Frames.Run(10);
            Assert.NotEqual(at, npc.position);
            Assert.True(System.Array.Exists(manager.GetComponentsInChildren<MapNPCController>(), c => c.CurrentState == MapNPCController.ActionState.StandStill
                || c.CurrentState == MapNPCController.ActionState.SitStill || c.CurrentState == MapNPCController.ActionState.ChatStill || c.CurrentState == MapNPCController.ActionState.SpecialStill));
        }
    }

    [Fact]
    public void AStartReopensTheMapLastExited()
    {
        MapPlayer.Cheat("T_EntranceFixGate", "Finish Task");
        Open();
        Assert.True(InputFeed.Click("islandButton"));
        Frames.Run(600);
        Player.Quit();
        World.Launch();
        Assert.Equal(MapType.Island, GameManager.Instance.User.CurrentMap);
        Assert.True(MapManager.Current.mapArea.ContainsKey("IslandBeach"));

        Open();
        Assert.True(InputFeed.Click("houseButton"));
        Frames.Run(600);
        Player.Quit();
        World.Launch();
        Assert.Equal(MapType.House, GameManager.Instance.User.CurrentMap);
        Assert.True(MapManager.Current.mapArea.ContainsKey("Doorway"));
    }
}
