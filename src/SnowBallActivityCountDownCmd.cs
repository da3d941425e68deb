/*
 * Shows a Spine countdown animation in the middle of the grid view and ends the command when that
 * animation completes or after 3 seconds, whichever comes first. The constructor creates and
 * places the animation object, Start picks the skin for the current number and subscribes to
 * completion, and Done unsubscribes and destroys the object.
 */
using UnityEngine;
using Spine;
using Spine.Unity;
using QuabeRex.Utils;

/// <summary>
/// 圣诞节雪人活动倒计时
/// </summary>
public class SnowBallActivityCountDownCmd : BaseCommand
{
    private int _coundDownValue;
    private SkeletonAnimation _anim;
    private float _cmdTime;

    /// <summary>
    /// Loading happens here rather than in Start; if the prefab or its SkeletonAnimation is
    /// missing, Done is called at once and _anim stays null, so Start also finishes immediately.
    /// </summary>
    public SnowBallActivityCountDownCmd(int coundDownValue)
    {
        _coundDownValue = coundDownValue;

        GameObject prefab = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBallCountDown.prefab");
        if (prefab == null)
        {
            //找不到动画,强行跳过
            Done();
            return;
        }
        _anim = prefab.GetComponent<SkeletonAnimation>();
        if (_anim == null)
        {
            //找不到动画,强行跳过
            Done();
            return;
        }

        //add to EffectController to view
        if (_anim != null)
        {
            TransformUtil.AddChild(EffectController.Current.gridEffectsHolder, _anim.transform);

            //设置动画显示的位置 和 格子是对应的
            _anim.transform.localPosition = new Vector3(LevelController.Current.gridCamera.viewport.centerX, LevelController.Current.gridCamera.viewport.centerY, 0);
        }
    }

    public override void Start()
    {
        base.Start();

        // A non-positive value finishes the command without playing anything.
        if (_coundDownValue <= 0)
        {
            Done();
            return;
        }
        if (_anim == null)
        {
            Done();
            return;
        }

        ///设置倒计时时间
        _cmdTime = 3f;

        ///播放动画过程,显示倒计时 数字
        _anim.Skeleton.SetToSetupPose();
        // The skin name is the number as text, for example 3 selects the skin "3".
        _anim.Skeleton.SetSkin(_coundDownValue.ToString());
        _anim.AnimationState.SetAnimation(0, "animation", false);
        // Completion is the normal way out; the 3 second timer in Update is a fallback if the
        // event never fires.
        _anim.AnimationState.Complete += OnAnimCompleteDelegate;
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);

        _cmdTime -= deltaTime;

        // Once completion has called Done, this check keeps the timer from calling Done a second
        // time.
        if (_isDone)
        {
            return;
        }

        //Check Cmd Time
        if (_cmdTime <= 0)
        {
            Done();
        }
    }

    void OnAnimCompleteDelegate(TrackEntry trackEntry)
    {
        Done();
    }

    protected override void Done()
    {
        base.Done();


        _coundDownValue--;
        //清理动画过程
        if (_anim != null)
        {
            // Unsubscribing before destroying keeps the handler from staying attached after the
            // object is gone.
            _anim.AnimationState.Complete -= OnAnimCompleteDelegate;
            GameObject.Destroy(_anim.gameObject);
        }
    }
}
