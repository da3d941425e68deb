using UnityEngine;

namespace QuabeRex.Utils
{
    /// <summary>Child and position helpers for transforms; positions are local unless isLocal is false.</summary>
    public static class TransformUtil
    {
        /// <summary>
        /// Makes child a child of parent. By default it keeps its local position, rotation and
        /// scale; worldPositionStays keeps where it is in the world instead.
        /// </summary>
        public static void AddChild(this Transform parent, Transform child, bool worldPositionStays = false)
        {
            child.SetParent(parent, worldPositionStays);
        }

        /// <summary>Takes every child off and destroys it.</summary>
        public static void RemoveAllChildren(this Transform parent)
        {
            RemovePartChildren(parent, 0);
        }

        /// <summary>Takes off and destroys the children after the first keepCount ones.</summary>
        public static void RemovePartChildren(this Transform parent, int keepCount = 1)
        {
            for (int i = parent.childCount - 1; i >= keepCount; i--)
            {
                Transform child = parent.GetChild(i);
                child.SetParent(null, false);
                Object.Destroy(child.gameObject);
            }
        }

        public static void SetPositionX(this Transform transform, float x, bool isLocal = true)
        {
            Vector3 pos = isLocal ? transform.localPosition : transform.position;
            pos.x = x;
            SetPosition(transform, pos, isLocal);
        }

        public static void SetPositionY(this Transform transform, float y, bool isLocal = true)
        {
            Vector3 pos = isLocal ? transform.localPosition : transform.position;
            pos.y = y;
            SetPosition(transform, pos, isLocal);
        }

        public static void SetPositionZ(this Transform transform, float z, bool isLocal = true)
        {
            Vector3 pos = isLocal ? transform.localPosition : transform.position;
            pos.z = z;
            SetPosition(transform, pos, isLocal);
        }

        public static void SetPositionXY(this Transform transform, float x, float y, bool isLocal = true)
        {
            Vector3 pos = isLocal ? transform.localPosition : transform.position;
            pos.x = x;
            pos.y = y;
            SetPosition(transform, pos, isLocal);
        }

        /// <summary>The two transforms trade their local x and y; each keeps its own z.</summary>
        public static void SwapPositionXY(this Transform transform, Transform other)
        {
            Vector3 pos = transform.localPosition;
            Vector3 otherPos = other.localPosition;
            transform.SetPositionXY(otherPos.x, otherPos.y);
            other.SetPositionXY(pos.x, pos.y);
        }

        private static void SetPosition(Transform transform, Vector3 pos, bool isLocal)
        {
            if (isLocal)
            {
                transform.localPosition = pos;
            }
            else
            {
                transform.position = pos;
            }
        }
    }
}
