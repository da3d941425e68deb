/*
 * Makes the object's CanvasGroup, if it has one, ignore raycasts while the tutorial step runs, and
 * sets it back to blocking on End.
 */
using UnityEngine;

public class TutorialedObjTaskAds : TutorialedObj {

    public override void Begin()
    {
        base.Begin();
        CanvasGroup group = GetComponent<CanvasGroup>();
        if (group != null)
            group.blocksRaycasts = false;
    }

    public override void End()
    {
        base.End();
        CanvasGroup group = GetComponent<CanvasGroup>();
        if(group != null)
            group.blocksRaycasts = true;
    }



}
