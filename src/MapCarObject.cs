using UnityEngine;

/// <summary>
/// Map car object.
/// </summary>
public class MapCarObject : MonoBehaviour
{
    // Car Wheels
    [SerializeField]
    private MapCarWheel[] _wheels;

    /// <summary>
    /// 设置是否转动
    /// </summary>
    /// <param name="needRotate">If set to <c>true</c> need rotate.</param>
    public void SetWheelRotate(bool needRotate)
    {
        // Wheels are paused rather than disabled, so their current angle is kept.
        if (_wheels == null)
        {
            return;
        }

        for (int i = 0; i < _wheels.Length; i++)
        {
            if (_wheels[i] != null)
            {
                _wheels[i].SetPause(!needRotate);
            }
        }
    }

    /// <summary>
    /// 自动挂上轮子的引用
    /// </summary>
    [ContextMenu("自动挂上轮子的引用")]
    public void AddWheels()
    {
        _wheels = GetComponentsInChildren<MapCarWheel>();
    }
}
