/*
 * Cutscene global event that shows or hides the shared BlackBar UI instance, with a serialized
 * setting choosing which. Reverse applies the opposite action, so scrubbing backwards restores the
 * state from before the event. Stop always hides the bar.
 */
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem("UI", "Black Bar", new CutsceneItemGenre[] { CutsceneItemGenre.GlobalItem })]
    public class BlackBarEvent : CinemaGlobalEvent
    {
        [SerializeField]
        private Behaviour behaviour_;

		public override void Trigger()
        {
            // Calls outside play mode, such as editor scrubbing, return early, so the bar only
            // changes at runtime.
            if (!Application.isPlaying)
                return;

            if (behaviour_ == Behaviour.Show)
            {
                ContentUIBase<BlackBar>.Current.Show();
            }
            else
            {
                ContentUIBase<BlackBar>.Current.Hide();
            }
        }

        public override void Reverse()
        {
            if (!Application.isPlaying)
                return;

            // This undoes Trigger: a Show event hides the bar when reversed, and a Hide event
            // shows it.
            if (behaviour_ == Behaviour.Show)
            {
                ContentUIBase<BlackBar>.Current.Hide();
            }
            else
            {
                ContentUIBase<BlackBar>.Current.Show();
            }
        }

        public override void Stop()
        {
            if (!Application.isPlaying)
                return;

            ContentUIBase<BlackBar>.Current.Hide();
        }

        private enum Behaviour
        {
            Show,
            Hide
        }
    }
}
