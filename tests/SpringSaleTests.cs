using QuabeRex;
using UnityEngine;
using Xunit;

/// <summary>The spring sale's tables as the launched game reads them (data/config SpringSaleCutsceneConf,
/// SpringWaterCutscene, SpringTreeCutsceneConf, SpringTreeConf, SpringTreeMaskObjConf): each cutscene they name for the
/// home map is a cutscene prefab under Activity/SpringSale/Cutscenes, where PromotionSpring and the tree's code play
/// them. (The sale itself is switched off in its code: PromotionSpring.CanShow is false, its open status never set.)</summary>
[Collection("Engine")]
public class SpringSaleTests : LaunchedGame
{
    [Fact]
    public void EachCutsceneThatTheSpringTablesNameForTheHomeMapIsACutscenePrefab()
    {
        var names = new System.Collections.Generic.List<string> { SpringSaleCutsceneConf.Instance.GetStartCutsceneName(MapType.House) };
        foreach (SpringTreeType tree in new[] { SpringTreeType.Apple, SpringTreeType.Cherry, SpringTreeType.Cacao })
        {
            // each tree has its row: the water its three growth periods need and its awards
            Assert.NotEmpty(SpringTreeConf.Instance.GetTreeConfItem(tree).awardItems);
            foreach (bool first in new[] { true, false })
            {
                names.Add(SpringTreeCutsceneConf.Instance.GetPlantTreeCutscenePath(MapType.House, first, tree));
                names.Add(SpringTreeCutsceneConf.Instance.GetGetAwardCutscenePath(MapType.House, first, tree));
            }
        }
        // a watering crosses 0 to 3 growth periods
        for (int periods = 0; periods <= 3; periods++) names.Add(SpringTreeWaterCutsceneConf.Instance.GetTreeWaterConfItem(MapType.House, periods).cutscenePath);
        Assert.NotNull(SpringTreeMaskObjConf.Instance.GetMaskObjs(MapType.House));

        foreach (string name in names)
        {
            GameObject prefab = Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>(string.Format("Assets/Art/AbResources/Activity/SpringSale/Cutscenes/{0}.prefab", name));
            Assert.True(prefab != null && prefab.GetComponent<CinemaDirector.Cutscene>() != null, name);
        }
    }
}
