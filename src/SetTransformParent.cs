/*
 * Actor event that reparents the actor under the transform held by a TransformItem. Awake creates
 * that item if none is serialized and initializes it with the cutscene.
 */
using CinemaDirector;
using QuabeRex.Utils;
using UnityEngine;

[CutsceneItem("Transform", "SetParent", CutsceneItemGenre.ActorItem, CutsceneItemGenre.TransformItem)]
public class SetTransformParent : CinemaActorEvent
{
    [SerializeField]
    private TransformItem item;

    void Awake()
    {
        if(item == null)
        {
            item = gameObject.AddComponent<TransformItem>();
        }

        try
        {
            // Any exception during initialization is swallowed here, so item may stay
            // uninitialized until Initialize runs again.
            Initialize();
        }
        catch { }
    }

    public override void Initialize()
    {
        base.Initialize();
        item.Init(Cutscene);
    }

    public override void Trigger(GameObject actor)
    {
        // Nothing happens until the TransformItem has resolved a target.
        if (actor != null && item.item != null)
        {
            item.item.AddChild(actor.transform, true);
        }

    }
}
