/*
 * Turns an object about Z so its local up axis points along the direction it has moved in the XY
 * plane.
 */
using UnityEngine;

public class RotionController : MonoBehaviour
{
    private Vector3 _lastPosition;

    void Start()
    {
        InitPosition();
    }

    void Update()
    {
        var _newPosition = transform.position;

        var vector = new Vector2(_newPosition.x - _lastPosition.x, _newPosition.y - _lastPosition.y);
        // The last position only advances past this threshold, so slow movement accumulates until
        // it counts instead of being lost frame by frame.
        if (vector.magnitude > 0.001)
        {
            var angle = Vector2.Angle(Vector2.up, vector);
            // Vector2.Angle is unsigned; negating it for rightward motion makes a move along +x
            // give -90, which turns up toward +x.
            if (vector.x > 0)
            {
                angle = -angle;
            }

            transform.localRotation = Quaternion.Euler(0, 0, angle);

            _lastPosition = _newPosition;
        }
    }

    /// <summary>
    /// Resets the reference point, e.g. after a teleport, so the jump is not read as movement.
    /// </summary>
    public void InitPosition()
    {
        _lastPosition = transform.position;
    }
}
