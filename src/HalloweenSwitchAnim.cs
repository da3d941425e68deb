/*
 * Halloween switch animation made of three Spine graphics (left, middle, right) that play the same
 * folding or unfolding clip together. Skins are set by one index across all three parts.
 * Completion is reported through the callbacks stored by the base class's SetCallback, hooked to
 * the right part when folding and to the left part when unfolding.
 */
using Spine.Unity;
using UnityEngine;

public class HalloweenSwitchAnim : LoadingAnimBase
{
    public SkeletonGraphic Left;
    public SkeletonGraphic Mid;
    public SkeletonGraphic Right;

    protected const string FoldingAnimName   = "tie";
    protected const string UnfoldingAnimName = "si";

    #region implemented abstract members of LoadingAnim

    private void Awake()
    {
        // Screens wider than 16:9 get every assigned part scaled up by 1.2; for example 2340x1080,
        // about 2.17, qualifies.
        if (Screen.width * 1.0f / Screen.height > 16 / 9f)
        {
            if (Left != null)
            {
                Left.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
            }
            if (Mid != null)
            {
                Mid.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
            }
            if (Right != null)
            {
                Right.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
            }
        }
    }

    public override LoadingAnimType LoadingType
    {
        get
        {
            return LoadingAnimType.HalloweenAnim;
        }
    }
    public override int GetSkinCount()
    {
        return Mathf.Min(Left.SkeletonData.Skins.Count, Mid.SkeletonData.Skins.Count, Right.SkeletonData.Skins.Count);
    }

    public override bool SetSkin(int skinIndex)
    {
        if (skinIndex < 0)
        {
            int count = GetSkinCount();
            // A negative index picks a random skin from 1 to count-1, never skin 0. With count 1,
            // Random.Range returns 1, which SetSkin then rejects.
            skinIndex = Random.Range(1, count);
        }
        return SetSkin(Left, skinIndex) && SetSkin(Mid, skinIndex) && SetSkin(Right, skinIndex);
    }

    private static bool SetSkin(SkeletonGraphic skeleton, int skinIndex)
    {
        if (skinIndex >= skeleton.SkeletonData.Skins.Count)
        {
            return false;
        }
        skeleton.Skeleton.SetSkin(skeleton.SkeletonData.Skins.Items[skinIndex]);
        return true;
    }

    public override void Play(bool isFolding)
    {
        string anim = isFolding ? FoldingAnimName : UnfoldingAnimName;
        // Both handlers are removed first, so repeated Play calls do not stack handlers or leave
        // one on the other part.
        Left.AnimationState.Complete -= _unfoldingCallback;
        Right.AnimationState.Complete -= _foldingCallback;
        if (isFolding)
        {
            Right.AnimationState.Complete += _foldingCallback;
        }
        else
        {
            Left.AnimationState.Complete += _unfoldingCallback;
        }
        Play(Left, anim);
        Play(Mid, anim);
        Play(Right, anim);
    }
    #endregion
}
