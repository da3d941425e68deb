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

        public void LateUpdate()
        {
            if (skeletonRenderer != null)
            {
                Follow(transform, skeletonRenderer.transform, skeletonRenderer.Skeleton, boneName);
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
