namespace CinemaDirector
{
    using UnityEngine;

    /// <summary>
    /// Fades a full-screen white overlay to clear over the action's duration.
    /// </summary>
    [CutsceneItem("Transitions", "Fade from White", CutsceneItemGenre.GlobalItem)]
    public class FadeFromWhite : CinemaGlobalAction
    {
        private Color From = Color.white;

        private Color To = Color.clear;

        private void Awake()
        {
            // Builds the overlay when none exists: a hidden 1x1 texture stretched over the screen
            // size at this moment, starting clear.
            GUITexture texture = gameObject.GetComponent<GUITexture>();

            if (texture == null)
            {
                texture = gameObject.AddComponent<GUITexture>();
                gameObject.transform.position = Vector3.zero;
                gameObject.transform.localScale = new Vector3(100.0f, 100.0f, 100.0f);
                texture.texture = new Texture2D(1, 1);
                texture.enabled = false;
                texture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
                texture.color = Color.clear;
            }

            // An existing component may lack a texture, so one is ensured for the color to tint.
            if (texture.texture == null)
            {
                texture.texture = new Texture2D(1, 1);
            }
        }

        /// <summary>
        /// Called when the Action is scrubbed or the timeline is started.
        /// </summary>
        public override void Trigger()
        {
            //Enable The Gui Texture
            GUITexture texture = gameObject.GetComponent<GUITexture>();
            if (texture != null)
            {
                texture.enabled = true;
                // Re-applied on each start so the overlay matches the current screen size.
                texture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
                texture.color = From;
            }
        }

        /// <summary>
        /// Called when the action is scrubbed/cutscene is reversed.
        /// </summary>
        public override void ReverseTrigger()
        {
            // Reversing past the start hides the overlay, the same as End.
            End();
        }

        /// <summary>
        /// Called while the Action is running, giving you the current time and delta to work with.
        /// </summary>
        public override void UpdateTime(float time, float deltaTime)
        {
            // Normalized progress, e.g. time 0.5 of a 2 second action gives 0.25, a quarter of the
            // way from white to clear. Color.Lerp clamps it to 0..1.
            float transition = time / Duration;
            FadeToColor(From, To, transition);
        }

        public override void SetTime(float time, float deltaTime)
        {
            GUITexture texture = gameObject.GetComponent<GUITexture>();
            if (texture != null)
            {
                // When scrubbed outside 0..Duration the overlay is hidden. Inside that range it is
                // shown with the matching fade color.
                if (time >= 0 && time <= Duration)
                {
                    texture.enabled = true;
                    UpdateTime(time, deltaTime);
                }
                else if (texture.enabled)
                {
                    texture.enabled = false;
                }
            }
        }

        /// <summary>
        /// Called when the action finishes.
        /// </summary>
        public override void End()
        {
            //Disable the gui texture
            GUITexture texture = gameObject.GetComponent<GUITexture>();
            if (texture != null)
            {
                texture.enabled = false;
            }
        }

        public override void ReverseEnd()
        {
            //Enable The Gui Texture
            GUITexture texture = gameObject.GetComponent<GUITexture>();
            if (texture != null)
            {
                // Entering the action backwards from its end shows the overlay at its final clear
                // color, so the reverse fade toward white starts there.
                texture.enabled = true;
                texture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
                texture.color = To;
            }
        }

        public override void Stop()
        {
            //Disable the gui texture
            GUITexture texture = gameObject.GetComponent<GUITexture>();
            if (texture != null)
            {
                texture.enabled = false;
            }
        }

        private void FadeToColor(Color from, Color to, float transition)
        {
            GUITexture texture = gameObject.GetComponent<GUITexture>();
            if (texture != null)
            {
                texture.color = Color.Lerp(from, to, transition);
            }
        }
    }
}
