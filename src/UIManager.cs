using System.Collections.Generic;
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The UI layers (UIHolderType) of the current scene, made under the scene's canvas (SetCanvas)
/// or under this object, and the one-copy UI objects (UICacheInfo) that screens find by type.
/// Global cached objects are kept under this object while scenes change and put back in their
/// layer when the next scene's layers are made; the others are dropped with their scene.
/// </summary>
public class UIManager : Singleton<UIManager>
{
    public const string UI_LOADING_OVERLAY_PREFAB = "UI/UILoadingOverlay";

    /// <summary>Seconds during which the back key is ignored (counts down by itself).</summary>
    public float backBlockTime;

    private Transform _root;
    private readonly Dictionary<UIHolderType, Transform> _holders = new Dictionary<UIHolderType, Transform>();
    private readonly Dictionary<string, Component> _caches = new Dictionary<string, Component>();
    private GameObject _loadingOverlay;

    void Update()
    {
        if (backBlockTime > 0f)
        {
            backBlockTime -= Time.unscaledDeltaTime;
        }
    }

    /// <summary>Makes the layers under the scene's canvas.</summary>
    public void SetCanvas(Canvas canvas)
    {
        if (_root != canvas.transform)
        {
            ResetUIHierarchy();
            _root = canvas.transform;
        }
        CreateUIHierarchy();
    }

    /// <summary>Makes the missing layers (under this object when no canvas was set) and puts the global cached objects in theirs.</summary>
    public void CreateUIHierarchy()
    {
        Transform root = _root != null ? _root : transform;
        foreach (UIHolderType type in System.Enum.GetValues(typeof(UIHolderType)))
        {
            Transform holder;
            if (!_holders.TryGetValue(type, out holder) || holder == null)
            {
                GameObject go = new GameObject(type + "Holder", typeof(RectTransform));
                go.transform.SetParent(root, false);
                Stretch(go);
                _holders[type] = go.transform;
            }
            _holders[type].SetAsLastSibling();
        }
        if (UIBoxOverlay.Current == null)
        {
            GameObject overlay = new GameObject("UIBoxOverlay", typeof(RectTransform));
            AddToHolder(UIHolderType.Box, overlay.transform, false);
            Stretch(overlay);
            Image image = overlay.AddComponent<Image>();
            image.color = new Color(0f, 0f, 0f, 0f);
            overlay.AddComponent<UIBoxOverlay>();
            UIBoxOverlay.StaticUpdateView();
        }
        foreach (Component cache in _caches.Values)
        {
            UICacheInfo info = (UICacheInfo)cache;
            if (cache != null && info.GlobalCache())
            {
                AddToHolder(info.HolderType(), info.CacheGameObject().transform, false);
            }
        }
    }

    /// <summary>Before a scene change: keeps the global cached objects here, drops the destroyed ones and the layers.</summary>
    public void ResetUIHierarchy()
    {
        List<string> dropped = new List<string>();
        foreach (KeyValuePair<string, Component> kv in _caches)
        {
            UICacheInfo info = kv.Value as UICacheInfo;
            if (kv.Value != null && info.GlobalCache())
            {
                info.CacheGameObject().transform.SetParent(transform, false);
            }
            else if (kv.Value == null)
            {
                // a scene's own cached objects go with their scene (a destroyed one reads as none);
                // those of a scene loaded beside the old one (the map beside the launcher) stay
                dropped.Add(kv.Key);
            }
        }
        foreach (string key in dropped)
        {
            _caches.Remove(key);
        }
        foreach (Transform holder in _holders.Values)
        {
            if (holder != null)
            {
                Destroy(holder.gameObject);
            }
        }
        _holders.Clear();
        _loadingOverlay = null;
        _root = null;
    }

    public Transform GetHolderByType(UIHolderType type)
    {
        Transform holder;
        if (!_holders.TryGetValue(type, out holder) || holder == null)
        {
            CreateUIHierarchy();
            holder = _holders[type];
        }
        return holder;
    }

    public void AddToHolder(UIHolderType type, Transform child, bool worldPositionStays = false)
    {
        child.SetParent(GetHolderByType(type), worldPositionStays);
    }

    /// <summary>Makes obj the cached copy of T; false (and obj left as it is) when another live copy is cached.</summary>
    public bool AddCacheGameObject<T>(T obj) where T : Component, UICacheInfo
    {
        string key = typeof(T).Name;
        Component cached;
        if (_caches.TryGetValue(key, out cached) && cached != null && cached != obj)
        {
            return false;
        }
        _caches[key] = obj;
        // Into the layers of a scene's canvas only: layers made under this object before any canvas (a box of the
        // launch) go at the next scene change, and a scene loaded beside the launcher keeps its objects.
        if (_holders.Count > 0 && _root != null)
        {
            AddToHolder(obj.HolderType(), obj.transform, false);
        }
        return true;
    }

    public T GetCacheGameObject<T>() where T : Component
    {
        Component cached;
        return _caches.TryGetValue(typeof(T).Name, out cached) ? cached as T : null;
    }

    /// <summary>The cached box of a popup's class (PopupPanelAnimInfo.popupPanelType), or null.</summary>
    public Component GetCacheGameObject(System.Type type)
    {
        Component cached;
        return _caches.TryGetValue(type.Name, out cached) && cached != null ? cached : null;
    }

    /// <summary>Covers the screen so that nothing can be tapped while the game loads.</summary>
    public void ShowUILoadingOverlay()
    {
        if (_loadingOverlay == null)
        {
            _loadingOverlay = AssetUtility.InstantiatePrefab(UI_LOADING_OVERLAY_PREFAB, false, true, false);
            if (_loadingOverlay == null)
            {
                _loadingOverlay = new GameObject("UILoadingOverlay", typeof(RectTransform));
                _loadingOverlay.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
            }
            AddToHolder(UIHolderType.Info, _loadingOverlay.transform, false);
            Stretch(_loadingOverlay);
        }
        _loadingOverlay.SetActive(true);
        _loadingOverlay.transform.SetAsLastSibling();
    }

    public void HideUILoadingOverlay()
    {
        if (_loadingOverlay != null)
        {
            _loadingOverlay.SetActive(false);
        }
    }

    private static void Stretch(GameObject go)
    {
        RectTransform rt = go.transform as RectTransform;
        if (rt != null)
        {
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.offsetMin = Vector2.zero;
            rt.offsetMax = Vector2.zero;
        }
    }
}
