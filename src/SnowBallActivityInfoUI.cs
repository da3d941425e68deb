/*
 * Shows a popup that explains scoring, with the per-snow score on four labels. On show it plays
 * the Spine "chuxian" clip, then "moren", and enables the background close button only after
 * "chuxian" completes. The Spine completion handler and the event-close listener are attached when
 * the show effect starts or finishes, and detached when the hide effect starts. If the snowball
 * event closes while the popup is open, the popup closes itself.
 */
using UnityEngine;
using Spine;
using UnityEngine.UI;
using QuabeRex;

public class SnowBallActivityInfoUI : PopupPanel
{
  public static SnowBallActivityInfoUI Instance
  {
    get;
    private set;
  }
  
  public Button bgBtn;
  public Spine.Unity.SkeletonGraphic spine;
  public Text scoreOneText;
  public Text scoreTwoText;
  public Text scoreThreeText;
  public Text scoreFourText;

  public void ClosePanel()
  {
    // The IsHiding guard stops a second close request and a duplicate tracking call.
    if(!IsHiding() 
      && PopupPanelManager.Current != null)
    {
      Tracker.Instance.TrackInfoPanel("1");
      PopupPanelManager.Current.HideSnowBallActivityInfoUI(this);
    }
  }

  protected override void Awake()
  {
    base.Awake();
    Instance = this;
    // The background button stays off until the intro animation completes, so the panel can't be
    // dismissed halfway through it.
    bgBtn.enabled = false;
  }
  
  void Start()
  {
    bgBtn.onClick.AddListener(() =>
    {
      ClosePanel();
    });
    int personScoreNum = SnowBallActivityConfig.Instance.GetPerSnowScore();
    scoreOneText.text = string.Format("+{0}", personScoreNum);
    scoreTwoText.text = string.Format("+{0}", personScoreNum);
    scoreThreeText.text = string.Format("+{0}", personScoreNum);
    scoreFourText.text = string.Format("+{0}", personScoreNum);
  }
  
  protected override void OnDestroy()
  {
    base.OnDestroy();
    Instance = null;
  }
  
  #region Show Effect & Hide Effect
  
  protected override void OnShowEffectStart()
  {
    bgBtn.enabled = false;
    base.OnShowEffectStart();
    Tracker.Instance.TrackInfoPanel("0");
    QuabeRex.EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
  }
  
  protected override void OnShowEffectDone()
  {
    base.OnShowEffectDone();
    // A mix duration of zero makes "moren" start with no blending from "chuxian".
    this.spine.AnimationState.Data.DefaultMix = 0f;
    this.spine.AnimationState.SetAnimation(0, "chuxian", false);
    this.spine.AnimationState.AddAnimation(0, "moren", false, 0f);
    this.spine.AnimationState.Complete += new Spine.AnimationState.TrackEntryDelegate(SpineComplete);
  }

  protected override PopupEffectType GetEffectTypeByWayType(PopupPanelWayType showType)
  {
    return PopupEffectType.NONE;
  }

  protected override void OnHideEffectStart()
  {
    base.OnHideEffectStart();
    // Creating a new delegate works for removal, because delegates compare equal when they have
    // the same target and method.
    this.spine.AnimationState.Complete -= new Spine.AnimationState.TrackEntryDelegate(SpineComplete);
    QuabeRex.EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
  }
  
  #endregion

  /// <summary>
  /// The back key closes the panel only if the base class allows escape.
  /// </summary>
  public override bool CanEscape()
  {
    if (!base.CanEscape())
    {
      return false;
    }
    ClosePanel();
    return true;
  }

  void OnActivityClosed(ActivityType typeValue)
  {
    // Only the snowball event's close counts, and only while the panel is visible and not already
    // hiding.
    if (typeValue == ActivityType.SnowballEvent
        && gameObject.activeInHierarchy && !IsHiding())
    {
      ClosePanel();
    }
  }

  private void SpineComplete(TrackEntry trackEntry)
  {
    if (trackEntry.animation.Name.Contains("chuxian"))
    {
      bgBtn.enabled = true;
    }
  }
}
