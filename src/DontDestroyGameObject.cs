/*
 * Actor event that tags the actor with a DontDestroyTransformItem marker. The marker is added only
 * when absent, so repeated triggers do not stack copies.
 */
using CinemaDirector;
using UnityEngine;

[CutsceneItem("Game Object", "DontDestroy", CutsceneItemGenre.ActorItem)]
public class DontDestroyGameObject : CinemaActorEvent
{
    public override void Trigger(GameObject actor)
    {
        if(actor!=null)
        {
            var item = actor.GetComponent<DontDestroyTransformItem>();
            if(item == null)
            {
                actor.AddComponent<DontDestroyTransformItem>();
            }
        }
    }   
}

/// <summary>
/// Has no members; only its presence on an object matters.
/// </summary>
public class DontDestroyTransformItem : MonoBehaviour { }
