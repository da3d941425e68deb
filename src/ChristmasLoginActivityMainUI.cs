/*
 * A calendar popup for the login activity. OnShowEffectStart reads a forced-popup flag from the
 * popup data and sets the decorations, the notice texts and each day tile from the user model. A
 * forced popup disables the buttons and stamps the newest claimed day once the show finishes. The
 * end of that strike animation reveals the reward spine, and clicking it closes the panel. After a
 * forced popup hides, that day's cutscene plays and is marked as done. Clicking a day tile closes
 * the panel to preview that day's skins, and the panel reopens when the preview ends.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using QuabeRex;
using Spine;
using Spine.Unity;

public class ChristmasLoginActivityMainUI : PopupPanel
{
    /// <summary>
    /// One calendar tile; its 1-based day is compared with mayGetCount and alreadyGetCount in
    /// InitItem.
    /// </summary>
    [Serializable]
    public class LoginItem
    {
        public int day;
        public GameObject notArriveObj;
        public Button notArriveBtn;
        public GameObject arrivingObj;
        public GameObject normalBorderObj;
        public GameObject redBorderObj;
        public Button arrivingBtn;
        public GameObject arrivedObj;
        public SkeletonGraphic markSpine;
        public Button arrivedBtn;
    }
   
    public HighLightButton closeBtn;
    public HighLightButton normalPlayBtn;
    public GameObject normalColorDeco;
    public GameObject normalSnowDeco;
    public Text normalLvText;
    public HighLightButton bonusPlayBtn;
    public GameObject bonusColorDeco;
    public GameObject bonusSnowDeco;

    public GameObject notArriveNotifyText;
    public GameObject arrivedAllNotifyText;

    public GameObject rewardObj;
    public SkeletonGraphic rewardSpine;

    public List<LoginItem> loginItems = new List<LoginItem>();

    /// <summary>
    /// Taken from the popup data: true when the controller opens the panel after progress, false
    /// when the player opens it.
    /// </summary>
    private bool _isForcePopup;

    private ChristmasLoginActivityController _controller;
    private ChristmasLoginActivityUserModel _userModel;
    /// <summary>
    /// Tracking source, set in OnShowEffectStart: "0" for a forced popup, "1" for a manual one.
    /// </summary>
    private string _source;

    public void ClosePanel()
    {
        // The IsHiding guard means a second call during the hide is ignored, so tracking and
        // hiding happen once.
        if (!IsHiding() && PopupPanelManager.Current != null)
        {
            if (_userModel != null)
            {
                Tracker.Instance.TrackChristmasLogin("4", _source, _userModel.mayGetCount.ToString(), _userModel.alreadyGetCount.ToString(), string.Empty);
            }
            PopupPanelManager.Current.HideChristmasLoginActivityMainUI(this);
        }
    }
 

    public void PreViewSkin(int dayValue)
    {
        // Skins come from the day's config for the current map; any map other than house or island
        // gives null and no preview.
        List<string> skinList = GetSkinByDay(dayValue);

        if (skinList == null||skinList.Count == 0)
        {
            return;
        }
		Tracker.Instance.TrackChristmasLogin("3", _source, _userModel.mayGetCount.ToString(), _userModel.alreadyGetCount.ToString(), dayValue.ToString());
        // The panel closes before the preview; the callback reopens it as non-forced and shows the
        // entrance cloud again.
        ClosePanel();
        HopEnvController.Current.SetIEntranceCloudVisiable(false);

        HopEnvController.Current.StartPreviewSkins(
            false, 
            skinList,
            () =>
            {
				PopupPanelManager.Current.ShowChristmasLoginActivityMainUI(false);
                HopEnvController.Current.SetIEntranceCloudVisiable(true);
            }, "Christmas_" + dayValue);
    }

    public void GoToTutoUI()
    {
        ClosePanel();
        // 展示入口教学
        if(PopupPanelManager.Current != null)
        {
            PopupPanelManager.Current.ShowChristmasLoginActivityPreUI(false);
        }
    }
    // MonoBehavior.Unity life cycle
    protected override void Awake()
    {
        base.Awake();
        // The controller and model are fetched once here, and the later methods rely on them.
        _controller = Singleton<ActivityManager>.Instance.GetController<ChristmasLoginActivityController>(ActivityType.ChristmasLogin);
        if (_controller != null)
        {
            _userModel = _controller.GetUserModel<ChristmasLoginActivityUserModel>();
        }
		rewardObj.SetActive(false);
    }

    void Start()
    {
        closeBtn.onClick.AddListener(() =>
        {
            ClosePanel();
        });
        normalPlayBtn.onClick.AddListener(() =>
        {
            Tracker.Instance.TrackChristmasLogin("2", _source, _userModel.mayGetCount.ToString(), _userModel.alreadyGetCount.ToString(), string.Empty);
            ClosePanel();
            PopupPanelManager.Current.ShowStartBox(MapUINormal.GetPlayLevelID(), PopupPanelWayType.Normal, ShowStartBoxReason.fromChristmasLoginActivity);
        });
        bonusPlayBtn.onClick.AddListener(() =>
        {
            Tracker.Instance.TrackChristmasLogin("2", _source, _userModel.mayGetCount.ToString(), _userModel.alreadyGetCount.ToString(), string.Empty);
            ClosePanel();
            PopupPanelManager.Current.ShowStartBox(MapUINormal.GetPlayLevelID(), PopupPanelWayType.Normal, ShowStartBoxReason.fromChristmasLoginActivity);
        });

        rewardObj.GetComponent<Button>().onClick.AddListener(CloseAwardsView);

        foreach (LoginItem item in loginItems)
        {
            item.notArriveBtn.onClick.AddListener(() =>
            {
                // Clicks on day 1's not-yet-arrived tile are ignored.
                if (item.day != 1)
                {
                    PreViewSkin(item.day);
                }
            });
            item.arrivingBtn.onClick.AddListener(() =>
            {
                PreViewSkin(item.day);
            });
            item.arrivedBtn.onClick.AddListener(() =>
            {
                PreViewSkin(item.day);
            });
        }
    }

    void Update()
    {
        // Closes itself when the model is missing or time has run out; the IsHiding guard in
        // ClosePanel stops this from repeating every frame.
        if (_userModel == null
         || _userModel.timeLeft <= 0)
        {
            ClosePanel();
            return;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // The popup data must be a boxed bool, or the cast throws.
        _isForcePopup = (bool)_popupPanelAnimInfo.data;

        bool isBonus = BonusDataManager.Instance.isBonus;

        // Colored decorations when a reward is claimable, snowy ones otherwise.
        if (_controller.IsCanGetAward())
        {
            normalColorDeco.SetActive(true);
            bonusColorDeco.SetActive(true);
            normalSnowDeco.SetActive(false);
            bonusSnowDeco.SetActive(false);
        }
        else
        {
            normalColorDeco.SetActive(false);
            bonusColorDeco.SetActive(false);
            normalSnowDeco.SetActive(true);
            bonusSnowDeco.SetActive(true);
        }
        normalLvText.text = MapUINormal.GetPlayLevelID().ToString();
        // Only the button that matches the bonus state is shown; both buttons do the same thing.
        normalPlayBtn.gameObject.SetActive(!isBonus);
        bonusPlayBtn.gameObject.SetActive(isBonus);

        // The all-done text appears once MAX_GET_COUNT days are claimed.
        if (_userModel.alreadyGetCount >= ChristmasLoginActivityController.MAX_GET_COUNT)
        {
            arrivedAllNotifyText.SetActive(true);
            notArriveNotifyText.SetActive(false);
        }
        else
        {
            arrivedAllNotifyText.SetActive(false);
            notArriveNotifyText.SetActive(true);
        }

        InitItem();

        if (_isForcePopup)
        {
            _source = "0";
            // A forced popup disables every button; the reward object's own button is left working
            // and closes the panel.
            DisableAllBtns();
        }
        else
        {
            _source = "1";
            EnableAllBtns();
        }
        Tracker.Instance.TrackChristmasLogin("1", _source, _userModel.mayGetCount.ToString(), _userModel.alreadyGetCount.ToString(), string.Empty);
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
        if (_isForcePopup)
        {
            // Stamps the newest claimed day with strike, then still_1; with 3 claimed this is tile
            // index 2, so at least one day must be claimed.
            loginItems[_userModel.alreadyGetCount - 1].markSpine.AnimationState.Data.DefaultMix = 0f;
            loginItems[_userModel.alreadyGetCount - 1].markSpine.AnimationState.SetAnimation(0, "strike", false);
            loginItems[_userModel.alreadyGetCount - 1].markSpine.AnimationState.AddAnimation(0, "still_1", false, 0f);
        }
    }

    protected override void OnHideEffectDone()
    {
        base.OnHideEffectDone();
        if (_isForcePopup)
        {
            // Plays the newest day's cutscene and marks it finished, so the controller's
            // missed-cutscene check does not play it again.
            string missedCutsceneName = _controller.GetWillPlayCutScenePath(_userModel.alreadyGetCount);
			if (string.IsNullOrEmpty(missedCutsceneName))
            {
                return;
            }
			_controller.PlayCutscene(missedCutsceneName, CutsceneStartType.Event);
			_userModel.cutsceneFinishStateList[_userModel.alreadyGetCount - 1] = true;
        }
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        // Escape closes through ClosePanel, so tracking still runs.
        ClosePanel();
        return true;
    }

    private void CloseAwardsView()
    {
        // Plays the out animation, hides the reward at once and closes the calendar.
        rewardSpine.AnimationState.Data.DefaultMix = 0;
        rewardSpine.AnimationState.SetAnimation(0, "out", false);
        rewardObj.SetActive(false);
        ClosePanel();
    }

    private void ShowMarkComplete(TrackEntry entry)
    {
        // Only the end of strike shows the reward; its skin is named after the claimed count, so
        // skin 5 is used for day 5.
        if (entry.animation.Name.Contains("strike"))
        {
            rewardObj.SetActive(true);
            rewardSpine.Skeleton.SetSkin(_userModel.alreadyGetCount.ToString());
            rewardSpine.AnimationState.Data.DefaultMix = 0;
            rewardSpine.AnimationState.SetAnimation(0, "in", false);
            rewardSpine.AnimationState.AddAnimation(0, "still_2", true, 0f);
        }
    }

    private List<string> GetSkinByDay(int dayValue)
    {
        List<string> skinList = null;

        if (GameManager.Instance.User.CurrentMap == MapType.House)
        {
            skinList = _controller.GetXmasLoginConfigItemByDay(dayValue).skinMansion;
        }
        else if(GameManager.Instance.User.CurrentMap == MapType.Island)
        {
            skinList = _controller.GetXmasLoginConfigItemByDay(dayValue).skinIsland;
        }
        return skinList;
    }

    private void EnableAllBtns()
    {
        foreach (LoginItem item in loginItems)
        {
            item.notArriveBtn.enabled = true;
            item.arrivingBtn.enabled = true;
            item.arrivedBtn.enabled = true;
        }

        closeBtn.enabled = true;
        normalPlayBtn.enabled = true;
        bonusPlayBtn.enabled = true;
    }

    private void DisableAllBtns()
    {
        foreach (LoginItem item in loginItems)
        {
            item.notArriveBtn.enabled = false;
            item.arrivingBtn.enabled = false;
            item.arrivedBtn.enabled = false;
        }

        closeBtn.enabled = false;
        normalPlayBtn.enabled = false;
        bonusPlayBtn.enabled = false;
    }

    private void InitItem()
    {
        foreach (LoginItem item in loginItems)	// 初始化
        {
            int day = item.day;
            item.notArriveObj.SetActive(false);
            item.arrivingObj.SetActive(false);
            item.arrivedObj.SetActive(false);

            // Days beyond mayGetCount show not-arrived, claimed days show arrived with a stamp,
            // the next day shows arriving, and other unlocked days show arrived without a stamp.
            // With 6 unlocked and 4 claimed: days 1-4 stamped, 5 arriving, 6 plain arrived, 7 and
            // later not arrived.
            if (day > _userModel.mayGetCount)
            {
                item.notArriveObj.SetActive(true);
                continue;
            }
            if (day <= _userModel.alreadyGetCount)
            {
                item.arrivedObj.SetActive(true);
                item.markSpine.gameObject.SetActive(true);
                // Removed before being added, so repeated InitItem calls keep a single handler.
                item.markSpine.AnimationState.Complete -= ShowMarkComplete;
                item.markSpine.AnimationState.Complete += ShowMarkComplete;

                if (_isForcePopup)
                {
                    // In a forced popup the newest claimed day starts at still_0 so that
                    // OnShowEffectDone can stamp it; older days stay at still_1.
                    if (day == _userModel.alreadyGetCount)
                    {
                        item.markSpine.AnimationState.Data.DefaultMix = 0;
                        item.markSpine.AnimationState.SetAnimation(0, "still_0", false);
                    }
                    else
                    {
                        item.markSpine.AnimationState.Data.DefaultMix = 0;
                        item.markSpine.AnimationState.SetAnimation(0, "still_1", false);
                    }
                }
                else
                {
                    item.markSpine.AnimationState.Data.DefaultMix = 0;
                    item.markSpine.AnimationState.SetAnimation(0, "still_1", false);
                }
            }
            else
            {
                if (day == _userModel.alreadyGetCount + 1)
                {
                    // A forced popup shows the normal border; a manual opening shows the red one.
                    if (_isForcePopup)
                    {
                        item.normalBorderObj.SetActive(true);
                        item.redBorderObj.SetActive(false);
                    }
                    else
                    {
                        item.normalBorderObj.SetActive(false);
                        item.redBorderObj.SetActive(true);
                    }
                    item.arrivingObj.SetActive(true);
                }
                else
                {
                    item.markSpine.gameObject.SetActive(false);
                    item.arrivedObj.SetActive(true);
                }
            }
        }
    }
}
