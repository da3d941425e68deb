using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// An eased action's run: the inner run gets the eased time.
    /// </summary>
    public class MTActionEaseState : MTFiniteTimeActionState
    {
        private readonly MTActionEase _ease;
        private readonly MTActionState _inner;

        public MTActionEaseState(MTActionEase action, GameObject target)
            : base(action, target)
        {
            _ease = action;
            _inner = action.InnerAction.StartAction(target);
        }

        public override void Update(float time)
        {
            _inner.Update(time >= 1f ? 1f : _ease.Ease(time));
        }
    }
}
