/*
 * Timed fade-out action for a cake image that cannot be reversed; starting it on a target creates
 * a CakeImageFadeOutState for that target.
 */
using QuabeRex.Actions;
using System;
using UnityEngine;

class CakeImageFadeOut : MTFiniteTimeAction
{
    public CakeImageFadeOut(float duration) : base(duration)
    {
    }
    public override MTFiniteTimeAction Reverse()
    {
        throw new NotSupportedException();
    }
    protected internal override MTActionState StartAction(GameObject target)
    {
        return new CakeImageFadeOutState(this, target);
    }
    
}
