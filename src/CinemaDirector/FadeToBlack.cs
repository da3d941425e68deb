/*
 * Cutscene action that fades a full-screen GUITexture from transparent to black over the action's
 * duration. Awake makes sure the GameObject carries a GUITexture with a 1x1 texture, creating a
 * hidden one if none is there. Trigger enables it at the start colour, and UpdateTime and SetTime
 * blend by the elapsed fraction. End, Stop and ReverseTrigger hide it, while ReverseEnd shows it
 * fully black.
 */
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem("Transitions", "Fade to Black", new CutsceneItemGenre[] { CutsceneItemGenre.GlobalItem })]
    public class FadeToBlack : CinemaGlobalAction
    {
        Color From = Color.clear;
        Color To = Color.black;

        void Awake()
        {
            // An existing GUITexture, for example one added in the editor, is reused. In that case
            // only a missing texture is filled in below.
            var guiTexture = gameObject.GetComponent<GUITexture>();

            if (guiTexture == null)
            {
                guiTexture = gameObject.AddComponent<GUITexture>();

                gameObject.transform.position = Vector3.zero;
                gameObject.transform.localScale = new Vector3(100, 100, 100);

                guiTexture.texture = new Texture2D(1, 1);
                guiTexture.enabled = false;

                guiTexture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
                guiTexture.color = Color.clear;
            }

            if (guiTexture.texture == null)
            {
                guiTexture.texture = new Texture2D(1, 1);
            }
        }

		public override void Trigger()
		{
			GUITexture guiTexture = gameObject.GetComponent<GUITexture>();
			if (guiTexture != null)
			{
				guiTexture.enabled = true;
				// The inset is recomputed from the current screen size each time, so the overlay
				// still covers the screen after a resolution change since Awake.
				guiTexture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
				guiTexture.color = From;
			}
		}

		public override void ReverseTrigger()
		{
			End();
		}

		public override void UpdateTime(float time, float deltaTime)
		{
			// This is the elapsed fraction of the action. With Duration 2 and time 0.5 it gives
			// 0.25, a quarter of the way to black. Color.Lerp clamps it to the 0..1 range.
			float fadeTransition = time / Duration;

			FadeToColor(From, To, fadeTransition);
		}

        public override void SetTime(float time, float deltaTime)
        {
			GUITexture guiTexture = gameObject.GetComponent<GUITexture>();
			if (guiTexture != null)
			{
				// Scrubbing outside the action's span hides the overlay rather than holding it at
				// either end colour.
				if (time >= 0 && time <= Duration)
				{
					guiTexture.enabled = true;

					UpdateTime(time, deltaTime);
				}
				else if (guiTexture.enabled)
				{
					guiTexture.enabled = false;
				}
			}
        }

		public override void End()
		{
			GUITexture guiTexture = gameObject.GetComponent<GUITexture>();
			if (guiTexture != null)
			{
				guiTexture.enabled = false;
			}
		}

		public override void ReverseEnd()
		{
			GUITexture guiTexture = gameObject.GetComponent<GUITexture>();
			if (guiTexture != null)
			{
				guiTexture.enabled = true;
				guiTexture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
				// Reverse playback enters at the end, so the overlay starts fully black, and later
				// UpdateTime calls fade it back.
				guiTexture.color = To;
			}
		}

		public override void Stop()
		{
			GUITexture guiTexture = gameObject.GetComponent<GUITexture>();
			if (guiTexture != null)
			{
				guiTexture.enabled = false;
			}
		}

		private void FadeToColor(Color from, Color to, float transition)
		{
			GUITexture guiTexture = gameObject.GetComponent<GUITexture>();
			if (guiTexture != null)
			{
				guiTexture.color = Color.Lerp(from, to, transition);
			}
		}
    }
}
