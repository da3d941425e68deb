using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the enabled TransformInfo layouts and, when the screen turns, sets each to the layout of the new
/// orientation. Made on first use and kept across scenes.
/// </summary>
public class TransformInfoManager : MonoBehaviour
{
    private static TransformInfoManager _instance;

    public static TransformInfoManager instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("TransformInfoManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<TransformInfoManager>();
                DeviceOrientationInfo.instance.orientationChanged.AddListener(_instance.OnOrientationChanged);
            }
            return _instance;
        }
    }

    private readonly List<TransformInfo> _infos = new List<TransformInfo>();

    public void Add(TransformInfo info)
    {
        if (!_infos.Contains(info))
        {
            _infos.Add(info);
        }
    }

    public void Remove(TransformInfo info)
    {
        _infos.Remove(info);
    }

    private void OnOrientationChanged(bool isLandscape)
    {
        foreach (TransformInfo info in _infos.ToArray())
        {
            info.SetTransformBaseScreen(isLandscape);
        }
    }
}
