/*
 * Drives the star progress bar toward the next gift and the sequence that opens it. When the show
 * animation finishes without interruption, CheckGetGift compares the stars before and after the
 * last completed task and picks a starting state. Update then advances a timed state machine
 * through highlight, slider fill, box shake and reward. Each SetState entry swaps materials,
 * canvas sorting and the box between static image and Spine animation. _stateTime is shared by all
 * timed states and reset on every state change. UpdateView redraws the bar from the star model
 * only while no animation owns it.
 */
using UnityEngine;
using QuabeRex;
using Spine;
using Spine.Unity;
using UnityEngine.UI;

public class MapUIGift : PropertyView<int>
{
    /// <summary>
    /// Phases in the order Update walks them: a full bar goes HighlightingSlider, SliderMoving,
    /// GiftBoxShake, ShowingReward, then Normal when the gift view reports closing; a partial fill
    /// goes SliderMoving, DelightSliderAndBg, Normal.
    /// </summary>
    enum State
    {
        Normal,
        HighlightingSlider,
        SliderMoving,
        GiftBoxShake,
        DelightSliderAndBg,
        ShowingReward
    }
    public Text text;
    public Image image;
    public Canvas canvas;
    public Image grayImg;
    public Image progressImg;
    public Material highlightMat;
    public Material highlightMatGift;
    public RectTransform boxAnimationContainer;
    /// <summary>
    /// Set by ResetBoxTrans to the instantiated gift box; the Normal, GiftBoxShake and
    /// ShowingReward entries dereference it, so it must be set before those states are entered.
    /// </summary>
    [HideInInspector]public RewardBoxConfig boxConfig;
    public Transform flowLight;
    MapUITask _mapUITask;
    MapUIInfo _mapUIInfo;
    StarInfo _starInfo;
    GiftListItem _item;
    UIElementEffect _uiElementEffect;
    /// <summary>
    /// Start and end of the current bar animation, as star counts and as 0 to 1 fill fractions;
    /// CheckGetGift sets them and SliderMoving interpolates between them.
    /// </summary>
    float _curSlideValue = 0f;
    int _curStarCount = 0;
    float _targetSlideVaule = 0f;
    int _targetStarCount = 0;
    /// <summary>
    /// Seconds since the last state change; each timed state derives its progress ratio from it.
    /// </summary>
    float _stateTime = 0;
    State _state = State.Normal;
    /// <summary>
    /// Rebuilds the box instance, returns to Normal and drops pending delayed star values before
    /// deciding whether map UI input stays enabled.
    /// </summary>
    public void Show()
    {
        _uiElementEffect.ShowAnim();
        // Removes the box left from a previous showing before ResetBoxTrans instantiates a new
        // one.
        if (boxAnimationContainer.transform.childCount > 0)
        {
            Object.Destroy(boxAnimationContainer.GetChild(0).gameObject);
        }
        ResetBoxTrans();
        SetState(State.Normal);
        ClearDelayValues();
        // SetUIEventState(false) blocks map input. That happens only when no blocking cutscene
        // runs and the bar is already full, for example 10 of 10 stars. ShowingReward reopens
        // input.
        if (_item != null)
        {
            var maxStarCount = _item.star;
            var curStarCount = GetCurStarCount();
            if (CutsceneManager.Current.Has(CutsceneStartType.Block))
            {
                _mapUIInfo.SetUIEventState(true);
            }
            else
            {
                _mapUIInfo.SetUIEventState(curStarCount < maxStarCount);
            }
        }
        else
        {
            _mapUIInfo.SetUIEventState(true);
        }
    }

    public void Hide()
    {
        // SetState(Normal) runs before boxConfig is cleared because the Normal entry calls into
        // boxConfig; if the state is already Normal, SetState returns early and nothing is
        // touched.
        _uiElementEffect.HideAnim();
        SetState(State.Normal);
        boxConfig = null;
    }

    void ActionFinishCallback(bool interrupt)
    {
        // Receives the end of every UIElementEffect animation. Only a completed show animation
        // starts the gift check, so hide animations and interrupted shows leave the bar as it is.
        if (!interrupt && _uiElementEffect.IsShowAction)
        {
            CheckGetGift();
        }
    }

    /// <summary>
    /// Replays the stars gained by the last completed task: the bar starts at the count before that
    /// task and animates to the current count, capped at the gift's cost.
    /// </summary>
    void CheckGetGift()
    {
        if(CutsceneManager.Current != null && CutsceneManager.Current.Has(CutsceneStartType.Block))
        {
            return;
        }
        if(_starInfo == null || _item == null)
        {
            return;
        }
        var needStar = _item.star;
        // Example: cost 10, ReduceCount 12, last task starCost 4. Current becomes 8 and target is
        // capped to 10, so the fill runs 0.8 to 1.0 and the full-bar path through
        // HighlightingSlider is taken.
        _targetStarCount = _starInfo.ReduceCount;
        _curStarCount = _targetStarCount;
        if (!string.IsNullOrEmpty(_mapUITask.taskLastAndNewState.LastCompleteTask))
        {
            var lastTaskItem = TaskConfig.Current.GetItem(_mapUITask.taskLastAndNewState.LastCompleteTask);
            if (lastTaskItem != null)
            {
                _curStarCount = _targetStarCount - lastTaskItem.starCost;
                if (_curStarCount < 0)
                {
                    _curStarCount = 0;
                }
            }
        }
        // Also clamps when no task cost was subtracted, which covers a negative ReduceCount.
        if(_curStarCount < 0)
        {
            _curStarCount = 0;
        }
        if(_targetStarCount > needStar)
        {
            _targetStarCount = needStar;
        }
        // The bar is first drawn at the pre-task value so the animation starts from there.
        text.text = string.Format("{0}/{1}", _curStarCount, needStar);
        _targetSlideVaule = _targetStarCount * 1.0f / needStar;
        _curSlideValue = _curStarCount * 1.0f / needStar;
        image.fillAmount = _curSlideValue;
        // If nothing was gained and the bar is below the cost, the state does not change and the
        // bar stays still. If the count already meets the cost, the target was capped to it, so
        // the box goes straight to the shake.
        if(_curStarCount < _targetStarCount)
        {
            if (_targetStarCount == needStar)
            {
                SetState(State.HighlightingSlider);
            }
            else
            {
                SetState(State.SliderMoving);
            }
        }
        else if(_curStarCount >= needStar)
        {
            SetState(State.GiftBoxShake);
        }
    }

    public void OnInfoChanged(object changeValue)
    {
        UpdateView();
    }

    /// <summary>
    /// Hooks the animation callback, the user star binding and the gift-view close event. The
    /// canvas starts at sorting order 2 with override off, so it sorts with its parent until
    /// HighlightingSlider turns the override on.
    /// </summary>
    protected override void Awake()
    {
        _uiElementEffect = GetComponent<UIElementEffect>();
        _uiElementEffect.actionFinishCallback += ActionFinishCallback;
        _mapUIInfo = GetComponentInParent<MapUIInfo>();
        _mapUITask = GetComponentInParent<MapUITask>();
        UpdateView();
        ModelBinder.BindProp(ModelPropKey.UserStar.ToString(), OnInfoChanged);
        EventManager.RegisterEvent<RewardBoxSourceType>("OPEN_GIFT_VIEW_CLOSED", BoxClosed);
        canvas = GetComponent<Canvas>();
        canvas.sortingLayerName = "UI";
        canvas.sortingOrder = 2;
        canvas.overrideSorting = false;
        grayImg.gameObject.SetActive(false);
        // The gray overlay starts hidden and fully transparent; HighlightingSlider activates it
        // and Update fades it in.
        grayImg.color = new Color(0.0f,0.0f,0.0f,0.0f);
        base.Awake();
    }

    void BoxClosed(RewardBoxSourceType type)
    {
        // Ignored while this object is inactive in the hierarchy; only a Gift close returns the
        // bar to Normal.
        if(!gameObject.activeInHierarchy)
        {
            return;
        }
        if(type == RewardBoxSourceType.Gift)
        {
            SetState(State.Normal);
        }
    }

    protected override void OnDestroy()
    {
        ModelBinder.UnbindProp(ModelPropKey.UserStar.ToString(), OnInfoChanged);
        EventManager.UnregisterEvent<RewardBoxSourceType>("OPEN_GIFT_VIEW_CLOSED", BoxClosed);
        base.OnDestroy();
    }

    void Update()
    {
        _stateTime += Time.deltaTime;
        switch(_state)
        {
            // Over 2 s the gray backdrop fades up to half alpha and the slider highlight parameter
            // rises from 0 to 1; at 1 s, ratio 0.5 gives alpha 0.25.
            case State.HighlightingSlider:
                var duration = 2.0f;
                var bgAlpha = 0.5f;
                var ratio = _stateTime / duration;
                ratio = Mathf.Clamp01(ratio);
                grayImg.color = new Color(0.0f,0.0f,0.0f,bgAlpha * ratio);
                highlightMat.SetFloat("_AdjustPercentage",ratio);
                // Clamp01 makes ratio exactly 1 once the duration has passed, so this equality
                // check does fire.
                if(ratio == 1.0f)
                {
                    SetState(State.SliderMoving);
                }
                break;
            // Over 1 s the fill and label move from start to target, with the label truncated: 8
            // to 10 at ratio 0.3 shows (int)8.6 = 8. The flow light slides diagonally from the
            // origin to (115, -115).
            case State.SliderMoving:
                duration = 1.0f;
                ratio = _stateTime / duration;
                ratio = Mathf.Clamp01(ratio);
                image.fillAmount = Mathf.Lerp(_curSlideValue,_targetSlideVaule,ratio);
                text.text = string.Format("{0}/{1}",(int)(_curStarCount + (_targetStarCount - _curStarCount) * ratio),_item.star);
                flowLight.transform.localPosition = new Vector3(115.0f * ratio, -115.0f * ratio, 0.0f);
                // On a full target the highlight hands over from the slider to the gift box as the
                // bar fills.
                if(_targetSlideVaule == 1.0f)
                {
                    highlightMatGift.SetFloat("_AdjustPercentage",ratio);
                    highlightMat.SetFloat("_AdjustPercentage",1.0f - ratio);
                }
                // A full bar goes on to the shake and a partial one to the highlight fade-out.
                if(ratio == 1.0f)
                {
                    if(_targetSlideVaule == 1.0f)
                    {
                        SetState(State.GiftBoxShake);
                    }
                    else
                    {
                        SetState(State.DelightSliderAndBg);
                    }
                }
                break;
            case State.DelightSliderAndBg:
                // Fades the slider highlight back out over 0.5 s before returning to Normal.
                duration = 0.5f;
                bgAlpha = 0.0f;
                ratio = _stateTime / duration;
                ratio = Mathf.Clamp01(ratio);
                grayImg.color = new Color(0.0f,0.0f,0.0f,bgAlpha * (1.0f - ratio));
                highlightMat.SetFloat("_AdjustPercentage", 1.0f - ratio);
                if(ratio == 1.0f)
                {
                    SetState(State.Normal);
                }
                break;
            case State.GiftBoxShake:
                // Lets the looping shake started on entry play for just over 1 s.
                if (_stateTime > 1.0f)
                {
                    SetState(State.ShowingReward);
                }
                break;
            case State.ShowingReward:
                // For 0.6 s the box image fades in, the gift highlight fades out and the bar
                // drains from full to the remaining stars. After that, _stateTime is set to
                // float.MinValue, so adding frame times keeps it negative and the final values are
                // written once.
                var durarion = 0.6f;
                if (_stateTime > 0)
                {
                    var needStarCount = _item.star;
                    var curStarCount = GetCurStarCount();
                    if (_stateTime <= durarion)
                    {
                        var boxRatio = _stateTime / durarion;
                        boxRatio = Mathf.Clamp01(boxRatio);

                        highlightMatGift.SetFloat("_AdjustPercentage", 1.0f - boxRatio);
                        boxConfig.image.color = new Color(1.0f, 1.0f, 1.0f, boxRatio);
                        float fill = 0;
                        if (curStarCount < needStarCount)
                        {
                            // Example: cost 10 with 3 stars left; at boxRatio 0.5 the label shows
                            // (int)(10 - 7 × 0.5) = 6 and the fill is 1 - 0.7 × 0.5 = 0.65.
                            fill = curStarCount * 1.0f / needStarCount;
                            text.text = string.Format("{0}/{1}", (int)(needStarCount - (needStarCount - curStarCount) * boxRatio), needStarCount);
                            image.fillAmount = 1 - (1 - fill) * boxRatio;
                        }
                        else
                        {
                            // When the count still meets the cost, the bar stays full.
                            fill = 1;
                            text.text = string.Format("{0}/{1}", needStarCount, needStarCount);
                            image.fillAmount = 1;
                        }
                    }
                    else
                    {
                        _stateTime = float.MinValue;
                        if (curStarCount < needStarCount)
                        {
                            text.text = string.Format("{0}/{1}", curStarCount, needStarCount);
                            image.fillAmount = curStarCount * 1.0f / needStarCount;
                        }
                        else
                        {
                            text.text = string.Format("{0}/{1}", needStarCount, needStarCount);
                            image.fillAmount = 1;
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Gets the star count the player sees: ReduceCount minus every delayed value whose Check still
    /// returns false, clamped at 0. With 7 stars and one pending delay of 3, it returns 4. Returns
    /// 0 when there is no gift item.
    /// </summary>
    int GetCurStarCount()
    {
        if(_item == null)
        {
            return 0;
        }
        var starCount = _starInfo.ReduceCount;
        foreach(var element in DelayInfo)
        {
            if(!element.Check())
            {
                starCount -= element.Value;
            }
        }
        if(starCount < 0)
        {
            starCount = 0;
        }
        return starCount;
    }

    /// <summary>
    /// Reloads the star info and current gift item on every call, but rewrites the bar only in
    /// Normal or DelightSliderAndBg so model changes do not overwrite a running animation; with no
    /// item the bar is left untouched.
    /// </summary>
    void UpdateView()
    {
        _starInfo = Singleton<GameManager>.Instance.User.StarInfo;
        _item = GiftListConfig.Current.GetItem(_starInfo.GiftIndex);
        if(_item != null && (_state == State.Normal || _state == State.DelightSliderAndBg))
        {
            var needStarCount = _item.star;
            var curStarCount = GetCurStarCount();
            text.text = string.Format("{0}/{1}",curStarCount,needStarCount);
            // A count above the cost still shows its full number in the label, but the fill is
            // clamped to 1.
            if(curStarCount < needStarCount)
            {
                image.fillAmount = curStarCount * 1.0f / needStarCount;
            }
            else
            {
                image.fillAmount = 1.0f;
            }
        }
    }

    /// <summary>
    /// A repeat of the current state is ignored and _stateTime keeps running; otherwise the clock
    /// resets and the state's one-time setup is applied.
    /// </summary>
    void SetState(State s)
    {
        if(_state == s)
        {
            return;
        }
        _state = s;
        _stateTime = 0;
        switch(_state)
        {
            case State.HighlightingSlider:
                // Turns on sorting override for this canvas and swaps the bar to the highlight
                // material at 0. It also activates the transparent gray overlay for Update to fade
                // in.
                canvas.overrideSorting = true;
                progressImg.material = highlightMat;
                highlightMat.SetFloat("_AdjustPercentage",0.0f);
                grayImg.gameObject.SetActive(true);
                grayImg.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
                break;
            case State.SliderMoving:
                flowLight.transform.parent.gameObject.SetActive(true);
                // For a full target the box switches to its Spine animation with the gift
                // highlight material; Update(0) applies the still1 pose at once.
                if(_targetSlideVaule == 1.0f)
                {
                    boxConfig.ShowAnimation();
                    boxConfig.anim.startingAnimation = "still1";
                    boxConfig.anim.Update(0.0f);
                    boxConfig.anim.material = highlightMatGift;
                    highlightMatGift.SetFloat("_AdjustPercentage",0.0f);
                }
                break;
            case State.Normal:
                // Restores default materials, sorting, the static box image and the hidden flow
                // light, undoing what the other states set.
                progressImg.material = null;
                canvas.overrideSorting = false;
                boxConfig.ShowImage();
                boxConfig.image.material = null;
                flowLight.transform.parent.gameObject.SetActive(false);
                break;
            case State.GiftBoxShake:
                flowLight.transform.parent.gameObject.SetActive(false);
                boxConfig.ShowAnimation();
                // Poses the skeleton at the first frame of still0 before starting it looping on
                // track 0, so the first drawn frame already matches.
                boxConfig.anim.Skeleton.PoseWithAnimation("still0", 0f, true);
                boxConfig.anim.AnimationState.SetAnimation(0, "still0", true);
                break;
            case State.ShowingReward:
                // Runs once per reward: reopens map input, drops the overlay, grants each award
                // item and opens the gift popup.
                _mapUIInfo.SetUIEventState(true);
                canvas.overrideSorting = false;
                grayImg.gameObject.SetActive(false);
                grayImg.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
                PropertyViewDelayInfo<int> goldAwardHandle = null;
                PropertyViewDelayInfo<EnergyStruct> energyAwardHandle = null;
                PropertyViewDelayInfo<int> starAwardHandle = null;
                for (int i = 0; i < _item.awardItems.Count; ++i)
                {
                    var awardItem = _item.awardItems[i];
                    Singleton<GameManager>.Instance.User.GetAward(awardItem, TrackGotSource.TaskCompleteGift);
                    if (awardItem.type == SysteItemType.Diamond)
                    {
                        // Each award amount becomes a delayed value with a float.MaxValue delay,
                        // and its handle goes to the popup. When several items share a kind, only
                        // the last handle is passed.
                        goldAwardHandle = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, awardItem.num, false, false);
                    }
                    else if (awardItem.type == SysteItemType.Energy)
                    {
                        energyAwardHandle = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue,
                            new EnergyStruct(awardItem.num, 0), false, false);
                    }
                    else if (awardItem.type == SysteItemType.UnlimitEnergy)
                    {
                        energyAwardHandle = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue,
                            new EnergyStruct(0, awardItem.num), false, false);
                    }
                    else if (awardItem.type == SysteItemType.Star)
                    {
                        starAwardHandle = UserInfo.Current.starPropertyView.AddDelayInfo(float.MaxValue,
                            awardItem.num, false, false);
                    }
                }
                PopupPanelManager.Current.ShowOpenGiftView(new OpenGiftView.Data(_item.awardItems, boxConfig.transform, goldAwardHandle,
                    energyAwardHandle, starAwardHandle, string.Empty, true, string.Empty, string.Empty, string.Empty, null));
                // GetGift receives the gift's star cost after the awards are granted; a new box
                // instance is then shown as a transparent image that Update fades in.
                _starInfo.GetGift(_item.star);
                ResetBoxTrans();
                boxConfig.ShowImage();
                boxConfig.image.color = new Color(1.0f,1.0f,1.0f,0.0f);
                break;
            case State.DelightSliderAndBg:
                flowLight.transform.parent.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Instantiates the gift box prefab under the container and resets position to zero, rotation
    /// to identity and scale to one. It becomes the boxConfig that later states act on.
    /// </summary>
    void ResetBoxTrans()
    {
        var prefab = AssetUtility.InstantiatePrefab("UIRewardAnimation/Gift");
        RectTransform rec = prefab.GetComponent<RectTransform>();
        rec.SetParent(boxAnimationContainer);
        rec.anchoredPosition3D = Vector3.zero;
        rec.anchoredPosition = Vector2.zero;
        rec.localRotation = Quaternion.identity;
        rec.localScale = Vector3.one;
        boxConfig = prefab.GetComponent<RewardBoxConfig>();
    }
}
