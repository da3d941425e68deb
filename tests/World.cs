using System.Collections;
using System.Reflection;
using EngineHost;

/// <summary>A fresh program: the engine's world, the game's event registry and its listener AssetBundleHelper as a new start has them.</summary>
internal static class World
{
    internal static void Fresh()
    {
        Player.Reset();
        FieldInfo events = typeof(QuabeRex.EventManager).GetField("_events", BindingFlags.NonPublic | BindingFlags.Static);
        ((IDictionary)events.GetValue(null)).Clear();
        // its listener went with the registry: a new start makes a new one
        typeof(AssetBundleHelper).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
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

/// <summary>A test class that starts each test on a launched game with its own save folder, and ends it.</summary>
public abstract class LaunchedGame : System.IDisposable
{
    private readonly string _saveDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-test-" + System.Guid.NewGuid().ToString("N"));

    protected LaunchedGame()
    {
        System.IO.Directory.CreateDirectory(_saveDir);
        System.Environment.SetEnvironmentVariable("GAME_SAVE_DIR", _saveDir);
        World.Launch();
    }

    public void Dispose()
    {
        LevelEditor.LevelEditorController.testLevelConf = null;
        Player.Reset();
        System.Environment.SetEnvironmentVariable("GAME_SAVE_DIR", null);
        System.IO.Directory.Delete(_saveDir, true);
    }
}
