using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// A move's run: from the position at its start to the end position, in a straight line.
    /// </summary>
    public class MTMoveState : MTFiniteTimeActionState
    {
        private readonly Vector3 _start;
        private readonly Vector3 _end;
        private readonly bool _isWorld;

        public MTMoveState(MTFiniteTimeAction action, GameObject target, Vector3 end, bool isWorld)
            : base(action, target)
        {
            _end = end;
            _isWorld = isWorld;
            _start = isWorld ? target.transform.position : target.transform.localPosition;
        }

        public override void Update(float time)
        {
            Vector3 position = Vector3.Lerp(_start, _end, time);
            if (_isWorld)
            {
                Target.transform.position = position;
            }
            else
            {
                Target.transform.localPosition = position;
            }
        }
    }
}
