/*
 * Actor event that shows a bubble whose text is chosen from the win count of the BranchLevelEvent
 * beach activity controller. It shares SpeechBubbleEvent.last with SpeechBubbleEvent: on
 * BeachParty it hides the previous bubble and records this one, and elsewhere it clears that
 * field.
 */
using CinemaDirector;
using QuabeRex;
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem("Character", "Speech Bubble Level Activity", CutsceneItemGenre.CharacterItem)]
    public class SpeechBubbleLevelActivityEvent : CinemaActorEvent
    {
        [SerializeField]
        private float delay = 0.0f;

        public override void Trigger(GameObject actor)
        {
            var charactor = actor.GetComponent<MapCharactorObject>();
            if (charactor != null && charactor.headRoot != null)
            {
                var speechBubble = charactor.headRoot.Bubble<SpeechBubble>();
                if (speechBubble != null)
                {
                    if (Singleton<GameManager>.Instance.User.CurrentMap == MapType.BeachParty)
                    {
                        // Goes through SpeechBubbleEvent's static field, so a bubble shown by
                        // either event class is hidden by the next one.
                        if (SpeechBubbleEvent.last != null && SpeechBubbleEvent.last.target != null)
                            if (SpeechBubbleEvent.last.IsActive)
                                SpeechBubbleEvent.last.IsActive = false;

                        SpeechBubbleEvent.last = speechBubble;
                    }
                    else
                    {
                        SpeechBubbleEvent.last = null;
                    }

                    speechBubble.Speak(delay, GetContent(), true, charactor.IsBubbleUsePadding());
                }
            }
        }

        private string GetContent()
        {
            int winCount = 0;

            // If the controller is missing, winCount stays 0 and the first text is used.
            var controller = Singleton<ActivityManager>.Instance.GetController<BeachActivityController>(ActivityType.BranchLevelEvent, false);
            if (controller != null)
            {
                winCount = controller.GetWinCount();
            }

            // Win counts 0 to 2 give bubble1, 3 to 5 give bubble2, exactly 6 gives bubble3, and 7
            // or more give bubble4. For example, 6 wins returns bubble3. The string is passed to
            // Speak as the content.
            if (winCount < 3)
                return "BranchLevelEvent_Tiffany_bubble1";
            else if (winCount < 6)
                return "BranchLevelEvent_Tiffany_bubble2";
            else if (winCount < 7)
                return "BranchLevelEvent_Tiffany_bubble3";
            else
                return "BranchLevelEvent_Tiffany_bubble4";
        }
    }
}
