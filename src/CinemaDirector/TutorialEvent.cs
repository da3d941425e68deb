/*
 * Spring event that starts a tutorial when triggered during normal or preview playback. It ends
 * when the tutorial manager reports that the matching tutorial has finished. The finish-event
 * listener is registered in Awake and removed in OnDestroy, so it is active for the component's
 * whole lifetime.
 */
using UnityEngine;
using QuabeRex;

namespace CinemaDirector
{
    [CutsceneItem("UI", "Tutorial", new CutsceneItemGenre[] { CutsceneItemGenre.GlobalItem })]
    public class TutorialEvent : CinemaGlobalSpringEvent
    {
        [SerializeField]
        public string tutorialID = string.Empty;
        public string finishTutorialID = string.Empty;

        protected override bool CanTrigger
        {
            get { return (Cutscene.State == Cutscene.CutsceneState.Playing || Cutscene.State == Cutscene.CutsceneState.PreviewPlaying); }
        }

        private void Awake()
        {
            EventManager.RegisterEvent<string>(TutorialManager.TutorialFinishEvent, OnTutorialFinished);
        }

        private void OnDestroy()
        {
            EventManager.UnregisterEvent<string>(TutorialManager.TutorialFinishEvent, OnTutorialFinished);
        }

        public override void SetDefaults()
        {
            base.SetDefaults();
            skippable = false;
        }

        protected override void OnTrigger()
        {
            // An empty finish ID defaults to the started tutorial's ID. The assignment stays on
            // the component for later triggers.
            if (string.IsNullOrEmpty(finishTutorialID))
            {
                finishTutorialID = tutorialID;
            }

            TutorialManager.Current.Play(tutorialID);
        }

        protected override void OnEnd()
        {
        }

        protected override void OnReverse()
        {
        }

        private void OnTutorialFinished(string tutorialId)
        {
            // Finish notifications arrive for every tutorial, whether or not this event is
            // running. Only an ID equal to finishTutorialID calls End.
            if (finishTutorialID.CompareTo(tutorialId) == 0)
            {
                End();
            }
        }
    }
}
