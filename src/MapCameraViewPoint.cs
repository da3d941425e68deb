/*
 * Marks a world-space target and orthographic size for the map camera to frame, triggered by the
 * editor context menu or by calling ViewToTarget.
 */
using UnityEngine;

public class MapCameraViewPoint : MonoBehaviour
{
    [SerializeField]
    Vector3 _targetView;
    public float cameraOrthographicSize;

    public Vector3 TargetView
    {
        get { return _targetView; }
        set { _targetView = value; }
    }

    [ContextMenu("镜头定焦")]
    public void ViewToTarget()
    {
        // Does nothing when no current map manager or map camera exists.
        if (MapManager.Current == null || MapManager.Current.mapCamera == null)
        {
            return;
        }

        MapManager.Current.mapCamera.ViewViewPoint(this);
    }
}
