using QuabeRex;
using UnityEngine;

/// <summary>
/// The camera of the home map. It sits on a rig: the camera (a child) pans over the map in the
/// rig's plane at the view size's depth (cameraZ) and zooms by its orthographic size, between the
/// view size's bounds. While Operable, a drag pans it. View* glide to a place over a time
/// (MapCameraViewPointInfo); a zoom change sends OrthographicUpdateEvent.
/// </summary>
public class MapCamera : MonoBehaviour
{
    public const string OrthographicUpdateEvent = "MapCamera.OrthographicUpdateEvent";

    private const float DEFAULT_MOVE_TIME = 0.5f;

    /// <summary>The depth of the camera in its rig and the bounds of its zoom.</summary>
    public class ViewSize
    {
        public static readonly ViewSize small = new ViewSize(-50f, 4f, 10f, 7f);

        public readonly float cameraZ;
        public readonly float minOrthographicSize;
        public readonly float maxOrthographicSize;
        public readonly float defaultOrthographicSize;

        public ViewSize(float cameraZ_, float min, float max, float defaultSize)
        {
            cameraZ = cameraZ_;
            minOrthographicSize = min;
            maxOrthographicSize = max;
            defaultOrthographicSize = defaultSize;
        }
    }

    public Camera camera;
    public ViewSize viewSize = ViewSize.small;

    private bool _operable = true;
    private MapCameraViewPointInfo _moving;
    private float _lastOrthographicSize = -1f;
    private bool _dragging;
    private Vector3 _lastMouse;

    public bool Operable
    {
        get { return _operable; }
        set
        {
            _operable = value;
            _dragging = false;
        }
    }

    public void SetViewSize(ViewSize size)
    {
        viewSize = size;
        Vector3 pos = camera.transform.localPosition;
        camera.transform.localPosition = new Vector3(pos.x, pos.y, size.cameraZ);
        camera.orthographicSize = Mathf.Clamp(camera.orthographicSize, size.minOrthographicSize, size.maxOrthographicSize);
        CheckOrthographicUpdate();
    }

    /// <summary>Where the zoom stands between the nearest (0) and the farthest (1).</summary>
    public float CurrOrthographicSizePercent()
    {
        float range = viewSize.maxOrthographicSize - viewSize.minOrthographicSize;
        return range <= 0 ? 0 : Mathf.Clamp01((camera.orthographicSize - viewSize.minOrthographicSize) / range);
    }

    public void SetOrthographicSizeToDefault()
    {
        _moving = null;
        camera.orthographicSize = viewSize.defaultOrthographicSize;
        CheckOrthographicUpdate();
    }

    /// <summary>Glides back to the default zoom where the camera stands.</summary>
    public void SetOrthographicSizeToDefaultByMoveToAction()
    {
        MoveTo(camera.transform.localPosition, viewSize.defaultOrthographicSize, DEFAULT_MOVE_TIME);
    }

    /// <summary>A world point in the rig's space, where the camera pans.</summary>
    public Vector3 WorldToCameraPoint(Vector3 worldPoint)
    {
        return transform.InverseTransformPoint(worldPoint);
    }

    /// <summary>Centres the view on worldPoint over time seconds: 0 at once, below 0 the usual glide.</summary>
    public void ViewPosition(Vector3 worldPoint, float time)
    {
        Vector3 target = WorldToCameraPoint(worldPoint);
        target.z = viewSize.cameraZ;
        MoveTo(target, -1f, time < 0 ? DEFAULT_MOVE_TIME : time);
    }

    public void ViewTarget(Transform target)
    {
        if (target != null)
        {
            ViewPosition(target.position, -1f);
        }
    }

    /// <summary>Glides to a view point's place and, when it gives one, its zoom.</summary>
    public void ViewViewPoint(MapCameraViewPoint viewPoint)
    {
        if (viewPoint == null)
        {
            return;
        }
        Vector3 target = viewPoint.TargetView;
        target.z = viewSize.cameraZ;
        MoveTo(target, viewPoint.cameraOrthographicSize, DEFAULT_MOVE_TIME);
    }

    private void MoveTo(Vector3 localTarget, float orthographicSize, float time)
    {
        _moving = new MapCameraViewPointInfo(localTarget, orthographicSize, time, null);
        _moving.Tigger(this);
        if (time <= 0)
        {
            camera.transform.localPosition = localTarget;
            if (orthographicSize > 0)
            {
                camera.orthographicSize = orthographicSize;
            }
            _moving = null;
            CheckOrthographicUpdate();
        }
    }

    private void Update()
    {
        if (_moving != null)
        {
            _moving.Update(this, Time.deltaTime);
            if (_moving.NeedTime() < 0)
            {
                _moving = null;
            }
        }
        else if (_operable)
        {
            Drag();
        }
        CheckOrthographicUpdate();
    }

    /// <summary>A drag moves the map under the pointer: the camera goes the other way.</summary>
    private void Drag()
    {
        if (Input.GetMouseButtonDown(0))
        {
            _dragging = true;
            _lastMouse = Input.mousePosition;
            return;
        }
        if (!_dragging)
        {
            return;
        }
        if (!Input.GetMouseButton(0))
        {
            _dragging = false;
            return;
        }
        Vector3 from = camera.ScreenToWorldPoint(_lastMouse);
        Vector3 to = camera.ScreenToWorldPoint(Input.mousePosition);
        _lastMouse = Input.mousePosition;
        Vector3 delta = transform.InverseTransformPoint(to) - transform.InverseTransformPoint(from);
        camera.transform.localPosition -= new Vector3(delta.x, delta.y, 0);
    }

    private void CheckOrthographicUpdate()
    {
        if (camera.orthographicSize != _lastOrthographicSize)
        {
            _lastOrthographicSize = camera.orthographicSize;
            EventManager.ExecuteEvent(OrthographicUpdateEvent);
        }
    }
}
