using System;
using System.IO;
using EngineHost;
using LevelEditor;
using QuabeRex.Utils;
using UnityEngine;
using Xunit;

/// <summary>The level editor against the level server's stand-in (stubs/GameServer, /levelserver/): its designers'
/// login, and a level pushed from one save folder and pulled back into another.</summary>
[Collection("Engine")]
public class LevelServerTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn();

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    private static void Login(string username, string password)
    {
        Assert.True(InputFeed.Type("inputUsername", username));
        Assert.True(InputFeed.Type("inputPassword", password));
        Assert.True(InputFeed.Click("buttonLogin"));
        Frames.Run(60);
    }

    // A pretzel drawn on level 1 and pushed by the designer; the level as pushed.
    private static string PushALevel()
    {
        EditorRun.Open();
        Login("designer", "secret");
        EditorRun.WaitForLevel();
        Assert.True(InputFeed.Click("tabEditor"));
        EditorRun.Draw("DrawItemPretzel", 540, 960, 620, 960);
        Assert.True(InputFeed.Click("tabLevel"));
        Assert.True(InputFeed.Click("panelLevel/buttonPush"));
        Frames.Run(10);
        Assert.Equal("Push level(1) successfully!", EditorRun.Shown("messageText"));
        return MTJSON.Serialize(LevelEditorController.db.ReadLevelData(1));
    }

    [Fact]
    public void ANewDesignerLogsInAndAWrongPasswordIsRefused()
    {
        EditorRun.Open();
        Login("designer", "wrong");
        Assert.Equal("Login Failed!\nWrong username or password.", EditorRun.Shown("messageText"));
        Assert.True(InputFeed.Click("button0"));
        Assert.NotNull(GameObject.Find("loginPanel"));

        Login("designer", "secret");
        EditorRun.WaitForLevel();
        Assert.Null(GameObject.Find("loginPanel"));
        Assert.Equal("designer", LevelEditorController.model.username);
        Assert.Equal("designer", LevelEditorController.model.lastUsername);
    }

    [Fact]
    public void ALevelPushedIsPulledBackIntoAnotherSaveFolder()
    {
        string pushed = PushALevel();

        // the game installed again on another device: a new save folder, another designer
        string otherSave = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(otherSave);
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", otherSave);
        try
        {
            World.Launch();
            EditorRun.Open();
            Login("anna", "tulip");
            EditorRun.WaitForLevel();
            Assert.True(File.Exists(Path.Combine(otherSave, "LevelEditor/Versions/Current/Levels/1.conf")));
            Assert.Equal(pushed, MTJSON.Serialize(LevelEditorController.db.ReadLevelData(1)));
            MTJSONObject meta = LevelEditorController.db.ReadLevelMetaData(1);
            Assert.Equal("designer", meta["lastAuthor"].s);
            Assert.Contains("pretzel", meta["predefTags"].s);
        }
        finally
        {
            World.Fresh();
            Directory.Delete(otherSave, true);
        }
    }

    [Fact]
    public void APushedLevelStaysWhenAVersionSwitchFindsNoServer()
    {
        string pushed = PushALevel();

        // a version switch left unfinished (the editor quit in its pull), the next start with the level server down
        LevelEditorController.model.isSwitchingVersion = true;
        string server = Environment.GetEnvironmentVariable("GAME_HTTP_BASE");
        Environment.SetEnvironmentVariable("GAME_HTTP_BASE", null);
        try
        {
            World.Launch();
            EditorRun.Open();
            World.RunUntil(() => !LevelEditorController.model.isSwitchingVersion, 600);
            Assert.False(LevelEditorController.model.isSwitchingVersion);
            Assert.Equal(pushed, MTJSON.Serialize(LevelEditorController.db.ReadLevelData(1)));
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_HTTP_BASE", server);
        }
    }
}
