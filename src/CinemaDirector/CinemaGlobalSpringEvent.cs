using CinemaDirector;
using UnityEngine;

namespace CinemaDirector
{
    /// <summary>
    /// Lets us trigger our target events, optionally waitng for it to complete, at any time we want.
    /// </summary>
    public abstract class CinemaGlobalSpringEvent : CinemaGlobalEvent
    {
        [SerializeField]
        private bool _willPause = true; //if we should pause while waiting for callback
        private bool _isRunning = false; //wether we're currently waiting for the event to free up and stop
        private bool _triggered = false; //if we were actually able to do our trigger the first time, to prevent wierd issues


        protected bool WillPause
        {
            get { return _willPause; }
            set { _willPause = value; }
        }

        /// <summary>
        /// In some cases there are requirements that must be met to be able to trigger the event, such as the PurchaseEvent needing an InAppPurchasing system to already be initialized.
        /// </summary>
        protected virtual bool CanTrigger
        {
            get { return true; }
        }

        /// <summary>
        /// Trigger the event, if we are not yet running. Optionally pauses the Cutscene if this event's WillPause is true.
        /// </summary>
        public sealed override void Trigger()
        {
            // CanTrigger is read on every Trigger and its result kept, so Reverse can tell whether
            // this trigger went ahead.
            _triggered = CanTrigger;
            if (!_triggered)
            {
                return;
            }
            //if previewing, skipping, replaying or scrubbing, then just end the event immediately
            if (Cutscene.State == CinemaDirector.Cutscene.CutsceneState.PreviewRunning ||
                Cutscene.State == CinemaDirector.Cutscene.CutsceneState.Skipping ||
                Cutscene.State == CinemaDirector.Cutscene.CutsceneState.Replaying ||
                Cutscene.State == CinemaDirector.Cutscene.CutsceneState.Scrubbing)
            {
                // In these states the cutscene does not wait: OnTrigger and End both run within
                // this call, and _isRunning stays false, so a later Skip does nothing.
                OnTrigger();
                End();
            }
            else
            {
                if (_willPause)
                {
                    //tell the director to pause, since we're running and need the director to wait
                    Cutscene.Pause();
                }
                // Set before OnTrigger, so an End called from inside OnTrigger is not undone by
                // this assignment.
                _isRunning = true;
                //run the trigger code on my script, which will call back to End() when done
                OnTrigger();
            }
        }

        /// <summary>
        /// Skip the use of the event, by immediately calling the end code.
        /// </summary>
        public sealed override void Skip()
        {
            // Only an event still waiting for End is ended here.
            if (_isRunning)
            {
                End();
            }
        }

        /// <summary>
        /// Reverse the use of the event, ending it first if needed, then reverting it
        /// </summary>
        public sealed override void Reverse()
        {
            if (_isRunning || !_triggered)
            {
                End();
            }
            // OnReverse runs whether or not End ran first.
            OnReverse();
        }

        /// <summary>
        /// Callback when we want to trigger this event and wait for it to resolve
        /// </summary>
        protected abstract void OnTrigger();

        /// <summary>
        /// During skipping and scrubbing, anything that needs to be ensured at the end of the cutscene (what this event is setting the game to)
        /// should be done here, in case we never end the event normally
        /// </summary>
        protected abstract void OnEnd();

        /// <summary>
        /// Revert the events to their previous state, so they can be set again and the game stays consistent even with scrubbing
        /// </summary>
        protected abstract void OnReverse();

        protected void End()
        {
            // Resume happens only when _willPause is set, the same condition under which Trigger
            // pauses.
            if (_willPause)
            {
                Cutscene.Resume();
            }
            _isRunning = false;
            // OnEnd runs on every End, whether or not the event paused.
            OnEnd();
        }
    }
}
