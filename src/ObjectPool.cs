using UnityEngine;

/// <summary>
/// Returns pooled objects to their pools (the same as AssetUtility.PoolDestroy).
/// </summary>
public static class ObjectPool
{
    public static void PoolDestroy(GameObject go, float delay = 0f)
    {
        AssetUtility.PoolDestroy(go, delay);
    }
}
