using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps one GameObjectPool a prefab path under this object. The pools listed in the config for
/// a place (map, level) are filled when that scene loads; a path asked for without a config gets
/// a pool on first use. Pools of a place that is left are emptied, Global ones are kept.
/// </summary>
public class GameObjectPoolManager : MonoBehaviour
{
    [Serializable]
    public class PoolObjConfig
    {
        public string path;
        public PoolPlace place = PoolPlace.Global;
        public PoolGroup group = PoolGroup.Default;
        public PoolObjectResource resource = PoolObjectResource.Resource;
        /// <summary>Count set in the config.</summary>
        public int countConfig;
        /// <summary>Count to preload for the current scene, worked out by DynamicConfigPool.</summary>
        [NonSerialized]
        public int countReal;
    }

    public static GameObjectPoolManager instance;

    public PoolObjConfig[] configs = new PoolObjConfig[0];

    protected PoolPlace _curPlace = PoolPlace.None;

    private readonly Dictionary<string, GameObjectPool> _pools = new Dictionary<string, GameObjectPool>();
    private readonly List<PoolObjConfig> _dynamicConfigs = new List<PoolObjConfig>();
    private float _preloadProgress = 1f;

    /// <summary>0 to 1 while OnSceneLoad fills the pools; exactly 1f once done.</summary>
    public float preloadProgress
    {
        get { return _preloadProgress; }
    }

    protected virtual void Awake()
    {
        instance = this;
    }

    protected virtual void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Fills the pools of place; onComplete runs when all are filled. Loading the place already
    /// loaded does nothing unless ForceRefreshReloadCurScene says so.
    /// </summary>
    public void OnSceneLoad(PoolPlace place, Action onComplete)
    {
        if (place == _curPlace && !ForceRefreshReloadCurScene())
        {
            _preloadProgress = 1f;
            if (onComplete != null)
            {
                onComplete();
            }
            return;
        }
        _preloadProgress = 0f;
        ClearPlace(_curPlace, place);
        _curPlace = place;
        DynamicConfigPool();
        StartCoroutine(Preload(GetConfig(place), onComplete));
    }

    /// <summary>Empties every pool but the Global ones.</summary>
    public void ClearExceptGlobal()
    {
        ClearPlace(_curPlace, PoolPlace.None);
        _curPlace = PoolPlace.None;
    }

    protected virtual bool ForceRefreshReloadCurScene()
    {
        return false;
    }

    /// <summary>Sets countReal of the current place's configs; the map adds one pool a map object.</summary>
    protected virtual void DynamicConfigPool()
    {
        _dynamicConfigs.Clear();
        if (_curPlace == PoolPlace.Map)
        {
            AddMapObjectConfigs(_dynamicConfigs);
        }
        foreach (PoolObjConfig conf in GetConfig(_curPlace))
        {
            conf.countReal = conf.countConfig;
        }
    }

    /// <summary>Adds one pool config a map object, from MapObjectConfig.</summary>
    void AddMapObjectConfigs(List<PoolObjConfig> configs)
    {
        if (MapObjectConfig.Current == null)
        {
            return;
        }
        foreach (PoolObjConfig conf in MapObjectConfig.Current.GetObjectPoolObjConfigs())
        {
            conf.place = PoolPlace.Map;
            configs.Add(conf);
        }
    }

    /// <summary>The configs of exactly that place (Global configs are not included).</summary>
    protected PoolObjConfig[] GetConfig(PoolPlace place)
    {
        List<PoolObjConfig> result = new List<PoolObjConfig>();
        foreach (PoolObjConfig conf in configs)
        {
            if (conf != null && conf.place == place)
            {
                result.Add(conf);
            }
        }
        foreach (PoolObjConfig conf in _dynamicConfigs)
        {
            if (conf.place == place)
            {
                result.Add(conf);
            }
        }
        return result.ToArray();
    }

    /// <summary>Every config by its group; each PoolGroup has an entry, empty when no config names it.</summary>
    protected Dictionary<PoolGroup, LinkedList<PoolObjConfig>> GroupedPool()
    {
        Dictionary<PoolGroup, LinkedList<PoolObjConfig>> result = new Dictionary<PoolGroup, LinkedList<PoolObjConfig>>();
        foreach (PoolGroup group in Enum.GetValues(typeof(PoolGroup)))
        {
            result.Add(group, new LinkedList<PoolObjConfig>());
        }
        foreach (PoolObjConfig conf in configs)
        {
            if (conf != null)
            {
                result[conf.group].AddLast(conf);
            }
        }
        foreach (PoolObjConfig conf in _dynamicConfigs)
        {
            result[conf.group].AddLast(conf);
        }
        return result;
    }

    /// <summary>An active instance of the prefab at path, from its pool; null when there is no such prefab.</summary>
    public GameObject Get(string path, PoolObjectResource resource)
    {
        GameObjectPool pool = GetPool(path, resource, PoolPlace.Global, PoolGroup.Default);
        if (pool == null)
        {
            return null;
        }
        PooledObj obj = pool.Get();
        // Handed out as a new instance is: at the root of the active scene, which it ends with (the
        // pool skips its instances destroyed meanwhile), not kept with the pools for the whole run.
        obj.transform.SetParent(null, false);
        UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(obj.gameObject, UnityEngine.SceneManagement.SceneManager.GetActiveScene());
        obj.gameObject.SetActive(true);
        return obj.gameObject;
    }

    private GameObjectPool GetPool(string path, PoolObjectResource resource, PoolPlace place, PoolGroup group)
    {
        GameObjectPool pool;
        if (_pools.TryGetValue(path, out pool) && pool != null)
        {
            return pool;
        }
        GameObject prefab = resource == PoolObjectResource.AssetsBundle
            ? AssetBundleManager.Instance.LoadAsset<GameObject>(path)
            : Resources.Load<GameObject>(path);
        if (prefab == null)
        {
            return null;
        }
        GameObject poolGo = new GameObject("Pool_" + path);
        poolGo.transform.SetParent(transform, false);
        pool = poolGo.AddComponent<GameObjectPool>();
        pool.path = path;
        pool.place = (int)place;
        pool.pGroup = group;
        PooledObj pooled = prefab.GetComponent<PooledObj>();
        if (pooled == null)
        {
            // The prefab lacks the pool's script: a copy that carries it stands under an inactive
            // holder of the pool, so the copy's scripts never wake (only the pool's instances do).
            GameObject holder = new GameObject("Template");
            holder.SetActive(false);
            holder.transform.SetParent(poolGo.transform, false);
            GameObject template = Instantiate(prefab, holder.transform);
            pooled = template.AddComponent<PooledObj>();
            pooled.scriptIsDynamicAdded = true;
        }
        pool.prefab = pooled;
        _pools[path] = pool;
        return pool;
    }

    private IEnumerator Preload(PoolObjConfig[] confs, Action onComplete)
    {
        for (int i = 0; i < confs.Length; i++)
        {
            PoolObjConfig conf = confs[i];
            if (!string.IsNullOrEmpty(conf.path))
            {
                GameObjectPool pool = GetPool(conf.path, conf.resource, conf.place, conf.group);
                if (pool != null)
                {
                    int toMake = conf.countReal - pool.countInactive;
                    if (toMake > 0)
                    {
                        pool.PreLoad(toMake);
                    }
                    else
                    {
                        pool.CutOff(Math.Max(conf.countReal, 1));
                    }
                }
            }
            _preloadProgress = (float)(i + 1) / confs.Length;
            if (i + 1 < confs.Length)
            {
                yield return null;
            }
        }
        _preloadProgress = 1f;
        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>Destroys the pools of place old that the place next does not share; Global pools stay.</summary>
    private void ClearPlace(PoolPlace old, PoolPlace next)
    {
        List<string> removed = new List<string>();
        foreach (KeyValuePair<string, GameObjectPool> kv in _pools)
        {
            GameObjectPool pool = kv.Value;
            if (pool == null)
            {
                removed.Add(kv.Key);
                continue;
            }
            PoolPlace place = (PoolPlace)pool.place;
            if (place == PoolPlace.Global || place == next)
            {
                continue;
            }
            if (old == PoolPlace.None || place == old)
            {
                Destroy(pool.gameObject);
                removed.Add(kv.Key);
            }
        }
        foreach (string key in removed)
        {
            _pools.Remove(key);
        }
    }
}
