/*
 * Holds the cutscene at this spring event until HopEnvController's status equals the configured
 * one, either already at trigger time or later through the status-update event subscribed in
 * Awake.
 */
namespace CinemaDirector
{
    using UnityEngine;

    [CutsceneItem("HopEvncontroller", "Wait Status", CutsceneItemGenre.GlobalItem)]
    public class HopEvncontrollerWaitStatusEvent : CinemaGlobalSpringEvent
    {
        public HopEnvStatus status;
        private bool _trigger;

        private void Awake()
        {
            QuabeRex.EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, TryEnd);
        }
        private void OnDestroy()
        {
            QuabeRex.EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, TryEnd);
        }

        protected override void OnTrigger()
        {
            // Set before TryEnd so an immediate match can end the event; status updates arriving
            // while untriggered are ignored.
            _trigger = true;
            if (HopEnvController.Current == null)
            {
                // With no controller there is nothing to wait on, so the event ends at once.
                End();
            }
            else
            {
                TryEnd(HopEnvController.Current.Status);
            }
        }

        protected override void OnEnd()
        {
            _trigger = false;
        }

        protected override void OnReverse()
        {
        }

        private void TryEnd(HopEnvStatus value)
        {
            if (_trigger && value == status)
            {
                End();
            }
        }
    }
}
