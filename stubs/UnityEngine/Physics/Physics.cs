// Stand-in for UnityEngine physics: Collider, BoxCollider, Collider2D, BoxCollider2D, Rigidbody, ForceMode,
// RaycastHit, LayerMask and Physics. Nothing moves or collides; Physics.Raycast tests the ray against each
// enabled BoxCollider of an active object, as a box around its centre, scaled and not rotated.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public class Collider : Component
    {
        bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    public class BoxCollider : Collider
    {
        public BoxCollider() { size = Vector3.one; }

        public Vector3 center { get; set; }
        public Vector3 size { get; set; }

        internal Bounds WorldBounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 s = Vector3.Scale(size, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
                return new Bounds(transform.TransformPoint(center), s);
            }
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
    }

    public class BoxCollider2D : Collider2D
    {
        public BoxCollider2D() { size = Vector2.one; }

        public Vector2 size { get; set; }
    }

    public class Rigidbody : Component
    {
        // The pushes are taken and no body moves.
        public void AddForce(Vector3 force, ForceMode mode) { }
        public void AddTorque(Vector3 torque, ForceMode mode) { }

        public void Sleep() { }
        public void WakeUp() { }
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        internal Vector3 m_Point;
        internal float m_Distance;

        public Collider collider { get { return m_Collider; } }
        public Vector3 point { get { return m_Point; } }
    }

    public struct LayerMask
    {
        static readonly string[] s_BuiltinLayers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        // Only Unity's built-in layers exist here; any other name is -1, as an undefined layer in Unity.
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < s_BuiltinLayers.Length; i++)
                if (s_BuiltinLayers[i] != null && s_BuiltinLayers[i] == layerName) return i;
            return -1;
        }

        // One bit a named layer; an undefined name adds none.
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }

    public static class Physics
    {
        const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return RaycastAll(ray, maxDistance, DefaultRaycastLayers); }

        // Hits nearest first.
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
            {
                if (!box.enabled || !box.gameObject.activeInHierarchy) continue;
                if ((layerMask & (1 << box.gameObject.layer)) == 0) continue;
                float distance;
                if (!Intersect(ray, box.WorldBounds, out distance) || distance > maxDistance) continue;
                RaycastHit hit = new RaycastHit();
                hit.m_Collider = box;
                hit.m_Distance = distance;
                hit.m_Point = ray.GetPoint(distance);
                hits.Add(hit);
            }
            hits.Sort((a, b) => a.m_Distance.CompareTo(b.m_Distance));
            return hits.ToArray();
        }

        // Slab test of a ray against an axis-aligned box; a ray starting inside hits at distance 0.
        static bool Intersect(Ray ray, Bounds box, out float distance)
        {
            Vector3 min = box.min, max = box.max, o = ray.origin, d = ray.direction;
            float near = 0f, far = float.PositiveInfinity;
            distance = 0f;
            for (int axis = 0; axis < 3; axis++)
            {
                if (Mathf.Abs(d[axis]) < 1E-8f)
                {
                    if (o[axis] < min[axis] || o[axis] > max[axis]) return false;
                    continue;
                }
                float t1 = (min[axis] - o[axis]) / d[axis];
                float t2 = (max[axis] - o[axis]) / d[axis];
                if (t1 > t2)
                {
                    float tmp = t1; t1 = t2; t2 = tmp;
                }
                if (t1 > near) near = t1;
                if (t2 < far) far = t2;
                if (near > far) return false;
            }
            distance = near;
            return true;
        }
    }
}
