/*
 * Keeps a CanvasScaler's reference resolution in step with device orientation. In play mode, it
 * subscribes to orientation changes and applies the current orientation once at startup. Each
 * change puts the larger reference dimension on the width in landscape and on the height in
 * portrait.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(CanvasScaler))]
public class CanvasScalarAdapter : MonoBehaviour
{
    private CanvasScaler canvasScaler;
    private void Awake()
    {
        canvasScaler = GetComponent<CanvasScaler>();
        // In edit mode, there is no subscription and no swap, so the authored resolution stays as
        // it is.
        if (Application.isPlaying)
        {
            DeviceOrientationInfo.instance.orientationChanged.AddListener(OrientationChanged);
            OrientationChanged(DeviceOrientationInfo.instance.isLandscape);
        }
    }

    private void OnDestroy()
    {
        if (Application.isPlaying)
        {
            DeviceOrientationInfo.instance.orientationChanged.RemoveListener(OrientationChanged);
        }
    }

    private void OrientationChanged(bool isLandscape)
    {
        var width = canvasScaler.referenceResolution.x;
        var height = canvasScaler.referenceResolution.y;

        var maxSize = Mathf.Max(width, height);
        var minSize = Mathf.Min(width, height);

        // For example, a reference of 1080x1920 becomes 1920x1080 in landscape and stays 1080x1920
        // in portrait.
        if (isLandscape)
        {
            canvasScaler.referenceResolution = new Vector2(maxSize, minSize);
        }
        else
        {
            canvasScaler.referenceResolution = new Vector2(minSize, maxSize);
        }

    }

}
