/*
 * Cutscene actor event that deactivates its actor on trigger and activates it on reverse. Through
 * IRevertable, CacheState records each actor's current activeSelf so the revert system can restore
 * it. The editor revert mode defaults to None and the runtime mode to Finalize.
 */
using CinemaDirector.Helpers;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem("Game Object", "Disable", CutsceneItemGenre.ActorItem)]
    public class DisableGameObject : CinemaActorEvent, IRevertable
    {
        public RevertMode EditorRevertMode
        {
            get { return editorRevertMode; }
            set { editorRevertMode = value; }
        }

        [SerializeField]
        private RevertMode editorRevertMode = RevertMode.None;

        public RevertMode RuntimeRevertMode
        {
            get { return runtimeRevertMode; }
            set { runtimeRevertMode = value; }
        }

        [SerializeField]
        private RevertMode runtimeRevertMode = RevertMode.Finalize;

        public RevertInfo[] CacheState()
        {
            // Null entries are skipped, so the array can be shorter than the actor list.
            var actors = new List<Transform>(GetActors());

            var revertInfos = new List<RevertInfo>();
            for (int i = 0; i < actors.Count; ++i)
            {
                var actor = actors[i];
                if (actor == null)
                    continue;
                
                // Stores the actor's own active flag, not its hierarchy state, as the value to
                // replay through SetActive.
                revertInfos.Add(new RevertInfo(this, actor.gameObject, "SetActive", actor.gameObject.activeSelf));
            }
            return revertInfos.ToArray();
        }

        public override void Trigger(GameObject actor)
        {
            if(actor!=null)
                actor.SetActive(false);
        }

        public override void Reverse(GameObject actor)
        {
            if (actor != null)
                actor.SetActive(true);
        }
    }
}
