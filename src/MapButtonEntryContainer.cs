/*
 * Keeps one MapButtonEntry per entry Type, created from a prefab path and parented to this
 * transform, plus a list of the same entries in display order. SortIconList sorts that list with
 * MapButtonEntry.CompareTo and hands each entry its position as a row index, which the entries
 * turn into motion. UpdateShowState follows canShow and, when it flips, slides every entry in or
 * out with staggered delays. New entries get no row until SortIconList runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex;
using QuabeRex.Utils;

public class MapButtonEntryContainer : MonoBehaviour
{
    [HideInInspector]
    public bool isShowing;

    /// <summary>
    /// Anchored x positions of a button when shown and when hidden.
    /// </summary>
    public float poxXInScreen;
    public float posXOutScreen;

    public AnimationCurve inCurveAction;
    public AnimationCurve upCurveAction;

    public float itemHeight = 100f;
    public int maxShowCount = 4;

    /// <summary>
    /// Seconds between the starts of successive entries when showing or hiding all.
    /// </summary>
    public float gapTime = 0.07f;

    private Dictionary<Type, MapButtonEntry> _entries = new Dictionary<Type, MapButtonEntry>();
    private List<MapButtonEntry> _sortList = new List<MapButtonEntry>();

    /// <summary>
    /// Real time at which the next entry in a show or hide stagger may start; -1 means none is
    /// pending.
    /// </summary>
    private float nextHideTime = -1f;
    private float nextShowTime = -1f;

    private bool canShow
    {
        get
        {
            return HopEnvController.Current.Status == HopEnvStatus.Normal && !UIBoxOverlay.HasBox();
        }
    }

    private void Awake()
    {
        isShowing = canShow;
    }

    public MapButtonEntry GetEntry(Type type)
    {
        if (_entries.ContainsKey(type))
        {
            return _entries[type];
        }

        return null;
    }

    /// <summary>
    /// Returns 2 if the type already has an entry, 1 if instantiation failed or the prefab has no
    /// MapButtonEntry, and 0 when a new entry is added; the caller must call SortIconList
    /// afterward.
    /// </summary>
    public int TryGenerateEntry(Type entryType, string prefabPath)
    {
        if (_entries.ContainsKey(entryType))
        {
            return 2;
        }

        MapButtonEntry entryScript = CreateEntry(prefabPath);
        if (entryScript != null)
        {
            _entries.Add(entryType, entryScript);
            _sortList.Add(entryScript);
            return 0;
        }

        return 1;
    }

    public bool TryDestroyEntry(Type entryType)
    {
        if (_entries.ContainsKey(entryType))
        {
            MapButtonEntry script = _entries[entryType];
            _entries.Remove(entryType);
            _sortList.FastRemove(script);
            Destroy(script.gameObject);
            return true;
        }
        return false;
    }

    private MapButtonEntry CreateEntry(string path)
    {
        GameObject entryGo = AssetUtility.InstantiatePrefab(path);
        if (entryGo == null)
        {
            MTDebug.LogErrorFormat("Entry: {0} 实例化Entry失败!", path);
            return null;
        }

        // Passing false keeps the prefab's local layout instead of preserving its world position.
        entryGo.transform.SetParent(transform, false);
        MapButtonEntry script = entryGo.GetComponent<MapButtonEntry>();
        if (script == null)
        {
            MTDebug.LogErrorFormat("Entry: {0} 上没有MapButtonEntry!", path);
            return null;
        }

        script.SetContainer(this);
        return script;
    }

    public void SortIconList()
    {
        _sortList.Sort();
        UpdateListUISort();
    }

    public void UpdateShowState()
    {
        bool canShowNow = canShow;
        if (canShowNow != isShowing)
        {
            isShowing = canShowNow;
            if (isShowing)
            {
                ShowAll();
            }
            else
            {
                HideAll();
            }
        }
    }

    private void ShowAll()
    {
        if (_sortList == null)
            return;
        // Each entry waits for the previous one's slot; with gapTime 0.07 and nothing pending,
        // entries get delays 0, 0.07 and 0.14. A repeated call before the chain ends continues
        // after it, and entries that ignore AutoShow still take a slot.
        foreach (var entry in _sortList)
        {
            if (entry == null)
                continue;
            float offsetTime = 0f;
            if (Time.realtimeSinceStartup < nextShowTime)
            {
                offsetTime = nextShowTime - Time.realtimeSinceStartup;
            }
            else
            {
                offsetTime = 0f;
            }

            nextShowTime = Time.realtimeSinceStartup + offsetTime + gapTime;
            entry.AutoShow(offsetTime);
        }
    }

    private void HideAll()
    {
        if (_sortList == null)
            return;
        foreach (var entry in _sortList)
        {
            if (entry == null)
                continue;
            float offsetTime = 0f;
            if (Time.realtimeSinceStartup < nextHideTime)
            {
                offsetTime = nextHideTime - Time.realtimeSinceStartup;
            }
            else
            {
                offsetTime = 0f;
            }

            nextHideTime = Time.realtimeSinceStartup + gapTime + offsetTime;
            entry.AutoHide(offsetTime);
        }
    }

    private void UpdateListUISort()
    {
        if (_sortList == null)
            return;
        int index = 0;
        foreach (var entry in _sortList)
        {
            entry.SetIndex(index);
            index++;
        }
    }
}
