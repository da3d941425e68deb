using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// The two control points and the end point of a cubic Bezier path (local positions).
    /// </summary>
    public struct MTBezierConfig
    {
        public Vector3 ControlPoint1;
        public Vector3 ControlPoint2;
        public Vector3 EndPosition;
    }
}
