using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// A sequence's run: each action starts (and takes the object as it then is) when the one
    /// before it has ended, so a call between two moves runs after the first move is complete.
    /// </summary>
    public class MTSequenceState : MTFiniteTimeActionState
    {
        private readonly MTFiniteTimeAction[] _actions;
        private int _index;
        private float _currentStart;
        private MTActionState _current;

        public MTSequenceState(MTSequence action, GameObject target)
            : base(action, target)
        {
            _actions = action.Actions;
        }

        public override void Update(float time)
        {
            float now = time * Duration;
            while (_index < _actions.Length)
            {
                MTFiniteTimeAction action = _actions[_index];
                if (_current == null)
                {
                    _current = action.StartAction(Target);
                }
                float end = _currentStart + action.Duration;
                if (time >= 1f || now >= end - TimeEpsilon)
                {
                    _current.Update(1f);
                    _current = null;
                    _currentStart = end;
                    _index++;
                }
                else
                {
                    _current.Update(Mathf.Max(0f, now - _currentStart) / action.Duration);
                    return;
                }
            }
        }
    }
}
