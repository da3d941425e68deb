using UnityEngine;

/// <summary>
/// Marks an instance that belongs to a GameObjectPool: the pool hands it out with Get and takes
/// it back with Release.
/// </summary>
public class PooledObj : MonoBehaviour
{
    /// <summary>The pool that made this instance.</summary>
    [System.NonSerialized]
    public GameObjectPool pool;

    /// <summary>True while the instance waits in its pool.</summary>
    [System.NonSerialized]
    public bool isInPool;

    /// <summary>True when this component was added at run time to a prefab that lacked it.</summary>
    public bool scriptIsDynamicAdded;

    public void Get()
    {
        isInPool = false;
        gameObject.SetActive(true);
    }

    public void Release()
    {
        isInPool = true;
    }
}
