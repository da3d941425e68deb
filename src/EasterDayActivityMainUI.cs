/*
 * Holds the tracking enums for the Easter activity and its main popup. The popup shows the
 * activity's egg slots, progress bar, energy reward amount and countdown. Collected eggs are drawn
 * from the user model when the show effect starts. The panel closes itself when the activity-close
 * event fires for Easter, and also from the close button, escape or the play button; show, play
 * and hide actions are reported to the tracker.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using QuabeRex;

public enum TrackEasterDayGetEggType
{
    Level,
    Map,
}

public enum TrackEasterDayPanelOpenType
{
    Auto,
    Manual,
}

public enum TrackEasterDayPanelActionType
{
    Show,
    Play,
    Hide,
}

public class EasterDayActivityMainUI : PopupPanel {

    public ProgressBar progressBar;
    public Text giftText;
    public Text countDownText;
    public SkeletonGraphic picture;
    public SkeletonGraphic[] eggs;

    private EasterDayActivityUserModel _userModel;
    /// <summary>
    /// Last rendered countdown value; the text is rebuilt only when timeLeft changes.
    /// </summary>
    private double _lastTimeLeft;

    protected override void Awake()
    {
        base.Awake();
        giftText.text = EasterDayActivityController.ENEGY_AWARD_ITEM.numToString();
        _userModel = QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.EasterDay, false).GetUserModel() as EasterDayActivityUserModel;
    }

    void Update()
    {
        if(_lastTimeLeft != _userModel.timeLeft)
        {
            countDownText.text = UserInfo.FormatUnlimitedTime((int)_userModel.timeLeft);
            _lastTimeLeft = _userModel.timeLeft;
        }
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // Registered on show and removed in OnHideEffectStart, so the close handler only runs
        // while the panel is up.
        EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
        picture.AnimationState.SetAnimation(0, "still", false);
        for (int i = 0; i < EasterDayActivityController.MAX_EGG; i++)
        {
            // Slot i counts as collected when i + 1 <= eggsCount. For example, with 2 eggs, slots
            // 0 and 1 get skins and still_2, and the rest show still_1.
            if(i + 1 <= _userModel.eggsCount)
            {
                eggs[i].Skeleton.SetSkin(_userModel.eggsSkin[i]);
                eggs[i].AnimationState.SetAnimation(0, "still_2", false);
            }
            else
            {
                eggs[i].AnimationState.SetAnimation(0, "still_1", false);
            }
        }
        progressBar.SetValueImmedia(_userModel.eggsCount);
        // Overrides the still set above; the Complete handler returns it to still and unsubscribes
        // itself, so it runs once per show.
        picture.AnimationState.SetAnimation(0, "strike", false);
        picture.AnimationState.Complete += OnPictureShakeComplete;

        // The panel's data is read as a bool: true is tracked as Auto (0), false as Manual (1).
        Tracker.Instance.TrackEasterPanel(TrackEasterDayPanelActionType.Show, (TrackEasterDayPanelOpenType)((bool)_popupPanelAnimInfo.data ? 0 : 1));
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
    }

    void OnPictureShakeComplete(Spine.TrackEntry trackEntry)
    {
        picture.AnimationState.SetAnimation(0, "still", false);
        picture.AnimationState.Complete -= OnPictureShakeComplete;
    }

    private void OnActivityClosed(ActivityType type)
    {
        // Skips panels that are inactive or already hiding, so the hide is not requested twice.
        if (type == ActivityType.EasterDay && this.gameObject.activeInHierarchy && !IsHiding())
        {
            PopupPanelManager.Current.HideEasterDayActivityMainUI(this);
        }
    }

    public void ClosePanel()
    {
        PopupPanelManager.Current.HideEasterDayActivityMainUI(this);
        Tracker.Instance.TrackEasterPanel(TrackEasterDayPanelActionType.Hide, TrackEasterDayPanelOpenType.Manual);
    }

    public void PlayLevel()
    {
        PopupPanelManager.Current.HideEasterDayActivityMainUI(this);

        QuabeRex.Singleton<TutorManager>.Instance.TutoDone();
        SoundManager.Instance.MapLevelButtonOn();
        // The panel is hidden first, then the start box opens for the level chosen by MapUINormal.
        PopupPanelManager.Current.ShowStartBox(MapUINormal.GetPlayLevelID(), PopupPanelWayType.Normal, ShowStartBoxReason.fromEasterDayActivity, null);
        Tracker.Instance.TrackEasterPanel(TrackEasterDayPanelActionType.Play, TrackEasterDayPanelOpenType.Manual);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        // Escape closes through ClosePanel, so it is tracked like the close button.
        ClosePanel();
        return true;
    }

}
