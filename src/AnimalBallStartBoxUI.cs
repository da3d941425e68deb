/*
 * Shows the start-box Spine animation for a ball level. Refresh hides the object for a negative
 * level, a level above the configured ballMaxLv or a missing skeleton; otherwise it plays lv{n}_In
 * once and then loops lv{n}. FadeAway plays lv{n}_Out for the last level passed to Refresh.
 */
using QuabeRex.Utils;
using UnityEngine;
using Spine.Unity;

public class AnimalBallStartBoxUI : MonoBehaviour
{
    [SerializeField]
    SkeletonGraphic _anim;
    int _level;

    public void Refresh(int level)
    {
        _level = level;
        if (level < 0)
        {
            gameObject.SetActive(false);
            return;
        }
        if (level > AnimalBallActivityConfig.Instance.staticItem.ballMaxLv)
        {
            gameObject.SetActive(false);
            return;
        }
        if (_anim == null)
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);
        if (_anim.AnimationState == null)
        {
            MTDebug.LogError("_anim.AnimationState is null");
            return;
        }
        _anim.AnimationState.SetAnimation(0, string.Format("lv{0}_In", level), false);
        _anim.AnimationState.AddAnimation(0, "lv" + level, true, 0);
        // Update(0) applies the new animation's first pose in this frame.
        _anim.Update(0);
    }

    public void FadeAway()
    {
        if (_anim != null && gameObject.activeInHierarchy)
        {
            _anim.AnimationState.SetAnimation(0, string.Format("lv{0}_Out", _level), false);
        }
    }
}
