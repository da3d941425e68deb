// Stands in for Spine-Unity's SkeletonGraphic: the UI (MaskableGraphic) form of a skeleton with an
// AnimationState, started with startingAnimation and moved on by Update by the frame's time (times
// timeScale). It draws nothing.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    public class SkeletonGraphic : MaskableGraphic, ISkeletonComponent, IAnimationStateComponent
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName = "default";
        public string startingAnimation;
        public bool startingLoop;
        public float timeScale = 1f;
        public bool freeze;

        [NonSerialized]
        Skeleton _skeleton;

        [NonSerialized]
        AnimationState _state;

        public SkeletonDataAsset SkeletonDataAsset
        {
            get { return skeletonDataAsset; }
        }

        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return _skeleton;
            }
        }

        public SkeletonData SkeletonData
        {
            get { return _skeleton == null ? null : _skeleton.Data; }
        }

        public AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return _state;
            }
        }

        public bool IsValid
        {
            get { return _skeleton != null; }
        }

        protected override void Awake()
        {
            base.Awake();
            Initialize(false);
        }

        public void Initialize(bool overwrite)
        {
            if (IsValid && !overwrite)
            {
                return;
            }
            skeletonDataAsset = SkeletonDataAsset.For(skeletonDataAsset, this);
            SkeletonData data = skeletonDataAsset.GetSkeletonData(false);
            _skeleton = new Skeleton(data);
            _state = new AnimationState(new AnimationStateData(data));
            if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default")
            {
                _skeleton.SetSkin(initialSkinName);
            }
            if (!string.IsNullOrEmpty(startingAnimation))
            {
                _state.SetAnimation(0, startingAnimation, startingLoop);
            }
        }

        public virtual void Update()
        {
            if (freeze)
            {
                return;
            }
            Update(Time.deltaTime);
        }

        public virtual void Update(float deltaTime)
        {
            if (!IsValid)
            {
                return;
            }
            _state.Update(deltaTime * timeScale);
        }
    }
}
