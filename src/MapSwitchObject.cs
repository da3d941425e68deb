/*
 * Drives a map object as a two-state switch using Spine animations: steady off and on loops, plus
 * one-shot transitions between them. Each skin's SkeletonAnimation components are collected once
 * and cached by skin index. A click starts the matching transition. The first valid skeleton's
 * completion event then moves all of them to the steady state, and Step counts down an optional
 * timer that switches the object back off.
 */
using UnityEngine;
using QuabeRex.Actions;
using System.Collections.Generic;
using Spine;
using Spine.Unity;

public class MapSwitchObject : MapEnviromentObject
{

    /// <summary>
    /// Seconds the switch stays on before turning itself off. Zero or negative disables the timer,
    /// since Step only counts while the remaining time is positive.
    /// </summary>
    public float autoOffTimeLength = -1;

    public string offAnimName = "still_off";
    public string onAnimName = "still_on";
    public string offToOnAnimName = "on";
    public string onToOffAnimName = "off";
    public bool isDefaultOff = true;

    /// <summary>
    /// Keyed by skin index. Null values are stored too, so a skin with no usable skeleton is not
    /// searched again.
    /// </summary>
    private Dictionary<int, List<SkeletonAnimation>> _skeletonAnimations = new Dictionary<int, List<SkeletonAnimation>>();

    private float _autoOffTimeLeft;
    private List<SkeletonAnimation> _currSkeletonAnimations;
    public  override void SetSkin (int index)
    {
        base.SetSkin(index);

        // A missing or inactive skin leaves no current skeletons, so clicks and timers then do
        // nothing.
        if (index >=0 && CurrSkin != null && CurrSkin.activeSelf)
        {
            if (!_skeletonAnimations.ContainsKey(index))
            {
                var skeletonAnimations = CurrSkin.GetComponentsInChildren<SkeletonAnimation>();
                if (skeletonAnimations.Length > 0)
                {
                    _currSkeletonAnimations = new List<SkeletonAnimation>();
                    SkeletonAnimation sa = null;
                    for (int i = 0; i < skeletonAnimations.Length; i++)
                    {
                        if (skeletonAnimations[i] == null ||skeletonAnimations[i].AnimationState == null )
                        {
                            MTDebug.LogError("[MapSwitchObject]SetSkin: id = " + id + ", index = " + index
                                + "Error! 动画为空"
                                );
                            continue;


                        }

                        // Only the first valid skeleton subscribes to completion, so each
                        // transition chains once even when several skeletons play it.
                        if (sa == null)
                        {
                            sa = skeletonAnimations[i];
                            sa.AnimationState.Complete += OnAnimComplete;
                        }

                        _currSkeletonAnimations.Add(skeletonAnimations[i]);
                    }

                    if (_currSkeletonAnimations.Count == 0)
                        _currSkeletonAnimations = null;


                }
                else
                {
                    _currSkeletonAnimations = null;
                }

                _skeletonAnimations.Add(index, _currSkeletonAnimations);

            }
            else
            {
                _currSkeletonAnimations = _skeletonAnimations[index];
            }

            // Every SetSkin call resets the switch to its default steady animation, cached skins
            // included.
            if (isDefaultOff)
            {
                PlaySwitchAnim(offAnimName);
            }
            else
            {
                PlaySwitchAnim(onAnimName);
            }

        }
        else
        {
            _currSkeletonAnimations = null;
        }
    }

    public override void Step ()
	{
		base.Step ();
        // Example: with autoOffTimeLength 3, entering the on state sets 3; once frame times add up
        // to 3 seconds, the value reaches 0 or below and the on-to-off transition plays once.
        if (_autoOffTimeLeft > 0)
        {
            _autoOffTimeLeft -= Time.deltaTime;
            if (_autoOffTimeLeft <= 0)
            {
                PlaySwitchAnim(onToOffAnimName);
            }
        }
	}

    public override void OnClick()
    {
        if (_currSkeletonAnimations != null)
        {
            // State is read from the first skeleton only, and "strike" counts as off. A click
            // during a transition matches neither steady name, so the switch ignores it, though
            // the base click still runs.
            if (_currSkeletonAnimations[0].AnimationName == offAnimName || _currSkeletonAnimations[0].AnimationName == "strike")
            {
                PlaySwitchAnim(offToOnAnimName);
            }
            else if (_currSkeletonAnimations[0].AnimationName == onAnimName)
            {
                PlaySwitchAnim(onToOffAnimName);
            }
        }

        base.OnClick();
    }

    /// <summary>
    /// Completing a transition starts the matching steady animation; steady animations chain to
    /// nothing.
    /// </summary>
    public void OnAnimComplete(TrackEntry trackEntry)
    {
        if (trackEntry.animation.Name == offToOnAnimName)
        {
            PlaySwitchAnim(onAnimName);
        }
        else if (trackEntry.animation.Name == onToOffAnimName)
        {
            PlaySwitchAnim(offAnimName);
        }
    }

    private void PlaySwitchAnim(string name)
    {
        if (_currSkeletonAnimations !=null)
        {
            foreach (var skeletonAnimation in _currSkeletonAnimations)
            {
                // Clearing the name first makes the assignment below restart the animation even
                // when the same name is set again.
                skeletonAnimation.AnimationName = string.Empty;
                if (name == onAnimName)
                {
                    // Only the steady on animation loops and restarts the auto-off timer.
                    _autoOffTimeLeft = autoOffTimeLength;
                    skeletonAnimation.loop = true;
                }
                else
                {
                    skeletonAnimation.loop = false;
                }
                skeletonAnimation.Skeleton.SetToSetupPose();
                skeletonAnimation.AnimationName = name;
                // Applies the new pose at once instead of showing the old pose until the next
                // update.
                skeletonAnimation.Update(0);
                skeletonAnimation.LateUpdate();
            }
        }
    }
}
