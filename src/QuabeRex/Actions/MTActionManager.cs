using System.Collections.Generic;
using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Keeps every running action and steps them all once a frame by Time.deltaTime. An action
    /// started during a frame's step first moves on the next frame; an action whose object has
    /// been destroyed is dropped.
    /// </summary>
    public class MTActionManager : Singleton<MTActionManager>
    {
        private readonly List<MTActionState> _states = new List<MTActionState>();
        private readonly List<MTActionState> _stepping = new List<MTActionState>();
        private readonly HashSet<GameObject> _pausedTargets = new HashSet<GameObject>();

        /// <summary>
        /// Runs the actions one after another with no object of their own (delays and calls).
        /// </summary>
        public static MTActionState RunActions(params MTFiniteTimeAction[] actions)
        {
            return Instance.RunAction(Instance.gameObject, actions);
        }

        /// <summary>Stops one run; null or an ended run is ignored.</summary>
        public static void StopAction(MTActionState state)
        {
            if (state == null || state.Removed)
            {
                return;
            }
            state.Removed = true;
            Instance._states.Remove(state);
        }

        /// <summary>Runs one action as it is, or several one after another.</summary>
        public MTActionState RunAction(GameObject target, params MTFiniteTimeAction[] actions)
        {
            MTFiniteTimeAction action = actions.Length == 1 ? actions[0] : new MTSequence(actions);
            MTActionState state = action.StartAction(target);
            _states.Add(state);
            return state;
        }

        public void StopAllActions(GameObject target)
        {
            StopWhere(state => state.Target == target);
        }

        public void StopActionByTag(GameObject target, int tag)
        {
            StopWhere(state => state.Target == target && state.Tag == tag);
        }

        public void RemoveAllActions()
        {
            StopWhere(state => true);
        }

        public bool IsRunning(GameObject target)
        {
            return _states.Exists(state => state.Target == target);
        }

        public void PauseTarget(GameObject target)
        {
            _pausedTargets.Add(target);
        }

        public void ResumeTarget(GameObject target)
        {
            _pausedTargets.Remove(target);
        }

        private void StopWhere(System.Predicate<MTActionState> match)
        {
            foreach (MTActionState state in _states)
            {
                if (match(state))
                {
                    state.Removed = true;
                }
            }
            _states.RemoveAll(match);
        }

        private void Update()
        {
            Step(Time.deltaTime);
        }

        private void Step(float dt)
        {
            // Callbacks may start and stop actions while the list is stepped, so a copy is walked.
            _stepping.Clear();
            _stepping.AddRange(_states);
            foreach (MTActionState state in _stepping)
            {
                if (state.Removed || _pausedTargets.Contains(state.Target))
                {
                    continue;
                }
                if (state.Target == null)
                {
                    StopAction(state);
                    continue;
                }
                state.Step(dt);
                if (state.IsDone)
                {
                    StopAction(state);
                }
            }
        }
    }
}
