// Stands in for Spine-Unity's BoneFollowerGraphic: it keeps its object at a bone of a
// SkeletonGraphic, on the frame loop. Bones here stay at the skeleton's origin (no skeleton data).
using UnityEngine;

namespace Spine.Unity
{
    public class BoneFollowerGraphic : MonoBehaviour
    {
        public SkeletonGraphic skeletonGraphic;
        public string boneName;

        // Follows the named bone from now on; false when there is no skeleton to take it from.
        public bool SetBone(string name)
        {
            boneName = name;
            return skeletonGraphic != null && skeletonGraphic.Skeleton != null;
        }

        public void LateUpdate()
        {
            if (skeletonGraphic != null)
            {
                BoneFollower.Follow(transform, skeletonGraphic.transform, skeletonGraphic.Skeleton, boneName);
            }
        }
    }
}
