// Stands in for Spine-Unity's SkeletonAnimation: a SkeletonRenderer with an AnimationState that its
// Update moves on by the frame's time (times timeScale). AnimationName plays an animation on track 0;
// setting the name already playing with the same loop flag does nothing. CheckEnable and
// CloseAutoCheck are the game's own additions: they turn off the check that would enable the
// component by its visibility; as nothing is drawn here, that check never runs anyway.
using System;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : SkeletonRenderer, IAnimationStateComponent
    {
        [NonSerialized]
        public AnimationState state;

        [SerializeField]
        protected string _animationName;

        public bool loop;
        public float timeScale = 1f;

        internal bool autoCheck = true;

        public AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return state;
            }
        }

        public string AnimationName
        {
            get
            {
                if (!valid)
                {
                    return _animationName;
                }
                TrackEntry entry = state.GetCurrent(0);
                return entry == null ? null : entry.Animation.Name;
            }
            set
            {
                Initialize(false);
                if (_animationName == value)
                {
                    TrackEntry current = state.GetCurrent(0);
                    if (current != null && current.Loop == loop)
                    {
                        return;
                    }
                }
                _animationName = value;
                if (string.IsNullOrEmpty(value))
                {
                    state.ClearTrack(0);
                }
                else
                {
                    state.SetAnimation(0, value, loop);
                }
            }
        }

        public override void Initialize(bool overwrite)
        {
            if (valid && !overwrite)
            {
                return;
            }
            base.Initialize(overwrite);
            state = new AnimationState(new AnimationStateData(skeleton.Data));
            if (!string.IsNullOrEmpty(_animationName))
            {
                state.SetAnimation(0, _animationName, loop);
            }
        }

        public void CheckEnable(bool check)
        {
            autoCheck = check;
        }

        public void CloseAutoCheck()
        {
            autoCheck = false;
        }

        public virtual void Update()
        {
            Update(Time.deltaTime);
        }

        public virtual void Update(float deltaTime)
        {
            if (!valid)
            {
                return;
            }
            state.Update(deltaTime * timeScale);
        }
    }
}
