/*
 * Actor event that switches the actor's MapObject to the skin at index. It can also store that
 * index as the user's current skin for the object's skinId.
 */
using CinemaDirector;
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem("MapEnvironmentObject", "Set Skin", CutsceneItemGenre.ActorItem)]
    public class MapEnvironmentObjectSetSkin : CinemaActorEvent
    {
        public int index;
        public bool changeUserModel = false;
        public override void Trigger(GameObject actor)
        {
            var obj = actor.GetComponent<MapObject>();
            if (obj != null)
            {
                // The user skin status is written only when changeUserModel is set and a current
                // MapManager exists. It is updated before SetSkin is applied.
                if (changeUserModel && MapManager.Current != null)
                    MapManager.Current.User.GetSkinStatus(obj.MapObjectItem.skinId, true).CurrSkin = index;
                obj.SetSkin(index);
            }
        }
    }
}
