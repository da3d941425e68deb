// Stands in for Spine-Unity's SkeletonRenderer: the MonoBehaviour that owns a Skeleton made from its
// SkeletonDataAsset, with its starting skin, on the mesh renderer it needs. It draws nothing.
using System;
using UnityEngine;

namespace Spine.Unity
{
    [RequireComponent(typeof(MeshRenderer))]
    public class SkeletonRenderer : MonoBehaviour, ISkeletonComponent
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName = "";

        [NonSerialized]
        public Skeleton skeleton;

        // Made afresh (not copied) when the object is instantiated, as Unity's serializer would.
        internal bool valid
        {
            get { return skeleton != null; }
        }

        public SkeletonDataAsset SkeletonDataAsset
        {
            get { return skeletonDataAsset; }
        }

        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return skeleton;
            }
        }

        public virtual void Awake()
        {
            Initialize(false);
        }

        public virtual void Initialize(bool overwrite)
        {
            if (valid && !overwrite)
            {
                return;
            }
            skeletonDataAsset = SkeletonDataAsset.For(skeletonDataAsset, this);
            skeleton = new Skeleton(skeletonDataAsset.GetSkeletonData(false));
            if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default")
            {
                skeleton.SetSkin(initialSkinName);
            }
        }

        // Where Spine builds the mesh; nothing is drawn here.
        public virtual void LateUpdate()
        {
        }
    }
}
