using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bubbles over map objects: each kind of bubble is made from the prefab registered for it, once
/// per target, and stands under the bubble parent (the target itself when none is set).
/// </summary>
public static class BubbleExtension
{
    private static readonly Dictionary<Type, string> _paths = new Dictionary<Type, string>();
    private static readonly Dictionary<KeyValuePair<GameObject, Type>, UIBubbleBase> _bubbles = new Dictionary<KeyValuePair<GameObject, Type>, UIBubbleBase>();
    private static Transform _parent;

    public static void SetBubbleParent(this Transform parent, Canvas canvas)
    {
        _parent = canvas != null ? canvas.transform : parent;
    }

    public static void RegisterBubbleResoucePath<T>(string path) where T : UIBubbleBase
    {
        _paths[typeof(T)] = path;
    }

    /// <summary>
    /// The target's bubble of kind T, made on first ask; null when the kind has no prefab.
    /// </summary>
    public static T Bubble<T>(this GameObject target) where T : UIBubbleBase
    {
        var key = new KeyValuePair<GameObject, Type>(target, typeof(T));
        UIBubbleBase bubble;
        if (_bubbles.TryGetValue(key, out bubble) && bubble != null)
        {
            return (T)bubble;
        }
        string path;
        if (target == null || !_paths.TryGetValue(typeof(T), out path))
        {
            return null;
        }
        GameObject go = AssetUtility.InstantiatePrefab(path);
        T made = go == null ? null : go.GetComponent<T>();
        if (made == null)
        {
            return null;
        }
        made.transform.SetParent(_parent != null ? _parent : target.transform, false);
        made.target = target;
        made.IsActive = false;
        _bubbles[key] = made;
        return made;
    }
}
