/*
 * Global event that sets whether the map camera accepts operation. Trigger records the previous
 * value so Reverse can restore it. Both do nothing outside play mode or when no HopEnvController
 * is present.
 */
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem("UI", "MapCamera Operation", new CutsceneItemGenre[] { CutsceneItemGenre.GlobalItem })]
    public class MapCameraOperationEvent : CinemaGlobalEvent
    {
        public bool operable;
        private bool _beforeOperable;

		public override void Trigger()
        {
            if (!Application.isPlaying)
                return;

            if (HopEnvController.Current == null)
            {
                return;
            }

            // The earlier value is captured on each trigger. If Reverse runs before any Trigger,
            // it restores the field's default of false.
            _beforeOperable = HopEnvController.Current.mapCamera.Operable;

            HopEnvController.Current.mapCamera.Operable = operable;
        }

        public override void Reverse()
        {
            if (!Application.isPlaying)
                return;

            if (HopEnvController.Current == null)
            {
                return;
            }

            HopEnvController.Current.mapCamera.Operable = _beforeOperable;
        }
    }
}
