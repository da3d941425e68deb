/*
 * Sets HopEnvController.Current.VisitBackStatus to the configured value when triggered in play
 * mode, and remembers the prior value so Reverse can restore it.
 */
namespace CinemaDirector
{
    using UnityEngine;

    [CutsceneItem("HopEvncontroller", "Set VisitBackStatus", CutsceneItemGenre.GlobalItem)]
    public class HopEvncontrollerVisitBackStatusEvent : CinemaGlobalEvent
    {
        public HopEnvStatus status;

        private HopEnvStatus _beforeStatus;

        public override void Trigger()
        {
            if (!Application.isPlaying)
                return;

            if (HopEnvController.Current == null)
                return;

            _beforeStatus = HopEnvController.Current.VisitBackStatus;
            HopEnvController.Current.VisitBackStatus = status;
        }

        public override void Reverse()
        {
            if (!Application.isPlaying)
                return;

            if (HopEnvController.Current == null)
                return;

            // Restores the value saved by the most recent Trigger; if Trigger never ran, this is
            // the enum's default.
            HopEnvController.Current.VisitBackStatus = _beforeStatus;
        }
    }
}
