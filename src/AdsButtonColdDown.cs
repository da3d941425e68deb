/*
 * Abstract rewarded button that stays on screen during a cooldown, with a countdown text and a
 * disabled click, instead of hiding. CheckVisibleAndSetActive maps the visibility result and
 * hideReason to one of three states: Normal, ColdDown or Invisible. In ColdDown, LateUpdate counts
 * down to the subclass's NextResetTime each frame and returns to Normal when that time passes.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Utils;

public abstract class AdsButtonColdDown : AdsButton 
{
    [SerializeField]
    private Text _coldDownText;
    [SerializeField]
    private GameObject _text;
    protected State _state;

    protected enum State
    {
        None,
        Normal,
        Invisible,
        ColdDown,
    } 

    protected override void Awake()
    {
        base.Awake();

        _state = State.Normal;
        _coldDownText.gameObject.SetActive(false);
        _text.SetActive(true);
        _button.interactable = true;
    }

    public override void ShowOver(bool succ)
    {
        // Success leaves _state unchanged. While _state is Normal, SetState(Normal) returns early,
        // so the button becomes clickable again only after a change of state.
        base.ShowOver(succ);

        if (succ)
        {
            _button.interactable = false;        
        }
    }

    /// <summary>
    /// Visibility is rechecked, with tracking, every time the object is enabled.
    /// </summary>
    void OnEnable()
    {        
        CheckVisibleAndSetActive();
    }

    void LateUpdate()
    {
        switch (_state)
        {
            case State.ColdDown:
                // Seconds until the reset: with the reset at 1000 and now at 940, the text shows
                // 60 formatted. A difference of exactly 0 still displays; only a negative
                // difference ends the cooldown.
                double diff = NextResetTime() - Timmer.localTimeStamp;
                if (diff >= 0)
                {
                    _coldDownText.text = StringUtil.FormatTime((int)diff);
                }
                else
                {
                    // Called to refresh hideReason for the ShowEntry track that follows; the state
                    // then moves to Normal.
                    CheckVisible();

                    Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.ShowEntry, GetTrackSource(), GetAward(), hideReason);
                    SetState(State.Normal);
                }
                break;
            case State.Normal:
                break;
            case State.Invisible:
                break;
        }
    }


    /// <summary>
    /// Repeated calls with the same state do nothing. Invisible only deactivates the GameObject and
    /// leaves the text and interactable settings as they were.
    /// </summary>
    void SetState(State s)
    {
        if (_state == s)
            return;
        _state = s;
        switch (_state)
        {
            case State.ColdDown:
                _coldDownText.gameObject.SetActive(true);
                _text.SetActive(false);
                _button.interactable = false;
                break;
            case State.Normal:
                _coldDownText.gameObject.SetActive(false);
                _text.SetActive(true);
                _button.interactable = true;
                break;
            case State.Invisible:
                gameObject.SetActive(false);
                break;
        }
    }


    protected abstract int NextResetTime();

    /// <summary>
    /// Cooldown holds only while the reset time is strictly in the future; a reset time equal to
    /// now counts as finished.
    /// </summary>
    protected override bool CheckColdDown()
    {
        return NextResetTime() - Timmer.localTimeStamp > 0;
    }

    /// <summary>
    /// Only the Countdown reason leads to ColdDown; every other hide reason makes the button
    /// Invisible.
    /// </summary>
    public override void CheckVisibleAndSetActive(bool sendTrack = true)
    {
        bool visible = CheckVisible();

        if (visible)
        {
            SetState(State.Normal);
        }
        else if (hideReason == VideoAdsTrackHideEntryReason.Countdown)
        {
            SetState(State.ColdDown);
        }
        else
        {
            SetState(State.Invisible);
        }

        if (sendTrack)
        {
            if (visible)
            {
                Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.ShowEntry, GetTrackSource(), GetAward(), hideReason);
            }
            else
            {
                Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.HideEntry, GetTrackSource(), GetAward(), hideReason);
            }
        }
    }
}
