/*
 * Gives a cell's object access to the Spine SkeletonAnimation beneath it. ShowAnim plays an
 * animation and UpdateSkin applies a skin. Each first looks up the component if it is not yet
 * cached, then registers that object with the level's grid mask.
 */
using QuabeRex.Utils;
using Spine.Unity;
using UnityEngine;

public class JamView : MonoBehaviour
{
    public CellModel model;

    SkeletonAnimation _anim;
    public SkeletonAnimation anim
    {
        get
        {
            return _anim;
        }
    }

    public void ShowAnim(string animName, bool loop = false, float startTime = 0)
    {
        UpdateAnim();
        if (_anim != null)
        {
            _anim.gameObject.ShowSpineAnim(animName, loop, startTime);
            LevelController.Current.gridMask.MaskGameObject(_anim.gameObject);
        }
    }

    public void UpdateSkin(string skinName)
    {
        UpdateAnim();
        if (_anim != null)
        {
            _anim.gameObject.InitSpineAnim(skinName, null, false);
            LevelController.Current.gridMask.MaskGameObject(_anim.gameObject);
        }
    }

    /// <summary>
    /// Caches the first SkeletonAnimation found in the children. If there is none, both public
    /// calls do nothing.
    /// </summary>
    private void UpdateAnim()
    {
        if (_anim == null)
        {
            _anim = gameObject.GetComponentInChildren<SkeletonAnimation>();
        }
    }
}
