// Stands in for UnityEngine.RectTransformUtility: screen points meet a RectTransform's plane along the
// camera's ray (straight into the screen for a null camera, where screen pixels are world units, as for an
// overlay canvas).
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        private static readonly Vector3[] s_Corners = new Vector3[4];

        /// <summary>The world point where the screen point's ray meets the rect's plane; false if it runs along it.</summary>
        internal static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            Ray ray = cam == null
                ? new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward)
                : cam.ScreenPointToRay(screenPoint);
            Vector3 normal = rect.rotation * Vector3.back;
            float along = Vector3.Dot(normal, ray.direction);
            if (Mathf.Abs(along) < 1e-6f) return false;
            float distance = Vector3.Dot(normal, rect.position - ray.origin) / along;
            worldPoint = ray.origin + ray.direction * distance;
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 worldPoint;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out worldPoint)) return false;
            localPoint = rect.InverseTransformPoint(worldPoint);
            return true;
        }

        // A rect flattened to nothing on an axis (world scale zero) holds no point.
        internal static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 local;
            Vector3 scale = rect.lossyScale;
            if (scale.x == 0f || scale.y == 0f) return false;
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local) && rect.rect.Contains(local);
        }

        /// <summary>The box around the child's rect and its descendants' rects, in the root's local space.</summary>
        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            RectTransform[] rects = child.GetComponentsInChildren<RectTransform>(false);
            if (rects.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            foreach (RectTransform r in rects)
            {
                r.GetWorldCorners(s_Corners);
                for (int i = 0; i < 4; i++)
                {
                    Vector3 p = root.InverseTransformPoint(s_Corners[i]);
                    min = Vector3.Min(p, min);
                    max = Vector3.Max(p, max);
                }
            }
            Bounds bounds = new Bounds(min, Vector3.zero);
            bounds.Encapsulate(max);
            return bounds;
        }
    }
}
