/*
 * Base for loading and map-switch animations: a type tag, skin hooks that default to a single
 * skin, stored fold and unfold completion callbacks, and a helper that restarts a clip on a Spine
 * graphic.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

public class LoadingAnimBase : MonoBehaviour
{
    public SkeletonGraphic midPic;

    protected Spine.AnimationState.TrackEntryDelegate _foldingCallback;
    protected Spine.AnimationState.TrackEntryDelegate _unfoldingCallback;

    /// <summary>
    /// The decorated spine. 切换地图时会有一个额外的展示动画  你知道的，万年不过时的的梦回童年的大饼乾坤圈美少女战士大白兔奶糖，额 无价之宝
    /// </summary>
    public SkeletonGraphic decoratedSpine;

    public enum LoadingAnimType
    {
        LoadingAnim            = 0,
        MapSwitchAnim          = 1,
        HalloweenAnim          = 2,
        BeachAnim              = 3,
        HardLevelAnim          = 4,
    }

    public virtual LoadingAnimType LoadingType
    {
        get { return LoadingAnimType.LoadingAnim; }
    }

    public virtual int GetSkinCount()
    {
        return 1;
    }

    public virtual bool SetSkin(int skinIndex)
    {
        return true;
    }

    public virtual void SetCallback(Spine.AnimationState.TrackEntryDelegate foldingCallback, Spine.AnimationState.TrackEntryDelegate unfoldingCallback)
    {
        _foldingCallback   = foldingCallback;
        _unfoldingCallback = unfoldingCallback;
    }

    public virtual void Play(bool isFolding)
    {
    }

    protected void Play(SkeletonGraphic skeleton, string anim)
    {
        // Plays on track 0 without looping; Update(0) applies the new clip right away instead of
        // waiting for the next frame.
        skeleton.AnimationState.SetAnimation(0, anim, false);
        skeleton.Update(0);
    }

    public static int GetRandomAnimIndex(LoadingAnimType type, int oldIndex)
    {
        // Picks from 1 to limit-1 and swaps a repeat of oldIndex for limit. For LoadingAnim with
        // limit 4 and old index 2, a roll of 2 becomes 4, so results are 1, 3 or 4; other types
        // always get 1.
        int limit = 1; //1-3
        switch (type)
        {
            case LoadingAnimType.LoadingAnim:
                limit = 4;
                break;
        }

        int animType = Random.Range(1, limit);
        // 上一次的动画不再重复
        if (animType == oldIndex)
        {
            animType = limit;
        }
        return animType;
    }
}
