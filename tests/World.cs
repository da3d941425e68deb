using System.Collections;
using System.Reflection;
using EngineHost;

/// <summary>A fresh program: the engine's world, the game's event registry, the model bindings, its listeners AssetBundleHelper
/// and MailManager, the upload manager's file paths and the sales as a new start has them.</summary>
internal static class World
{
    internal static void Fresh()
    {
        Player.Reset();
        FieldInfo events = typeof(QuabeRex.EventManager).GetField("_events", BindingFlags.NonPublic | BindingFlags.Static);
        ((IDictionary)events.GetValue(null)).Clear();
        // and the views' bindings to the models (a start box left open binds the level)
        ((IDictionary)typeof(QuabeRex.ModelBinder).GetField("_bindings", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        // its listener went with the registry: a new start makes a new one
        typeof(AssetBundleHelper).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // and so did the mail box's keeper (its task listener, its mails): a new start makes a new one
        typeof(MailManager).GetField("_current", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // the save folder's files that the upload manager fixed at its first use: a new start fixes them in its own
        typeof(LocalDataUploadManager).GetField("_zipFilePath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        for (int i = 0; i < LocalDataUploadManager.uploadFilePaths.Length; i++)
            LocalDataUploadManager.uploadFilePaths[i] = System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, System.IO.Path.GetFileName(LocalDataUploadManager.uploadFilePaths[i]));
        // and the sales (PromotionBase<T>.Instance, each with its open state and user model): a new start makes new ones
        foreach (System.Type type in typeof(PromotionManager).Assembly.GetTypes())
            if (!type.IsAbstract && type.BaseType != null && type.BaseType.IsGenericType && type.BaseType.GetGenericTypeDefinition() == typeof(PromotionBase<>))
                type.BaseType.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // the consent state is read from the preferences once a program
        typeof(GDPRManager).GetField("_inited", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        // a link's upload starts afresh
        typeof(DeepLinkUploadUserDataManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // the loading screen's first tip is drawn at random, once a program (the draw moves every later one)
        typeof(RandomLoadingTips).GetField("_currIndex", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1);
    }

    /// <summary>Frames until done (at most that many), with real time every ten of them for a server's answers.</summary>
    internal static void RunUntil(System.Func<bool> done, int frames = 5000)
    {
        for (int i = 0; i < frames && !done(); i++)
        {
            Frames.Run(1);
            if (i % 10 == 9) System.Threading.Thread.Sleep(10);
        }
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
        World.RunUntil(() => LevelController.Current != null, 600);
        LevelController level = LevelController.Current;
        Settle(level, () => level.IsOperatable(true));
        return level;
    }

    /// <summary>Frames until ready holds with no tips box (a new booster, an obstacle's soft guide) left: the player
    /// taps each one through as it shows.</summary>
    internal static void Settle(LevelController level, System.Func<bool> ready)
    {
        int still = 0;
        World.RunUntil(() =>
        {
            if (!(still < 60)) return true;
            UseNewPropTipsBox tips = UnityEngine.Object.FindObjectOfType<UseNewPropTipsBox>();
            if (tips != null) tips.OnClick();
            still = tips == null && ready() ? still + 1 : 0;
            return false;
        }, 1800);
    }
}

/// <summary>The level the map's play button opens, played as the player plays it: the start box's play, then drags
/// between the cells of swaps until the level ends; won, the reward panel's tap (after the gift an activity opens over
/// it) brings the player back to the map.</summary>
internal static class MapLevel
{
    /// <summary>The map's play button (or that button of the map, e.g. an event's), the start box's play through the
    /// loading screen, then the level, its tips tapped through, until it takes a swap. startSeed: the engine's random
    /// numbers from their start seed (a fresh program's board), whatever the test drew before.</summary>
    internal static LevelController Play(string playButton = null, bool startSeed = false)
    {
        if (startSeed) UnityEngine.Random.InitState(0);
        if (playButton == null) UnityEngine.Object.FindObjectOfType<MapUINormal>().OnPlayClick();
        else Xunit.Assert.True(InputFeed.Click(playButton));
        Frames.Run(120);
        UnityEngine.Object.FindObjectOfType<LevelStartBase>().OnPlay();
        Xunit.Assert.True(LoadingTips.Instance.isLoading);
        World.RunUntil(() => LevelController.Current != null, 600);
        Xunit.Assert.Equal("LevelScene", Scenes.ActiveName);
        LevelController level = LevelController.Current;
        TestLevel.Settle(level, () => level.PlayStep == LevelPlayStep.Playing && level.IsOperatable());
        Xunit.Assert.False(LoadingTips.Instance.isLoading);
        return level;
    }

    /// <summary>Level 1 lost (its three moves on swaps that match no red, its target), its five more moves refused: the
    /// activity's warning T shows; kept playing, the Add5 box is back; refused again and quit, the level is lost (the
    /// retry box) and the warning gone. oneMoveLeft: the map's level, its moves set to one (the cheat panel's Set Moves).</summary>
    internal static void LoseLevelOneThroughTheWarning<T>(bool topmost = false, bool oneMoveLeft = false) where T : UnityEngine.Component
    {
        LevelController level = Play();
        if (oneMoveLeft) MapPlayer.Cheat("1", "Set Moves");
        for (int move = 0; move < (oneMoveLeft ? 1 : 3); move++) LevelEndTests.Swap(level, false, topmost);
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<AddFiveStep>() != null, 300);
        UnityEngine.Object.FindObjectOfType<AddFiveStep>().OnClose();
        Frames.Run(60);
        Xunit.Assert.NotNull(UnityEngine.Object.FindObjectOfType<T>());
        Xunit.Assert.True(InputFeed.Click("keepButton"));
        Frames.Run(60);
        Xunit.Assert.NotNull(UnityEngine.Object.FindObjectOfType<AddFiveStep>());
        UnityEngine.Object.FindObjectOfType<AddFiveStep>().OnClose();
        Frames.Run(60);
        Xunit.Assert.True(InputFeed.Click("quitButton"));
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<LevelStart>() != null, 900);
        Xunit.Assert.NotNull(UnityEngine.Object.FindObjectOfType<LevelStart>());
        Xunit.Assert.Null(UnityEngine.Object.FindObjectOfType<T>());
    }

    /// <summary>The level that the map's play button opens (or an event map's own button, e.g. levelBtn) won; back on the
    /// map. first: the swaps to pick before the others (e.g. those that match an activity's pieces). Its coins.</summary>
    internal static int Win(System.Predicate<SwapablePair> first = null, string playButton = null)
    {
        LevelController level = Play(playButton);
        PlayOut(level, first);
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<UILevelReward>() != null, 1800);
        int coins = LevelTopBar.Current.CoinReward;
        Frames.Run(300);
        OpenGiftView gift = UnityEngine.Object.FindObjectOfType<OpenGiftView>();
        if (gift != null)
        {
            gift.OnClick();
            Frames.Run(120);
        }
        // a tap on each screen of the reward panel (an activity's screen, then the level's own) until the map loads
        for (int tap = 0; tap < 4 && Scenes.ActiveName == "LevelScene"; tap++)
        {
            UILevelReward reward = UnityEngine.Object.FindObjectOfType<UILevelReward>();
            if (reward != null) reward.OnClick();
            Frames.Run(300);
        }
        World.RunUntil(() => Scenes.ActiveName == "MapScene" && GameManager.Instance.isMapScene() && !LoadingTips.Instance.isLoading, 1800);
        Frames.Run(300);
        return coins;
    }

    /// <summary>Swaps until the level ends, those that match a target's colour first (after those of first).</summary>
    static void PlayOut(LevelController level, System.Predicate<SwapablePair> first)
    {
        for (int move = 0; move < 60 && !Ended(level); move++)
        {
            System.Collections.Generic.List<SwapablePair> pairs = Engine.Instance.GetAllSwapablePairs(level.level.currentGrid.activeRange);
            if (pairs.Count == 0)
            {
                Frames.Run(60);
                continue;
            }
            SwapablePair pick = (first == null ? null : pairs.Find(first)) ?? pairs.Find(pair => level.level.targets.Exists(t => !t.isComplete && (Colour(pair.activeMatchInfo) == t.color || Colour(pair.passiveMatchInfo) == t.color))) ?? pairs[0];
            UnityEngine.Vector3 from = ScreenPointOf(level, pick.activeCell), to = ScreenPointOf(level, pick.passiveCell);
            InputFeed.Drag(from.x, from.y, to.x, to.y);
            World.RunUntil(() => level.IsOperatable() || Ended(level), 600);
        }
    }

    internal static UnityEngine.Vector3 ScreenPointOf(LevelController level, CellModel cell)
    {
        return UnityEngine.Camera.main.WorldToScreenPoint(level.currGridView.transform.TransformPoint(new UnityEngine.Vector3(cell.col, cell.row, 0f)));
    }

    static bool Ended(LevelController level)
    {
        return level.PlayStep != LevelPlayStep.Playing || UnityEngine.Object.FindObjectOfType<UILevelReward>() != null;
    }

    static ElementColor Colour(MatchInfo match)
    {
        return match == null ? ElementColor.None : match.color;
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

    public virtual void Dispose()
    {
        LevelEditor.LevelEditorController.testLevelConf = null;
        World.Fresh();
        System.Environment.SetEnvironmentVariable("GAME_SAVE_DIR", null);
        System.IO.Directory.Delete(_saveDir, true);
    }
}

/// <summary>A save folder of its own (GAME_SAVE_DIR) for a test that starts the game itself; disposing ends the world and removes it.</summary>
internal sealed class SaveFolder : System.IDisposable
{
    internal readonly string Dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-test-" + System.Guid.NewGuid().ToString("N"));

    internal SaveFolder()
    {
        System.IO.Directory.CreateDirectory(Dir);
        System.Environment.SetEnvironmentVariable("GAME_SAVE_DIR", Dir);
    }

    public void Dispose()
    {
        Player.Reset();
        System.Environment.SetEnvironmentVariable("GAME_SAVE_DIR", null);
        System.IO.Directory.Delete(Dir, true);
    }
}

/// <summary>A launched game with the game server's stand-in beside it (Server; no activity scheduled), and a second start of
/// the same device on a fresh save folder (the game installed again, LaunchInstalledAgain).</summary>
public abstract class LaunchedWithServer : LaunchedGame
{
    internal readonly ServerStandIn Server = new ServerStandIn(ServerStandIn.NoActivities);
    private readonly string _secondSave = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-test-" + System.Guid.NewGuid().ToString("N"));

    protected void LaunchInstalledAgain()
    {
        System.IO.Directory.CreateDirectory(_secondSave);
        System.Environment.SetEnvironmentVariable("GAME_SAVE_DIR", _secondSave);
        World.Launch();
    }

    public override void Dispose()
    {
        base.Dispose();
        Server.Dispose();
        if (System.IO.Directory.Exists(_secondSave)) System.IO.Directory.Delete(_secondSave, true);
    }
}

/// <summary>The game server's stand-in (stubs/GameServer) in this process on a free loopback port, with a state folder
/// of its own and GAME_HTTP_BASE pointed at it, as host/run.sh starts it beside the host; its log is kept in Log.</summary>
internal sealed class ServerStandIn : System.IDisposable
{
    internal readonly string StateDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-server-test-" + System.Guid.NewGuid().ToString("N"));
    internal readonly System.IO.StringWriter Log = new System.IO.StringWriter();
    private readonly GameServerStandIn.Server _server;

    /// <summary>Its data folder: a copy of the one it ships, which a test may change between requests.</summary>
    internal readonly string DataDir;

    /// <summary>A schedule of no activity, for a test of something else: the activities that the shipped schedule runs
    /// each open their box on the map at start.</summary>
    internal const string NoActivities = "{\"activities\": []}";

    /// <summary>A schedule of these activities: each its kind, id, start (seconds from now: -60 a minute ago), minutes
    /// (from now, or from a start ahead) and its other fields (or null).</summary>
    internal static string Schedule(params (string type, int id, long from, int minutes, string fields)[] rows)
    {
        long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        string[] json = new string[rows.Length];
        for (int i = 0; i < rows.Length; i++)
            json[i] = "{\"activityID\": " + rows[i].id + ", \"type\": \"" + rows[i].type + "\", \"startAt\": " + (now + rows[i].from) + ", \"endAt\": "
                + (now + System.Math.Max(0, rows[i].from) + rows[i].minutes * 60L) + ", " + (rows[i].fields == null ? "" : rows[i].fields + ", ")
                + "\"duration\": " + rows[i].minutes + "}";
        return "{\"activities\": [" + string.Join(",", json) + "]}";
    }

    /// <summary>schedule: the server's activity schedule (data/activities.json) in place of the one it ships; file, json:
    /// another file of its data folder in place of the shipped one, or added.</summary>
    internal ServerStandIn(string schedule = null, string file = null, string json = null)
    {
        DataDir = StateDir + "-data";
        System.IO.Directory.CreateDirectory(DataDir);
        foreach (string shipped in System.IO.Directory.GetFiles(System.IO.Path.Combine(System.AppContext.BaseDirectory, "GameServerData")))
            System.IO.File.Copy(shipped, System.IO.Path.Combine(DataDir, System.IO.Path.GetFileName(shipped)));
        if (schedule != null) System.IO.File.WriteAllText(System.IO.Path.Combine(DataDir, "activities.json"), schedule);
        if (file != null) System.IO.File.WriteAllText(System.IO.Path.Combine(DataDir, file), json);
        _server = GameServerStandIn.Server.Start(0, StateDir, DataDir, Log);
        System.Environment.SetEnvironmentVariable("GAME_HTTP_BASE", _server.Address);
    }

    public void Dispose()
    {
        System.Environment.SetEnvironmentVariable("GAME_HTTP_BASE", null);
        _server.Dispose();
        System.IO.Directory.Delete(StateDir, true);
        System.IO.Directory.Delete(DataDir, true);
    }
}

/// <summary>A loopback HTTP server for one test, where GAME_HTTP_BASE points the game's requests: each request's
/// path and body get the answer the test gives; disposing stops it and clears the setting.</summary>
internal sealed class LocalServer : System.IDisposable
{
    private readonly System.Net.HttpListener _listener = new System.Net.HttpListener();

    internal LocalServer(System.Func<string, string, string> answer)
    {
        System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        _listener.Start();
        System.Threading.Tasks.Task.Run(() =>
        {
            while (_listener.IsListening)
            {
                System.Net.HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (System.Exception) { return; }
                string body = new System.IO.StreamReader(context.Request.InputStream).ReadToEnd();
                byte[] reply = System.Text.Encoding.UTF8.GetBytes(answer(context.Request.Url.AbsolutePath, body));
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }
        });
        System.Environment.SetEnvironmentVariable("GAME_HTTP_BASE", "http://127.0.0.1:" + port);
    }

    public void Dispose()
    {
        System.Environment.SetEnvironmentVariable("GAME_HTTP_BASE", null);
        _listener.Stop();
    }
}
