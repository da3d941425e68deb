/*
 * Plays a level-specific Spine intro and then a looping idle animation for the snowball start box.
 * The object is hidden for levels below zero, for levels above the configured snowMaxLv, or when
 * no animation is assigned. FadeAway plays the matching outro for the level given to the last
 * Refresh.
 */
using UnityEngine;
using QuabeRex;
using Spine.Unity;
using Spine;

public class SnowBallStartBoxUI : MonoBehaviour
{
    [SerializeField]
    SkeletonGraphic _anim;
    int _level;

    public void Refresh(int level)
    {
        _level = level;
        if (level < 0)
        {
            this.gameObject.SetActive(false);
            return;
        }

        if (level > SnowBallActivityConfig.Instance.staticItem.snowMaxLv)
        {
            this.gameObject.SetActive(false);
            return;
        }

        if (_anim == null)
        {
            this.gameObject.SetActive(false);
            return;
        }

        this.gameObject.SetActive(true);
        if (_anim.AnimationState == null)
        {
            MTDebug.LogError("_anim.AnimationState is null");
            return;
        }
        // Level 2 plays "lv2_In" once, then the queued "lv2" loops. Update(0) applies the first
        // frame at once.
        _anim.AnimationState.SetAnimation(0, string.Format("lv{0}_In", level), false);
        _anim.AnimationState.AddAnimation(0, "lv" + level, true, 0);

        _anim.Update(0);
    }

    public void FadeAway()
    {
        if (_anim != null && this.gameObject.activeInHierarchy)
        {
            _anim.AnimationState.SetAnimation(0, string.Format("lv{0}_Out", _level), false);
        }
    }
}
