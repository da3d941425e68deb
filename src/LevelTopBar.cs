/*
 * Runs the in-level top bar. On Start it reads the current LevelController's config and model to
 * set the moves, star thresholds, title and progress icon. It then listens to model changes for
 * moves, targets and score, and to two int events that drive the moves animation. A target change
 * updates the widget at the same index as that target in the level's list, counts arrivals and
 * plays the completion animation after a delay. The score is kept as a running total that feeds
 * the score bar and the star count. Coin rewards can replace the target widgets.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Actions;
using Spine.Unity;

public class LevelTopBar : MonoBehaviour
{
    /// <summary>
    /// Event names: the first sets the moves counter directly; the second starts its animated
    /// update and the arrival particle.
    /// </summary>
    public static string LEVEL_MOVES_VIEW_UPDATE_INSTANT = "Level_Moves_View_Update_Instantly";
    public static string MOVES_START_UPDATE = "Level_Moves_Start_Update";

    /// <summary>
    /// Set in Awake and cleared in OnDestroy; a later instance overwrites an earlier one.
    /// </summary>
    public static LevelTopBar Current;

    [SerializeField]
    private RectTransform _leftPanel;
    [SerializeField]
    private GameObject _maskMoves;
    [SerializeField]
    private GameObject _maskTargets;
    [SerializeField]
    private RectTransform _rightPanel;
    [SerializeField]
    private RectTransform _propsPanel;
    [SerializeField]
    private RectTransform _highLightPropPanel;
    [SerializeField]
    private VerticalLayoutGroup _requireGroup;
    [SerializeField]
    private ProgressBar scoreSlider;

    [SerializeField]
    private Text stepLeftLabel;
    [SerializeField]
    private TopBarMovesPanel movesPanel;

    [SerializeField]
    private Text _levelText;

    /// <summary>
    /// Running score, kept equal to the model's score in OnScoreChanged.
    /// </summary>
    private int _score;
    /// <summary>
    /// Score at which the bar is full, 1.2 times the last star threshold.
    /// </summary>
    private int _scoreUpperBound;
    /// <summary>
    /// Star thresholds; getStar reads indices 0 to 2, so it needs at least three entries.
    /// </summary>
    private int[] stars;
    /// <summary>
    /// Target widgets by target index; each needs a Require component and a first child used as the
    /// fly-to point.
    /// </summary>
    [SerializeField]
    private GameObject[] requires;

    private int _cashReward;
    private const float STAR0_FILLAMOUNT = 0.18f;
    private const float STAR2_FILLAMOUNT = 0.85f;

    public SkeletonGraphic CoinGraphic;
    public Transform CoinGO;
    public Text LabelCoinCount;
    public int CoinReward
    {
        get
        {
            return _cashReward;
        }
        set
        {
            _cashReward = value;
        }
    }
    public Text StepLeftLabel { get { return stepLeftLabel; } }

    void Awake()
    {
        // Three zero thresholds until Init calls SetStar.
        stars = new int[3];
        if (Current != null)
        {
        }
        Current = this;
    }

    void Start()
    {
        // Init runs before the bindings, so the bar is built from the model before any change
        // callback can arrive.
        Init();
        ModelBinder.BindProp(ModelPropKey.LevelMoves.ToString(), OnMoveChanged);
        ModelBinder.BindProp(ModelPropKey.LevelTargets.ToString(), OnTargetsChanged);
        ModelBinder.BindProp(ModelPropKey.LevelTargetsInstantly.ToString(), OnTargetsChangedInstantly);
        ModelBinder.BindProp(ModelPropKey.LevelScore.ToString(), OnScoreChanged);
        EventManager.RegisterEvent<int>(LEVEL_MOVES_VIEW_UPDATE_INSTANT, OnMovesViewUpdated);
        EventManager.RegisterEvent<int>(MOVES_START_UPDATE, OnMovesViewStartUpdated);
    }

    public GameObject GetMoveTextObj()
    {
        return movesPanel.gameObject;
    }

    public GameObject GetTargetObj()
    {
        // Returns the object two levels above the second target widget, so requires needs at least
        // two entries.
        return requires[1].transform.parent.parent.gameObject;
    }

    public void TargetScaleToHide()
    {
        // Scales the first three widgets to zero on x and y while keeping z at 1; it needs at
        // least three entries.
        for (int i = 0; i < 3; ++i)
        {
            requires[i].transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);
        }
    }

	public GameObject GetTargetSubObj(int idx)
	{
        // Gives null for an index out of range or an empty slot, while GetRequireObj indexes
        // directly.
        if (idx >= 0 && idx < requires.Length && requires[idx] != null)
    	    return requires[idx].transform.gameObject;

		return null;
	}

    public GameObject GetRequireObj(int index)
    {
        return requires[index].gameObject;
    }

    public GameObject GetMovesPanel()
    {
        return movesPanel.gameObject;
    }
    public void ShowMovesMask(Transform parent)
    {
        // The mask is moved under the given parent and faded in from full alpha; HideMovesMask
        // puts it back under this bar.
        _maskMoves.transform.SetParent(parent);
        _maskMoves.SetActive(true);

        ImageFade imageFade = _maskMoves.GetComponent<ImageFade>();
        if (imageFade != null)
        {
            imageFade.AlpValue = 1f;
            imageFade.FadeInAnim(null,true);
        }
    }

    public void HideMovesMask()
    {
        _maskMoves.SetActive(false);
        _maskMoves.transform.SetParent(transform);
    }

    public void ShowTargetsMask(Transform parent)
    {
        // Same pattern as the moves mask, paired with HideTargetsMask.
        _maskTargets.transform.SetParent(parent);
        _maskTargets.SetActive(true);

        ImageFade imageFade = _maskTargets.GetComponent<ImageFade>();
        if (imageFade != null)
        {
            imageFade.AlpValue = 1f;
            imageFade.FadeInAnim(null,true);
        }

    }

	public void HideTargetsMask()
    {
        _maskTargets.SetActive(false);
        _maskTargets.transform.SetParent(transform);
    }

    void OnDestroy()
    {
        Current = null;
        ModelBinder.UnbindProp(ModelPropKey.LevelMoves.ToString(), OnMoveChanged);
        ModelBinder.UnbindProp(ModelPropKey.LevelTargets.ToString(), OnTargetsChanged);
        ModelBinder.UnbindProp(ModelPropKey.LevelTargetsInstantly.ToString(), OnTargetsChangedInstantly);
        ModelBinder.UnbindProp(ModelPropKey.LevelScore.ToString(), OnScoreChanged);
        EventManager.UnregisterEvent<int>(LEVEL_MOVES_VIEW_UPDATE_INSTANT, OnMovesViewUpdated);
        EventManager.UnregisterEvent<int>(MOVES_START_UPDATE, OnMovesViewStartUpdated);
    }

    public Vector3 GetMovesPanelPos()
    {
        Vector3 pos = new Vector3(0.0f, 0.0f, 0.0f);
        GameObject movesObj = GetMovesPanel();
        if (null != movesObj)
        {
            pos = movesObj.transform.position;
        }

        // The returned point is 0.45 world units to the right of the moves panel.
        pos = new Vector3(pos.x + 0.45f, pos.y, pos.z);

        return pos;
    }

    public void PlayAdd5Animation(Vector3 position, float flyDuration)
    {
        StartCoroutine(PlayAdd5AnimationCoroutine(position, flyDuration));
    }

    /// <summary>
    /// Spawns the fly number at position and pools it away 0.6 s after the flight ends. It flies
    /// along Plus5FlyCurve by the offset to the moves panel, then after FlyDuration starts the
    /// moves animation with the level's current moves.
    /// </summary>
    private System.Collections.IEnumerator PlayAdd5AnimationCoroutine(Vector3 position, float FlyDuration)
    {
        GameObject flyParticle = AssetUtility.InstantiatePrefab("Effects/Particle/number/fly_number", true, true);
        ObjectPool.PoolDestroy(flyParticle, FlyDuration + 0.6f);
        flyParticle.transform.position = position;
        Vector3 disVec = GetMovesPanel().transform.position - position;  
        AnimCurveInfo info = new AnimCurveInfo(flyParticle, disVec.x, disVec.y, 1.0f, 1.0f, FlyDuration);
        AnimCurveManager.Current.CurveFlyTo(info, "Plus5FlyCurve");

        yield return new WaitForSeconds(FlyDuration);

        OnMovesViewStartUpdated(LevelController.Current.level.moves);
    }

    private void Init()
    {
        //阶段性得分归零
        _score = 0;
        // Resets the score and bar before setting moves, stars, title and progress icon.
        scoreSlider.SetValueImmedia(0);

        LevelConfig conf = LevelController.Current.conf;
        LevelModel level = LevelController.Current.level;

        SetStepLeftNum(level.moves);
        movesPanel.SetMoves(level.moves);

        // ToArray hands SetStar a copy, so its zero replacement leaves conf.starScores unchanged.
        SetStar(conf.starScores.ToArray());

        SetLevelTitle();

        InitProgressIcon(conf.id);

        CoinGO.gameObject.SetActive(false);



        LevelUIAdapter.Instance.InitPanelScaleAndPos(_leftPanel, _rightPanel, _propsPanel, _highLightPropPanel);

		// Spacing is -120 for two targets and -20 for three; other counts keep the prefab spacing.
		if (level.targets.Count == 2)
		    _requireGroup.spacing = -120;
		else if (level.targets.Count == 3)
		    _requireGroup.spacing = -20;
    }

    public Vector3 GetRequireTargetPos(int index, Transform relativeTo = null)
    {
        // Gives the world position of the widget's first child plus the Require's fly offset,
        // converted to relativeTo's local space when given. A null widget gives the origin.
        Vector3 pos = new Vector3(0.0f, 0.0f, 0.0f);
        GameObject requireObj = requires[index];
        if (null != requireObj)
        {
            pos = requireObj.transform.GetChild(0).position;
            Vector3 vOffset = requireObj.GetComponent<Require>().GetCollectFlyTargetOffset();
            pos = pos + vOffset;
        }

        if (relativeTo != null)
        {
            pos = relativeTo.InverseTransformPoint(pos);
        }

        return  pos;
    }

    public Vector3 GetRequireMiddlePos()
    {
        return Vector3.zero;
    }

    public void SetStar(int[] stars)
    {
        // Keeps the array itself, so later edits to it are seen by getStar. The bound uses the
        // last entry as passed in: {1000, 2000, 3000} gives 3600. Zero entries then become their
        // index plus one, e.g. {0, 0, 0} becomes {1, 2, 3}.
        this.stars = stars;
        _scoreUpperBound = (int)(stars[stars.Length - 1] * 1.2f);
        string display = string.Empty;
        for (int j = 0; j < stars.Length; ++j)
        {
            if (stars[j]==0)
                stars[j] = j + 1;
            display += "star" + j.ToString() + ":" + stars[j].ToString() + "   ";
        }
    }

    //更新分数
    public void AddScore(int addNum)
    {
		_score += addNum;
    }

    /// <summary>The level's score (LevelModel.score) moves the score bar, full at the upper bound.</summary>
    public void OnScoreChanged(object score)
    {
        // Adds the difference so _score matches the model. For example, a model score of 1500 with
        // _score at 1200 adds 300, and the fill becomes 1500 / 3600 ≈ 0.42.
        AddScore((int)score - _score);
        scoreSlider.SetValueTween((float)_score / _scoreUpperBound);
    }

    public void OnMoveChanged(object changeValue)
    {
        SetStepLeftNum((int)changeValue);
    }

    public void SetLevelNum(int value)
    {
    }

    public void SetStepLeftNum(int value)
    {
    }

    public int getStar()
    {
        // Checks from the top threshold down: with {1000, 2000, 3000}, a score of 2500 gives 2 and
        // 999 gives 0.
        if (_score >= stars[2])
        {
            return 3;
        }
        else if (_score >= stars[1])
        {
            return 2;
        }
        else if (_score >= stars[0])
        {
            return 1;
        }
        return 0;
    }

    public int GetStarScore(int index)
    {
        // An index out of range gives 0 instead of throwing.
        if (index < 0 || index >= stars.Length)
            return 0;
        return stars[index];
    }

    public int Score
    {
        get { return _score; }
    }

    private void OnTargetsChanged(object changeValue)
    {
        // Ignored while the bar is inactive in the hierarchy.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        // The changed target is found by reference in the level's target list, and its index picks
        // the widget; only the first match is handled.
        TargetModelChangeInfo targetInfo = (TargetModelChangeInfo)changeValue;
        List<TargetModel> targets = LevelController.Current.level.targets;
        for (int i = 0; i < targets.Count; i++)
        {
            if (targetInfo.targetModel == targets[i])
            {
                GameObject req = requires[i];
                Require requireComponent = req.GetComponent<Require>();
                if (!requireComponent.Completed)
                {
                    // Each call counts one arrival. Once the target is complete and arrivals equal
                    // numReq exactly, the completion animation is scheduled.
                    targets[i].NumFlyArrived++;
                    if (targets[i].isComplete && targets[i].NumFlyArrived == targets[i].numReq )
                    {
                        StartCoroutine(DelayShowCompleteAnim(requireComponent, targets[i]));
                    }
                    // The shown count moves by the change value but never goes below 0.
                    requireComponent.num = Mathf.Max(0, requireComponent.num + targetInfo.changeValue);
                    if (targetInfo.showAnim)
                    {
                        requireComponent.ShowCollectAnimAndPlaySound(); 
                    }
                    if (targetInfo.targetModel.type == ItemType.Collection)
                    {
                        requireComponent.ShowParticleEffect("Effects/Particle/target/arrived_target", 3.0f);
                    }
                }

                break;
            }
        }
    }

    private IEnumerator DelayShowCompleteAnim(Require req, TargetModel target)
    {
        // Raises LevelTargetSatisfied at once, then waits one second before the widget's complete
        // animation and sound.
        ModelBinder.OnPropChanged(ModelPropKey.LevelTargetSatisfied.ToString(), target, 0.0f);
        yield return new WaitForSeconds(1.0f);
        req.ShowCompleteAnim(target);
        SoundManager.Instance.TargetCompleted();
    }

    public void ShowCashReward(int basegold)
    {
        // Hides every target widget, shows the coin display and sets the total to basegold,
        // replacing any earlier total.
        for (int i=0;i<requires.Length;i++)
        {
            requires[i].gameObject.SetActive(false);
        }

        CoinGO.gameObject.SetActive(true);

        _cashReward = basegold;
        LabelCoinCount.text = _cashReward.ToString();
    }

    public void AddCash(int cash)
    {
        // The sound and label update on every call, while the arrival animation and particle run
        // at most once per second.
        SoundManager.Instance.GainCoins();

        _cashReward += cash;
        LabelCoinCount.text = _cashReward.ToString();

        // This flag is cleared by the delayed action after the one-second interval.
        if (_isShowingGoldArrived)
        {
            return;
        }

        CoinGraphic.AnimationState.SetAnimation(0, "Gold_arrived", false);

        Vector2 localPos = (Vector2)EffectController.Current.uiEffectsHolder.transform.InverseTransformPoint(CoinGraphic.transform.position);
        string bundleName = "Effects/Particle/Gold/Gold_arrived";
        float interval = 1f;
        EffectController.Current.ShowEffectAndDestroy(bundleName, localPos, 0f, interval, 1f, EffectController.Current.uiEffectsHolder);
        _isShowingGoldArrived = true;
        
        gameObject.RunActions(new MTDelayTime(interval),new MTCallFunc(()=>{_isShowingGoldArrived = false;}));
    }

    private void InitProgressIcon(int levelId)
    {
        //道具活动生成烤箱
        if (Singleton<ActivityManager>.Instance.IsCanGetAwardsInLevel(ActivityType.HappyCooking, Singleton<GameManager>.Instance.CurrLevelStatus))
        {
            // During the cooking activity, an oven prefab takes the icon's place and the method
            // returns. progressIcon then stays null, so progress updates are skipped.
            GameObject oven = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/Activity/DailyEventBakingEvent/OvenInLevel.prefab", true, true);
            RectTransform ovenRT = oven.GetComponent<RectTransform>();
            ovenRT.SetParent(_progressTrans);
            ovenRT.localScale = Vector3.one;
            ovenRT.anchoredPosition3D = Vector3.zero;
            ovenRT.anchoredPosition = Vector2.zero;
            ovenRT.localRotation = Quaternion.identity;
            return;
        }

        _curProgress = 0;

        // The level's progress id is cast straight to the icon type.
        int progressID = LevelSupplyConfig.Current.GetProgressID(levelId);
        LevelProgressIconType iconType = (LevelProgressIconType)progressID;

        GameObject go = null;
        if (iconType != _defaultIcon)
        {
            //优先找下载内容
            if (!Singleton<AssetBundleManager>.Instance.HasMissingAssets(true, "levelprogress.ab"))
            {
                string iconPath = string.Format("Assets/Art/AbResources/AutoDownloadNotBlock/Level/{0}.prefab", iconType.ToString());    //按照类型找
                go = AssetUtility.InstantiatePrefab(iconPath, true, true, false);
            }
            else
            {
                // If the downloadable bundle is incomplete, a download is started and this level
                // falls back to the default icon.
                Singleton<AssetBundleManager>.Instance.DownloadMissingAssets(true, "levelprogress.ab");
            }
        }

        //找不到相应图片时，使用默认图
        if (go == null)
        {
            string iconPath = string.Format("LevelProgress/{0}", _defaultIcon);
            go = AssetUtility.InstantiatePrefab(iconPath, true, true, false);
        }

        if (go != null)
        {
            // A copy of the loaded object is placed at the origin of _progressTrans, and its
            // SkeletonGraphic becomes progressIcon.
            GameObject iconGO = Instantiate(go, _progressTrans);
            iconGO.transform.localPosition = Vector3.zero;
            progressIcon = iconGO.GetComponent<SkeletonGraphic>();
        }
    }

    public Transform _progressTrans;
    private SkeletonGraphic progressIcon;
    private int _curProgress;
    /// <summary>
    /// Progress runs from 0 to this value.
    /// </summary>
    readonly int progressMax = 2;

    LevelProgressIconType _defaultIcon = LevelProgressIconType.Sofa;

    private int GetProgress()
    {
        List<TargetModel> targets = LevelController.Current.level.targets;

        int elimCount = 0;
        int reqCount = 0;
        for (int i = 0; i < targets.Count; i++)
        {
            elimCount += targets[i].numElim;
            reqCount += targets[i].numReq;
        }

        // Total eliminated over total required, scaled and floored. For example, with 12 required,
        // 5 gives floor(10/12) = 0, 6 gives 1, and 12 or more gives 2 after the cap.
        int progress = Mathf.FloorToInt((float)elimCount * progressMax / reqCount);
        return Mathf.Min(progress, progressMax);
    }

    void OnTargetsChangedInstantly(object value)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        if (progressIcon == null)
        {
            return;
        }

        int newProgress = GetProgress();
        // Only a rising, nonzero value starts a fly, so each step fires once; the new value is
        // stored before the fly starts.
        if (newProgress != 0 && newProgress > _curProgress)
        {
            _curProgress = newProgress;
            TargetModelInstantChangeInfo targetInfo = (TargetModelInstantChangeInfo)value;
            EffectController.Current.ProgressIconCurveFly(progressIcon.transform.position, targetInfo.flySource, OnFlyArrived, newProgress);
        }
    }

    void OnFlyArrived(int progress)
    {
        if (progressIcon == null)
        {
            return;
        }

        string bundleName = "Effects/Particle/progressUI/progress_hua";
        Vector3 localPos = EffectController.Current.uiEffectsHolder.transform.InverseTransformPoint(progressIcon.transform.position);
        EffectController.Current.ShowEffectAndDestroy(bundleName, localPos, 0f, 2.2f, 1f, EffectController.Current.uiEffectsHolder);

        if (progressIcon != null)
        {
            // The animation name is built from the progress passed back, e.g. 1 gives change_1_2.
            string animName = string.Format("change_{0}_{1}", progress, progress + 1);
            progressIcon.AnimationState.SetAnimation(0, animName, false);
        }
    }

    void OnMovesViewUpdated(int leftMoves)
    {
        // Sets the counter directly, without the update animation.
        movesPanel.SetMoves(leftMoves);
    }

    void OnMovesViewStartUpdated(int moves)
    {
        movesPanel.StartUpdateMovesAnim(moves);
        ShowArrivedNumberEffect();
    }

    private bool _isShowingArrivedMove;
    private bool _isShowingGoldArrived;
    private void ShowArrivedNumberEffect()
    {
        // At most one arrival particle runs per 1.2-second window; later calls inside the window
        // are dropped.
        if (_isShowingArrivedMove)
        {
            return;
        }
        
        Vector2 localPos = GetMovesPanelPos();
        // The panel's world point is converted into the effects holder's local space before the
        // effect is spawned.
        localPos = EffectController.Current.uiEffectsHolder.transform.InverseTransformPoint(localPos);
        string bundleName = "Effects/Particle/number/arrived_number";
        float showDuration = 1.2f;
        EffectController.Current.ShowEffectAndDestroy(bundleName, localPos, 0f, showDuration, 1f, EffectController.Current.uiEffectsHolder);
        _isShowingArrivedMove = true;
        
        gameObject.RunActions(new MTDelayTime(showDuration), new MTCallFunc(() => { _isShowingArrivedMove = false; }));
    }

    void SetLevelTitle()
    {
        // Bonus levels show the localized Bonus text, and beach activity levels show the win count
        // plus one, or nothing if there is no model. All other levels show the level number.
        if (Singleton<GameManager>.Instance.CurrLevelStatus.IsBonusLevel())
        {
            _levelText.text = LangConfig.Current.GetLangByKey("Bonus");
        }
        else if(Singleton<GameManager>.Instance.CurrLevelStatus.IsBeachActivityLevel())
        {
            _levelText.text = string.Empty;
            BeachActivityUserModel model = Singleton<ActivityManager>.Instance.GetUserModel<BeachActivityUserModel>(ActivityType.BranchLevelEvent);
            if (model != null)
            {
                _levelText.text = (model.winCount+1).ToString();
            }
        }
        else
        {
            _levelText.text = Singleton<GameManager>.Instance.CurrLevelStatus.Level.ToString();
        }
    }
}
