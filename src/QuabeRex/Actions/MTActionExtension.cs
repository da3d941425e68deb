using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Starts and stops actions on a GameObject, or on a component's GameObject.
    /// </summary>
    public static class MTActionExtension
    {
        public static MTActionState RunAction(this GameObject target, MTFiniteTimeAction action)
        {
            return MTActionManager.Instance.RunAction(target, action);
        }

        /// <summary>Runs the actions one after another (a single action runs as it is).</summary>
        public static MTActionState RunActions(this GameObject target, params MTFiniteTimeAction[] actions)
        {
            return MTActionManager.Instance.RunAction(target, actions);
        }

        /// <summary>Runs the actions one after another, and again each time they end, until stopped.</summary>
        public static void RepeatForever(this GameObject target, params MTFiniteTimeAction[] actions)
        {
            MTFiniteTimeAction[] cycle = new MTFiniteTimeAction[actions.Length + 1];
            actions.CopyTo(cycle, 0);
            cycle[actions.Length] = new MTCallFunc(() => target.RunActions(cycle));
            target.RunActions(cycle);
        }

        public static void StopAllActions(this GameObject target)
        {
            MTActionManager.Instance.StopAllActions(target);
        }

        /// <summary>Stops the object's actions that carry this tag.</summary>
        public static void StopAction(this GameObject target, int tag)
        {
            MTActionManager.Instance.StopActionByTag(target, tag);
        }

        public static bool IsRunning(this GameObject target)
        {
            return MTActionManager.Instance.IsRunning(target);
        }

        public static MTActionState RunAction(this Component target, MTFiniteTimeAction action)
        {
            return target.gameObject.RunAction(action);
        }

        public static MTActionState RunActions(this Component target, params MTFiniteTimeAction[] actions)
        {
            return target.gameObject.RunActions(actions);
        }

        public static void StopAllActions(this Component target)
        {
            target.gameObject.StopAllActions();
        }

        public static void StopAction(this Component target, int tag)
        {
            target.gameObject.StopAction(tag);
        }
    }
}
