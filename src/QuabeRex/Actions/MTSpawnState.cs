using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// A spawn's run: all actions start at once, each ends at its own duration.
    /// </summary>
    public class MTSpawnState : MTFiniteTimeActionState
    {
        private readonly MTFiniteTimeAction[] _actions;
        private readonly MTActionState[] _states;

        public MTSpawnState(MTSpawn action, GameObject target)
            : base(action, target)
        {
            _actions = action.Actions;
            _states = new MTActionState[_actions.Length];
            for (int i = 0; i < _actions.Length; i++)
            {
                _states[i] = _actions[i].StartAction(target);
            }
        }

        public override void Update(float time)
        {
            float now = time * Duration;
            for (int i = 0; i < _states.Length; i++)
            {
                if (_states[i] == null)
                {
                    continue;
                }
                float duration = _actions[i].Duration;
                if (time >= 1f || now >= duration - TimeEpsilon)
                {
                    _states[i].Update(1f);
                    // An ended action is not updated again, so a call in a spawn runs once.
                    _states[i] = null;
                }
                else
                {
                    _states[i].Update(now / duration);
                }
            }
        }
    }
}
