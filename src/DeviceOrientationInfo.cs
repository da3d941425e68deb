using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Whether the screen is wider than tall; orientationChanged is called with the new value when that flips.
/// Made on first use and kept across scenes, since the layouts that listen to it come and go.
/// </summary>
public class DeviceOrientationInfo : MonoBehaviour
{
    [System.Serializable]
    public class OrientationChangedEvent : UnityEvent<bool> { }

    private static DeviceOrientationInfo _instance;

    public static DeviceOrientationInfo instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("DeviceOrientationInfo");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<DeviceOrientationInfo>();
            }
            return _instance;
        }
    }

    public OrientationChangedEvent orientationChanged = new OrientationChangedEvent();

    public bool isLandscape { get; private set; }

    private void Awake()
    {
        isLandscape = Screen.width > Screen.height;
    }

    private void Update()
    {
        bool landscape = Screen.width > Screen.height;
        if (landscape != isLandscape)
        {
            isLandscape = landscape;
            orientationChanged.Invoke(landscape);
        }
    }
}
