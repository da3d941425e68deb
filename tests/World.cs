using System.Collections;
using System.Reflection;
using EngineHost;

/// <summary>A fresh program: the engine's world, the game's event registry and its listener AssetBundleHelper as a new start has them.</summary>
internal static class World
{
    internal static void Fresh()
    {
        Player.Reset();
        // a new program's Random starts from the stand-in's fixed seed
        UnityEngine.Random.InitState(0);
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

/// <summary>The board played through LevelController on a level that the test gives.</summary>
internal static class TestLevel
{
    /// <summary>A 5x5 level of plain pieces, colours[row][col] from the bottom row up, the camera on (2,2);
    /// new pieces fall from the top row in the generator's colour weights (colorWeight, index 0 unused).</summary>
    internal static string Json(int[][] colours, string colorWeight)
    {
        System.Text.StringBuilder cells = new System.Text.StringBuilder();
        for (int r = 0; r < 5; r++)
        {
            for (int c = 0; c < 5; c++)
            {
                if (cells.Length > 0) cells.Append(',');
                cells.Append("{\"element\":{\"type\":1,\"color\":" + colours[r][c] + "}");
                if (r == 4) cells.Append(",\"generatorId\":1");
                if (r == 2 && c == 2) cells.Append(",\"cameraTarget\":1");
                cells.Append('}');
            }
        }
        return "{\"id\":1,\"moves\":20,\"starScores\":[100,200,300],"
            + "\"targets\":[{\"element\":{\"type\":1,\"color\":1},\"weight\":10}],"
            + "\"seeds\":[{\"id\":0,\"grids\":[{\"id\":0,\"startRow\":0,\"startCol\":0,\"rowSpan\":5,\"colSpan\":5,"
            + "\"cameraRowCount\":5,\"cameraColCount\":5,\"cells\":[" + cells + "]}],"
            + "\"generators\":[{\"id\":1,\"elements\":[{\"type\":1,\"weight\":1,\"useCustom\":true,\"colorWeight\":" + colorWeight + "}]}]}]}";
    }

    /// <summary>The level as the editor's test level (LevelEditorController.testLevelConf; LaunchedGame drops it),
    /// played up to where it takes the player's input.</summary>
    internal static LevelController Play(string levelJson)
    {
        // the editor's test play (no tutorial starts in it)
        GameManager.Instance.TestLevelSeed(1, 0, QuabeRex.Utils.MTJSON.Deserialize(levelJson));
        for (int i = 0; i < 600 && LevelController.Current == null; i++) Frames.Run(1);
        LevelController level = LevelController.Current;
        Settle(level, () => level.IsOperatable(true));
        return level;
    }

    /// <summary>Frames until ready holds with no tips box (a new booster, an obstacle's soft guide) left: the player
    /// taps each one through as it shows.</summary>
    internal static void Settle(LevelController level, System.Func<bool> ready)
    {
        int still = 0;
        for (int i = 0; i < 1800 && still < 60; i++)
        {
            UseNewPropTipsBox tips = UnityEngine.Object.FindObjectOfType<UseNewPropTipsBox>();
            if (tips != null) tips.OnClick();
            still = tips == null && ready() ? still + 1 : 0;
            Frames.Run(1);
        }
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
