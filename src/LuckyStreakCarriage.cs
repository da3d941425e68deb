/*
 * Controls the lucky streak carriage on the map. Awake registers it as the static instance and
 * OnDestroy clears it. It loops the "still" animation on start and on enable. A click plays
 * "enter" once, then runs the given callback and returns to "still". While IsVisible is false,
 * every animation call does nothing.
 */
using System;
using UnityEngine;

public class LuckyStreakCarriage : ActivityMapBaseController {
    public Spine.Unity.SkeletonAnimation spine;
    public Spine.Unity.SkeletonAnimation spine1;

    public static LuckyStreakCarriage instance { get; private set; }
    public Action onClickAnimComplete = null;
    public bool IsVisible = true;
    protected void Awake() {
        base.Awake();
        instance = this;
    }

    void Start() {
        PlayStillAnim();
    }

    void OnEnable() {
        PlayStillAnim();
    }

    public void PlayClickAnim(Action OnComplete) {
        if (!IsVisible) {
            return;
        }

        onClickAnimComplete = OnComplete;
        // The handler is attached on each click and detached in OnClickAnimComplete.
        spine.AnimationState.Complete += OnClickAnimComplete;
        spine.AnimationState.SetAnimation(0, "enter", false);
    }

    void OnClickAnimComplete(Spine.TrackEntry trackEntry) {
        if (!IsVisible) {
            return;
        }

        spine.AnimationState.Complete -= OnClickAnimComplete;

        // The callback is cleared after it runs, so each click's callback fires at most once.
        if (onClickAnimComplete != null) {
            onClickAnimComplete();
            onClickAnimComplete = null;
        }

        PlayStillAnim();
    }

    public void PlayStillAnim() {
        if (!IsVisible) {
            return;
        }

        if (spine != null && spine.AnimationState != null) {
            spine.AnimationState.SetAnimation(0, "still", true);
        }
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        instance = null;
    }
}
