/*
 * Spring cutscene event that opens the snow ball activity picture popup, if a popup manager
 * exists. The event ends when that popup finishes hiding.
 */
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem("UI", "Popup SnowBall Picture UI", new CutsceneItemGenre[] { CutsceneItemGenre.GlobalItem })]
    public class PopupSnowBallPicture : CinemaGlobalSpringEvent
    {
        private PopupPanel _panel;

        public override void SetDefaults()
        {
            base.SetDefaults();
            skippable = false;
        }

        protected override void OnTrigger()
        {
            if (PopupPanelManager.Current != null)
            {
                PopupPanelManager.Current.ShowSnowBallActivityPictureUI(OnLoadDone);
            }
        }

        protected override void OnEnd()
        {
        }

        protected override void OnReverse()
        {
        }

        private void OnLoadDone(PopupPanel panel)
        {
            _panel = panel;

            // Removing the handler before adding it keeps exactly one subscription, even if the
            // load callback reports the same panel more than once.
            _panel.OnHideDone -= EndAndRemoveListener;
            _panel.OnHideDone += EndAndRemoveListener;
        }

        private void EndAndRemoveListener()
        {
            // End is only called while the event still has a cutscene and a timeline track. The
            // listener is removed in either case.
            if (Cutscene != null && TimelineTrack != null)
                End();

            if (_panel != null)
                _panel.OnHideDone -= EndAndRemoveListener;
        }
    }
}
