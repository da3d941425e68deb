/*
 * Actor event that shows a random line from contents in the speech bubble at the actor's head. On
 * the BeachParty map, the static last field, shared with SpeechBubbleLevelActivityEvent, tracks
 * the newest bubble and hides the previous one, so one bubble stays active. On other maps that
 * field is cleared. The random pick avoids repeating the previous index.
 */
using CinemaDirector;
using QuabeRex;
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem("Character", "Speech Bubble", CutsceneItemGenre.CharacterItem)]
    public class SpeechBubbleEvent : CinemaActorEvent
    {
        [SerializeField]
        private float delay = 0.0f;

        [SerializeField]
        private string[] contents;

        /// <summary>
        /// Static, so it is shared by all instances. An index drawn by another event's contents
        /// also blocks the same index here.
        /// </summary>
        private static int lastIndex = -1;

        public static SpeechBubble last = null;

        public override void Trigger(GameObject actor)
        {
            // contents must be non-null; an empty array shows nothing.
            if (contents.Length == 0)
                return;

            var charactor = actor.GetComponent<MapCharactorObject>();
            if (charactor != null && charactor.headRoot != null)
            {
                var speechBubble = charactor.headRoot.Bubble<SpeechBubble>();
                if (speechBubble != null)
                {
                    if (Singleton<GameManager>.Instance.User.CurrentMap == MapType.BeachParty)
                    {
                        // The old bubble is hidden only while its target still exists.
                        if (last != null && last.target != null)
                            if (last.IsActive)
                                last.IsActive = false;

                        last = speechBubble;
                    }
                    else
                    {
                        last = null;
                    }

                    speechBubble.Speak(delay, GetRandomContent(), true, charactor.IsBubbleUsePadding());
                }
            }
        }

        private string GetRandomContent()
        {
            if (contents.Length == 0)
                return "null";

            // A single line is returned without updating lastIndex.
            if (contents.Length == 1)
                return contents[0];

            // The upper bound is exclusive, giving 0 to Length-1. With three lines and lastIndex
            // 1, a draw of 1 retries, then a draw of 2 returns contents[2].
            int index = UnityEngine.Random.Range(0, contents.Length);
            if (index == lastIndex)
            {
                return GetRandomContent();
            }

            lastIndex = index;
            return contents[index];
        }
    }
}
