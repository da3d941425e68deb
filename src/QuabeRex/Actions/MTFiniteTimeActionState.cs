using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// A run that maps the elapsed time onto Update(0..1) over the action's duration.
    /// </summary>
    public class MTFiniteTimeActionState : MTActionState
    {
        // Frame steps are floats: 60 steps of 1/60 s add up to a hair under 1 s, which still ends a
        // 1 s action on its 60th frame.
        internal const float TimeEpsilon = 1e-4f;

        public MTFiniteTimeActionState(MTFiniteTimeAction action, GameObject target)
            : base(action, target)
        {
            Duration = action.Duration;
        }

        public float Duration { get; private set; }

        public float Elapsed { get; private set; }

        private bool _ended;

        public override bool IsDone
        {
            get { return _ended; }
        }

        public override void Step(float dt)
        {
            if (_ended)
            {
                return;
            }
            Elapsed += dt;
            if (Elapsed >= Duration - TimeEpsilon)
            {
                _ended = true;
                Update(1f);
            }
            else
            {
                Update(Elapsed / Duration);
            }
        }
    }
}
