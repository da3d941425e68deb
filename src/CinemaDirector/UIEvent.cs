/*
 * Generic spring event that shows the current instance of a ContentUIBase UI type and ends when
 * that UI raises Hided. Ending the event hides the UI if it is still showing.
 */
using UnityEngine;
using QuabeRex;
using System;

namespace CinemaDirector
{
    public class UIEvent<T> : CinemaGlobalSpringEvent where T : ContentUIBase<T>
    {
        protected override bool CanTrigger
        {
            get { return (Cutscene.State == Cutscene.CutsceneState.Playing || Cutscene.State==Cutscene.CutsceneState.PreviewPlaying); }
        }

        protected override void OnTrigger()
        {
            ContentUIBase<T>.Current.Show();
            // The handler is attached after Show, so only a later hide ends the event. After its
            // first call it detaches itself.
            ContentUIBase<T>.Current.Hided += End;
        }

        protected override void OnEnd()
        {
            if (ContentUIBase<T>.Current.IsShow)
            {
                ContentUIBase<T>.Current.Hide();
            }
        }

        protected override void OnReverse()
        {
            
        }

        private void End(object sender, EventArgs e)
        {
            End();
            ContentUIBase<T>.Current.Hided -= End;
        }
    }
}
