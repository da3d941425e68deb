using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class AddFiveTurnplateBox : PopupPanel
{
    public enum TurplateStatue
    {
        None,
        In,
        Still,
        AdsIn,
        AdsStill,
        AdsOut,
        Over
    }

    public const string ANIM_NAME_IN = "chuxian";
    public const string ANIM_NAME_STILL = "moren";
    public const string ANIM_NAME_OUT = "xiaoshi";

    int _animHashClosed;
    int _animHashClosing;
    int _animHashOpened;
    int _ainmHashOpening;

    [SerializeField]
    Animator _animator;

    [SerializeField]
    AnimationCurve _turplateInCurve;

    [SerializeField]
    AnimationCurve _turplateAdsAddSpeedCurve;

    [SerializeField]
    AnimationCurve _turplateAdsReduceSpeedCurve;

    [SerializeField]
    Button _buttonClose;
    [SerializeField]
    Button _buttonGetReward;
    [SerializeField]
    Button _buttonTutor;
    [SerializeField]
    Button _buttonClaim;
    [SerializeField]
    RectTransform _buttomButtonTrans;
    [SerializeField]
    RectTransform _buttonButtomMaxYTrans;
    [SerializeField]
    float _pinBeginRotation = 17.5f;
    [SerializeField]
    TurplateAward _turplateAward;

    [SerializeField]
    Transform _pinObj;
    [SerializeField]
    AnimationCurve _curvePin360;
    [SerializeField]
    AnimationCurve _curvePinDrop1;
    [SerializeField]
    AnimationCurve _curvePinDrop2;
    [SerializeField]
    AnimationCurve _curvePinDrop3;
    [SerializeField]
    AnimationCurve _curvePinDrop4;
    float _dropTime;
    AnimationCurve _curPinDropCurve;
    float _rotateSpeed;

    [SerializeField]
    Transform _flyEffBeginPos;

    [SerializeField]
    RectTransform _tiffinyHolder;
    SkeletonGraphic _tiffinySpine;

    void InitTiffinySpine()
    {
        var obj = AssetUtility.InstantiatePrefab("Popup/UI_Spine_Tiffany", true);
        var trans = obj.GetComponent<RectTransform>();
        trans.SetParent(this._tiffinyHolder, false);
        trans.anchoredPosition = Vector3.zero;
        trans.localScale = Vector3.one;
        trans.localRotation = Quaternion.identity;

        _tiffinySpine = trans.GetComponent<SkeletonGraphic>();
        _tiffinySpine.AnimationState.SetAnimation(0, "still", true);
    }

    protected override void Awake()
    {
        base.Awake();

        this._animHashClosed = Animator.StringToHash("Closed");
        this._animHashClosing = Animator.StringToHash("Closing");
        this._animHashOpened = Animator.StringToHash("Opened");
        this._ainmHashOpening = Animator.StringToHash("Openning");
    }

    public void ShowAwardPanel()
    {
        SoundManager.Instance.PlaySoundBundle("Assets/Art/AbResources/AutoDownloadNotBlock/AddFiveAds/Lottery_Get_Award.wav");
        this._turplateAward.Show(rewardItem);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }

        if (IsShowingOrHiding())
        {
            return true;
        }

        if (_turplateState != TurplateStatue.In && _turplateState != TurplateStatue.Still)
        {
            return true;
        }

        OnClose();
        return true;
    }

    protected override PopupEffectType GetEffectTypeByWayType(PopupPanelWayType showType)
    {
        return PopupEffectType.DIY;
    }

    void AdaptUI()
    {
        var ratio = IphoneXAdapterManager.SCREEN_WIDTH / IphoneXAdapterManager.SCREEN_HEIGHT;
        if (ratio < 1.7777778f)
        {
            var scale = 16f * IphoneXAdapterManager.SCREEN_HEIGHT / (IphoneXAdapterManager.SCREEN_WIDTH * 9f);
            this.curtainLeftTransParent.transform.localScale = new Vector3(scale, scale, scale);
            this.curtainRightTransParent.transform.localScale = new Vector3(scale, scale, scale);

            _buttomButtonTrans.position = new Vector3(_buttomButtonTrans.position.x, (_buttomButtonTrans.position.y + (_buttonButtomMaxYTrans.position.y - _buttomButtonTrans.position.y) * 0.5f), _buttomButtonTrans.position.z);

            _tiffinyHolder.localScale = Vector3.one * scale;
        }
        else
        {
            var scale = IphoneXAdapterManager.SCREEN_WIDTH * 9f / (16f * IphoneXAdapterManager.SCREEN_HEIGHT);
            this.curtainRightTopParent.transform.localScale = new Vector3(scale, scale, scale);
            this.curtainLeftTopParent.transform.localScale = new Vector3(scale, scale, scale);
        }
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        AdaptUI();
        InitTiffinySpine();

        this._animator.Play(this._ainmHashOpening, 0, 0f);
        var awardList = QuabeRex.Singleton<GameManager>.Instance.User.videoAdsModel.config.addFiveRewards;

        for (int i = 0; i < awardList.Count; i++)
        {
            var parents = awardsParents[i];

            var icon = AddFiveAdsIcon.CreateIcon(awardList[i].item);
            if (icon != null)
            {
                icon.transform.SetParent(parents);
                icon.transform.localPosition = Vector3.zero;
                icon.transform.localScale = Vector3.one;
                icon.transform.localRotation = Quaternion.identity;
            }
        }

        SpineUtil.PlayAnim(this.curtainLeft, ANIM_NAME_IN, false, 0f);
        SpineUtil.PlayAnim(this.curtainRight, ANIM_NAME_IN, false, 0f);
        SpineUtil.PlayAnim(this.curtainLeftTop, ANIM_NAME_IN, false, 0f);
        SpineUtil.PlayAnim(this.curtainRightTop, ANIM_NAME_IN, false, 0f);
        SpineUtil.PlayAnim(this.turnplateFront, ANIM_NAME_STILL, true, 0f);
        _turplateState = TurplateStatue.In;
        this._curvePassTime = 0f;
        this._rotationValue = 0f;
        this._rotationValueBeforeCurve = 0f;

        QuabeRex.Singleton<GameManager>.Instance.User.videoAdsModel.config.LogFirstAward(VideoAdsConfModel.ShowVideoAdsPosition.AddFiveTurnminate);
        QuabeRex.Singleton<GameManager>.Instance.User.videoAdsModel.config.LogPool(VideoAdsConfModel.ShowVideoAdsPosition.AddFiveTurnminate);
        rewardItem = QuabeRex.Singleton<GameManager>.Instance.User.videoAdsModel.config.GetAward(VideoAdsConfModel.ShowVideoAdsPosition.AddFiveTurnminate);

        this._buttonClaim.gameObject.SetActive(false);
        this._buttonGetReward.gameObject.SetActive(true);
    }

    void Update()
    {
        if (IsShowing() && _showTime > 0)
        {
            _showTime -= Time.deltaTime;
            if (_showTime <= 0)
            {
                OnShowEffectDone();
            }
        }

        if (IsHiding() && _hideTime > 0)
        {
            _hideTime -= Time.deltaTime;
            if (_hideTime <= 0)
            {
                OnHideEffectDone();
            }
        }

        Rotate();

        bool lastPinRotationZero = _lastPinRotation == 0f;
        bool lastTouch = _isTouched;

        float rotationPin = _rotationValue % 360f;

        if (rotationPin > this._pinBeginRotation)
        {
            rotationPin -= this._pinBeginRotation;
            rotationPin %= 45f;

            if (rotationPin > AnimationCurveTimeLength(_curvePin360))
            {
                _lastPinRotation = 0f;
            }
            else
            {
                _lastPinRotation = _curvePin360.Evaluate(rotationPin);
            }
        }
        else
        {
            _lastPinRotation = 0f;
        }

        if (null == _curPinDropCurve && !lastPinRotationZero && _lastPinRotation == 0f)
        {
            _curPinDropCurve = GetCurDropCurve();
            _dropTime = 0f;
        }

        float dropValue = 0f;
        if (null != _curPinDropCurve)
        {
            _dropTime += Time.deltaTime;

            if (_curPinDropCurve == _curvePinDrop4)
            {
                dropValue = _curPinDropCurve.Evaluate((_dropTime % _curPinDropCurve.keys[_curPinDropCurve.keys.Length - 1].time));
            }
            else
            {
                dropValue = _curPinDropCurve.Evaluate(_dropTime);
            }
        }

        if (0f == _lastPinRotation || dropValue > _lastPinRotation)
        {
            _lastPinRotation = dropValue;
            _isTouched = false;
        }
        else
        {
            _curPinDropCurve = null;
            _isTouched = true;
        }

        if (!lastTouch && _isTouched)
        {
            SoundManager.Instance.PlaySoundBundle("Assets/Art/AbResources/AutoDownloadNotBlock/AddFiveAds/Lottery_Wheel_Spin.wav", 0f, 0.1f + 0.9f * Mathf.Clamp01(_rotateSpeed / 600f));
        }

        _pinObj.localRotation = Quaternion.Euler(new Vector3(0f, 0f, _lastPinRotation));
    }

    AnimationCurve GetCurDropCurve()
    {
        if (this._rotateSpeed < 180f)
        {
            return this._curvePinDrop1;
        }
        else
        {
            return this._curvePinDrop2;
        }
    }

    protected override void OnHideEffectDone()
    {
        base.OnHideEffectDone();

		#if CHEAT
        if (QuabeRex.Singleton<GameManager>.Instance.IsCheat && CheatPanel.addFiveTurnplateOpenFromCheat)
        {
            CheatPanel.addFiveTurnplateOpenFromCheat = false;
            return;
        }

		#endif

        if (!(_turplateState == TurplateStatue.Over && rewardItem.item.type == SysteItemType.AddStep))
        {
            PopupPanelManager.Current.ShowAdd5Box(false);
        }
    }

    float rotationValue
    {
        get
        {
            return this._rotationValue;
        }

        set
        {
            var speed = value % 360f - this._rotationValuePre;
            if (speed < 0)
            {
                speed += 360f;
            }

            _rotateSpeed = speed / Time.deltaTime;

            this._rotationValuePre = this._rotationValue;
            this._rotationValue = value % 360f;

            turnplateBack.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -value));
        }
    }

    void Rotate()
    {
        var value = 0f;

        switch (_turplateState)
        {
            case TurplateStatue.In:
                {
                    _curvePassTime += Time.deltaTime;
                    value = this._turplateInCurve.Evaluate(_curvePassTime);

                    rotationValue = _rotationValueBeforeCurve + value;

                    if (_curvePassTime >= AnimationCurveTimeLength(this._turplateInCurve))
                    {
                        _rotationValueBeforeCurve = rotationValue;
                        _curvePassTime -= AnimationCurveTimeLength(this._turplateInCurve);
                        _turplateState = TurplateStatue.Still;
                    }
                }
                break;

            case TurplateStatue.Still:
                {
                    _curvePassTime += Time.deltaTime;

                    rotationValue = _rotationValueBeforeCurve + _curvePassTime * this.stillSpeed;
                }
                break;

            case TurplateStatue.AdsIn:
                {
                    _curvePassTime += Time.deltaTime;
                    value = this._turplateAdsAddSpeedCurve.Evaluate(_curvePassTime);

                    rotationValue = _rotationValueBeforeCurve + value;
                    if (_curvePassTime >= AnimationCurveTimeLength(_turplateAdsAddSpeedCurve))
                    {
                        _rotationValueBeforeCurve = rotationValue;
                        _curvePassTime -= AnimationCurveTimeLength(this._turplateAdsAddSpeedCurve);
                        _turplateState = TurplateStatue.AdsStill;

                        var reduceValue = (_turplateAdsReduceSpeedCurve.keys[_turplateAdsReduceSpeedCurve.keys.Length - 1].value);
                        float per = 45f;
                        var addValue = AnimationCurveTimeLength(_curvePin360);
                        _roattionValueStill = (this.rewardItem.index) * per + 360f - (rotationValue + reduceValue) % 360f + 360 * 2 + UnityEngine.Random.Range(-per * 0.5f + addValue + 2f, per * 0.5f + addValue - 8);
                    }
                }
                break;

            case TurplateStatue.AdsStill:
                {
                    _curvePassTime += Time.deltaTime;

                    float ff = _curvePassTime * this.adsStillSpeed;
                    if (ff >= _roattionValueStill)
                    {
                        ff = _roattionValueStill;
                    }
                    rotationValue = _rotationValueBeforeCurve + ff;

                    if (ff >= _roattionValueStill)
                    {
                        _curvePassTime = 0f;
                        _turplateState = TurplateStatue.AdsOut;
                        _rotationValueBeforeCurve = rotationValue;
                    }
                }
                break;

            case TurplateStatue.AdsOut:
                {
                    _curvePassTime += Time.deltaTime;
                    value = this._turplateAdsReduceSpeedCurve.Evaluate(_curvePassTime);

                    rotationValue = _rotationValueBeforeCurve + value;
                    if (_curvePassTime >= AnimationCurveTimeLength(_turplateAdsReduceSpeedCurve))
                    {
                        _rotationValueBeforeCurve = rotationValue;
                        _curvePassTime -= AnimationCurveTimeLength(_turplateAdsReduceSpeedCurve);

                        _turplateState = TurplateStatue.Over;

                        ShowAwardPanel();

                        this._buttonClose.interactable = true;
                        this._buttonGetReward.interactable = true;
                        this._buttonGetReward.gameObject.SetActive(false);
                        this._buttonClaim.gameObject.SetActive(true);
                        turnplateFront.AnimationState.TimeScale = 0;

                        // 记录
                        QuabeRex.Singleton<GameManager>.Instance.User.videoAdsModel.watchedCountAddFiveTurnplate += 1;
                        QuabeRex.Singleton<GameManager>.Instance.User.videoAdsModel.watchedCountTotal += 1;

                        var targetValue = UserModel.GetSystemId(rewardItem.item.type, rewardItem.item.subType) + "." + rewardItem.item.num;

                        Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.ClaimReward, VideoAdsTrackSource.AddFiveTernplate, targetValue, VideoAdsTrackHideEntryReason.None);
                        QuabeRex.Singleton<GameManager>.Instance.User.videoAdsModel.config.AwardGavedToUser(rewardItem, VideoAdsConfModel.ShowVideoAdsPosition.AddFiveTurnminate);
                        QuabeRex.Singleton<GameManager>.Instance.User.videoAdsModel.config.LogPool(VideoAdsConfModel.ShowVideoAdsPosition.AddFiveTurnminate);
                    }
                }
                break;
        }
    }

    private float AnimationCurveTimeLength(AnimationCurve curve)
    {
        if (null == curve)
        {
            return 0f;
        }
        if (null == curve.keys || curve.keys.Length == 0)
        {
            return 0f;
        }
        Keyframe key = curve.keys[curve.keys.Length - 1];
        return key.time;
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();

        this._animator.Play(this._animHashClosing, 0, 0f);

        SpineUtil.PlayAnim(this.curtainLeft, ANIM_NAME_OUT, false, 0f);
        SpineUtil.PlayAnim(this.curtainRight, ANIM_NAME_OUT, false, 0f);
        SpineUtil.PlayAnim(this.curtainLeftTop, ANIM_NAME_OUT, false, 0f);
        SpineUtil.PlayAnim(this.curtainRightTop, ANIM_NAME_OUT, false, 0f);

        _turplateAward.Hide();
        _desUI.Hide();

		#if CHEAT
        if (QuabeRex.Singleton<GameManager>.Instance.IsCheat && CheatPanel.addFiveTurnplateOpenFromCheat)
        {
            return;
        }
		#endif

        if (_turplateState == TurplateStatue.Over)
        {
            if (rewardItem.item.type == SysteItemType.AddStep)
            {
                LevelController.Current.OnConfirmAddStep((int)rewardItem.item.subType);
                LevelTopBar.Current.PlayAdd5Animation(this._flyEffBeginPos.position, 1.8f);

                LevelController.Current.levelLog.addFiveAdsSteps = LevelController.Current.levelLog.addFiveAdsSteps + (int)rewardItem.item.subType;
                LevelController.Current.levelLog.addFiveAdsGotStepAwardTimes = LevelController.Current.levelLog.addFiveAdsGotStepAwardTimes + 1;
                SoundManager.Instance.PlayLevelContinue();
            }
        }
    }

    public void OnClose()
    {
        if (!base.CanEscape())
        {
            return;
        }

        if (IsShowingOrHiding())
        {
            return;
        }

        if (_turplateState == TurplateStatue.Still || _turplateState == TurplateStatue.Still || _turplateState == TurplateStatue.Over)
        {
            PopupPanelManager.Current.HideAddFiveTurnplateBox(this);
        }

        if (_turplateState == TurplateStatue.Over)
        {
            var targetValue = UserModel.GetSystemId(rewardItem.item.type, rewardItem.item.subType) + "." + rewardItem.item.num;
            Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.ClickAccept, VideoAdsTrackSource.AddFiveTernplate, targetValue, VideoAdsTrackHideEntryReason.None);
        }
    }

    public void OnCollectReward()
    {
        OnClose();
    }

    public void OnTutor()
    {
        _desUI.Show();
    }

    public float stillSpeed;
    public float adsStillSpeed;

    float _curvePassTime;

    float _rotationValuePre;
    float _rotationValue;
	// 进入curve状态时的旋转值
    float _rotationValueBeforeCurve;
    float _roattionValueStill;

    public void OnSucc()
	{
        if (LevelController.Current != null)
        {
            LevelController.Current.levelLog.addFiveAdsTimes += 1;
        }

        SpineUtil.PlayAnim(_tiffinySpine, "strike", false, 0);
        SpineUtil.AddAnim(_tiffinySpine, "Celebrate", true, 0);

        BeginRotate();
    }

    void BeginRotate()
    {
        _turplateState = TurplateStatue.AdsIn;
        this._curvePassTime = 0f;
        this._rotationValueBeforeCurve = rotationValue;

        this._buttonClose.interactable = false;
        this._buttonGetReward.interactable = false;
    }

    [HideInInspector]
    public VideoAdsConfModel.RewardItem rewardItem;

    [SerializeField]
    AddFiveTurnplateDes _desUI;

    float _showTime = 1.7f;
    float _hideTime = 1.1f;

    TurplateStatue _turplateState;

    public Transform curtainLeftTransParent;
    public Transform curtainRightTransParent;
    public Transform curtainRightTopParent;
    public Transform curtainLeftTopParent;

    public SkeletonGraphic curtainLeft;
    public SkeletonGraphic curtainRight;
    public SkeletonGraphic curtainLeftTop;
    public SkeletonGraphic curtainRightTop;

    public SkeletonGraphic turnplateFront;
    public SkeletonGraphic turnplateBack;
    public Transform[] awardsParents;

    float _lastPinRotation;
    bool _isTouched;
}
