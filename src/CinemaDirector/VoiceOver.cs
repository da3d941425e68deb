/*
 * Cutscene action that shows a subtitle string in the Text of the scene object named VoiceOver.
 * The text fades in over the first FadeTime seconds and out over the last. Awake finds the Text
 * and builds opaque and transparent versions of its current colour. Trigger sets the string,
 * UpdateTime and SetTime compute the alpha, and End, Stop and ReverseTrigger make it transparent.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CinemaDirector
{
    [CutsceneItem("Transitions", "Voice Over", new CutsceneItemGenre[] { CutsceneItemGenre.GlobalItem })]
    public class VoiceOver : CinemaGlobalAction
    {
        public string Voice_Over;
        private Text text;

        private bool actionState;

        float FadeTime = 1;
        Color zero = Color.clear;
        Color one = Color.white;

        void Awake()
        {
            var obj = GameObject.Find("VoiceOver");
            text = obj.GetComponent<Text>();
            // Only the alpha is changed, so the Text keeps its designed RGB colour.
            one = text.color;
            zero = text.color;
            one.a = 1;
            zero.a = 0;

            actionState = text.IsActive();
        }

        public override void Trigger()
        {
            text.text = Voice_Over;
        }

        public override void ReverseTrigger()
        {
            End();
        }

        public override void UpdateTime(float time, float deltaTime)
        {
            // Clamping FadeTime keeps the fade fractions below from dividing by zero.
            if (FadeTime <= 0)
                FadeTime = 0.01f;

            if (time < FadeTime)
            {
                text.color = Color.Lerp(zero, one, time / FadeTime);
            }
            else if (time > Duration - FadeTime)
            {
                // This is the fade-out fraction. With Duration 5, FadeTime 1 and time 4.5 it gives
                // 0.5, half opaque.
                text.color = Color.Lerp(zero, one, (Duration - time) / FadeTime);
            }

        }

        public override void SetTime(float time, float deltaTime)
        {
            if (FadeTime <= 0)
                FadeTime = 0.01f;

            if (time < FadeTime)
            {
                text.color = Color.Lerp(zero, one, time / FadeTime);
            }
            else if (time > Duration - FadeTime)
            {
                text.color = Color.Lerp(zero, one, (Duration - time) / FadeTime);
            }
            else
            {
                // SetTime sets the middle span to opaque explicitly, because a jump into that span
                // would otherwise keep whatever alpha was set last.
                text.color = one;
            }
        }

        public override void End()
        {
            text.color = zero;
        }

        public override void ReverseEnd()
        {
        }

        public override void Stop()
        {
            End();
        }
    }
}
