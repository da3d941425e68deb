/*
 * Cutscene action that fades an actor and its descendants out from opaque to fully transparent
 * over the item's duration, then hides it. Trigger swaps "HOP/Diffuse" material instances to a
 * transparent shader and records the originals but leaves alpha alone. SetTime, reached through
 * UpdateTime, sets the alpha. End, also used by Stop and ReverseTrigger, hides the actor, resets
 * alpha to 1 and restores the recorded shaders.
 */
using QuabeRex.Utils;
using System.Collections.Generic;
using UnityEngine;
using CinemaDirector.Helpers;

namespace CinemaDirector
{
    [CutsceneItem("Renderer", "Fade To Transparent", CutsceneItemGenre.ActorItem)]
    public class FadeToTransparent : CinemaActorAction, IRevertable
    {
        /// <summary>
        /// Rebuilt on every Trigger, so End restores only the shaders swapped by the latest
        /// Trigger.
        /// </summary>
        private Dictionary<Material, Shader> primitiveShader;

        [SerializeField]
        private RevertMode runtimeRevertMode = RevertMode.Finalize;
        [SerializeField]
        private RevertMode editorRevertMode;

        /// <summary>
        /// RevertMode applied while in editor
        /// </summary>
        public RevertMode EditorRevertMode
        {
            get { return editorRevertMode; }
            set { editorRevertMode = value; }
        }

        /// <summary>
        /// RevertMode applied at runtime
        /// </summary>
        public RevertMode RuntimeRevertMode
        {
            get { return runtimeRevertMode; }
            set { runtimeRevertMode = value; }
        }

        public RevertInfo[] CacheState()
        {
            return TransparentUtil.GetReverts(this, GetActors());
        }

        public override void Trigger(GameObject actor)
        {
            primitiveShader = new Dictionary<Material, Shader>();
            //Change the material shader to transparent if it is HOP/Diffuse
            var renderers = actor.GetComponentsInChildren<Renderer>();
            foreach (var renderer in renderers)
            {
                if (renderer != null && renderer.material.shader.name == "HOP/Diffuse")
                {
                    primitiveShader.Add(renderer.material, renderer.material.shader);
                    renderer.material.shader = AssetBundleManager.Instance.LoadAsset<Shader>("Assets/Art/AbResources/Shader/Hop_Transparent.shader");
                }
            }
        }

        public override void UpdateTime(GameObject actor, float time, float deltaTime)
        {
            SetTime(actor, time, deltaTime);
        }

        /// <summary>
        /// Alpha is reset to 1 while the actor is hidden, so it is opaque whenever something shows
        /// it again.
        /// </summary>
        public override void End(GameObject actor)
        {
            if (actor != null)
            {
                actor.SetActive(false);
                TransparentUtil.SetTransparent(actor, 1);

                if (primitiveShader != null)
                {
                    foreach (Material mat in primitiveShader.Keys)
                    {
                        mat.shader = primitiveShader[mat];
                    }
                }
            }
        }

        public override void Stop(GameObject actor)
        {
            End(actor);
        }

        /// <summary>
        /// Going back past the start restores shaders and opacity through End, then reactivates the
        /// actor that End hid.
        /// </summary>
        public override void ReverseTrigger(GameObject Actor)
        {
            End(Actor);
            if (Actor != null)
            {
                Actor.SetActive(true);
            }
        }

        public override void ReverseEnd(GameObject Actor)
        {

        }

        /// <summary>
        /// Unlike the fade-in, this also runs outside play mode, where GetMaterial yields null so
        /// only Spine skeleton alpha changes. Inside the item alpha is 1 - time / Duration: with a
        /// duration of 0.3, time 0.075 gives 0.75; at or after Duration the actor is hidden at
        /// alpha 0.
        /// </summary>
        public override void SetTime(GameObject actor, float time, float deltaTime)
        {
            if (actor != null)
            {
                if (time < 0)
                {
                    actor.SetActive(true);
                    TransparentUtil.SetTransparent(actor, 1);
                }
                else if (time >= 0 && time < Duration)
                {
                    actor.SetActive(true);
                    TransparentUtil.SetTransparent(actor, 1 - time / Duration);
                }
                else
                {
                    actor.SetActive(false);
                    TransparentUtil.SetTransparent(actor, 0);
                }
            }
        }

        public override void SetDefaults()
        {
            duration = 0.3f;
        }
    }
}
