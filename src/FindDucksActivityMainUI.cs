/*
 * Runs the duck event's main popup. When the show effect starts, it reads the user model, shows
 * one baby duck per duck in the current group of five with shadows for the rest, starts the idle
 * animations, and picks either the intro bubble or the full bubble. The help and intro bubbles
 * swap through chained scale curves guarded by _hasCurve. Update keeps the countdown label current
 * and closes the panel when the event time runs out. Opening, playing and closing are each
 * reported to Tracker as "0", "1" and "2", together with the auto-show flag and the config id.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Spine;
using Spine.Unity;

public class FindDucksActivityMainUI : PopupPanel
{
    public SkeletonGraphic mother;
    public SkeletonGraphic baby1;
    public GameObject baby1Shadow;
    public SkeletonGraphic baby2;
    public GameObject baby2Shadow;
    public SkeletonGraphic baby3;
    public GameObject baby3Shadow;
    public SkeletonGraphic baby4;
    public GameObject baby4Shadow;
    public SkeletonGraphic baby5;
    public GameObject baby5Shadow;
    public GameObject introBubble;
    public GameObject helpBubble;
    public GameObject fullBubble;
    public Text timeLabel;
    public Text unlimitEnergyTimeLabel;
    
    private ActivityController _controller;
    private FindDucksActivityUserModel _userModel;
    /// <summary>
    /// True while a bubble swap is running. ShowHelpInfo and ShowIntro return at once while it is
    /// set, and the final show callback clears it.
    /// </summary>
    private bool _hasCurve;
    /// <summary>
    /// Whichever of introBubble or fullBubble was chosen on show; the help swap hides this one and
    /// later restores it.
    /// </summary>
    private GameObject _curIntroBubble;
    private bool _isAutoShow;

    protected override void OnShowEffectStart()
    {
        _controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.DailyEvent_Ducks);

        // When the panel's animation data is a bool, it is taken as the auto-show flag; missing or
        // other data counts as a manual open.
        if (_popupPanelAnimInfo != null && _popupPanelAnimInfo.data != null && _popupPanelAnimInfo.data is bool)
        {
            _isAutoShow = (bool)_popupPanelAnimInfo.data;
        }
        else
        {
            _isAutoShow = false;
        }

        Tracker.Instance.TrackDuckPanel("0", _isAutoShow ? "0" : "1", _controller != null ? _controller.GetConfig().Id.ToString() : "0");

        base.OnShowEffectStart();

        _userModel = QuabeRex.Singleton<ActivityManager>.Instance.GetUserModel<FindDucksActivityUserModel>(ActivityType.DailyEvent_Ducks);
        // Without a user model the panel closes at once and skips the rest of the setup.
        if (_userModel == null)
        {
            ClosePanel();
            return;
        }

        // Count in the current group. For example, 7 ducks with 1 award gives 2: baby1 and baby2
        // are shown, and shadows 3 to 5 are shown.
        int count = _userModel.ducksCount - _userModel.awardReceivedCount * 5;
        baby1.gameObject.SetActive(count >= 1);
        baby1Shadow.SetActive(count < 1);
        baby2.gameObject.SetActive(count >= 2);
        baby2Shadow.SetActive(count < 2);
        baby3.gameObject.SetActive(count >= 3);
        baby3Shadow.SetActive(count < 3);
        baby4.gameObject.SetActive(count >= 4);
        baby4Shadow.SetActive(count < 4);
        baby5.gameObject.SetActive(count >= 5);
        baby5Shadow.SetActive(count < 5);

        if (count >= 1)
        {
            // Each visible baby starts its non-looping still clip at a random 0–2 s offset so the
            // babies do not move in step. Its Complete handler then unsubscribes and loops still
            // from the start.
            baby1.AnimationState.SetAnimation(0, "still", false).AnimationStart = UnityEngine.Random.Range(0f, 2f);
            baby1.AnimationState.Complete += OnBaby1AnimComplete;
        }
        if (count >= 2)
        {
            baby2.AnimationState.SetAnimation(0, "still", false).AnimationStart = UnityEngine.Random.Range(0f, 2f);
            baby2.AnimationState.Complete += OnBaby2AnimComplete;
        }
        if (count >= 3)
        {
            baby3.AnimationState.SetAnimation(0, "still", false).AnimationStart = UnityEngine.Random.Range(0f, 2f);
            baby3.AnimationState.Complete += OnBaby3AnimComplete;
        }
        if (count >= 4)
        {
            baby4.AnimationState.SetAnimation(0, "still", false).AnimationStart = UnityEngine.Random.Range(0f, 2f);
            baby4.AnimationState.Complete += OnBaby4AnimComplete;
        }
        if (count >= 5)
        {
            baby5.AnimationState.SetAnimation(0, "still", false).AnimationStart = UnityEngine.Random.Range(0f, 2f);
            baby5.AnimationState.Complete += OnBaby5AnimComplete;
        }

        // The mother plays in once, then OnMotherInAnimComplete switches her to a looping still.
        mother.AnimationState.SetAnimation(0, "in", false);
        mother.AnimationState.Complete += OnMotherInAnimComplete;

        unlimitEnergyTimeLabel.text = SystemAwardItem.GetNumString(SysteItemType.UnlimitEnergy, FindDucksActivityController.ENEGY_TIME);

        // Below 120 ducks for the day the intro bubble shows; at 120 or more the full bubble
        // replaces it. Both scale and active state are set because the swap curves animate scale.
        if (_userModel.ducksCountOneDay < 120)
        {
            fullBubble.transform.localScale = Vector3.zero;
            fullBubble.SetActive(false);
            
            introBubble.transform.localScale = Vector3.one;
            introBubble.SetActive(true);
            
            _curIntroBubble = introBubble;
        }
        else
        {
            fullBubble.transform.localScale = Vector3.one;
            fullBubble.SetActive(true);

            introBubble.transform.localScale = Vector3.zero;
            introBubble.SetActive(false);
            
            _curIntroBubble = fullBubble;
        }
        // Help starts hidden and scaled to zero, and no swap is in progress.
        helpBubble.transform.localScale = Vector3.zero;
        helpBubble.SetActive(false);
        
        _hasCurve = false;
    }

    private void OnMotherInAnimComplete(TrackEntry trackEntry)
    {
        mother.AnimationState.Complete -= OnMotherInAnimComplete;
        mother.AnimationState.SetAnimation(0, "still", true);
    }

    private void OnBaby1AnimComplete(TrackEntry trackEntry)
    {
        baby1.AnimationState.Complete -= OnBaby1AnimComplete;
        baby1.AnimationState.SetAnimation(0, "still", true);
    }

    private void OnBaby2AnimComplete(TrackEntry trackEntry)
    {
        baby2.AnimationState.Complete -= OnBaby2AnimComplete;
        baby2.AnimationState.SetAnimation(0, "still", true);
    }

    private void OnBaby3AnimComplete(TrackEntry trackEntry)
    {
        baby3.AnimationState.Complete -= OnBaby3AnimComplete;
        baby3.AnimationState.SetAnimation(0, "still", true);
    }

    private void OnBaby4AnimComplete(TrackEntry trackEntry)
    {
        baby4.AnimationState.Complete -= OnBaby4AnimComplete;
        baby4.AnimationState.SetAnimation(0, "still", true);
    }

    private void OnBaby5AnimComplete(TrackEntry trackEntry)
    {
        baby5.AnimationState.Complete -= OnBaby5AnimComplete;
        baby5.AnimationState.SetAnimation(0, "still", true);
    }

    public void ClosePanel()
    {
        // The IsHiding guard stops a second call, for example from Update on a later frame, from
        // tracking and hiding again.
        if (!IsHiding())
        {
            bool data = false;
            if (_popupPanelAnimInfo != null && _popupPanelAnimInfo.data != null && _popupPanelAnimInfo.data is bool)
            {
                data = (bool)_popupPanelAnimInfo.data;
            }
            Tracker.Instance.TrackDuckPanel("2", _isAutoShow ? "0" : "1", _controller != null ? _controller.GetConfig().Id.ToString() : "0");
            PopupPanelManager.Current.HideFindDucksActivityMainUI(this);
        }
    }

    public void PlayLevel()
    {
        // Hides the panel, marks the tutorial step done, and opens the start box for the level the
        // map would play, tagged as coming from this activity.
        Tracker.Instance.TrackDuckPanel("1", _isAutoShow ? "0" : "1", _controller != null ? _controller.GetConfig().Id.ToString() : "0");
        PopupPanelManager.Current.HideFindDucksActivityMainUI(this);
        QuabeRex.Singleton<TutorManager>.Instance.TutoDone();
        SoundManager.Instance.MapLevelButtonOn();
        PopupPanelManager.Current.ShowStartBox(MapUINormal.GetPlayLevelID(), PopupPanelWayType.Normal, ShowStartBoxReason.fromFindDucksActivity);
    }

    public void ShowHelpInfo()
    {
        // Help swap: scales the current intro bubble out over 0.3 s, then OnIntroHideComplete
        // activates help and scales it in. It is ignored mid-swap or when help is already up.
        if (_hasCurve)
        {
            return;
        }
        if (helpBubble.activeSelf)
        {
            return;
        }
        CurveTemplate helpInfoCurve2 = AssetUtility.CreateCurveTemplate("ChatBubble_Scale_Out");
        helpInfoCurve2.target = _curIntroBubble.transform;
        helpInfoCurve2.info.duration = 0.3f;
        helpInfoCurve2.endCallBack = OnIntroHideComplete;
        helpInfoCurve2.isExecute = true;
        _hasCurve = true;
    }

    public void ShowIntro()
    {
        // Reverse swap: help scales out, then OnHelpHideComplete brings the current intro bubble
        // back. It is ignored mid-swap or when that bubble is already active.
        if (_hasCurve)
        {
            return;
        }
        if (_curIntroBubble.activeSelf)
        {
            return;
        }
        CurveTemplate helpInfoCurve = AssetUtility.CreateCurveTemplate("ChatBubble_Scale_Out");
        helpInfoCurve.target = helpBubble.transform;
        helpInfoCurve.info.duration = 0.3f;
        helpInfoCurve.endCallBack = OnHelpHideComplete;
        helpInfoCurve.isExecute = true;
        _hasCurve = true;
    }

    private void OnHelpShowComplete()
    {
        _hasCurve = false;
    }

    private void OnHelpHideComplete()
    {
        helpBubble.SetActive(false);
        _curIntroBubble.SetActive(true);
        CurveTemplate helpInfoCurve = AssetUtility.CreateCurveTemplate("ChatBubble_Scale");
        helpInfoCurve.target = _curIntroBubble.transform;
        helpInfoCurve.endCallBack = OnIntroShowComplete;
        helpInfoCurve.isExecute = true;
    }

    private void OnIntroShowComplete()
    {
        _hasCurve = false;
    }

    private void OnIntroHideComplete()
    {
        _curIntroBubble.SetActive(false);
        helpBubble.SetActive(true);
        CurveTemplate helpInfoCurve = AssetUtility.CreateCurveTemplate("ChatBubble_Scale");
        helpInfoCurve.target = helpBubble.transform;
        helpInfoCurve.endCallBack = OnHelpShowComplete;
        helpInfoCurve.isExecute = true;
    }

    /// <summary>
    /// Starts at -1 so the first Update that gets past the expiry check always writes the label.
    /// </summary>
    private double _lastTimeLeft = -1;

    private void Update()
    {
        // A missing model or an expired event closes the panel, and ClosePanel's IsHiding check
        // keeps later frames from closing it again.
        if (_userModel == null || _userModel.timeLeft <= 0)
        {
            ClosePanel();
            return;
        }
            
        // The label is reformatted only when the time value changes.
        if (_lastTimeLeft != _userModel.timeLeft)
        {
            timeLabel.text = UserInfo.FormatUnlimitedTime((int) _userModel.timeLeft);
            _lastTimeLeft = _userModel.timeLeft;
        }
    }

    /// <summary>
    /// Escape is accepted only when the base allows it; the panel then closes itself before
    /// returning true.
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

    public override void BoxOverlayClick()
    {
        // Tapping the overlay while introBubble is inactive asks ShowIntro to swap back from help.
        // When the full bubble is current and active, ShowIntro returns early.
        if (!introBubble.activeSelf)
        {
            ShowIntro();
        }
    }
}
