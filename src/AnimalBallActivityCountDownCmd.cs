/*
 * Shows a countdown number as a Spine animation centred in the grid camera's viewport. The
 * constructor loads the prefab and parents it under the grid effects holder. Start picks the skin
 * named after the number and plays it once. The command ends when the animation completes or after
 * three seconds, whichever comes first, and then destroys the object.
 */
using UnityEngine;
using Spine;
using Spine.Unity;
using QuabeRex.Utils;

public class AnimalBallActivityCountDownCmd : BaseCommand
{
    private int _coundDownValue;//计时
    private SkeletonAnimation _anim;
    /// <summary>
    /// Time left before the command ends anyway, in case the completion event never arrives.
    /// </summary>
    private float _cmdTime;
    public AnimalBallActivityCountDownCmd(int coundDownValue)
    {
        _coundDownValue = coundDownValue;
        GameObject prefab = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/Activity/AnimalBallEvent/AnimalBallCountDown.prefab", true, true);
        if (prefab == null)
        {
            Done();
            return;
        }
        _anim = prefab.GetComponent<SkeletonAnimation>();
        if (_anim == null)
        {
            Done();
            return;
        }
        if (_anim != null)
        {
            EffectController.Current.gridEffectsHolder.AddChild(_anim.transform);
            _anim.transform.localPosition = new Vector3(LevelController.Current.gridCamera.viewport.centerX, LevelController.Current.gridCamera.viewport.centerY,0);
        }
    }
    public override void Start()
    {
        base.Start();
        if (_coundDownValue <= 0)
        {
            Done();
            return;
        }
        else if (_anim == null)
        {
            Done();
            return;
        }

        _cmdTime = 3f;
        _anim.Skeleton.SetToSetupPose();
        // Skins are named by number, so a countdown value of 3 selects the skin "3".
        _anim.Skeleton.SetSkin(_coundDownValue.ToString());
        _anim.AnimationState.SetAnimation(0, "animation", false);

        _anim.AnimationState.Complete += OnAnimCompleteDelegate;
    }
    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        _cmdTime -= deltaTime;
        if (_isDone) return;
        if (_cmdTime <= 0)
            Done();
    }
    void OnAnimCompleteDelegate(TrackEntry trackEntry)
    {
        Done();
    }

    protected override void Done()
    {
        base.Done();
        _coundDownValue --;
        if (_anim != null)
        {
            // Detaches the completion handler so it no longer calls Done, then removes the
            // animation object.
            _anim.AnimationState.Complete -= OnAnimCompleteDelegate;
            GameObject.Destroy(_anim.gameObject);
        }
    }
}
