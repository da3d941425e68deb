/*
 * Spawns a colored bubble particle under the holder and removes it after the flight plus a short
 * delay.
 */
using UnityEngine;
using QuabeRex.Utils;
using QuabeRex.Actions;

public class FlyMobAnimParticleController : MonoBehaviour {

    //particle anim holder
    public GameObject flyParticleHolder;

    //particle delay
    private float landDestoryDelay = 0.5f;

    public void OnShowFlyAnim(ElementColor color, float flyTimeLength)
    {
        // The prefab name ends in the color's integer value.
        GameObject bubbleObj = AssetUtility.InstantiatePrefab("Effects/Particle/fly_mob/FlyMob_bubble_" + (int)color, true, true, true);
        bubbleObj.transform.localPosition = Vector3.zero;
        flyParticleHolder.transform.AddChild(bubbleObj.transform,false);
        bubbleObj.RunAction(new MTSequence(new MTDelayTime(flyTimeLength + landDestoryDelay), new MTDestroy(0f)));
    }
}
