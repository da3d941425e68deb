/*
 * Loading animation for map switching that plays "in" when folding and "out" when unfolding on one
 * Spine graphic. Completion goes to the base class's folding or unfolding callback.
 */
using Spine.Unity;
using UnityEngine;

public class MapSwitchAnim : LoadingAnimBase
{
    public SkeletonGraphic Anim;
    protected const string FoldingAnimName = "in";
    protected const string UnfoldingAnimName = "out";

    public override LoadingAnimType LoadingType
    {
        get { return LoadingAnimType.MapSwitchAnim; }
    }

    
    private void Awake()
    {
    }

    public override void Play(bool isFolding)
    {
        var animName = isFolding ? FoldingAnimName : UnfoldingAnimName;
        
        // Both handlers are removed first, so repeated Play calls leave exactly one completion
        // handler attached.
        Anim.AnimationState.Complete -= _unfoldingCallback;
        Anim.AnimationState.Complete -= _foldingCallback;

        if (isFolding)
        {
            Anim.AnimationState.Complete += _foldingCallback;
        }
        else
        {
            Anim.AnimationState.Complete += _unfoldingCallback;
        }
            
        Play(Anim, animName); 
    }


}
