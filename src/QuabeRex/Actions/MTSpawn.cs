using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Runs its actions together; it lasts as long as the longest of them.
    /// </summary>
    public class MTSpawn : MTFiniteTimeAction
    {
        public MTSpawn(params MTFiniteTimeAction[] actions)
            : base(LongestDuration(actions))
        {
            Actions = actions;
        }

        public MTFiniteTimeAction[] Actions { get; private set; }

        private static float LongestDuration(MTFiniteTimeAction[] actions)
        {
            float duration = 0f;
            for (int i = 0; i < actions.Length; i++)
            {
                duration = Mathf.Max(duration, actions[i].Duration);
            }
            return duration;
        }

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new MTSpawnState(this, target);
        }
    }
}
