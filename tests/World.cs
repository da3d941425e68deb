using System.Collections;
using System.Reflection;
using EngineHost;

/// <summary>A fresh program: the engine's world and the game's event registry as a new start has them.</summary>
internal static class World
{
    internal static void Fresh()
    {
        Player.Reset();
        FieldInfo events = typeof(QuabeRex.EventManager).GetField("_events", BindingFlags.NonPublic | BindingFlags.Static);
        ((IDictionary)events.GetValue(null)).Clear();
    }

    /// <summary>The host's launch on a fresh world: LauncherScene, GameManager.Launch through GameConfig.Load,
    /// InitUser and InitGame, then the map.</summary>
    internal static void Launch()
    {
        Fresh();
        Host.SceneSetup.RegisterAll();
        Scenes.Load("LauncherScene");
        Frames.Run(600);
    }
}
