/*
 * Plays the animal ball activity's level-reward animation on a Spine skeleton and shows a title
 * with the ball count, either a promotion title or a full-level title. Init reads the current ball
 * level and count from the activity controller and clamps them. SetStatueIn queues the intro,
 * transition and looping level animations. Completion callbacks then move the base state from In
 * to Still and from Out to Over, while Spine events and track starts play matching sounds.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
using System;

public class AnimalBallActivityLvRewardUI : ActivityLvRewardUI
{
    [SerializeField]
    private SkeletonGraphic _animMachine;

    [SerializeField]
    private CanvasGroupFade _promoteTitleFade;
    [SerializeField]
    private CanvasGroupFade _fullTitleFade;
    [SerializeField]
    private UITextLanguage _promoteTitle;
    [SerializeField]
    private UITextLanguage _fullTitle;

    private CanvasGroupFade _currentTitleFade;
    private UITextLanguage _currentTitle;

    private int _animalLevel;
    private int _newLevel;
    private int _animalBallCount;

    private void OnDestroy()
    {
        // Removes the Complete handler that Init added, so the animation state no longer calls
        // back into a destroyed component.
        _animMachine.AnimationState.Complete -= OnAnimCompelete;
    }

    public override void Init(Action inOver, Action outOver)
    {
        base.Init(inOver, outOver);

        _animMachine.AnimationState.Complete += OnAnimCompelete;

        ActivityController controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<AnimalBallActivityController>(ActivityType.AnimalballEvent, false);
        // If no controller is found, the three level and count fields keep their default of 0.
        if (controller != null && controller is AnimalBallActivityController)
        {
            _animalLevel = (controller as AnimalBallActivityController).GetBallLevel(true);
            if (_animalLevel < 0)
            {
                _animalLevel = 0;
            }
            else if (_animalLevel > AnimalBallActivityConfig.Instance.staticItem.ballMaxLv)
            {
                _animalLevel = AnimalBallActivityConfig.Instance.staticItem.ballMaxLv;
            }

            // The next level is capped at the maximum. For example, if ballMaxLv were 3 and the
            // level is already 3, _newLevel stays 3, so the Out animation and the loop use the
            // same level.
            _newLevel = _animalLevel + 1;
            if (_newLevel > AnimalBallActivityConfig.Instance.staticItem.ballMaxLv)
            {
                _newLevel = AnimalBallActivityConfig.Instance.staticItem.ballMaxLv;
            }

            _animalBallCount = (controller as AnimalBallActivityController).GetBallCount(false);
        }
    }

    protected override void SetStatueIn()
    {
        base.SetStatueIn();

        gameObject.SetActive(true);

        _animMachine.AnimationState.SetAnimation(0, string.Format("lv{0}_In", _animalLevel), false);

        // Level 3 takes the full-title branch and plays "power" instead of a level transition.
        if (_animalLevel == 3)
        {
            _animMachine.AnimationState.AddAnimation(0, "power", false, 0);

            _fullTitle.gameObject.SetActive(true);
            _promoteTitle.gameObject.SetActive(false);
            _fullTitle._arg = _animalBallCount.ToString();
            _fullTitle.Refresh();

            SoundManager.Instance.PlaySnowBallPower();
            _currentTitleFade = _fullTitleFade;
        }
        else
        {
            _fullTitle.gameObject.SetActive(false);
            _promoteTitle.gameObject.SetActive(true);
            _promoteTitle._arg = _animalBallCount.ToString();
            _promoteTitle.Refresh();
            _animMachine.AnimationState.AddAnimation(0, string.Format("lv{0}Tolv{1}", _animalLevel, (_animalLevel + 1)), false, 0);

            _currentTitleFade = _promoteTitleFade;
        }

        // The chosen fade is remembered so that SetStatueOut can fade out whichever title was
        // shown.
        _currentTitleFade.FadeInAnim(null);

        _animMachine.AnimationState.Event += OnBallDropAnimEvent;
        _animMachine.AnimationState.Start += OnBallAnimStart;

        // This looping entry is queued last, so the skeleton rests on the new level after the
        // intro and transition. Update(0) applies the first animation at once.
        _animMachine.AnimationState.AddAnimation(0, "lv" + _newLevel, true, 0);
        _animMachine.Update(0);
    }

    protected override void SetStatueOut()
    {
        base.SetStatueOut();

        if (_currentTitleFade != null)
        {
            _currentTitleFade.FadeOutAnim(null);
        }
        // SetAnimation replaces the queued loop, so this non-looping entry completes and
        // OnAnimCompelete moves Out to Over.
        _animMachine.AnimationState.SetAnimation(0, string.Format("lv{0}_Out", _newLevel), false);
    }

    protected override void SetStatueOver()
    {
        base.SetStatueOver();
        _animMachine.gameObject.SetActive(false);
    }

    private void OnAnimCompelete(TrackEntry trackEntry)
    {
        // Complete fires for every finished entry. In In, the first completion (the intro) moves
        // to Still, and later completions, including each loop, are ignored in Still.
        switch (_state)
        {
            case State.In:
                SetState(State.Still);
                break;
            case State.Still:
                break;
            case State.Out:
                SetState(State.Over);
                break;
            case State.Over:
                break;
        }
    }

    private void OnBallAnimStart(TrackEntry trackEntry)
    {
        if (trackEntry.animation.Name == "power")
        {
            SoundManager.Instance.PlayAnimalKeepWinSound();
        }
    }

    private void OnBallDropAnimEvent(TrackEntry trackEntry, Spine.Event e)
    {
        string eventName = e.Data.Name;
        if (eventName == "ball")
        {
            SoundManager.Instance.PlaySnowBallDrop();
        }
        else if (eventName.StartsWith("light_"))
        {
            int pitch = 0;
            // Substring(6) drops the "light_" prefix, so "light_4" plays with pitch 4. A
            // non-numeric suffix plays nothing.
            if (int.TryParse(eventName.Substring(6), out pitch))
            {
                SoundManager.Instance.PlayAnimalBallWinUpSound(pitch);
            }
        }
        else if (eventName == "catclaw")
        {
        }
    }
}
