/*
 * Picks a level background prefab path and instantiates the prefab as a child of this object
 * during Awake. Beach and Halloween activity levels get fixed event prefabs. Other levels look up
 * a key from the user's background data model in the current level set config and fall back to
 * "Level/Bg/LevelBg". If the chosen prefab does not instantiate, that same built-in path is tried
 * instead.
 */
using QuabeRex;
using UnityEngine;

public class LevelBgCreater : MonoBehaviour {
    void Awake() {
        string path = null;

        if (GameManager.Instance.CurrLevelStatus.IsBeachActivityLevel())
        {
            path = "Assets/Art/AbResources/Activity/BeachPartyEvent/LevelBg/LevelBg.prefab";
        }
        else if (GameManager.Instance.CurrLevelStatus.IsHalloweenActivityLevel())
        {
            path = "Assets/Art/AbResources/Activity/HalloweenEvent/LevelBg/LevelBg.prefab";
        }
        else
        {
            path = GetRandomPath();
        }

        CreateBg(path);
    }

    void CreateBg(string path) {
        GameObject go = AssetUtility.InstantiatePrefab(path);

        if (go == null) {
            go = AssetUtility.InstantiatePrefab("Level/Bg/LevelBg");
        }

        // Resets the local position and scale and the world rotation after parenting, so the
        // background sits exactly on this object whatever the prefab was saved with.
        go.transform.SetParent(transform);
        
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        go.transform.rotation = Quaternion.identity;
    }
    
    private string GetRandomPath()
    {
        string path = "Level/Bg/LevelBg";

        // While the background bundle is missing, it is queued for download at top priority and
        // this level uses the default path. The stored key is consulted only once the bundle is
        // present.
        if (Singleton<AssetBundleManager>.Instance.HasMissingAssets(
            true, 
            new string[] { "levelbg.ab" }))
        {
            Singleton<AssetBundleManager>.Instance.SetMissingAssetsHighestPriority(
                true, 
                new string[] { "levelbg.ab" });
            Singleton<AssetBundleManager>.Instance.DownloadMissingAssets(
                true,
                new string[] { "levelbg.ab" });
        }
        else 
        {
            var key = GameManager.Instance.User.GetDataModel<LevelBgModel>().GetLevelBgKey();

            // A key with no entry in the config leaves the default path in place.
            if (LevelSetConfig.Current.BgPathDict.ContainsKey(key))
            {
                path = LevelSetConfig.Current.BgPathDict[key];
            }
        }
        return path;
    }
}
