/*
 * Sets HopEnvController.Current.Status to the configured value when triggered in play mode, and
 * remembers the prior status so Reverse can restore it.
 */
namespace CinemaDirector
{
    using UnityEngine;

    [CutsceneItem("HopEvncontroller", "Set Status", CutsceneItemGenre.GlobalItem)]
    public class HopEvncontrollerStatusEvent : CinemaGlobalEvent
    {
        public HopEnvStatus status;

        private HopEnvStatus _beforeStatus;

        public override void Trigger()
        {
            if (!Application.isPlaying)
                return;

            if (HopEnvController.Current == null)
                return;

            _beforeStatus = HopEnvController.Current.Status;
            HopEnvController.Current.Status = status;
        }

        public override void Reverse()
        {
            if (!Application.isPlaying)
                return;

            if (HopEnvController.Current == null)
                return;

            // Restores the value saved by the most recent Trigger; if Trigger never ran, this is
            // the enum's default.
            HopEnvController.Current.Status = _beforeStatus;
        }
    }
}
