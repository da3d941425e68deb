using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// A destroy's run: the object is destroyed when the run reaches its end.
    /// </summary>
    public class MTDestroyState : MTFiniteTimeActionState
    {
        private bool _destroyed;

        public MTDestroyState(MTFiniteTimeAction action, GameObject target)
            : base(action, target)
        {
        }

        public override void Update(float time)
        {
            if (_destroyed || time < 1f)
            {
                return;
            }
            _destroyed = true;
            if (Target != null)
            {
                Object.Destroy(Target);
            }
        }
    }
}
