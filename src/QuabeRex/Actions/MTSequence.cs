using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Runs its actions one after another; it lasts as long as all of them together.
    /// </summary>
    public class MTSequence : MTFiniteTimeAction
    {
        public MTSequence(params MTFiniteTimeAction[] actions)
            : base(TotalDuration(actions))
        {
            Actions = actions;
        }

        public MTFiniteTimeAction[] Actions { get; private set; }

        private static float TotalDuration(MTFiniteTimeAction[] actions)
        {
            float duration = 0f;
            for (int i = 0; i < actions.Length; i++)
            {
                duration += actions[i].Duration;
            }
            return duration;
        }

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new MTSequenceState(this, target);
        }
    }
}
