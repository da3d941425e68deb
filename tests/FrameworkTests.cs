using System;
using System.IO;
using EngineHost;
using QuabeRex;
using QuabeRex.Utils;
using Xunit;

/// <summary>The framework core (events, model bindings, JSON) as the game's classes use it.</summary>
[Collection("Engine")]
public class FrameworkTests
{
    public FrameworkTests()
    {
        World.Fresh();
    }

    [Fact]
    public void DownloadCompleteEventReachesAssetBundleHelperWithTheDownloadedAsset()
    {
        string root = Path.Combine(Path.GetTempPath(), "framework-test-" + Guid.NewGuid().ToString("N"));
        string listDir = Path.Combine(root, "data", "StreamingAssets", "AssetBundles", "test");
        string serverDir = Path.Combine(root, "server");
        Directory.CreateDirectory(listDir);
        Directory.CreateDirectory(serverDir);
        File.WriteAllText(Path.Combine(listDir, "assets.txt"), "bundle_a 3\n");
        File.WriteAllBytes(Path.Combine(serverDir, "bundle_a"), new byte[] { 1, 2, 3 });
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(root, "data"));
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", Path.Combine(root, "save"));
        Directory.CreateDirectory(Path.Combine(root, "save"));
        try
        {
            AssetBundleManager.Instance.Init("ab", "test", new Uri(serverDir + "/").AbsoluteUri, null, null);
            AssetInfo delivered = null;
            Action<AssetInfo> onComplete = info => delivered = info;
            EventManager.RegisterEvent<AssetInfo>(AssetBundleManager.DownloadMissingAssetComplete, onComplete);
            bool ready = false;
            Assert.True(AssetBundleManager.Instance.HasMissingAssets(true, "bundle_a"));

            // The bundle is missing, so AssetBundleHelper queues the callback and runs it when its
            // DownloadMissingAssetComplete handler hears that the download ended.
            AssetBundleHelper.instance.MakeSureHasAssetBundles(() => ready = true, "bundle_a");
            Frames.Run(30);
            EventManager.UnregisterEvent<AssetInfo>(AssetBundleManager.DownloadMissingAssetComplete, onComplete);

            Assert.True(ready);
            Assert.Equal("bundle_a", delivered.name);
            Assert.True(delivered.exists);
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", null);
            Environment.SetEnvironmentVariable("GAME_SAVE_DIR", null);
            Directory.Delete(root, true);
        }
    }

    [Fact]
    public void EnergyChangeReachesTheBoundViewWithTheNewValue()
    {
        HalloweenActivityUserModel model = new HalloweenActivityUserModel();
        model.Reset();
        object seen = null;
        Action<object> view = value => seen = value;
        ModelBinder.BindProp("HalloweenActivity.energyCount", view);
        model.energyLeft = 1;
        ModelBinder.UnbindProp("HalloweenActivity.energyCount", view);
        model.energyLeft = 2;

        Assert.Equal(1, seen);
    }

    [Fact]
    public void ActivityProgressSavedAsJsonTextReadsBackTheSame()
    {
        HalloweenActivityUserModel model = new HalloweenActivityUserModel();
        model.Reset();
        model.startTime = 1700000000;
        model.timeLeft = 3600.5;
        model.period = 2;
        model.energyRecoverStartTime = 5000000000L;
        model.hasGotHalloweenMapDeco = true;
        model.SetGotPeriodAwards(1);
        model.AddLevelPlayCount(12, 2);
        model.AddLevelPlayCount(12, 1);

        string text = model.SerializeToJson().ToString();
        HalloweenActivityUserModel loaded = new HalloweenActivityUserModel();
        loaded.DeserializeFromJson(MTJSON.Deserialize(text, true));

        Assert.Equal(1700000000, loaded.startTime);
        Assert.Equal(3600.5, loaded.timeLeft);
        Assert.Equal(2, loaded.period);
        Assert.Equal(5000000000L, loaded.energyRecoverStartTime);
        Assert.True(loaded.hasGotHalloweenMapDeco);
        Assert.True(loaded.GetIsGotPeriodAwards(1));
        Assert.False(loaded.GetIsGotPeriodAwards(0));
        Assert.Equal(3, loaded.GetLevelPlayCount(12));
        Assert.Equal(text, loaded.SerializeToJson().ToString());
    }
}
