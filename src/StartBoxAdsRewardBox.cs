/*
 * Shows a pre-level reward popup that grants one video-ad reward, animates a gift box opening to
 * reveal it, and then starts the level. When the popup starts showing, OnShowEffectStart reads the
 * start-prop list from the panel data, records the award, builds the gift box and starts its Spine
 * animation. Spine events on the box then drive the background effect and the award icon's pop-in.
 * Update enables the play button after a delay. OnPlayClick hides the popup and, in OnPlay, spends
 * energy, activates the selected start props and loads the level.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Actions;
using UnityEngine.UI;
using Spine.Unity;
using Spine;

public class StartBoxAdsRewardBox : PopupPanel
{

    [SerializeField]
    private SkeletonGraphic _bgSpineEffect;
    [SerializeField]
    private GameObject _awardObj;
    [SerializeField]
    private RectTransform _giftBoxContainer;
    [SerializeField]
    private Button _playButton;
    [SerializeField]
    private UITextLanguage _textDes;

    private SkeletonGraphic _boxSpineAnim;

    [HideInInspector]
    public VideoAdsConfModel.RewardItem rewardItem;

    /// <summary>
    /// Counts down in Update from the moment the component starts updating; once it reaches zero
    /// the play button is enabled, and it is never reset.
    /// </summary>
    private float _playDelayTime = 1.5f;
    /// <summary>
    /// Start props passed in as panel data; OnPlay turns the unlocked ones into active props for
    /// the level.
    /// </summary>
    private List<StartPropModel> _propsStart = new List<StartPropModel>();
    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // Argument 0 marks the popup being shown; OnPlayClick sends 1 when the player continues.
        Tracker.Instance.TrackAdsPreLevelReward(0);
        if (_popupPanelAnimInfo.data != null)
        {
            // If the data is present but not this list type, the `as` cast yields null here.
            _propsStart = _popupPanelAnimInfo.data as List<StartPropModel>;
        }
        else
        {
            MTDebug.LogError("Level start ads reward box data is null!");
        }
        // Stays disabled until the Update countdown expires, so the player cannot skip the opening
        // animation.
        _playButton.interactable = false;

        rewardItem = GameManager.Instance.User.videoAdsModel.config.GetStartBoxAward();
        if (rewardItem == null)
        {
            MTDebug.LogError("StartBoxAdsRewardBox:rewardItem is null");
            return;
        }

        // The award is recorded before any visual setup, so the early returns below still leave it
        // counted as given.
        GameManager.Instance.User.videoAdsModel.config.AwardGavedToUser(
            rewardItem,
            VideoAdsConfModel.ShowVideoAdsPosition.StartBox
        );

        GameObject giftBoxObj = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/AutoDownloadNotBlock/StartBoxAds/GiftSpineBox.prefab", true, true, true);
        if (giftBoxObj == null)
        {
            MTDebug.LogError("StartBoxAdsRewardBox:giftBoxObj is null");
            return;
        }

        // Picks the description text variant from the reward. AddStep with subType 1 gives tail
        // "3" and subType 2 gives "4"; AutoStartProp gives "1" for SmallPair and "2" for any other
        // kind. Other reward types keep the tail already set.
        if (rewardItem.item != null && _textDes != null)
        {
            if (rewardItem.item.type == SysteItemType.AddStep)
            {
                if (Equals(rewardItem.item.subType, 1))
                {
                    _textDes.langKeyTail = "3";
                }
                else if (Equals(rewardItem.item.subType, 2))
                {
                    _textDes.langKeyTail = "4";
                }
            }
            else if (rewardItem.item.type == SysteItemType.AutoStartProp)
            {
                if (Equals(rewardItem.item.subType, AutoStartPropType.SmallPair))
                {
                    _textDes.langKeyTail = "1";
                }
                else
                {
                    _textDes.langKeyTail = "2";
                }
            }
        }

        // The instantiated box is reparented into the container and its local transform reset, so
        // it sits centred at unit scale whatever the prefab held.
        giftBoxObj.transform.SetParent(_giftBoxContainer);
        giftBoxObj.transform.localScale = Vector3.one;
        giftBoxObj.transform.localPosition = Vector3.zero;
        giftBoxObj.transform.localRotation = Quaternion.identity;

        _boxSpineAnim = giftBoxObj.GetComponent<SkeletonGraphic>();
        if (_boxSpineAnim == null)
        {
            MTDebug.LogError("StartBoxAdsRewardBox:_boxSpineAnim is null");
            return;
        }

        Image awardImage = _awardObj.GetComponent<Image>();
        if (awardImage == null)
        {
            MTDebug.LogError("StartBoxAdsRewardBox:awardImage is null");
            return;
        }

        awardImage.sprite = AssetUtility.CreateSystemItem(rewardItem.item.type, rewardItem.item.subType);
        // The icon starts at zero scale and is grown to full size by OnGiftAnimEvent when the box
        // animation fires its reveal event.
        _awardObj.transform.localScale = Vector3.zero;

        SpineUtil.PlayAnim(_bgSpineEffect, "still_0", false);
        // Subscribed before "shou" starts, so no event from the open animation is missed.
        _boxSpineAnim.AnimationState.Event += OnGiftAnimEvent;

        // Waits 0.4 seconds before playing the box's open animation ("shou") once, without
        // looping.
        _awardObj.RunActions(new MTDelayTime(0.4f), new MTCallFunc(() =>
        {
            SpineUtil.PlayAnim(_boxSpineAnim, "shou", false);
        }));

        SoundManager.Instance.PlaySoundBundle("Assets/Art/AbResources/AutoDownloadNotBlock/StartBoxAds/OpenGiftBox.wav", 0.25f);
    }

    /// <summary>
    /// Any event named "texiao" plays the background "in" once and then loops "still_1". Every
    /// other event scales the award icon from zero to 1 over 0.3 seconds.
    /// </summary>
    public void OnGiftAnimEvent(TrackEntry trackEntry, Spine.Event e)
    {
        if (e.Data.Name == "texiao")
        {
            SpineUtil.PlayAnim(_bgSpineEffect, "in", false);
            SpineUtil.AddAnim(_bgSpineEffect, "still_1", true);
        }
        else
        {
            _awardObj.RunAction(new MTScaleTo(0.3f, 1f));
        }
    }

    void Update()
    {
        if (_playDelayTime > 0)
        {
            _playDelayTime -= Time.deltaTime;
            if (_playDelayTime <= 0)
            {
                _playButton.interactable = true;
            }
        }
    }

    public void OnPlayClick()
    {
        // Clicks during the popup's show or hide transition are ignored.
        if (IsShowingOrHiding())
        {
            return;
        }

        // Set before hiding so other code reading the config can tell the level was entered from
        // this ad popup.
        GameManager.Instance.User.videoAdsModel.config.enterLevelAfterWatchAds = true;
        PopupPanelManager.Current.HideStartBoxAdsRewardBox(this);
        OnPlay();
        Tracker.Instance.TrackAdsPreLevelReward(1);
    }

    private void OnPlay()
    {
        int levelID = LevelStartBase.LevelId;
        UserModel user = GameManager.Instance.User;

        // Stops when the level is beyond the next unlocked one (CurrMaxLevel + 1), unless a bonus
        // is active, an activity has a status for that level, or an editor test level is set.
        if (!BonusDataManager.Instance.isBonus && levelID > user.CurrMaxLevel + 1
                && ActivityManager.Instance.GetLevelStatus(levelID) == null
                && LevelEditor.LevelEditorController.testLevelConf == null)
        {
            return;
        }

        LevelStatus status = GameManager.Instance.GetLevelStatus(levelID);
        if (status == null)
        {
            MTDebug.LogError("Level status is null:" + levelID);
            return;
        }

        if (status.IsMainOrBonusLevel())
        {
            // One energy is taken only for main or bonus levels, and only when some remains; at
            // zero, play goes ahead without a deduction.
            if (user.EnergyStatus.Energy > 0)
            {
                user.EnergyStatus.ReduceEnergy(1);
            }
        }

        foreach (StartPropModel model in _propsStart)
        {
            // Locked props are skipped. Props with unlimited time left go into both the active and
            // the unlimited lists. Other props count only when marked used, and using one also
            // marks its tutorial done (-1 means none).
            if (model.locked)
            {
                continue;
            }

            if (model.unlimitedRemainTime > 0)
            {
                GameManager.Instance.User.activeStartProps.Add(model.type);
                GameManager.Instance.User.activeUnlimitedStartProps.Add(model.type);
            }
            else if (model.isUsed)
            {
                GameManager.Instance.User.activeStartProps.Add(model.type);

                int tutorialId = GameConfig.GetTutorIdStartProp(model.type);
                if (tutorialId != -1)
                {
                    GameManager.Instance.User.AddCompletedTutorialId(tutorialId);
                }
            }
        }

        GameManager.Instance.GotoLevelScene(levelID);
        // Notified after the scene switch, with the current level status that GotoLevelScene
        // leaves on GameManager.
        ActivityManager.Instance.OnLevelStart(GameManager.Instance.CurrLevelStatus);
    }

}
