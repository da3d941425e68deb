using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// A scale's run: the local scale goes evenly from its value at the start to the end scale.
    /// </summary>
    public class MTScaleState : MTFiniteTimeActionState
    {
        private readonly Vector3 _start;
        private readonly Vector3 _end;

        public MTScaleState(MTFiniteTimeAction action, GameObject target, Vector3 end)
            : base(action, target)
        {
            _start = target.transform.localScale;
            _end = end;
        }

        public override void Update(float time)
        {
            Target.transform.localScale = Vector3.Lerp(_start, _end, time);
        }
    }
}
