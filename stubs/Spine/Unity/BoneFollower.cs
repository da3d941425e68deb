// Stands in for Spine-Unity's BoneFollower: it keeps its object at a bone of a SkeletonRenderer
// (SkeletonAnimation), on the frame loop. Bones here stay at the skeleton's origin (no skeleton
// data).
using UnityEngine;

namespace Spine.Unity
{
    public class BoneFollower : MonoBehaviour
    {
        public SkeletonRenderer skeletonRenderer;
        public string boneName;

        // The bone followed, of the renderer set or else the one above this object.
        public Bone bone
        {
            get
            {
                SkeletonRenderer renderer = Renderer;
                return renderer == null || string.IsNullOrEmpty(boneName) ? null : renderer.Skeleton.FindBone(boneName);
            }
        }

        SkeletonRenderer Renderer
        {
            get { return skeletonRenderer != null ? skeletonRenderer : GetComponentInParent<SkeletonRenderer>(); }
        }

        public void LateUpdate()
        {
            SkeletonRenderer renderer = Renderer;
            if (renderer != null)
            {
                Follow(transform, renderer.transform, renderer.Skeleton, boneName);
            }
        }

        internal static void Follow(Transform follower, Transform skeletonTransform, Skeleton skeleton, string boneName)
        {
            if (skeleton == null || string.IsNullOrEmpty(boneName))
            {
                return;
            }
            Bone bone = skeleton.FindBone(boneName);
            follower.position = skeletonTransform.TransformPoint(new Vector3(bone.worldX, bone.worldY, 0f));
        }
    }
}
