// Stands in for Spine-Unity's skeleton extension methods: a skeleton's colour as a Unity Color, and
// posing a skeleton with an animation at a time (no bones are drawn, so posing moves nothing).
using UnityEngine;

namespace Spine.Unity
{
    public static class SkeletonExtensions
    {
        public static Color GetColor(this Skeleton s)
        {
            return new Color(s.R, s.G, s.B, s.A);
        }

        public static void SetColor(this Skeleton skeleton, Color color)
        {
            skeleton.R = color.r;
            skeleton.G = color.g;
            skeleton.B = color.b;
            skeleton.A = color.a;
        }

        public static void PoseWithAnimation(this Skeleton skeleton, string animationName, float time, bool loop = false)
        {
            PoseWithAnimation(skeleton, skeleton.Data.FindAnimation(animationName), time, loop);
        }

        public static void PoseWithAnimation(this Skeleton skeleton, Animation animation, float time, bool loop = false)
        {
            if (animation == null)
            {
                throw new System.ArgumentNullException("animation");
            }
        }
    }
}
