using UnityEngine;

/// <summary>
/// Map car wheel.
/// </summary>
public class MapCarWheel : MonoBehaviour
{
    // 是否暂停了
    private bool _isPause = false;

    // The rotate speed.
    public float _rotateSpeed = 1f;

    // 每帧调用
    private void Update()
    {
        if (_isPause)
        {
            return;
        }

        // Rotation is around the local X axis at _rotateSpeed degrees per second.
        transform.Rotate(new Vector3(_rotateSpeed * Time.deltaTime, 0, 0));
    }

    /// <summary>
    /// 设置暂停状态
    /// </summary>
    /// <param name="isPause">If set to <c>true</c> is pause.</param>
    public void SetPause(bool isPause)
    {
        // Pausing keeps the current angle, and resuming continues from it.
        _isPause = isPause;
    }
}
