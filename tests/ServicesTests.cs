using System;
using System.IO;
using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The game's services (pools, tutorials, purchases) as the first commit's code uses them.</summary>
[Collection("Engine")]
public class ServicesTests
{
    public ServicesTests()
    {
        Player.Reset();
    }

    private static string MakeDataDir(params string[] prefabs)
    {
        string root = Path.Combine(Path.GetTempPath(), "services-test-" + Guid.NewGuid().ToString("N"));
        foreach (string prefab in prefabs)
        {
            string file = Path.Combine(root, "data", "Resources", prefab + ".prefab");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "# a plain object\n");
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
    public void PooledObjectIsReusedAfterPoolDestroy()
    {
        string root = MakeDataDir("Effects/Particle/Gold/Gold_arrived");
        try
        {
            new GameObject("Pools").AddComponent<GameObjectPoolManager>();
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

    [Fact]
    public void MissingPrefabGivesNullAndNoPool()
    {
        string root = MakeDataDir();
        try
        {
            new GameObject("Pools").AddComponent<GameObjectPoolManager>();
            Assert.Null(AssetUtility.InstantiatePrefab("Effects/NoSuchEffect", true, true, false));
            AssetUtility.PoolDestroy(null);
        }
        finally
        {
            DropDataDir(root);
        }
    }
}
