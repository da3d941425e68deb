/*
 * Plays the level-start animation in which the snowball grows from the player's current snow level
 * to the next one. Spine completion events move the base class through its states. Init reads the
 * in-level snow level and clamps it, which turns -1 into 0. It then sets the target level to one
 * higher, capped at snowMaxLv, so with a snowMaxLv of 4 a level of 4 stays at 4.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class SnowBallActivityLvRewardUI : ActivityLvRewardUI
{
  [SerializeField]
  private SkeletonGraphic _animMachine;
  [SerializeField]
  private CanvasGroupFade _titleFade;
  [SerializeField]
  private UITextLanguage _title;
  private int _snowLevel;
  private int _newLevel;

  private void OnDestroy()
  {
    // The handler is removed here because Init added it to the animation state.
    _animMachine.AnimationState.Complete -= OnAnimCompelete;
  }

  public override void Init(System.Action inOver, System.Action outOver)
  {
    base.Init(inOver, outOver);
    _animMachine.AnimationState.Complete += OnAnimCompelete;
    var controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<SnowBallActivityController>(ActivityType.SnowballEvent) as ActivityController;
    if (controller != null && controller is SnowBallActivityController)
    {
      _snowLevel = (controller as SnowBallActivityController).GetSnowLevel(true);
      if (_snowLevel < 0)
      {
        _snowLevel = 0;
      }
      else if (_snowLevel > SnowBallActivityConfig.Instance.staticItem.snowMaxLv)
      {
        _snowLevel = SnowBallActivityConfig.Instance.staticItem.snowMaxLv;
      }
      // The target level names the looping clip that plays after the transition and the clip used
      // on exit.
      _newLevel = _snowLevel + 1;
      if (_newLevel > SnowBallActivityConfig.Instance.staticItem.snowMaxLv)
      {
        _newLevel = SnowBallActivityConfig.Instance.staticItem.snowMaxLv;
      }
    }
  }

  protected override void SetStatueIn()
  {
    base.SetStatueIn();
    _titleFade.FadeInAnim();
    _animMachine.AnimationState.SetAnimation(0, string.Format("lv{0}_In", _snowLevel), false);

    // Level 3 plays "power" and uses a different title key. Other levels play a transition clip
    // such as "lv1Tolv2".
    if (_snowLevel == 3)
    {
      _animMachine.AnimationState.AddAnimation(0, "power", false, 0f);
      _title.langKeyTail = "2";
      SoundManager.Instance.PlaySnowBallPower();
    }
    else
    {
      _title.langKeyTail = "1";
      _animMachine.AnimationState.AddAnimation(0, string.Format("lv{0}Tolv{1}", _snowLevel, _snowLevel + 1), false, 0f);
    }
    // Spine events fired during the clips play the drop sound.
    _animMachine.AnimationState.Event += OnBallDropAnimEvent;
    _animMachine.AnimationState.AddAnimation(0, "lv" + _newLevel, true, 0f);
    // Updating with zero time applies the first frame right away, so the previous pose isn't shown
    // for a frame.
    _animMachine.Update(0f);
  }

  protected override void SetStatueOut()
  {
    base.SetStatueOut();
    _titleFade.FadeOutAnim();
    _animMachine.AnimationState.SetAnimation(0, string.Format("lv{0}_Out", _newLevel), false);
  }

  protected override void SetStatueOver()
  {
    base.SetStatueOver();
    _animMachine.gameObject.SetActive(false);
  }

  /// <summary>
  /// The first completion in the In state is the intro clip, and it moves the UI to Still. The
  /// looping clip's repeated completions are ignored in Still, and a completion in Out ends the UI.
  /// </summary>
  private void OnAnimCompelete(TrackEntry trackEntry)
  {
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

  private void OnBallDropAnimEvent(TrackEntry trackEntry, Spine.Event e)
  {
    SoundManager.Instance.PlaySnowBallDrop();
  }
}
