using System;
using System.IO;
using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The launch's faults mended by the core fixer, through the first commit's code.</summary>
[Collection("Engine")]
public class FixcoreTests
{
    public FixcoreTests()
    {
        Player.Reset();
    }

    [Fact]
    public void PooledMapPrefabWakesOnlyTheMapItGives()
    {
        string root = Path.Combine(Path.GetTempPath(), "fixcore-test-" + Guid.NewGuid().ToString("N"));
        string file = Path.Combine(root, "data", "Resources", "Map", "HopEnv.prefab");
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, "MapManager\n");
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(root, "data"));
        try
        {
            new GameObject("Pools").AddComponent<GameObjectPoolManager>();
            GameObject map = AssetUtility.InstantiatePrefab("Map/HopEnv", true, true, true);

            // The pool's template copy must not take MapManager.Current from the map in use.
            Assert.Same(map.GetComponent<MapManager>(), MapManager.Current);
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", null);
            Directory.Delete(root, true);
        }
    }

    [Fact]
    public void NewPlayerSavesItsLocalPromotions()
    {
        UserModel user = UserModel.Create(true);

        Assert.NotNull(user.GetDataModel<LocalPromotionDataModelManager>().Data);
        Assert.NotNull(user.GetDataModel<LocalPromotionDataModelManager>().SerializeToJson(UserDataSerializeType.AutoSave));
    }
}
