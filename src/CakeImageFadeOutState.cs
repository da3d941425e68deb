/*
 * Fades an Image's material alpha to zero over the action's normalized time, keeping its RGB.
 */
using QuabeRex.Actions;
using UnityEngine;
using UnityEngine.UI;

//纹理图片状态
// ReSharper disable once CheckNamespace
internal class CakeImageFadeOutState : MTFiniteTimeActionState
{
    public CakeImageFadeOutState( MTFiniteTimeAction action, GameObject target )
        : base( action, target )
    {
        if( target != null )
        {
            var button = target.GetComponent<Image>();
            if( button != null )
            {
                // The Image gets its own material copy, so fading it leaves other users of the
                // original material untouched.
                _mat = new Material( button.material );
                button.material = _mat;
                ColorFrom = _mat.color;
            }
        }
    }

    protected Color ColorFrom { get; set; }

    public override void Update( float time )
    {
        if( _mat == null ) return;
        // Alpha moves linearly from its start value to 0; a start of 0.8 at time 0.5 gives 0.4.
        var newc = new Color(
            ColorFrom.r,
            ColorFrom.g,
            ColorFrom.b,
            ColorFrom.a + ( 0 - ColorFrom.a ) * time );
        _mat.color = newc;
    }

    private Material _mat;
}
