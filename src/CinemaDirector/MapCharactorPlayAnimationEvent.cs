/*
 * Actor event that plays the state named in StateName on the actor's MapCharactorObject when
 * triggered. Actors without that component are ignored.
 */
using CinemaDirector;
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem("Character", "PlayAnimationEvent", CutsceneItemGenre.CharacterItem)]
    public class MapCharactorPlayAnimationEvent : CinemaActorEvent
    {
        public string StateName;
        public override void Trigger(GameObject actor)
        {
            var obj = actor.GetComponent<MapCharactorObject>();
            if (obj == null)
                return;
            obj.PlayAnim(StateName, false, 0f);
        }
    }
}
