using UnityEngine;

/// <summary>
/// A UI object that UIManager keeps as the one copy of its type (AddCacheGameObject): the layer it
/// lives in, whether it outlives scene changes, and its object.
/// </summary>
public interface UICacheInfo
{
    UIHolderType HolderType();
    bool GlobalCache();
    GameObject CacheGameObject();
}
