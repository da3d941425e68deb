/*
 * Actor event that sets the active flag of the actor's current skin, taken from its
 * MapEnviromentObject at CurrentSkinIndex. It does nothing if the component or the skin is
 * missing.
 */
using CinemaDirector;
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem("MapEnvironmentObject", "Set Curr Skin Active", CutsceneItemGenre.ActorItem)]
    public class MapEnvironmentObjectSetCurrSkinActive : CinemaActorEvent
    {
        /// <summary>
        /// Value applied to the skin object; false hides it.
        /// </summary>
        public bool active = false;
        public override void Trigger(GameObject actor)
        {
            var obj = actor.GetComponent<MapEnviromentObject>();
            if (obj != null)
            {
                var skin = obj.GetSkin(obj.CurrentSkinIndex);
                if (skin != null)
                    skin.SetActive(active);
            }
        }
    }
}
