/*
 * Loops a crab animation. Each cycle places the skeleton at a random movePoints entry other than
 * the previous one, then queues out, a random still animation and in; when in completes, the cycle
 * repeats. Subscribing waits one frame after Awake through the coroutine.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;
using QuabeRex.Actions;

public class MapCrab : MapSortingOrderItem
{
    public SkeletonAnimation crabAnim;
    public Transform[] movePoints;
    private int lastStillIndex = -1;

    void Awake () {
        StartCoroutine (DelayInit ());
    }
    IEnumerator DelayInit(){
        yield return null;
        crabAnim.AnimationState.Complete += OnAnimComplete;
        PlayAnim ();
    }
    /// <summary>
    /// Unsubscribes so the animation state stops calling into a destroyed crab.
    /// </summary>
    void OnDestroy(){
        crabAnim.AnimationState.Complete -= OnAnimComplete;
    }
    void PlayAnim(){
        int randomIndex = MTRandom.GetRandomInt (0, movePoints.Length - 1);
        // Redraws until the spot differs from the last one used.
        while (randomIndex == lastStillIndex) {
            randomIndex = MTRandom.GetRandomInt (0, movePoints.Length - 1);
        }
        crabAnim.transform.position = movePoints [randomIndex].position;
        lastStillIndex = randomIndex;

        crabAnim.AnimationState.SetAnimation (0, "out", false);

        int randomStill = MTRandom.GetRandomInt (0, 3);
        string stillAnimName = "stillA";
        // A value of 0 picks stillA, 1 picks stillB, and any other value picks stillC.
        switch (randomStill) {
        case 0:
            stillAnimName = "stillA";
            break;
        case 1:
            stillAnimName = "stillB";
            break;
        default:
            stillAnimName = "stillC";
            break;
        }
        crabAnim.AnimationState.AddAnimation (0, stillAnimName, false, 0);
        crabAnim.AnimationState.AddAnimation (0, "in", false, 0);
    }
    void OnAnimComplete(Spine.TrackEntry trackEntry){
        if (trackEntry.animation.Name == "in") {
            PlayAnim ();
        }
    }
}
