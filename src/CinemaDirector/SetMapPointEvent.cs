/*
 * Cutscene event that, in play mode only, hands the actor's MapPoint component to
 * MapManager.Current as NextPoints; an actor without a MapPoint changes nothing.
 */
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem("Navigation", "Trigger MapPointEvent", CutsceneItemGenre.TransformItem)]
    public class SetMapPointEvent : CinemaActorEvent
    {
        public override void Trigger(GameObject actor)
        {
            if (Application.isPlaying == false)
            {
                return;
            }

            MapPoint point = actor.GetComponent<MapPoint>();
            if (point != null)
            {
                MapManager.Current.NextPoints = point;
            }
        }
    }
}
