using System.Collections;
using CinemaDirector;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// Makes the game's objects from their prefabs: paths that start with "Assets/" are bundle
/// assets (AssetBundleManager), the rest are under Resources. Instances come from the pools of
/// GameObjectPoolManager and go back with PoolDestroy. A missing prefab gives null.
/// </summary>
public static partial class AssetUtility
{
    private const string BUNDLE_PATH_PREFIX = "Assets/";

    /// <summary>
    /// An instance of the prefab at path, or null when there is none. usePool takes it from
    /// (and PoolDestroy returns it to) the pool of that path; active is its active state;
    /// logMissing reports a missing prefab as an error.
    /// </summary>
    public static GameObject InstantiatePrefab(string path, bool usePool = true, bool active = true, bool logMissing = true)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        PoolObjectResource resource = path.StartsWith(BUNDLE_PATH_PREFIX) ? PoolObjectResource.AssetsBundle : PoolObjectResource.Resource;
        GameObject go = null;
        if (usePool && GameObjectPoolManager.instance != null)
        {
            go = GameObjectPoolManager.instance.Get(path, resource);
        }
        else
        {
            GameObject prefab = resource == PoolObjectResource.AssetsBundle
                ? AssetBundleManager.Instance.LoadAsset<GameObject>(path)
                : Resources.Load<GameObject>(path);
            if (prefab != null)
            {
                go = Object.Instantiate(prefab);
            }
        }
        if (go == null)
        {
            if (logMissing)
            {
                MTDebug.LogError("AssetUtility.InstantiatePrefab: no prefab at " + path);
            }
            return null;
        }
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Gives go back to its pool after delay seconds (scaled time, or real time when scaledTime
    /// is false); an object that came from no pool is destroyed.
    /// </summary>
    public static void PoolDestroy(GameObject go, float delay = 0f, bool scaledTime = true)
    {
        if (go == null)
        {
            return;
        }
        if (delay > 0f && GameObjectPoolManager.instance != null)
        {
            GameObjectPoolManager.instance.StartCoroutine(DelayPoolDestroy(go, delay, scaledTime));
            return;
        }
        PooledObj pooled = go.GetComponent<PooledObj>();
        if (pooled != null && pooled.pool != null)
        {
            if (!pooled.isInPool)
            {
                pooled.pool.Release(pooled);
            }
        }
        else
        {
            Object.Destroy(go, delay);
        }
    }

    private static IEnumerator DelayPoolDestroy(GameObject go, float delay, bool scaledTime)
    {
        if (scaledTime)
        {
            yield return new WaitForSeconds(delay);
        }
        else
        {
            yield return new WaitForSecondsRealtime(delay);
        }
        PoolDestroy(go, 0f, scaledTime);
    }

    private static T InstantiateComponent<T>(string path) where T : Component
    {
        GameObject go = InstantiatePrefab(path);
        return go != null ? go.GetComponent<T>() : null;
    }

    public static CurveTemplate CreateCurveTemplate(string name)
    {
        return InstantiateComponent<CurveTemplate>("CurveTemplate/" + name);
    }

    /// <summary>The spine of a prop used on the board, e.g. item3 playing strike.</summary>
    public static GameObject CreateUsePropAnim(string propName, string animName)
    {
        GameObject go = InstantiatePrefab("Level/Props/" + propName);
        if (go != null)
        {
            SpineUtil.PlayAnim(go.GetComponent<SkeletonAnimation>(), animName, false);
        }
        return go;
    }

    /// <summary>The cutscene of a prefab path ("Assets/Art/AbResources/Cutscence/{area}/{id}.prefab"), which it keeps as its path.</summary>
    public static Cutscene GetCutscene(string path)
    {
        Cutscene cutscene = InstantiateComponent<Cutscene>(path);
        if (cutscene != null)
        {
            cutscene.path = path;
        }
        return cutscene;
    }

    public static SkeletonGraphic CreateCharacterSkeletonGraphic(string characterId)
    {
        return InstantiateComponent<SkeletonGraphic>("CharacterSpine/" + characterId);
    }

    public static GameObject CreateSelectAnim()
    {
        return InstantiatePrefab("Level/Grid/SpineSelect");
    }

    public static GameObject CreateLightRoad()
    {
        return InstantiatePrefab("Level/Grid/LightRoad");
    }

    public static GameObject CreateButtonLine()
    {
        return InstantiatePrefab("Level/Grid/ButtonLine");
    }

    public static GameObject CreateBubble(bool heart = false)
    {
        return InstantiatePrefab(heart ? "Level/Obstacle/BubbleHeart" : "Level/Obstacle/Bubble");
    }

    public static GameObject CreateCollection(string path)
    {
        return InstantiatePrefab(path);
    }

    public static Sprite CreatePreLevelGroupIcon()
    {
        return LoadSprite("Icons/PreLevelGroupIcon");
    }

    private static Sprite LoadSprite(string path, string defaultName = null)
    {
        Sprite sp = Resources.Load<Sprite>(path);
        if (sp == null && !string.IsNullOrEmpty(defaultName))
        {
            int slash = path.LastIndexOf('/');
            sp = Resources.Load<Sprite>(path.Substring(0, slash + 1) + defaultName);
        }
        return sp;
    }

    /// <summary>An icon under Icons/, or the icon defaultName there when it is missing.</summary>
    public static Sprite CreateIconImage(string name, string defaultName = null)
    {
        return LoadSprite("Icons/" + name, defaultName);
    }

    public static Sprite CreateEditorViewIcon(string name)
    {
        return LoadSprite("EditorViewIcons/" + name);
    }

    public static Sprite CreateTaskIcon(string name)
    {
        return LoadSprite("TaskIcons/" + name);
    }

    public static Sprite CreateSkinImage(string name)
    {
        return LoadSprite("SkinIcons/" + name);
    }

    public static Sprite CreateMultiLangSprite(string path)
    {
        return LoadSprite(path);
    }

    /// <summary>A mail photo saved under Resources, loaded in the background.</summary>
    public static ResourceRequest CreateLocalMailPhoto(string path)
    {
        return Resources.LoadAsync<Texture>(path);
    }
}
