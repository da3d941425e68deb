/*
 * Cutscene global event that plays one of three zoom transitions on the shared BlackScreen UI
 * instance, chosen by a serialized setting.
 */
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem("UI", "Black Screen", new CutsceneItemGenre[] { CutsceneItemGenre.GlobalItem })]
    public class BlackScreenEvent : CinemaGlobalEvent
    {
        [SerializeField]
        private Behaviour _behaviour;

        public override void Trigger()
        {
            if (_behaviour == Behaviour.ZoomOut)
            {
                ContentUIBase<BlackScreen>.Current.ZoomOut();
            }
            else if (_behaviour == Behaviour.ZoomIn)
            {
                ContentUIBase<BlackScreen>.Current.ZoomIn();
            }
            else   //ZoomInOut
            {
                // Any value other than ZoomOut and ZoomIn reaches this branch. That is the third
                // enum member, which runs the combined in-and-out zoom.
                ContentUIBase<BlackScreen>.Current.ZoomInOut();
            }
        }

        private enum Behaviour
        {
            ZoomOut,
            ZoomIn,
            ZoomInOUt
        }
    }
}
