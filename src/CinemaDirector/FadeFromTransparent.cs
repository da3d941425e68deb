/*
 * Cutscene action that fades an actor and its descendants in from fully transparent to opaque over
 * the item's duration. Trigger activates the actor, swaps each "HOP/Diffuse" material instance
 * under it to a transparent shader loaded through AssetBundleManager, records the old shader in
 * primitiveShader and sets alpha 0. UpdateTime forwards to SetTime, which maps the timeline
 * position to an alpha. End, also reached through Stop, makes the actor opaque and puts the
 * recorded shaders back. CacheState lets the revert system snapshot alpha and active state through
 * TransparentUtil.
 */
using UnityEngine;
using System.Collections.Generic;
using CinemaDirector.Helpers;
using QuabeRex.Utils;

namespace CinemaDirector
{
    [CutsceneItem("Renderer", "Fade From Transparent", CutsceneItemGenre.ActorItem)]
    public class FadeFromTransparent : CinemaActorAction, IRevertable
    {
        /// <summary>
        /// Each swapped material instance mapped to the shader it had before, so End can put it
        /// back. Created on the first Trigger and kept, so a repeated Trigger keeps the originals.
        /// </summary>
        private Dictionary<Material, Shader> primitiveShader;

        /// <summary>
        /// editorRevertMode has no initializer, so it starts at the enum's default value, unlike
        /// the runtime mode.
        /// </summary>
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

        /// <summary>
        /// Outside play mode TransparentUtil.GetMaterial returns null, so every actor is skipped
        /// and the array comes back empty.
        /// </summary>
        public RevertInfo[] CacheState()
        {
            return TransparentUtil.GetReverts(this, GetActors());
        }

        public override void Trigger(GameObject actor)
        {
            if (actor != null)
            {
                actor.SetActive(true);
                if (primitiveShader == null)
                {
                    primitiveShader = new Dictionary<Material, Shader>();
                }
                //Change the material shader to transparent if it is HOP/Diffuse
                var renderers = actor.GetComponentsInChildren<Renderer>();
                foreach (var renderer in renderers)
                {
                    // Reading renderer.material gives this renderer its own material instance, so
                    // the swap touches only this object and that instance is the restore key; once
                    // swapped, the name no longer matches, so a repeated Trigger leaves the stored
                    // original alone.
                    if (renderer != null && renderer.material.shader.name == "HOP/Diffuse")
                    {
                        primitiveShader[renderer.material] = renderer.material.shader;
                        renderer.material.shader = AssetBundleManager.Instance.LoadAsset<Shader>("Assets/Art/AbResources/Shader/Hop_Transparent.shader");
                    }
                }
                TransparentUtil.SetTransparent(actor, 0);
            }     
        }

        public override void UpdateTime(GameObject actor, float time, float deltaTime)
        {
            SetTime(actor, time, deltaTime);
        }

        public override void End(GameObject actor)
        {
            if (actor != null)
            {
                actor.SetActive(true);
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

        public override void ReverseTrigger(GameObject Actor)
        {

        }

        /// <summary>
        /// ReverseEnd re-runs Trigger, which reactivates the actor, re-swaps any remaining
        /// HOP/Diffuse materials and resets alpha to 0.
        /// </summary>
        public override void ReverseEnd(GameObject Actor)
        {
            Trigger(Actor);
        }

        /// <summary>
        /// Does nothing outside play mode. Before the start the actor is hidden at alpha 0; inside
        /// the item alpha is time / Duration, so with a duration of 0.3, time 0.15 gives 0.5; at or
        /// after Duration the actor is shown fully opaque.
        /// </summary>
        public override void SetTime(GameObject actor, float time, float deltaTime)
        {
            if (actor == null || !Application.isPlaying)
            {
                return;
            }

            if(time < 0)
            {
                actor.SetActive(false);
                TransparentUtil.SetTransparent(actor, 0);
            }
            else if (time >= 0 && time < Duration)
            {
                actor.SetActive(true);
                TransparentUtil.SetTransparent(actor, time / Duration);
            }
            else
            {
                actor.SetActive(true);
                TransparentUtil.SetTransparent(actor, 1);
            }
        }

        public override void SetDefaults()
        {
            duration = 0.3f;
        }


    }
}
