/*
 * Popup that shows collected rewards in batches, one batch at a time, and closes itself after the
 * last. When the show effect starts, the awards are split into a queue: all non-skin items form
 * one sorted batch, followed by a batch for each skin. Each batch's item views fly from a start
 * point into the holders, and once the last one lands the continue view appears. A click, an
 * overlay tap or escape then hides the batch, either by flying the props or by playing the skin
 * hide animation, and dequeues the next. An empty queue starts the slide-out, and Update asks the
 * manager to hide the popup once the fade time has passed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using QuabeRex.Actions;
using QuabeRex.Utils;
using QuabeRex;
using Spine.Unity;

public class CollectAwardsView : PopupPanel
{
    /// <summary>
    /// Raised from OnHideEffectDone, with the data's sourceType as its argument.
    /// </summary>
    public const string COLLECT_AWARDS_VIEW_CLOSED = "COLLECT_AWARDS_VIEW_CLOSED";

    public Transform itemsHolder;
    /// <summary>
    /// Second row of items, active only when a batch has more than four non-skin items.
    /// </summary>
    public Transform itemsHolderLine2;
    public GameObject continueView;
    public UITextLanguage introduceWord;
    public UITextLanguage title;
    public CharactorCommonReward charactorHolder;

    private CollectAwardsViewData _data;
    private PopupEffectType _popupEffectType;
    /// <summary>
    /// Overlay alpha captured in Awake. Each show restores it when the data asks for the black
    /// shade and uses 0 otherwise.
    /// </summary>
    private float _defaultAlphaValue;
    /// <summary>
    /// Set to the item's UIElementEffect only when the current batch is a skin; null means the
    /// batch holds props that fly away on hide. It is not cleared when the queue runs out, so
    /// HideBox still sees the last batch's value.
    /// </summary>
    private UIElementEffect _currUIElementEffect;
    private Animator _animator;

    [SerializeField] private SkeletonGraphic _bgEffect;

    /// <summary>
    /// _isPlayingFadeAwayAnim gates Update and makes HideBox run once per showing;
    /// _fadeAwayPassTime counts scaled seconds since the slide-out began.
    /// </summary>
    private bool _isPlayingFadeAwayAnim;
    private float _fadeAwayPassTime;

    /// <summary>
    /// Pending batches, rebuilt by ReadyRewardItems on each show and consumed by ShowAwardItems.
    /// </summary>
    private Queue<List<SystemAwardItem>> _itemsQueue = new Queue<List<SystemAwardItem>>();
    private List<SystemAwardItemView> _items = new List<SystemAwardItemView>();

    /// <summary>
    /// True when the awards hold at least one non-skin item; only then does the background play its
    /// intro.
    /// </summary>
    private bool _hasFlyProp;

    protected override void Awake()
    {
        base.Awake();
        _defaultAlphaValue = _uiBoxOverlayInfo.alphaValue;
        // A tap on the main content advances the popup the same way as an overlay tap.
        EventTriggerListener.Get(mainContent.gameObject).onClick += OnMainContentClick;

        _animator = GetComponent<Animator>();
    }

    protected override void OnShowEffectStart()
    {
        // Without data the method returns before base.OnShowEffectStart, so none of the show setup
        // below runs.
        _data = _popupPanelAnimInfo.data as CollectAwardsViewData;
        if (_data == null)
        {
            MTDebug.LogError(Color.red,"[CollectAwardsView].OnShowEffectStart Data is null!!!");
            return;
        }
        _uiBoxOverlayInfo.alphaValue = _data.showBlackShade ? _defaultAlphaValue : 0f;
        _isPlayingFadeAwayAnim = false;
        base.OnShowEffectStart();
        // ReadyRewardItems must run before ShowEffect, which reads _hasFlyProp. ResetAwardItems
        // clears views and callbacks left over from the previous showing. The first batch is only
        // displayed later, in OnShowEffectDone.
        ReadyRewardItems();
        ResetAwardItems();
        continueView.SetActive(false);
        InitIntroduce();
        if (!string.IsNullOrEmpty(_data.titleLangKey))
        {
            title.gameObject.SetActive(true);
            title.langKey = _data.titleLangKey;
            title.Refresh();
        }
        else
        {
            title.gameObject.SetActive(false);
        }
        charactorHolder.AddAnim(_data.charactorPath);

        _animator.Play(Animator.StringToHash("SlideIn"), 0, 0f);

        ShowEffect();
    }

    private void Update()
    {
        if (!_isPlayingFadeAwayAnim)
        {
            return;
        }
        _fadeAwayPassTime += Time.deltaTime;

        // The fade time is 0.3 s, or 1 s when a title, an introduction or a character is shown.
        // For example, with awards only, the hide request goes out once more than 0.3 s of scaled
        // time has passed after HideBox.
        const float defaultFadeAwayTime = 0.3f;
        float fadeAwayTime = defaultFadeAwayTime;
        if (_data != null)
        {
            if (!string.IsNullOrEmpty(_data.titleLangKey) || !string.IsNullOrEmpty(_data.introduceKey) || !string.IsNullOrEmpty(_data.charactorPath))
            {
                fadeAwayTime = 1f;
            }
        }

        if (_fadeAwayPassTime > fadeAwayTime)
        {
            // Setting the counter to float.MinValue keeps it far below any fade time, so the hide
            // request is sent only once; HideBox resets it to 0 on the next showing.
            _fadeAwayPassTime = float.MinValue;
            PopupPanelManager.Current.HideCollectAwardsView(this);
        }
    }

    private void ShowEffect()
    {
        if(_hasFlyProp)
        {
            // Plays the intro once on track 0, then queues the looping idle animation to follow
            // it.
            _bgEffect.AnimationState.SetAnimation(0, "in", false);
            _bgEffect.AnimationState.AddAnimation(0, "still_1", true, 0f);
        }
    }

    private void InitIntroduce()
    {
        if (!string.IsNullOrEmpty(_data.introduceKey))
        {
            introduceWord.gameObject.SetActive(true);
            introduceWord.langKey = _data.introduceKey;
            introduceWord.Refresh();
        }
        else
        {
            introduceWord.gameObject.SetActive(false);
        }
    }

    private void ReadyRewardItems()
    {
        // Non-skin awards go into one batch, sorted with SystemAwardItem.SortAwards and queued
        // first; each skin then gets a batch of its own, in input order. For example, [diamond,
        // skinA, star, skinB] gives three batches: [diamond, star] sorted, then [skinA], then
        // [skinB]. An empty award list queues nothing.
        _itemsQueue.Clear();
        List<SystemAwardItem> propItems = new List<SystemAwardItem>();
        List<SystemAwardItem> skinItems = new List<SystemAwardItem>();
        foreach (var item in _data.awards)
        {
            if (item.type == SysteItemType.Skin)
            {
                skinItems.Add(item);
                continue;
            }
            propItems.Add(item);
        }

        if (propItems.Count > 0)
        {
            propItems.Sort(SystemAwardItem.SortAwards);
            _itemsQueue.Enqueue(propItems);
        }
        foreach (var item in skinItems)
        {
            List<SystemAwardItem>  ll = new List<SystemAwardItem>(1);
            ll.Add(item);
            _itemsQueue.Enqueue(ll);
        }
        _hasFlyProp = propItems.Count > 0;
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
        ShowAwardItems();
    }

    protected override void OnHideEffectDone()
    {
        base.OnHideEffectDone();
        // Listeners receive the source type of the data that was shown.
        EventManager.ExecuteEvent(COLLECT_AWARDS_VIEW_CLOSED, _data.sourceType);
    }

    protected override PopupEffectType GetEffectTypeByWayType(PopupPanelWayType showType)
    {
        return _popupEffectType;
    }

    private void ResetAwardItems()
    {
        // Clears both holders and the item list. The finish callback subscribed in HideAwardItems
        // is removed from the last skin effect so it cannot fire again, and the skin root moved
        // into the content on hide is moved back out.
        itemsHolder.RemovePartChildren();
        itemsHolderLine2.RemoveAllChildren();
        itemsHolderLine2.gameObject.SetActive(false);
        _items.Clear();
        if (_currUIElementEffect != null)
        {
            _currUIElementEffect.Reset();
            _currUIElementEffect.actionFinishCallback -= HideAwardItemsFinishCallback;
            SystemAwardItemView systemAwardItemView = _currUIElementEffect.GetComponent<SystemAwardItemView>();
            if (systemAwardItemView != null)
            {
                systemAwardItemView.SetSkinRootParentOutContent();
            }
        }
    }

    private void HideBox()
    {
        // This guard makes repeated calls harmless while the slide-out is running.
        if (_isPlayingFadeAwayAnim)
        {
            return;
        }
        _isPlayingFadeAwayAnim = true;
        _fadeAwayPassTime = 0f;

        _animator.Play(Animator.StringToHash("SlideOut"), 0, 0f);
        charactorHolder.FadeAway();

        // When the last batch shown was a skin, _currUIElementEffect is still set, so the
        // background animation is left as it is.
        if (_currUIElementEffect == null)
        {
            _bgEffect.AnimationState.SetAnimation(0, "still_0", false);
        }
    }

    private void ShowAwardItems()
    {
        // An empty queue or an empty batch ends the sequence by starting the slide-out instead of
        // showing items.
        if (_itemsQueue.Count == 0)
        {
            HideBox();
            return;
        }
        List<SystemAwardItem> awards = _itemsQueue.Dequeue();
        if (awards.Count == 0)
        {
            HideBox();
            return;
        }

        _currUIElementEffect = null;
        float delayTime = 0f;
        // The non-skin count decides whether the second row is used and which delay row is read.
        int notSkinCount = 0;
        int notSkinOrder = 0;
        for (int i = 0; i < awards.Count; i++)
        {
            if (awards[i].type != SysteItemType.Skin)
            {
                notSkinCount++;
            }
        }
        itemsHolderLine2.gameObject.SetActive(notSkinCount > 4);
        for (int i = 0; i < awards.Count; i++)
        {
            var item = AssetUtility.CreateSystemAwardItemView(_data.itemPath);
            Transform itemParent = itemsHolder;
            // Only the first item of a skin batch is handled as the skin. It becomes
            // _currUIElementEffect, its subType is passed as a string to a registered EditSkin
            // order action if there is one, and its delay stays 0.
            if (i == 0 && awards[i].type == SysteItemType.Skin)
            {
                if (awards[i].type == SysteItemType.Skin)
                {
                    _currUIElementEffect = item.GetComponent<UIElementEffect>();
                    IOrderAction orderAction = OrderActionManager.GetRegisterAction(IOrderActionType.EditSkin);
                    if (orderAction != null)
                    {
                        ((OrderActionEditSkin)orderAction).AddEditSkin((string)awards[i].subType);
                    }
                }
                else
                {
                    notSkinOrder++;
                    delayTime = OpenGiftView.ARRAY_DELAY[notSkinCount - 1][notSkinOrder - 1];
                }
            }
            else
            {
                // With more than four props, items whose zero-based order reaches (count + 1) / 2
                // in integer division go to the second row. For example, 5 props gives 6 / 2 = 3,
                // so three sit on the first row and two on the second; 6 props gives 7 / 2 = 3, so
                // three and three.
                if (notSkinCount > 4 && notSkinOrder >= Mathf.FloorToInt((notSkinCount + 1) / 2))
                {
                    itemParent = itemsHolderLine2;
                }
                notSkinOrder++;
                // Each prop's start delay comes from OpenGiftView.ARRAY_DELAY, with the row chosen
                // by the prop count and the column by the prop's one-based order, so the table
                // needs a row for every count that can occur.
                delayTime = OpenGiftView.ARRAY_DELAY[notSkinCount - 1][notSkinOrder - 1];
            }
            itemParent.AddChild(item.transform);
            item.transform.SetAsLastSibling();
            item.content.gameObject.SetActive(true);
            item.UpdateView(awards[i]);
            // FlyProp.item is filled only for prop batches; HideAwardItems reads it to find
            // diamonds.
            if (_currUIElementEffect == null)
            {
                item.GetComponentInChildren<FlyProp>().item = awards[i];
            }

            // Only the last item's animation carries the completion step that reveals the continue
            // view.
            StartCoroutine(ItemAction(item.content.gameObject, delayTime, i == awards.Count - 1));
            _items.Add(item);
            delayTime += 2f / 30;
        }
    }

    private IEnumerator ItemAction(GameObject item, float delayTime, bool last)
    {
        // The item is hidden for one frame, then its position is read as the resting point it
        // flies to. It starts at the data's begin transform, or at mainContent when none is given,
        // at 20% scale.
        GameObject target = item;
        target.SetActive(false);
        yield return null;
        target.SetActive(true);
        Vector3 targetPos = target.transform.position;
        target.transform.position = _data.rewardItemMoveBeginPos == null ? mainContent.position : _data.rewardItemMoveBeginPos.position;
        Vector3 disPos = targetPos - target.transform.position;
        target.transform.localScale = Vector3.one * 0.2f;
        // Three steps overshoot and then settle. First it moves past the target by a ninth of the
        // travel at 1.05 scale in 0.2 s, then back to an eighteenth short at 0.95 in about 0.233
        // s, then onto the target at 1.0 in about 0.167 s. For example, on a 90-unit trip it goes
        // 10 beyond, then 5 short, then lands.
        MTSpawn act1 = new MTSpawn(new MTScaleTo(0.2f, 1.05f, 1.05f, 1.05f), new MTMoveTo(0.2f, targetPos + disPos / 9, true));
        MTSpawn act2 = new MTSpawn(new MTScaleTo(0.35f / 1.5f, 0.95f, 0.95f, 0.95f), new MTMoveTo(0.35f / 1.5f, targetPos - disPos / 18, true));
        MTSpawn act3 = new MTSpawn(new MTScaleTo(0.25f / 1.5f, 1f, 1f, 1f), new MTMoveTo(0.25f / 1.5f, targetPos, true));
        if (last)
        {
            target.RunAction(new MTSequence(
                                                new MTDelayTime(delayTime),
                                                act1,
                                                act2,
                                                act3,
                                                new MTCallFunc(() =>
                                                {
                                                    // Showing the continue view is what lets
                                                    // HideAwardItems proceed, so input before the last
                                                    // item lands is ignored.
                                                    continueView.SetActive(true);
                                                    if (_data.OnShowFinishCallback != null)
                                                    {
                                                        _data.OnShowFinishCallback();
                                                    }
                                                })
                                           )
                            );
        }
        else
        {
            target.RunAction(new MTSequence(
                                                new MTDelayTime(delayTime),
                                                act1,
                                                act2,
                                                act3
                                           )
                            );
        }
    }

    private void HideAwardItems()
    {
        // Returns unless the continue view is showing. Because the view is switched off right
        // away, a second click cannot hide the same batch twice.
        if (!continueView.gameObject.activeSelf)
        {
            return;
        }
        continueView.SetActive(false);
        if (_currUIElementEffect != null)
        {
            // A skin batch plays its hide animation and continues from the effect's finish
            // callback, whose boolean decides in HideAwardItemsFinishCallback whether the next
            // batch is shown.
            _currUIElementEffect.HideAnim();
            _currUIElementEffect.actionFinishCallback += HideAwardItemsFinishCallback;
            SystemAwardItemView systemAwardItemView = _currUIElementEffect.GetComponent<SystemAwardItemView>();
            if (systemAwardItemView != null)
            {
                systemAwardItemView.SetSkinRootParentToContent();
                systemAwardItemView.HideBgEffect();
            }
        }
        else
        {
            // Delayed counter updates are removed from the property views before the props fly.
            _data.ClearDelayInfo();
            bool hasDiamond = false;
            int flyingDiamonds = 0;
            foreach (var item in _items)
            {
                FlyProp prop = item.GetComponentInChildren<FlyProp>();
                if (prop.item.type == SysteItemType.Diamond)
                {
                    hasDiamond = true;
                    flyingDiamonds++;
                    // With a diamond the next batch waits until the diamond's fly finishes; with
                    // several diamonds the callback runs once, after the last diamond lands.
                    prop.Fly(()=>{
                        item.HideAnim();
                        if (--flyingDiamonds == 0)
                        {
                            HideAwardItemsFinishCallback(false);
                        }
                    });
                    continue;
                }
                // Props that are not diamonds start flying and hide at once, without waiting.
                prop.Fly();
                item.HideAnim();
            }
            // With no diamonds, the next batch is shown right away.
            if (hasDiamond == false)
            {
                HideAwardItemsFinishCallback(false);
            }
            _bgEffect.AnimationState.SetAnimation(0, "still_0", false);
        }
    }

    private void HideAwardItemsFinishCallback(bool interrupt)
    {
        // Only a finish that was not interrupted resets the views and moves to the next batch;
        // once the queue is empty, that path ends in HideBox.
        if (!interrupt)
        {
            ResetAwardItems();
            ShowAwardItems();
        }
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        // When escape is allowed, the popup advances as it would on a click, and true is returned.
        HideAwardItems();
        return true;
    }

    public override void BoxOverlayClick()
    {
        HideAwardItems();
    }

    public void OnMainContentClick(GameObject ob)
    {
        HideAwardItems();
    }

    /// <summary>
    /// Input for the popup: the awards, the item prefab path, optional texts and character, the
    /// start point of the item animation, and delay infos registered on the gold, energy and star
    /// property views.
    /// </summary>
    public class CollectAwardsViewData
    {
        public readonly string itemPath;
        public readonly List<SystemAwardItem> awards;

        public Transform rewardItemMoveBeginPos;

        public Action OnShowFinishCallback { set; get; }

        public PropertyViewDelayInfo<int> delayInfoGold;
        public PropertyViewDelayInfo<EnergyStruct> delayInfoEnergy;
        /// <summary>
        /// Holds the delay info for SysteItemType.Energy; when IssueDelayInfo fills the fields,
        /// delayInfoEnergy holds the one for UnlimitEnergy instead.
        /// </summary>
        public PropertyViewDelayInfo<EnergyStruct> alternateDelayInfoEnergy;
        public PropertyViewDelayInfo<int> delayInfoStar;
        public RewardBoxSourceType sourceType;

        public readonly bool showBlackShade = true;

        public readonly string introduceKey = string.Empty;

        public readonly string titleLangKey = string.Empty;

        public readonly string charactorPath = string.Empty;

        /// <summary>
        /// Takes delay infos the caller has already created; no rewards are issued here.
        /// </summary>
        public CollectAwardsViewData(List<SystemAwardItem> awards,
                                     PropertyViewDelayInfo<int> delayInfoGold,
                                     PropertyViewDelayInfo<EnergyStruct> delayInfoEnergy,
                                     PropertyViewDelayInfo<int> delayInfoStar,
                                     RewardBoxSourceType sourceType,
                                     Transform rewardItemMoveBeginPos,
                                     string introduceKey = "",
                                     bool showBlackShade = true,
                                     string titleLangKey = "",
                                     string charactorPath = "",
                                     string itemPath = ""
                                    )
        {
            this.awards = awards;
            this.delayInfoGold = delayInfoGold;
            this.delayInfoEnergy = delayInfoEnergy;
            this.delayInfoStar = delayInfoStar;
            this.sourceType = sourceType;
            this.rewardItemMoveBeginPos = rewardItemMoveBeginPos;
            this.introduceKey = introduceKey;
            this.showBlackShade = showBlackShade;
            this.titleLangKey = titleLangKey;
            this.charactorPath = charactorPath;
            this.itemPath = itemPath;
        }

        /// <summary>
        /// With issueRewards true, which is the default, the awards are granted right away through
        /// IssueDelayInfo, which also fills the delay fields.
        /// </summary>
        public CollectAwardsViewData(List<SystemAwardItem> awards,
                                     RewardBoxSourceType sourceType,
                                     Transform rewardItemMoveBeginPos,
                                     string introduceKey = "",
                                     bool showBlackShade = true,
                                     string titleLangKey = "",
                                     string charactorPath = "",
                                     string itemPath = "",
                                     bool issueRewards = true
                                    )
        {
            this.awards = awards;
            this.sourceType = sourceType;
            this.rewardItemMoveBeginPos = rewardItemMoveBeginPos;
            this.introduceKey = introduceKey;
            this.showBlackShade = showBlackShade;
            this.titleLangKey = titleLangKey;
            this.charactorPath = charactorPath;
            this.itemPath = itemPath;

            if (issueRewards)
            {
                IssueDelayInfo();
            }
        }

        public void IssueDelayInfo()
        {
            // Passing float.MaxValue as the delay makes the static method create delay infos, one
            // per reward type. A null or empty award list gives null and leaves the fields unset.
            Dictionary<SysteItemType, object> delayInfo = IssueRewardsAndReturnDelayInfo(awards, float.MaxValue, false);
            if (delayInfo == null)
            {
                return;
            }
            // Diamond maps to delayInfoGold, UnlimitEnergy to delayInfoEnergy, Energy to
            // alternateDelayInfoEnergy and Star to delayInfoStar.
            if (delayInfo.ContainsKey(SysteItemType.Diamond) && delayInfo[SysteItemType.Diamond] != null)
            {
                delayInfoGold = delayInfo[SysteItemType.Diamond] as PropertyViewDelayInfo<int>;
            }
            if (delayInfo.ContainsKey(SysteItemType.UnlimitEnergy) && delayInfo[SysteItemType.UnlimitEnergy] != null)
            {
                delayInfoEnergy = delayInfo[SysteItemType.UnlimitEnergy] as PropertyViewDelayInfo<EnergyStruct>;
            }
            if (delayInfo.ContainsKey(SysteItemType.Energy) && delayInfo[SysteItemType.Energy] != null)
            {
                alternateDelayInfoEnergy = delayInfo[SysteItemType.Energy] as PropertyViewDelayInfo<EnergyStruct>;
            }
            if (delayInfo.ContainsKey(SysteItemType.Star) && delayInfo[SysteItemType.Star] != null)
            {
                delayInfoStar = delayInfo[SysteItemType.Star] as PropertyViewDelayInfo<int>;
            }
        }

        public void ClearDelayInfo()
        {
            // Each non-null delay info is removed from its property view. HideAwardItems calls
            // this when a prop batch is hidden.
            if (delayInfoGold != null)
            {
                UserInfo.Current.goldPropertyView.RemoveDelayInfo(delayInfoGold);
            }
            if (delayInfoEnergy != null)
            {
                UserInfo.Current.energyPropertyView.RemoveDelayInfo(delayInfoEnergy);
            }
            if (alternateDelayInfoEnergy != null)
            {
                UserInfo.Current.energyPropertyView.RemoveDelayInfo(alternateDelayInfoEnergy);
            }
            if (delayInfoStar != null)
            {
                UserInfo.Current.starPropertyView.RemoveDelayInfo(delayInfoStar);
            }
        }
    }

    public static Dictionary<SysteItemType, object> IssueRewardsAndReturnDelayInfo(IList<SystemAwardItem> rewardItems, float delayTime = -1f, bool blockDelayShow = false)
    {
        // Grants every non-null item through GetAward. Only when delayTime is positive does it
        // also register one delay info per type, taken from the first item of that type; later
        // items of the same type are granted but not delayed. For example, diamonds of 10 and 20
        // with a delay are both granted, and the delay info records 10. The default delay of -1
        // returns an empty dictionary, while null or empty input returns null.
        if (rewardItems == null || rewardItems.Count == 0)
        {
            return null;
        }
        Dictionary<SysteItemType, object> delayInfo = new Dictionary<SysteItemType, object>();
        for (int i = 0; i < rewardItems.Count; i++)
        {
            if (rewardItems[i] == null)
            {
                continue;
            }
            GameManager.Instance.User.GetAward(rewardItems[i], rewardItems[i].trackSource);
            if (delayTime > 0)
            {
                if (delayInfo.ContainsKey(rewardItems[i].type))
                {
                    continue;
                }
                if (rewardItems[i].type == SysteItemType.Diamond)
                {
                    delayInfo.Add(SysteItemType.Diamond, UserInfo.Current.goldPropertyView.AddDelayInfo(delayTime, rewardItems[i].num, false, blockDelayShow));
                }
                else if (rewardItems[i].type == SysteItemType.Energy)
                {
                    // Energy fills the first EnergyStruct field and UnlimitEnergy fills the
                    // second.
                    delayInfo.Add(SysteItemType.Energy, UserInfo.Current.energyPropertyView.AddDelayInfo(delayTime, new EnergyStruct(rewardItems[i].num, 0), false, blockDelayShow));
                }
                else if (rewardItems[i].type == SysteItemType.UnlimitEnergy)
                {
                    delayInfo.Add(SysteItemType.UnlimitEnergy, UserInfo.Current.energyPropertyView.AddDelayInfo(delayTime, new EnergyStruct(0, rewardItems[i].num), false, blockDelayShow));
                }
                else if (rewardItems[i].type == SysteItemType.Star)
                {
                    delayInfo.Add(SysteItemType.Star, UserInfo.Current.starPropertyView.AddDelayInfo(delayTime, rewardItems[i].num, false, blockDelayShow));
                }
            }
        }
        return delayInfo;
    }
}
