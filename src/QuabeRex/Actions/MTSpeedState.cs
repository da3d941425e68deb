using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// An MTSpeed's run: each frame's time is multiplied by Speed before it reaches the inner run.
    /// </summary>
    public class MTSpeedState : MTActionState
    {
        private readonly MTActionState _inner;

        public MTSpeedState(MTSpeed action, GameObject target)
            : base(action, target)
        {
            Speed = action.Speed;
            _inner = action.InnerAction.StartAction(target);
        }

        public float Speed { get; set; }

        public override bool IsDone
        {
            get { return _inner.IsDone; }
        }

        public override void Step(float dt)
        {
            _inner.Step(dt * Speed);
        }

        public override void Update(float time)
        {
            _inner.Update(time);
        }
    }
}
