/*
 * Shows the event's map icon, which plays the "+score" fly animation when the controller passes it
 * a score. The instance is published through the static Instance in Awake and cleared in
 * OnDestroy, which is how the controller reaches it. Update runs a two-second timer after
 * ShowAnimation, then calls the callback and clears isPlayingAnim. Clicks open the tutorial or the
 * main UI depending on the player's score.
 */
using UnityEngine;
using UnityEngine.UI;

public class SnowBallActivityEntry : ActivityEntry
{
  public Text timeLabel;
  public GameObject animatorObj;
  public Text flyText;
  public static SnowBallActivityEntry Instance
  {
    get;
    private set;
  }
  SnowBallActivityController _controller;
  SnowBallActivityUserModel _userModel;

  /// <summary>
  /// The timer runs only while _canUpdateTween is set. _tweenOverAction is the callback it fires
  /// once, which the controller uses to clear its fly score.
  /// </summary>
  bool _canUpdateTween = false;
  float _tweenTime = 2f;
  System.Action _tweenOverAction = null;

  protected override void Awake()
  {
    base.Awake();
    Instance = this;
  }

  void OnDisable()
  {
    // Clearing this flag here keeps a disabled icon from holding GetIsCanClose at false.
    isPlayingAnim = false;
  }

  protected override void Update()
  {
    base.Update();
    if (_canUpdateTween)
    {
      _tweenTime -= Time.deltaTime;
      if (_tweenTime <= 0f)
      {
        if (_tweenOverAction != null)
        {
          _tweenOverAction();
        }
        isPlayingAnim = false;
        _canUpdateTween = false;
      }
    }
  }

  void OnDestroy()
  {
    Instance = null;
  }

  public void ShowAnimation(int flyScoreValue, System.Action actionValue)
  {
    isPlayingAnim = true;
    if (flyText != null)
    {
      flyText.text = string.Format("+{0}", flyScoreValue);
    }
    _tweenOverAction = null;
    if (actionValue != null)
    {
      _tweenOverAction = actionValue;
    }

    if (animatorObj != null)
    {
      // Turning the object off and then on restarts its animation from the beginning.
      animatorObj.SetActive(false);
      animatorObj.SetActive(true);
      // The timer and callback start only when animatorObj exists.
      _tweenTime = 2f;
      _canUpdateTween = true;
    }
  }

  /// <summary>
  /// Destroys the icon when the controller or its snowball model can't be found.
  /// </summary>
  public override void UpdateView()
  {
    isPlayingAnim = false;
    _controller = ActivityManager.Instance.GetController<SnowBallActivityController>(ActivityType.SnowballEvent);
    if (_controller != null)
    {
      _userModel = _controller.GetUserModel() as SnowBallActivityUserModel;
      if (_userModel == null)
      {
        DestroyEntry();
      }
    }
    else
    {
      DestroyEntry();
    }
  }

  public override void OnClick()
  {
    // Clicks count only when the icon is in the Stay state.
    if (state != State.Stay)
    {
      return;
    }
    if (_controller != null && PopupPanelManager.Current != null && _userModel != null
      && _controller.GetPeriod() == ActivityPeriod.Started)
    {
      // A player with no score yet gets the tutorial instead of the main UI.
      if (_userModel.playerScore == 0)
      {
        if (PopupPanelManager.Current != null)
        {
          PopupPanelManager.Current.ShowSnowBallActivityTutoUI("1");
        }
        Tracker.Instance.TrackSnowBallPanel("0", "1", _controller.GetConfig().Id.ToString());
      }
      else
      {
        // While a fly score is pending, clicks are ignored so the animation finishes first.
        if (_controller.FlyScore != 0)
        {
          return;
        }
        if (PopupPanelManager.Current != null)
        {
          PopupPanelManager.Current.ShowSnowBallActivityMainUI(3);
        }
      }
    }
  }

  public override ActivityType GetActivityType()
  {
    return ActivityType.SnowballEvent;
  }

  protected override ActivityUserModel GetUserModel()
  {
    return _userModel;
  }

  protected override Text GetTimeLabel()
  {
    return timeLabel;
  }
}
