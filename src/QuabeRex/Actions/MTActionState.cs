using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// One run of an action on one object: the manager steps it each frame until it is done.
    /// </summary>
    public abstract class MTActionState
    {
        protected MTActionState(MTFiniteTimeAction action, GameObject target)
        {
            Action = action;
            Target = target;
        }

        public MTFiniteTimeAction Action { get; private set; }

        public GameObject Target { get; private set; }

        public int Tag
        {
            get { return Action.Tag; }
        }

        public abstract bool IsDone { get; }

        /// <summary>Set by the manager when the run has left its list (done or stopped).</summary>
        internal bool Removed { get; set; }

        /// <summary>Advances the run by dt seconds.</summary>
        public abstract void Step(float dt);

        /// <summary>Sets the object to the state at normalized time (0 start, 1 end).</summary>
        public virtual void Update(float time)
        {
        }
    }
}
