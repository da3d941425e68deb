/*
 * Global event that pauses a playing cutscene and opens the time speed-up box for the configured
 * map build info ID. The cutscene resumes when the box's hide completes. Reverse and Stop, in play
 * mode, and Skip close the box if it is still showing.
 */
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem("UI", "Time Speed Up Box", new CutsceneItemGenre[] { CutsceneItemGenre.GlobalItem })]
    public class TimeSpeedUpBoxEvent : CinemaGlobalEvent
    {
        [Tooltip("ID of MapBuildInfo")]
        public string MapBuildInfoId;

        private PopupPanel _panel;
        public override void Trigger()
        {
            if (!Application.isPlaying)
                return;
            
            // Only a cutscene in the Playing state is paused. In any other state the box is not
            // opened at all.
            if (Cutscene.State == Cutscene.CutsceneState.Playing)
            {
                Cutscene.Pause();
                PopupPanelManager.Current.ShowTimeSpeedUpBox(MapBuildInfoId, PopupPanelWayType.Normal, OnLoadDone);
            }
        }

        public override void Reverse()
        {
            if (!Application.isPlaying)
                return;
            
            base.Reverse();
            HideTimeSpeedUpBox();
        }

        public override void Stop()
        {
            if (!Application.isPlaying)
                return;
            
            base.Stop();
            HideTimeSpeedUpBox();
        }

        public override void Skip()
        {
            base.Skip();
            HideTimeSpeedUpBox();
        }

        private void ResumeCutscene()
        {
            // Resuming is driven by the panel's hide rather than by the timeline. The handler then
            // detaches itself so a later hide does not resume again.
            Cutscene.Resume();

            if (_panel != null)
                _panel.OnHideDone -= ResumeCutscene;
        }

        private void OnLoadDone(PopupPanel panel)
        {
            _panel = panel;
            _panel.OnHideDone += ResumeCutscene;
        }

        private void HideTimeSpeedUpBox()
        {
            if (_panel != null)
            {
                // The cast rejects panels of another type. A box that is not showing is left
                // alone.
                var speedUpBox = _panel as TimeSpeedUpBox;

                if (speedUpBox != null && speedUpBox.IsShowing())
                    PopupPanelManager.Current.HideTimeSpeedUpBox(_panel as TimeSpeedUpBox, PopupPanelCloseType.Close);
            }
        }
    }
}
