/*
 * Shows the daily bonus popup. On show it reads the user's total day and in-cycle day, loads that
 * day's rewards from the daily bonus config, marks a row of five reward slots and starts a timed
 * animation chain. The rewards are claimed and granted as soon as the show effect ends, so the
 * later Claim only flies the props away, sets the next cutscene, hides the panel and queues skin
 * edits. A "chuxian" event from the big box's front skeleton builds the reward icon sequence. The
 * last step of that sequence shows the Claim button and clears _block, so Claim and escape stay
 * inert until then.
 */
using QuabeRex.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using RSG;

using spine = Spine.Unity;
using QuabeRex.Actions;

public class DailyBonusBox : PopupPanel
{
    [SerializeField]
    private spine.SkeletonGraphic _tiffanyAnimation;

    [SerializeField]
    private spine.SkeletonGraphic _bigBoxBackAnimation_1234;

    [SerializeField]
    private spine.SkeletonGraphic _bigBoxFrontAnimation_1234;

    [SerializeField]
    private spine.SkeletonGraphic _bigBoxBackAnimation_5;

    [SerializeField]
    private spine.SkeletonGraphic _bigBoxFrontAnimation_5;

    [SerializeField]
    private Transform _rewardItemRoot;

    /// <summary>
    /// Filled on each show from the DailyBonusRewardItem components under _rewardItemRoot; only the
    /// first five are updated.
    /// </summary>
    private DailyBonusRewardItem[] _rewardItems;

    [SerializeField]
    private Button _claimButton;

    private HopDailyBonusConfigItem _configItem; //当前点击的礼盒对应的礼盒配置

    [SerializeField]
    private Transform _upperRewardsRoot;

    [SerializeField]
    private Transform _skinTip;

    [SerializeField]
    private Image _skinTipIcon;

    private int _dayIndex = 1; //礼盒是总计第几天的礼盒
    private int _dayIndexInCycle = 1; //礼盒是周期中的第几天礼盒 取值范围 1-5
    /// <summary>
    /// Rewards for the current day, taken from the config item on show; they feed the slot row, the
    /// icon sequence, the grant in OnShowEffectDone and the skin edits.
    /// </summary>
    private List<SystemAwardItem> _reward = new List<SystemAwardItem>();

    /// <summary>
    /// Starts true and goes false only in the last step of the icon sequence, once the Claim button
    /// is shown; Claim sets it true again.
    /// </summary>
    private bool _block = true;

    private UserModel User { get { return QuabeRex.Singleton<GameManager>.Instance.User; } }

    protected override void Awake()
    {
        base.Awake();
        EventTriggerListener.Get(_claimButton.gameObject).onClick += OnClaimClick;
    }

    protected override void OnDestroy()
    {
        // Undoes the Awake subscription and stops the action chains and coroutines this panel
        // started, so no delayed step touches it after it is destroyed.
        EventTriggerListener.Get(_claimButton.gameObject).onClick -= OnClaimClick;
        this.gameObject.StopAllActions();
        StopAllCoroutines();
        base.OnDestroy();
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // Resets visibility first, so the box skeletons, skin tip and Claim button stay hidden
        // until the animation chain turns them on.
        InitObjActiveStateBeforeShow();
        _dayIndex = User.dailybonus.dayIndex;
        _dayIndexInCycle = User.dailybonus.dayIndexInCycle;
        _rewardItems = _rewardItemRoot.GetComponentsInChildren<DailyBonusRewardItem>();
        _configItem = HopDailyBonusConfig.Current.GetAwardAtDay(_dayIndex);
        _reward = _configItem.awailableItems;
        // The row is zero-based: day 3 of the cycle gives index 2, so slots 0 and 1 show Unlock,
        // slot 2 shows Active and slots 3 and 4 show Lock.
        UpdateRewardItems(_dayIndexInCycle - 1);
        PlayAnimations();
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
        Tracker.Instance.TrackDailybonus(DailyBonusTrackAction.ShowBox, _dayIndex, _dayIndexInCycle, _configItem.GetRewardString());
        // Claiming and granting happen here, at the end of the show effect, not when the player
        // taps Claim; each reward goes to GetAward with the DailyBonus source.
        User.dailybonus.Claim(_reward);
        for (int i = 0; i < _reward.Count; i++)
        {
            QuabeRex.Singleton<GameManager>.Instance.User.GetAward(_reward[i], TrackGotSource.DailyBonus);
        }
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        Tracker.Instance.TrackDailybonus(DailyBonusTrackAction.HideBox, _dayIndex, _dayIndexInCycle, string.Empty);
    }

    /// <param name="activeIndex">取值范围为 [0，4]</param>
    private void UpdateRewardItems(int activeIndex)
    {
        // An index above 4 is only logged; the loop still runs, and every one of the five slots
        // then falls below it and shows Unlock.
        if (activeIndex > 4)
        {
            MTDebug.LogError(Color.red, "[每日奖励] activeIndex > 4");
        }
        // True when any stored daily reward entry has day index 1; the flag is passed unchanged to
        // every slot.
        bool isFirstExit = User.dailybonus._dailyRewardData.Exists((obj) => { return obj._dayIndex == 1; });
        for (int i = 0; i < _rewardItems.Length; i++)
        {
            // Only the first five slots are set, one per day of the cycle; any further children
            // are left as they are.
            if (i > 4)
            {
                break;
            }
            DailyBonusRewardItem item = _rewardItems[i];
            if (i < activeIndex)
            {
                item.SetState(DailyBonusRewardItemState.Unlock, _reward, isFirstExit, i + 1);
            }
            else if (i == activeIndex)
            {
                item.SetState(DailyBonusRewardItemState.Active, _reward, isFirstExit, i + 1);
            }
            else
            {
                item.SetState(DailyBonusRewardItemState.Lock, _reward, isFirstExit, i + 1);
            }
        }
    }

    private void PlayAnimations()
    {
        if (_tiffanyAnimation != null
          && _bigBoxBackAnimation_1234 != null
          && _bigBoxBackAnimation_1234 != null
          && _bigBoxBackAnimation_5 != null
          && _bigBoxFrontAnimation_5 != null)
        {
            // The chain runs on this GameObject: Tiffany's strike starts at once, the big box
            // coroutine starts 1.17 s later and the gift box sound plays 0.45 s after that.
            // Nothing plays when a checked skeleton reference is missing.
            this.gameObject.RunActions(
              new MTCallFunc(() => { PlayTiffanyAnimation(); }),
              new MTDelayTime(1.17f),
              new MTCallFunc(() => { StartCoroutine(PlayBigBoxAnimtaion()); }),
              new MTDelayTime(0.45f),
              new MTCallFunc(() => { SoundManager.Instance.PlaySound("VFX_OpenGiftBox"); })
            );
        }
    }

    private void PlayTiffanyAnimation()
    {
        // Strike plays once, then the looping still is queued on the same track so the character
        // settles after it.
        _tiffanyAnimation.AnimationState.SetAnimation(0, "strike", false);
        _tiffanyAnimation.AnimationState.AddAnimation(0, "still", true, 0);
    }

    private IEnumerator PlayBigBoxAnimtaion()
    {
        // Day 5 of the cycle uses its own box pair; days 1 to 4 share the other pair.
        if (_dayIndexInCycle == 5)
        {
            _bigBoxBackAnimation_5.gameObject.SetActive(true);
            _bigBoxFrontAnimation_5.gameObject.SetActive(true);
            _bigBoxBackAnimation_5.Update(0);
            _bigBoxFrontAnimation_5.Update(0);
            yield return null;
            // A default mix of 0 makes in start without blending from the previous pose, and still
            // loops once in has ended.
            _bigBoxBackAnimation_5.AnimationState.Data.DefaultMix = 0;
            _bigBoxFrontAnimation_5.AnimationState.Data.DefaultMix = 0;
            _bigBoxBackAnimation_5.AnimationState.SetAnimation(0, "in", false);
            _bigBoxFrontAnimation_5.AnimationState.SetAnimation(0, "in", false);
            _bigBoxBackAnimation_5.AnimationState.AddAnimation(0, "still", true, 0);
            _bigBoxFrontAnimation_5.AnimationState.AddAnimation(0, "still", true, 0);
            // Only the front skeleton is subscribed, so the icon sequence is started by its events
            // alone.
            _bigBoxFrontAnimation_5.AnimationState.Event += HandleEvent;
        }
        else
        {
            _bigBoxBackAnimation_1234.gameObject.SetActive(true);
            _bigBoxFrontAnimation_1234.gameObject.SetActive(true);
            _bigBoxBackAnimation_1234.Update(0);
            _bigBoxFrontAnimation_1234.Update(0);
            yield return null;
            _bigBoxBackAnimation_1234.AnimationState.Data.DefaultMix = 0;
            _bigBoxFrontAnimation_1234.AnimationState.Data.DefaultMix = 0;
            _bigBoxBackAnimation_1234.AnimationState.SetAnimation(0, "in", false);
            _bigBoxFrontAnimation_1234.AnimationState.SetAnimation(0, "in", false);
            _bigBoxBackAnimation_1234.AnimationState.AddAnimation(0, "still", true, 0);
            _bigBoxFrontAnimation_1234.AnimationState.AddAnimation(0, "still", true, 0);
            _bigBoxFrontAnimation_1234.AnimationState.Event += HandleEvent;
        }
    }

    private void HandleEvent(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        // Only the "chuxian" event starts the icon sequence; other events from the front box
        // skeleton are ignored.
        if (e.Data.Name == "chuxian")
        {
            StartCoroutine(HandleEventIenumerator());
        }
    }

    private IEnumerator HandleEventIenumerator()
    {
        List<Image> images = new List<Image>();
        List<RectTransform> targets = new List<RectTransform>();
        // Children of _upperRewardsRoot are split by kind: those with an Image become the reward
        // icons and the rest become landing spots, paired with icons by order.
        for (int i = 0; i < _upperRewardsRoot.childCount; i++)
        {
            if (_upperRewardsRoot.GetChild(i).GetComponent<Image>() != null)
            {
                images.Add(_upperRewardsRoot.GetChild(i).GetComponent<Image>());
            }
            else
            {
                targets.Add(_upperRewardsRoot.GetChild(i).GetComponent<RectTransform>());
            }
        }
        // One landing spot is turned on per reward, up to the number of spots.
        for (int i = 0; i < _reward.Count; i++)
        {
            if (i < targets.Count)
            {
                targets[i].gameObject.SetActive(true);
            }
        }
        yield return null;
        SystemAwardItem furniture = null;
        // The first skin reward, if any, adds a skin tip step to the sequence.
        for (int i = 0; i < _reward.Count; ++i)
        {
            if (_reward[i].type == SysteItemType.Skin)
            {
                furniture = _reward[i];
                break;
            }
        }
        int rewardActionLength = Mathf.Min(targets.Count, _reward.Count);
        // Each paired reward takes two slots, a call and a 0.15 s delay, plus one final slot for
        // the Claim button and one more for the skin tip when a skin is present. Example: 3
        // rewards, 4 spots and one skin give n = 3 and 8 slots, with 0 to 5 for icons, 6 for the
        // tip and 7 for the button.
        int length = furniture == null ? rewardActionLength * 2 + 1 : rewardActionLength * 2 + 2;
        MTFiniteTimeAction[] actions = new MTFiniteTimeAction[length];
        for (int i = 0; i < rewardActionLength; ++i)
        {
            if (images.Count == targets.Count && i <= targets.Count - 1)
            {
                // Each icon starts at zero scale, with its sprite, count label (empty for a skin)
                // and FlyProp item taken from the reward at the same index.
                images[i].sprite = AssetUtility.CreateSystemItem(_reward[i].type, _reward[i].subType);
                images[i].SetNativeSize();
                images[i].gameObject.SetActive(true);
                images[i].transform.localScale = Vector3.zero;
                images[i].transform.GetChild(0).GetComponent<Text>().text = _reward[i].type == SysteItemType.Skin ? string.Empty : _reward[i].numToString();
                images[i].GetComponent<FlyProp>().item = _reward[i];
                // The for loop variable is shared by every closure, so each action captures its
                // own copy of the index for when it runs later.
                int index = i;
                actions[2 * i] = new MTCallFunc(() =>
                {
                    // A skin and any other reward use different curve templates. The template
                    // targets the icon and gets the offset from icon to spot: an icon at (0, 0)
                    // and a spot at (120, -40) give a distance of (120, -40).
                    string dbPath = _reward[index].type == SysteItemType.Skin ? "DailyBonus_Reward_Furniture" : "DailyBonus_Reward";
                    CurveTemplate _dbNormalScale = AssetUtility.CreateCurveTemplate(dbPath);
                    if (_dbNormalScale != null)
                    {
                        CurveTemplateInfo dbInfo = new CurveTemplateInfo();
                        _dbNormalScale.target = images[index].transform;
                        _dbNormalScale.info.moveTo = false;
                        _dbNormalScale.info.distanceX = targets[index].localPosition.x - _dbNormalScale.target.localPosition.x;
                        _dbNormalScale.info.distanceY = targets[index].localPosition.y - _dbNormalScale.target.localPosition.y;
                        _dbNormalScale.isExecute = true;
                        // A callback at progress 0.5 plays the settling sound halfway through the
                        // curve.
                        FloatCallBack floatCall = new FloatCallBack();
                        floatCall.floatValue = 0.5f;
                        floatCall.callBack = () =>
                        {
                            SoundManager.Instance.PlaySound("Pieces Settling Ver 1");
                        };
                        _dbNormalScale.progressCallBacks.Add(floatCall);
                    }
                });
                actions[2 * i + 1] = new MTDelayTime(0.15f);
            }
        }
        if (furniture != null)
        {
            actions[actions.Length - 2] = new MTCallFunc(() =>
            {
                _skinTip.gameObject.SetActive(true);
                // The tip starts at zero X and Y scale. It is filled with the skin's localized
                // name, its area name and, when one loads, its editor icon, and then its curve
                // template runs with zero distance so it stays where it is.
                _skinTip.localScale = new Vector3(0, 0, 1);
                SkinInfoItem skin = SkinConfig.Current.GetItem(furniture.subType.ToString());
                _skinTip.transform.GetChild(0).GetComponent<Text>().text = LangConfig.Current.GetLangByKey("skin.name." + skin.GetKey());
                _skinTip.transform.GetChild(1).GetComponent<Text>().text = AreaItem.GetAreaName(skin.location);
                Sprite icon = AssetUtility.CreateEditorViewIcon(skin.editorIcon);
                if (icon != null)
                {
                    _skinTipIcon.sprite = icon;
                    _skinTipIcon.gameObject.SetActive(true);
                }
                CurveTemplate _dbNormalScale = AssetUtility.CreateCurveTemplate("DailyBonus_Furniture_Tip");
                if (_dbNormalScale != null)
                {
                    CurveTemplateInfo dbInfo = new CurveTemplateInfo();
                    _dbNormalScale.target = _skinTip;
                    _dbNormalScale.info.moveTo = false;
                    _dbNormalScale.info.distanceX = 0f;
                    _dbNormalScale.info.distanceY = 0f;
                    _dbNormalScale.isExecute = true;
                }
            });
            actions[actions.Length - 1] = new MTCallFunc(() =>
            {
                // With a skin, the button step comes after the tip step; this is one of the two
                // places where _block is cleared.
                _claimButton.gameObject.SetActive(true);
                _claimButton.GetComponent<UIElementEffect>().ShowAnim();
                _block = false;
            });
        }
        else
        {
            // Without a skin, the button step directly follows the last icon delay.
            actions[actions.Length - 1] = new MTCallFunc(() =>
            {
                _claimButton.gameObject.SetActive(true);
                _claimButton.GetComponent<UIElementEffect>().ShowAnim();
                _block = false;
            });
        }
        // The whole array runs as one ordered chain on this GameObject.
        this.gameObject.RunActions(actions);
    }

    public void Claim()
    {
        // Ignored until the sequence has shown the button; setting _block again keeps a second
        // click or escape from running the fly and hide twice.
        if (_block)
        {
            return;
        }
        _block = true;
        Tracker.Instance.TrackDailybonus(DailyBonusTrackAction.ClaimReward, _dayIndex, _dayIndexInCycle, _configItem.GetRewardString());
        // The cutscene ID from the day's config is set only when a map manager exists.
        if (MapManager.Current != null)
        {
            MapManager.Current.NextCutsceneId = _configItem.CutsceneId; //设定将要进入的剧本ID
        }
        // The props are taken, and fly, while their root is shown (hidden, it holds no active props and they
        // can not move); the root is hidden when the last one lands.
        FlyProp[] flyProps = _upperRewardsRoot.GetComponentsInChildren<FlyProp>();
        int flyingCount = flyProps.Length;
        for (int i = 0; i < flyProps.Length; ++i)
        {
            // Each prop's children, such as its count label, are hidden before it flies.
            for (int j = 0; j < flyProps[i].transform.childCount; ++j)
            {
                flyProps[i].transform.GetChild(j).gameObject.SetActive(false);
            }
            flyProps[i].Fly(() =>
            {
                // Counts the landings down; when the last prop lands, the root is hidden, the
                // panel closes with OK and skin rewards are queued.
                flyingCount--;
                if (flyingCount == 0)
                {
                    _upperRewardsRoot.gameObject.SetActive(false);
                    PopupPanelManager.Current.HideDailyBonus(this, PopupPanelCloseType.OK);
                    AddSkinReward();
                }
            });
        }
    }

    private void AddSkinReward()
    {
        if (_reward == null)
        {
            return;
        }
        // Each skin reward adds its subType, cast to string, to the registered EditSkin order
        // action; nothing is added when no such action is registered.
        for (int i = 0; i < _reward.Count; ++i)
        {
            if (_reward[i].type == SysteItemType.Skin && _reward[i].type == SysteItemType.Skin)
            {
                var action = OrderActionManager.GetRegisterAction(IOrderActionType.EditSkin);
                if (action != null)
                {
                    ((OrderActionEditSkin)action).AddEditSkin((string)_reward[i].subType);
                }
            }
        }
    }

    public void OnClaimClick(GameObject go)
    {
        // The button click and Close both route to Claim, so they share its _block guard.
        Claim();
    }

    public void Close()
    {
        Claim();
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        // While blocked, this returns true without closing; once the button is shown, escape
        // claims just as the button does.
        if (_block)
        {
            return true;
        }
        Close();
        return true;
    }

    private void InitObjActiveStateBeforeShow()
    {
        _tiffanyAnimation.gameObject.SetActive(true);
        _rewardItemRoot.gameObject.SetActive(true);
        _upperRewardsRoot.gameObject.SetActive(true);
        // The skin tip and Claim button wait for the icon sequence, and both box pairs wait for
        // PlayBigBoxAnimtaion to turn one of them on.
        _skinTip.gameObject.SetActive(false);
        _claimButton.gameObject.SetActive(false);
        _bigBoxFrontAnimation_1234.gameObject.SetActive(false);
        _bigBoxBackAnimation_1234.gameObject.SetActive(false);
        _bigBoxFrontAnimation_5.gameObject.SetActive(false);
        _bigBoxBackAnimation_5.gameObject.SetActive(false);
    }
}
