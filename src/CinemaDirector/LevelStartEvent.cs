/*
 * Spring cutscene event that opens the level start box for the map UI's current play level. It
 * ends only when that box has finished hiding.
 */
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem("UI", "Level Start", new CutsceneItemGenre[] { CutsceneItemGenre.GlobalItem })]
    public class LevelStartEvent : CinemaGlobalSpringEvent
    {
        private PopupPanel _panel;

        public override void SetDefaults()
        {
            base.SetDefaults();
            skippable = false;
        }

        protected override void OnTrigger()
        {
            // The box is opened with the normal popup style and the map-button reason, using the
            // level ID reported by the map UI.
            PopupPanelManager.Current.ShowStartBox(MapUINormal.GetPlayLevelID(), PopupPanelWayType.Normal, ShowStartBoxReason.fromMapButton, OnLoadDone);
        }

        protected override void OnEnd()
        {
        }

        protected override void OnReverse()
        {
        }

        private void OnLoadDone(PopupPanel panel)
        {
            // The loaded panel is kept so that EndAndRemoveListener can unsubscribe from the same
            // instance it listened to.
            _panel = panel;
            _panel.OnHideDone += EndAndRemoveListener;
        }

        private void EndAndRemoveListener()
        {
            End();

            if (_panel != null)
                _panel.OnHideDone -= EndAndRemoveListener;
        }
    }
}
