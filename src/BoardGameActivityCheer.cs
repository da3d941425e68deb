/*
 * Drives the board piece: a head icon plus a SkeletonGraphic and a SkeletonAnimation that always
 * get the same animation name, keeping them in step. Init sets the head icon and zeroes both
 * spines' default mix, so each animation cuts in without blending. Move and MoveFinished return
 * the value SpineUtil gives for the SkeletonGraphic, which MoveFinished names as the duration.
 */
using UnityEngine;
using Spine.Unity;

public class BoardGameActivityCheer : MonoBehaviour
{
    [Tooltip("棋子Spine")][SerializeField] SkeletonGraphic _spine;
    [Tooltip("有骨骼Spine对象")][SerializeField] SkeletonAnimation _boneSpine;
    [Tooltip("棋子头像")][SerializeField] HeadIcon _headIcon;

    public void Init(string fbId, int avataId)
    {
        _headIcon.SetFaceBookId(fbId, Tracker.GetFacebookPicLocation.BoardGameActivity, avataId);

        _boneSpine.AnimationState.Data.defaultMix = 0;
        _spine.AnimationState.Data.defaultMix = 0;
        _boneSpine.CloseAutoCheck();
    }

    public void ShowAnim()
    {
        PlayAnim("open", false, 0);
    }

    public void HideAnim()
    {
        PlayAnim("close", false, 0);
    }

    public float Move(BoardGameActivitySideType fromType, BoardGameActivitySideType toType)
    {
        // move1_ keeps to one side, move2_ turns onto another. The suffix depends only on
        // fromType, and any other side falls to rd; e.g. LeftUp to LeftUp plays move1_ru.
        string animName = (fromType == toType ? "move1_" : "move2_");
        if (fromType == BoardGameActivitySideType.RightUp)
        {
            animName += "lu";
        }
        else if (fromType == BoardGameActivitySideType.LeftUp)
        {
            animName += "ru";
        }
        else if (fromType == BoardGameActivitySideType.RightBottom)
        {
            animName += "ld";
        }
        else
        {
            animName += "rd";
        }
        return PlayAnim(animName, false, 0);
    }

    public float MoveFinished()
    {
        float dur = PlayAnim("arrived", false, 0);
        AddAnim("still", false, 0);
        return dur;
    }

    private float PlayAnim(string animName, bool loop, float delay)
    {
        SpineUtil.PlayAnim(_boneSpine, animName, loop, delay);
        return SpineUtil.PlayAnim(_spine, animName, loop, delay);
    }

    private float AddAnim(string animName, bool loop, float delay)
    {
        SpineUtil.AddAnim(_boneSpine, animName, loop, delay);
        return SpineUtil.AddAnim(_spine, animName, loop, delay);
    }
}
