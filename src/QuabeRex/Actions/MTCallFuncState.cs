using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// A call's run: the function is called the first time the run reaches its end.
    /// </summary>
    public class MTCallFuncState : MTFiniteTimeActionState
    {
        private readonly MTCallFunc _call;
        private bool _called;

        public MTCallFuncState(MTCallFunc action, GameObject target)
            : base(action, target)
        {
            _call = action;
        }

        public override void Update(float time)
        {
            if (_called || time < 1f)
            {
                return;
            }
            _called = true;
            _call.Call();
        }
    }
}
