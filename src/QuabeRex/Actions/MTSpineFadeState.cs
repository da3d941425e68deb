using Spine.Unity;
using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// A Spine fade's run: each skeleton's alpha (Skeleton.A) goes evenly from its value at the
    /// start to the end alpha.
    /// </summary>
    public class MTSpineFadeState : MTFiniteTimeActionState
    {
        private readonly float _end;
        private readonly SkeletonAnimation[] _skeletons;
        private readonly float[] _starts;

        public MTSpineFadeState(MTFiniteTimeAction action, GameObject target, float end)
            : base(action, target)
        {
            _end = end;
            _skeletons = target.GetComponentsInChildren<SkeletonAnimation>();
            _starts = new float[_skeletons.Length];
            for (int i = 0; i < _skeletons.Length; i++)
            {
                _starts[i] = _skeletons[i].Skeleton.A;
            }
        }

        public override void Update(float time)
        {
            for (int i = 0; i < _skeletons.Length; i++)
            {
                _skeletons[i].Skeleton.A = Mathf.Lerp(_starts[i], _end, time);
            }
        }
    }
}
