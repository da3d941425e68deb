/*
 * Cutscene actor event that switches off one component on the actor and switches it back on when
 * the cutscene runs in reverse. Both directions find the component by the runtime type of the
 * configured Behaviour and set its "enabled" property through reflection.
 */
using CinemaDirector;
using System.Reflection;
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem("Game Object", "Disable Behaviour", CutsceneItemGenre.ActorItem)]
    public class DisableBehaviour : CinemaActorEvent
    {
        public Component Behaviour;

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

        public override void Trigger(GameObject actor)
        {
            // Behaviour must be assigned. Only its type is used, so this acts on the first
            // component of that type on the actor, not on the assigned instance.
            Component behaviourWithname = actor.GetComponent(Behaviour.GetType());
            if (behaviourWithname != null)
            {
                // Component itself has no enabled flag, so the property is looked up on the
                // concrete type.
                PropertyInfo property = CinemaSuite.Common.ReflectionHelper.GetProperty(Behaviour.GetType(), "enabled");
                property.SetValue(behaviourWithname, false, null);
            }
        }

        public override void Reverse(GameObject actor)
        {
            Component behaviourWithname = actor.GetComponent(Behaviour.GetType());
            if (behaviourWithname != null)
            {
                PropertyInfo property = CinemaSuite.Common.ReflectionHelper.GetProperty(Behaviour.GetType(), "enabled");
                property.SetValue(behaviourWithname, true, null);
            }
        }
    }
}
