/*
 * Plays Spine animations and skins for a border, looking up the child SkeletonAnimation lazily and
 * doing nothing if none exists.
 */
using UnityEngine;
using QuabeRex.Utils;
using Spine.Unity;

public class BorderView : MonoBehaviour
{
    public BorderModel model;

    private SkeletonAnimation _anim;

    public void ShowAnim(string animName, bool loop = false, float startTime = 0f)
    {
        UpdateAnim();

        if (_anim != null)
        {
            _anim.gameObject.ShowSpineAnim(animName, loop, startTime);
        }
    }

    public void UpdateSkin(string skinName)
    {
        UpdateAnim();

        if (_anim != null)
        {
            _anim.gameObject.InitSpineAnim(skinName);
        }
    }

    private void UpdateAnim()
    {
        // Caches the first animation found; the search repeats on later calls only while none has
        // been found.
        if (_anim == null)
        {
            _anim = gameObject.GetComponentInChildren<SkeletonAnimation>();
        }
    }
}
