/*
 * Map item for the guitar streak activity; a static reference to the live instance lets other code
 * have its NPC, when one is assigned, play the level-succeeded animation.
 */
using UnityEngine;

public class GuitarStreakActivityMapItem : ActivityMapBaseController
{
    [SerializeField]
    private GuitarNPCController guitarNPC;
    public static GuitarStreakActivityMapItem Instance
    {
        get;
        private set;
    }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Instance = null;
    }

    public void PlayLevelSucceedAnim()
    {
        if(guitarNPC != null)
        {
            guitarNPC.PlayLevelSucceedAnim();
        }
    }

}
