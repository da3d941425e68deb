using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace QuabeRex.Utils
{
    /// <summary>Helpers on game objects.</summary>
    public static class GameObjectUtil
    {
        /// <summary>Sets the alpha of every sprite and UI graphic on the object and its children.</summary>
        public static void SetAlpha(this GameObject gameObject, float alpha)
        {
            foreach (SpriteRenderer sprite in gameObject.GetComponentsInChildren<SpriteRenderer>(true))
            {
                Color color = sprite.color;
                color.a = alpha;
                sprite.color = color;
            }
            foreach (Graphic graphic in gameObject.GetComponentsInChildren<Graphic>(true))
            {
                Color color = graphic.color;
                color.a = alpha;
                graphic.color = color;
            }
        }

        /// <summary>
        /// Dresses the object's spine in skinName and, when animName is given, plays it on track 0;
        /// nothing when there is no spine.
        /// </summary>
        public static void InitSpineAnim(this GameObject gameObject, string skinName, string animName = null, bool loop = false)
        {
            SkeletonAnimation spine = gameObject.GetComponentInChildren<SkeletonAnimation>();
            if (spine == null)
            {
                return;
            }
            spine.Skeleton.SetSkin(skinName);
            spine.Skeleton.SetToSetupPose();
            if (!string.IsNullOrEmpty(animName))
            {
                spine.AnimationState.SetAnimation(0, animName, loop);
            }
        }

        /// <summary>
        /// Plays animName on track 0 of the object's spine (on it or else its first child that has
        /// one), startTime seconds into the animation; nothing when there is no spine.
        /// </summary>
        public static void ShowSpineAnim(this GameObject gameObject, string animName, bool loop = false, float startTime = 0f)
        {
            SkeletonAnimation spine = gameObject.GetComponentInChildren<SkeletonAnimation>();
            if (spine == null)
            {
                return;
            }
            spine.AnimationState.SetAnimation(0, animName, loop).TrackTime = startTime;
        }

        /// <summary>Puts every renderer of the object and its children on the sorting layer layerName.</summary>
        public static void SetSortingLayer(this GameObject gameObject, string layerName)
        {
            foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>(true))
            {
                renderer.sortingLayerName = layerName;
            }
        }

        public static void SetSortingLayer(this Component component, string layerName)
        {
            component.gameObject.SetSortingLayer(layerName);
        }

        /// <summary>Gives every renderer of the object and its children the sorting order order.</summary>
        public static void SetSortingOrder(this GameObject gameObject, int order)
        {
            foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>(true))
            {
                renderer.sortingOrder = order;
            }
        }

        /// <summary>Shows or hides the object by its renderers; it stays active and keeps running.</summary>
        public static void setVisible(this GameObject gameObject, bool visible)
        {
            foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>(true))
            {
                renderer.enabled = visible;
            }
        }
    }
}
