using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The objects of one screen that tutorial steps may point at, by key ("moves", "propSpoon" …);
/// registered with TutorManager under the screen's name.
/// </summary>
public class TutorObj
{
    public readonly string name;
    private readonly Dictionary<string, GameObject> _objects = new Dictionary<string, GameObject>();

    public TutorObj(string name)
    {
        this.name = name;
    }

    /// <summary>Adds or replaces the object of key; a null object is not kept.</summary>
    public void AddObject(string key, GameObject obj)
    {
        if (obj == null)
        {
            _objects.Remove(key);
            return;
        }
        _objects[key] = obj;
    }

    public GameObject GetObject(string key)
    {
        GameObject obj;
        return key != null && _objects.TryGetValue(key, out obj) ? obj : null;
    }
}
