/*
 * Keeps a reusable stock of PooledObj instances cloned from one prefab, all parented under this
 * object so that inactive ones are stored as its children. Get pops a stored instance or clones a
 * new one, and Release deactivates an instance and pushes it back onto a stack. countAll counts
 * every clone made, so countActive is that total minus what is on the stack. PreLoad warms the
 * pool, RecycleActiveChild takes back all active children at once, and CutOff trims the stored
 * instances down to a given number.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameObjectPool : MonoBehaviour {

    private readonly Stack<PooledObj> m_Stack = new Stack<PooledObj>();

    public int place;

    public PoolGroup pGroup;

    public PooledObj prefab;

    public string path;

    public int countAll { get; private set; }

    public int countActive {
        // Example: 10 clones made and 3 on the stack gives 7 active.
        get { return this.countAll - this.countInactive; }
    }

    public int countInactive {
        get { return this.m_Stack.Count; }
    }

    public void PreLoad(int count) {
        for (int i = 0; i < count; i++) {
            PooledObj p = CreateOneInstance();    //创建对象
            // Releasing right away deactivates the new clone and stacks it, so a preloaded
            // instance counts toward countAll but not countActive.
            Release(p); //并且放进Stack
        }
    }
    private PooledObj CreateOneInstance() {
        PooledObj element = Instantiate<PooledObj>(prefab);
        // The flag is read from the prefab, so it applies to every clone.
        if (prefab.scriptIsDynamicAdded) { //需要动态给新创建的对象添加脚本时，确保对象处于激活态
            if (element.gameObject.activeSelf == false) {
                element.gameObject.SetActive(true);
            }
        }
        element.pool = this;
        // Passing false keeps the prefab's local position, rotation and scale under the pool's
        // transform.
        element.transform.SetParent(this.transform, false);
        ++countAll;
        return element;
    }

    public PooledObj Get() {
        PooledObj element;
        // A fresh clone is returned without calling element.Get(); only instances taken from the
        // stack are sent through it.
        if (this.m_Stack.Count == 0) {
            element = CreateOneInstance();
        } else {
            element = this.m_Stack.Pop();
            // A destroyed Unity object compares equal to null, so a stale entry is dropped and the
            // next one is tried.
            if (element == null) {
                return Get();
            }
            element.Get();
        }
        return element;
    }

    public void Release(PooledObj element) {
        if (element == null) {
            MTDebug.LogError("pool you want to release is null");
            return;
        }
        // isInPool rejects a second Release of the same instance, which would otherwise push it
        // onto the stack twice and hand it out twice.
        if (element.isInPool) {
            MTDebug.LogError("GameObject Pool Error. Trying to destroy object that is already released to pool(This means you released the same pooled object more than one time!):" + element.name);
            return;
        }

        if (element.gameObject == null) {
            MTDebug.LogError("pool gameobject you want to release is null:" + element.name);
            return;
        }
        if (element.transform == null) {
            MTDebug.LogError("pool transform you want to release is null:" + element.name);
            return;
        }
        // Deactivating before reparenting leaves stored instances hidden under the pool.
        element.gameObject.SetActive(false);
        element.transform.SetParent(this.transform, false);
        element.Release();
        this.m_Stack.Push(element);
    }

    public void RecycleActiveChild() {
        // Only active children are released; inactive ones are treated as already in the stack. A
        // child without a PooledObj reaches Release as null and is logged.
        foreach (Transform item in this.transform) {
            if (item.gameObject.activeSelf) {
                Release(item.GetComponent<PooledObj>());
            }
        }
    }

    public void CutOff(int count) {   //要保留多少池对象
        if (count <= 0) {
            Destroy(gameObject);
        }
        // Example: 8 stored and count 5 destroys 3, popping from the top of the stack.
        int destroyCount = this.m_Stack.Count - count;
        if (destroyCount > 0) {
            for (int q = 0; q < destroyCount; q++) {
                PooledObj obj = this.m_Stack.Pop();
                if (obj != null) {
                    Destroy(obj.gameObject);
                }
            }
        }
    }
}
