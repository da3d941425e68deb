/*
 * Holds one path point's timing, speed-change and fov settings, which WPath.InitPathPoints reads,
 * and marks the point with a magenta wire sphere in the scene view.
 */
using UnityEngine;

namespace TALBELOR
{
    public class WPathPoint : MonoBehaviour
    {
        /// <summary>
        ///  所属的索引
        /// </summary>
        [HideInInspector]
        public int index;
        /// <summary>
        /// 从当前点到下一点所用时间
        /// </summary>
        public float mTime = 1;
        /// <summary>
        /// 从当前到下一点所用时间，小于0不做检测，>0代表当前点到下一点需要用多久达到下一点速度
        /// </summary>
        public float mTimeToNextSpeed = -1;
        /// <summary>
        /// 小于0使用默认fov，否则代表当前点的fov
        /// </summary>
        public float mFov = -1;

        void OnDrawGizmos()
        {
            Gizmos.color = Color.magenta;
            Gizmos.DrawWireSphere(transform.position, 0.3f);
        }
    }
}
