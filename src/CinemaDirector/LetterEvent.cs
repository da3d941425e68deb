/*
 * UI event for the Letter content. The base UIEvent shows it and links its hide to End, and then
 * it is shown again with the assigned Spine skeleton animation.
 */
using UnityEngine;
using Spine.Unity;

namespace CinemaDirector
{
    [CutsceneItem("UI", "Letter", new CutsceneItemGenre[] { CutsceneItemGenre.GlobalItem })]
    public class LetterEvent : UIEvent<Letter>
    {
        public SkeletonAnimation spine;

        protected override void OnTrigger()
        {
            base.OnTrigger();
            ContentUIBase<Letter>.Current.Show(spine);

        }
    }
}
