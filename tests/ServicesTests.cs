using System;
using System.IO;
using System.Reflection;
using EngineHost;
using QuabeRex.Purchase;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The game's services (pools, tutorials, purchases) as the game's code uses them.</summary>
[Collection("Engine")]
public class ServicesTests
{
    public ServicesTests()
    {
        World.Fresh();
    }

    // Each prefab is "path" (a plain object) or "path=Type" (an object carrying that component).
    private static string MakeDataDir(params string[] prefabs)
    {
        string root = Path.Combine(Path.GetTempPath(), "services-test-" + Guid.NewGuid().ToString("N"));
        foreach (string prefab in prefabs)
        {
            string[] parts = prefab.Split('=');
            string file = Path.Combine(root, "data", "Resources", parts[0] + ".prefab");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, parts.Length > 1 ? parts[1] + "\n" : "# a plain object\n");
        }
        Directory.CreateDirectory(Path.Combine(root, "save"));
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(root, "data"));
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", Path.Combine(root, "save"));
        return root;
    }

    private static void DropDataDir(string root)
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", null);
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", null);
        Directory.Delete(root, true);
    }

    [Fact]
    public void PooledObjectIsReusedAfterPoolDestroyAndAPooledMapIsTheCurrentOne()
    {
        string root = MakeDataDir("Effects/Particle/Gold/Gold_arrived", "Map/HopEnv=MapManager");
        try
        {
            new GameObject("Pools").AddComponent<GameObjectPoolManager>();
            // The pool's template copy must not take MapManager.Current from the map in use.
            GameObject map = AssetUtility.InstantiatePrefab("Map/HopEnv", true, true, true);
            Assert.Same(map.GetComponent<MapManager>(), MapManager.Current);

            GameObject first = AssetUtility.InstantiatePrefab("Effects/Particle/Gold/Gold_arrived", true, true, true);
            Assert.NotNull(first);

            // Given back the way GoldPropertyView does it: the pool (GameObjectPool) keeps it hidden.
            AssetUtility.PoolDestroy(first, 1f, false);
            Frames.Run(Mathf.CeilToInt(1.5f / Frames.Step));
            Assert.False(first.activeSelf);
            Assert.True(first.GetComponent<PooledObj>().isInPool);

            GameObject second = AssetUtility.InstantiatePrefab("Effects/Particle/Gold/Gold_arrived", true, true, true);
            Assert.Same(first, second);
            Assert.True(second.activeSelf);
            Assert.False(second.GetComponent<PooledObj>().isInPool);
        }
        finally
        {
            DropDataDir(root);
        }
    }

    private class PurchaseScreen : SolreTraManagerPurchaseListener
    {
        public int started;
        public SolreTraResult result = SolreTraResult.None;

        public void OnPurchaseStarted(string key)
        {
            started++;
        }

        public void OnPurchaseFinished(string key, SolreTraResult result)
        {
            this.result = result;
        }
    }

    private static SolreTraManager StartPurchaseSystem(string key)
    {
        // As GameManager.InitPurchaseSystem does it.
        GameObject go = new GameObject("GameManager");
        go.AddComponent<PurchaseBillingHelper>().baseUrl = "https://billing.gameservice.example/api";
        SolreTraManager manager = go.AddComponent<SolreTraManager>();
        MTIPurchasePlatformInfo info = new MTIPurchasePlatformInfo();
        info.items.Add(key, new MTIPurchasePlatformItem(key, 4.99f, MTIPurchasePlatformItemType.Consumable));
        manager.Init(info);
        return manager;
    }

    private const string PLATFORM_PREFAB = "SolreTraManager/MTIPurchasePlatformItem=QuabeRex.IAP.UnityIAPPurchasePlatform";

    [Fact]
    public void UnpaidPurchaseEndsFailedAndFreesTheStore()
    {
        string root = MakeDataDir(PLATFORM_PREFAB);
        try
        {
            SolreTraManager manager = StartPurchaseSystem("gold_499");
            PurchaseScreen screen = new PurchaseScreen();
            manager.PurchaseItem("gold_499", "DiamondShop", screen);
            Assert.Equal(1, screen.started);
            Assert.Equal(SolreTraResult.Failed, screen.result);

            // The failed purchase unlocked the manager, so the next one reaches the store again.
            PurchaseScreen again = new PurchaseScreen();
            manager.PurchaseItem("gold_499", "DiamondShop", again);
            Assert.Equal(SolreTraResult.Failed, again.result);
            Assert.Null(PurchaseBillingHelper.Instance.GetFristPurchaseResult(false));
        }
        finally
        {
            DropDataDir(root);
        }
    }

    [Fact]
    public void PaidPurchaseWithoutBillingServerEndsAsServerError()
    {
        string root = MakeDataDir(PLATFORM_PREFAB);
        try
        {
            SolreTraManager manager = StartPurchaseSystem("gold_499");
            PurchaseScreen screen = new PurchaseScreen();
            StoreTestPayment.PayNext();
            manager.PurchaseItem("gold_499", "DiamondShop", screen);
            // The receipt's check gets no answer, so the manager waits its time and gives up.
            Assert.Equal(SolreTraResult.None, screen.result);
            Frames.Run(Mathf.CeilToInt((manager.waitServerCheckTimeLength + 1f) / Frames.Step));
            Assert.Equal(SolreTraResult.ServerError, screen.result);
        }
        finally
        {
            DropDataDir(root);
        }
    }

    [Fact]
    public void LastTutorialStepDoneIsRecordedForThePlayer()
    {
        string root = MakeDataDir();
        try
        {
            GameManager game = GameManager.Instance;
            typeof(GameManager).GetField("_user", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(game, UserModel.Create(true, null, UserDataDeserializeType.Local));
            // A level-3 tutorial of two steps, as the config "tutoConf" gives it.
            MTJSONObject conf = MTJSON.Deserialize("{\"tutors\":[{\"name\":\"level3_spoon\",\"scene\":1,\"level\":3,\"moves\":-1,"
                + "\"steps\":[{\"obj\":\"levelStart\"},{\"obj\":\"propSpoon\"}]}]}", true);
            TutorManager tutor = TutorManager.Instance;
            typeof(TutorManager).GetMethod("ReadConfig", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tutor, new object[] { conf });
            UserCommonDataModel done = game.User.GetDataModel<UserCommonDataModel>();

            // As LevelStartBase shows the start box of level 3 and its play button is pressed.
            Assert.True(tutor.CheckActive(1, 0f, 3, -1, false));
            tutor.TutoDone();
            Assert.True(TutorManager.isTutorAct());
            Assert.False(done.IsTutorCompleted("level3_spoon"));

            tutor.TutoDone();
            Assert.False(TutorManager.isTutorAct());
            Assert.True(done.IsTutorCompleted("level3_spoon"));
            Assert.False(tutor.CheckHasNextTutorial(1, 3));
            Assert.False(tutor.CheckActive(1, 0f, 3, -1, false));
        }
        finally
        {
            DropDataDir(root);
        }
    }
}
