/// <summary>
/// 春季促销界面上长出新的树时的显示状态
/// 树的1.收集状态UI界面 (倒计时，树的spine动画)；2.可领取状态UI界面。
/// </summary>

using System.Collections;
using System.Collections.Generic;
using CinemaDirector;
using QuabeRex;
using QuabeRex.Actions;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One tree plot on the spring-sale map. It reads the SpringTreeInfo for _treeType from a cached
/// data model. It drives the tree and soil-pit Spine animations, the water progress bar, the
/// countdown and the water or harvest icons. It reacts to the cutscene and tree events registered
/// in Awake and removed in OnDestroy.
/// </summary>
public class SpringTreeView : MonoBehaviour
{
    private const string GROWUP_SOUND_PATH = "Assets/Art/AbResources/Activity/SpringSale/Sounds/Tree_Growing_Ver_2.wav";

    [Tooltip("树的类型")]
    [SerializeField] private SpringTreeType _treeType;

    [Tooltip("树的spine")]
    [SerializeField] private SkeletonAnimation _treeSpine;

    [Tooltip("树的浇水壶的位置")]
    [SerializeField] private Transform _treeWaterPos;

    [Tooltip("倒计时文本")]
    [SerializeField] private Text _coldDownText;

    //树的阶段内容
    [Tooltip("水滴图标的位置")]
    [SerializeField] private Transform[] _waterIconTrans;

    [Tooltip("采摘的图标的位置")]
    [SerializeField] private Transform _gainIconTrans;

    [Tooltip("水滴数量的Text")]
    [SerializeField] private Text _waterNumText;

    [Tooltip("水滴进度条")]
    [SerializeField] private Image _progress;

    [Tooltip("倒计时的Obj")]
    [SerializeField] private GameObject _countDownPanel;

    [Tooltip("进度条特特效的遮罩")]
    [SerializeField] private Image _progressMask;

    [Tooltip("进度条的特效")]
    [SerializeField] private SkeletonGraphic _progressEffect;

    [Tooltip("进度条特效的起始位置")]
    [SerializeField] private Transform _progressEffectStartPos;

    [Tooltip("进度条特效的结束位置")]
    [SerializeField] private Transform _progressEffectEndPos;

    [Tooltip("土坑")]
    [SerializeField] private SkeletonAnimation _soilPit;

    [Tooltip("镜头位置")]
    [SerializeField] private MapCameraViewPoint _cameraTarget;

    //成长动画的序列
    private List<string> _growUpAnims;

    //上一次更新显示的时间
    private float _lastTime = 1;
    private SpringTreeDataModel _treeDataModel;

    private SpringTreeDataModel treeDataModel
    {
        get
        {
            // The model is looked up again on each access until the lookup returns a non-null
            // model, and after that it is cached.
            if (_treeDataModel == null)
            {
                _treeDataModel = Singleton<GameManager>.Instance.User.GetDataModel<SpringTreeDataModel>();
            }
            return _treeDataModel;
        }
    }

    private void Awake()
    {
        // Each registration here has a matching unregistration in OnDestroy, and the two lists
        // must be kept in step.
        EventManager.RegisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneStartEvent, OnCutsceneStart);
        EventManager.RegisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);

        EventManager.RegisterEvent<SpringTreeType>("SpringTree.TreeTimeOut", OnSpringTreeTreeTimeOut);
        EventManager.RegisterEvent<SpringTreeType>("SpringTree.AddNewTree", OnSpringTreeNewTree);

        //处理水滴点击事件
        for (int i = 0; i < _waterIconTrans.Length; i++)
        {
            var treeClicker = EventTriggerListener.Get(_waterIconTrans[i].gameObject);
            treeClicker.onClick += OnClickWaterIcon;
        }

        //处理领取点击事件
        if (_gainIconTrans != null)
        {
            var treeClicker = EventTriggerListener.Get(_gainIconTrans.gameObject);
            treeClicker.onClick += OnClickGainIcon;
        }
    }

    void Start()
    {
        UpdateDisplay();
    }

    void Update()
    {
        // Time only builds up while the countdown panel is active, so hidden periods do not
        // trigger a refresh.
        if (!_countDownPanel.activeSelf) return;
        _lastTime += Time.deltaTime;
        if (_lastTime >= 1)
        {
            if (treeDataModel == null || treeDataModel.GetTree(_treeType) == null)
            {
                return;
            }
            // The remaining time is cut to whole seconds and shown clamped at zero. The colour
            // uses the raw value: one colour while time remains, and another at zero or below.
            var leftTime = (int) treeDataModel.GetTree(_treeType).remainDuration;
            _coldDownText.text = UserInfo.FormatUnlimitedTime(Mathf.Max(0, leftTime));
            _coldDownText.color = leftTime > 0 ? new Color(0.600f, 0.392f, 0.063f, 1) : new Color(0.855f, 0.1176f, 0.165f, 1);
            // The timer resets to 0 rather than subtracting 1, so refreshes are at least one
            // second apart.
            _lastTime = 0;
        }
    }

    private void OnDestroy()
    {
        EventManager.UnregisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneStartEvent, OnCutsceneStart);
        EventManager.UnregisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);

        EventManager.UnregisterEvent<SpringTreeType>("SpringTree.TreeTimeOut", OnSpringTreeTreeTimeOut);
        EventManager.UnregisterEvent<SpringTreeType>("SpringTree.AddNewTree", OnSpringTreeNewTree);

        // Stops any grow-up action chain still queued on this object.
        gameObject.StopAllActions();
    }

    #region [传给ui外的方法]

    public SkeletonAnimation GetTreeSpine()
    {
        return _treeSpine;
    }

    /// <summary>
    /// 获取镜头特写位置
    /// </summary>
    /// <returns></returns>
    public MapCameraViewPoint GetCameraTarget()
    {
        return _cameraTarget;
    }

    /// <summary>
    /// 水壶的精灵位置
    /// </summary>
    /// <returns></returns>
    public Vector3 GetWaterPos()
    {
        if (_treeWaterPos == null)
        {
            // A missing anchor yields the origin rather than an exception.
            return Vector3.zero;
        }
        return _treeWaterPos.position;
    }

    #endregion

    #region 刷新显示

    /// <summary>
    /// 播放浇水动画
    /// </summary>
    /// <param name="waterNum">水滴的数量</param>
    public void PlayWaterAnim(int waterNum)
    {
        //播放动画
        var treeInfo = treeDataModel.GetTree(_treeType);
        // The count is captured before WaterTree, so the progress animation can start from the old
        // value; PlayProgressAnim reads treeInfo.waterCount again afterwards as the target.
        var lastWaterNum = treeInfo.waterCount;
        //先调到逻辑job去执行浇水；若没有浇成功就直接回退不播动画（服务器接口问题，tree为null浇水返回SUCCESS）
        var result = SpringTreeController.instance.WaterTree(_treeType, waterNum);
        // On failure it returns before the event, the progress animation and the tree animation.
        if (result != WaterTreeResult.Success)
        {
            MTDebug.LogError(string.Format("[SpringTreeView]浇水失败，treeType : {0}, result : {1}, waterNum : {2}!",
                _treeType, result, waterNum));
            return;
        }
        EventManager.ExecuteEvent("SPRING_WATER_TREE_EVENT");
        //先播动画，再刷新显示
        PlayProgressAnim(treeInfo, lastWaterNum);
        // For example, 3 stored drops plus waterNum 2 compare the stage for 3 drops with the stage
        // for 5 drops.
        var lastPeriod = treeInfo.treeConfItem.GetPeriodByWaterNum(lastWaterNum);
        var newPeriod = treeInfo.treeConfItem.GetPeriodByWaterNum(lastWaterNum + waterNum);
        PlayTreeAnim(treeInfo, lastPeriod, newPeriod);
    }

    /// <summary>
    /// 刷新显示
    /// </summary>
    public void UpdateDisplay(bool updateTreeAnim=true)
    {
        var treeInfo = treeDataModel.GetTree(_treeType);
        //更新树的状态（播动画）
        if (updateTreeAnim)
        {
            // Passing false, as the cutscene-finished handler does, leaves the current tree
            // animation playing.
            UpdateTreeAnim(treeInfo);
        }
        //更新进度条显示
        UpdateDisplayProgress(treeInfo);
        //更新icon显示
        UpdateShowIcon(treeInfo);
    }

    /// <summary>
    /// 更新Icon的显示状态
    /// </summary>
    public void UpdateShowIcon()
    {
        var treeInfo = treeDataModel.GetTree(_treeType);
        UpdateShowIcon(treeInfo);
    }

    /// <summary>
    /// 增加一滴水（播动画）
    /// </summary>
    public void PlayAddOneWaterAnim()
    {
        var treeInfo = treeDataModel.GetTree(_treeType);
        var needWater = treeInfo.treeConfItem.luxuriantNeedWaterCount;
        // Animates from 0 to 1 drop; with luxuriantNeedWaterCount 10 the target fill is 0.1. The
        // bar only moves if its current fill is below that target.
        StartCoroutine(ExecProgressMoveAnim(0, 1, needWater));
    }

    private void UpdateTreeAnim(SpringTreeInfo treeInfo)
    {
        if (treeInfo == null)
        {
            // With no tree, only the tree spine is reset to moren_0, and the soil pit is left
            // untouched.
            SpineUtil.PlayAnim(_treeSpine, "moren_0", true, 0f);
            return;
        }
        var status = treeInfo.status;
        if (status == SpringTreeStatus.GotAward)
        {
            // For GotAward, the soil pit is reset and the status then reaches the switch's default
            // branch, so the tree also plays moren_0.
            SpineUtil.PlayAnim(_soilPit, "moren_0", false, 0f);
        }
        else if (status == SpringTreeStatus.Expired)
        {
            // An expired tree is drawn at the stage returned by GrowUpStatus.
            status = treeInfo.GrowUpStatus();
        }
        string anim = "moren_0";
        // The growth stages Seed to Luxuriant map to moren_1 to moren_4, and every other status
        // maps to moren_0, all looping.
        switch (status)
        {
            case SpringTreeStatus.WaitForPlayPlantCutscene:
                anim = "moren_0";
                break;
            case SpringTreeStatus.Seed:
                anim = "moren_1";
                break;
            case SpringTreeStatus.Germinant:
                anim = "moren_2";
                break;
            case SpringTreeStatus.HasBranch:
                anim = "moren_3";
                break;
            case SpringTreeStatus.Luxuriant:
                anim = "moren_4";
                break;
            default:
                anim = "moren_0";
                break;
        }
        //播动画
        SpineUtil.PlayAnim(_treeSpine, anim, true, 0f);
    }

    private void UpdateDisplayProgress(SpringTreeInfo treeInfo)
    {
        // The panel is hidden when there is no tree, or when the tree is GotAward or Luxuriant.
        if (!ShouldShowProgress())
        {
            _countDownPanel.gameObject.SetActive(false);
            return;
        }
        _countDownPanel.SetActive(true);
        UpdateProgressValue(treeInfo);
    }

    private void UpdateProgressValue(SpringTreeInfo treeInfo)
    {
        if (treeInfo == null)
        {
            return;
        }
        int updateWaterNum = treeInfo.waterCount;
        var needWater = treeInfo.treeConfItem.luxuriantNeedWaterCount;
        // For example, 4 of 10 drops gives a fill of 0.4 on both bar and mask, and the text
        // "4/10".
        _progress.fillAmount = (float) updateWaterNum / needWater;
        _progressMask.fillAmount = (float) updateWaterNum / needWater;
        _progressEffect.gameObject.SetActive(false);
        _waterNumText.text = string.Format("{0}/{1}", updateWaterNum, needWater);
    }

    private void PlayProgressAnim(SpringTreeInfo treeInfo, int lastWaterNum)
    {
        int updateWaterNum = treeInfo.waterCount;
        var needWater = treeInfo.treeConfItem.luxuriantNeedWaterCount;
        StartCoroutine(ExecProgressMoveAnim(lastWaterNum, updateWaterNum, needWater));
    }

    private IEnumerator PlayProgressTextAnim(int beginNum, int endNum , float duration,int totalNum)
    {
        // The text steps one drop per interval; 2 drops over 0.2 seconds gives an interval of 0.1
        // seconds. When begin equals end the loop never runs.
        var interval = duration / (endNum - beginNum);
        while (beginNum<endNum)
        {
            yield return new WaitForSeconds(interval);
            beginNum++;
            _waterNumText.text = string.Format("{0}/{1}", beginNum, totalNum);

        }
    }
    
    /// <summary>
    /// 播进度条动画
    /// </summary>
    /// <param name="beginNum"></param>
    /// <param name="endNum"></param>
    /// <param name="totalNum"></param>
    /// <returns></returns>
    private IEnumerator ExecProgressMoveAnim(int beginNum, int endNum, int totalNum)
    {
        // Fill moves at speed 1 per second, so the duration in seconds equals the fill span. For
        // example, going from 3 to 5 of 10 gives 0.3 to 0.5, which takes 0.2 seconds.
        float beginProgress = (float) beginNum / totalNum;
        float endProgress = (float) endNum / totalNum;
        var speed = 1f;
        float duration = (endProgress - beginProgress) / speed;
        //播特效动画
        PlayProgressEffectAnim(duration);
        //数字增长
        StartCoroutine(PlayProgressTextAnim(beginNum, endNum, duration, totalNum));
        // Waits one frame after starting the effect and text coroutines before moving the bar.
        yield return null;
        // Bar and mask each grow by speed times frame time, and the loop stops on the first frame
        // at or past the target, so the fill can overshoot by one frame's step. The effect is
        // placed along the start-to-end line in proportion to the fill.
        while (_progress.fillAmount<endProgress)
        {
            _progress.fillAmount += speed * Time.deltaTime;
            _progressMask.fillAmount += speed * Time.deltaTime;
            _progressEffect.transform.position =
                _progressEffectStartPos.position +
                (_progressEffectEndPos.position - _progressEffectStartPos.position) * _progress.fillAmount;
            yield return null;
        }
    }

    /// <summary>
    /// 播进度条特效动画
    /// </summary>
    /// <param name="duration"></param>
    private void PlayProgressEffectAnim(float duration)
    {
        // Cancels the previous effect sequence, so a new watering does not overlap an old
        // in/still/out chain.
        _progressEffect.gameObject.StopAllActions();
        var inAnim = "in";
        var stillAnim = "still";
        var outAnim = "out";
        var inDuration = _progressEffect.SkeletonData.FindAnimation(inAnim).Duration;
        var outDuration = _progressEffect.SkeletonData.FindAnimation(outAnim).Duration;
        // When there is room, it plays in, then loops still, then plays out. For example, with in
        // 0.3, out 0.3 and a duration of 1, still loops for 0.4 seconds. Otherwise it plays in and
        // then out directly.
        if (duration > inDuration + outDuration)
        {
            _progressEffect.gameObject.RunActions(
                new MTCallFunc(() => { SpineUtil.PlayAnim(_progressEffect, inAnim, false, 0f); }),
                new MTDelayTime(inDuration),
                new MTCallFunc(() => { SpineUtil.PlayAnim(_progressEffect, stillAnim, true, 0f); }),
                new MTDelayTime(duration - outDuration - inDuration),
                new MTCallFunc(() => { SpineUtil.PlayAnim(_progressEffect, outAnim, false, 0f); })
            );
        }
        else
        {
            _progressEffect.gameObject.RunActions(
                new MTCallFunc(() => { SpineUtil.PlayAnim(_progressEffect, inAnim, false, 0f); }),
                new MTDelayTime(inDuration),
                new MTCallFunc(() => { SpineUtil.PlayAnim(_progressEffect, outAnim, false, 0f); })
            );
        }
    }

    /// <summary>
    /// 浇水动画
    /// </summary>
    /// <param name="lastperiod"></param>
    /// <param name="newperiod"></param>
    private void PlayTreeAnim(SpringTreeInfo treeInfo, int lastperiod, int newperiod)
    {
        //播放浇水动画
        PlayWaterTreeFeadBackAnim(lastperiod, newperiod);
        //播放成长动画
        PlayGrowUpAnim(treeInfo, lastperiod, newperiod);
    }

    /// <summary>
    /// 播放浇水动画
    /// </summary>
    /// <param name="lastperiod"></param>
    /// <param name="newperid"></param>
    private void PlayWaterTreeFeadBackAnim(int lastperiod, int newperid)
    {
        // Watering feedback only plays when the stage does not advance; an advancing stage is left
        // to PlayGrowUpAnim.
        if (lastperiod < newperid)
        {
            return;
        }
        if (lastperiod == 0)
        {
            SpineUtil.PlayAnim(_soilPit, "jiaoshui", false, 0f);
        }
        else
        {
            // Stage n uses the clip numbered n + 1; for example, lastperiod 2 plays jiaoshui_3.
            SpineUtil.PlayAnim(_treeSpine, string.Format("jiaoshui_{0}", lastperiod+1), false, 0f);
        }
    }

    /// <summary>
    /// 播放成长动画
    /// </summary>
    private void PlayGrowUpAnim(SpringTreeInfo treeInfo, int lastperiod, int newperiod)
    {
        // Any earlier grow-up chain is stopped even when no new stage is reached.
        gameObject.StopAllActions();
        if (lastperiod == newperiod)
        {
            return;
        }
        if (_growUpAnims == null)
        {
            _growUpAnims = new List<string>();
        }
        _growUpAnims.Clear();
        // One clip is queued per stage crossed; going from stage 1 to stage 3 queues shengzhang_3
        // and shengzhang_4.
        for (int i = lastperiod; i < newperiod; i++)
        {
            _growUpAnims.Add("shengzhang_" + (i + 2));
        }
        // Even slots hold delays and odd slots hold calls. The first delay is 1 second, and each
        // later delay is the length of the previous clip. For example, [delay 1, call, delay
        // length of shengzhang_3, call].
        var actions = new MTFiniteTimeAction[_growUpAnims.Count*2];
        for (int i = 0; i < _growUpAnims.Count; i++)
        {
            if (i == 0)
            {
                actions[i] = new MTDelayTime(1);
            }
            else
            {
                var duration = _treeSpine.SkeletonDataAsset.GetSkeletonData(true).FindAnimation(_growUpAnims[i - 1]).Duration;
                actions[i*2] = new MTDelayTime(duration);
            }
            actions[i*2+1] = new MTCallFunc(ExecGrowUpAnim); 
        }
        this.gameObject.RunActions(actions);
        // A tree still at Seed also plays the watering clip on the soil pit.
        if (treeInfo.status == SpringTreeStatus.Seed)
        {
            SpineUtil.PlayAnim(_soilPit, "jiaoshui", false, 0f);
        }
    }

    /// <summary>
    /// 播放成长动画
    /// </summary>
    private void ExecGrowUpAnim()
    {
        if (_growUpAnims == null || _growUpAnims.Count == 0) return;
        // Setting DefaultMix to 0 makes each grow-up clip cut in without a crossfade. Each call
        // plays the front clip and removes it, so the calls run through the queue in order.
        _treeSpine.AnimationState.Data.DefaultMix = 0;
        SpineUtil.PlayAnim(_treeSpine, _growUpAnims[0], false, 0f);
        SoundManager.Instance.PlaySoundBundle(GROWUP_SOUND_PATH, 0f, 1, false);
        _growUpAnims.RemoveAt(0);
    }
    #endregion



    #region 显示隐藏

    /// <summary>
    /// 更新Icon显示状态
    /// </summary>
    /// <param name="treeInfo"></param>
    private void UpdateShowIcon(SpringTreeInfo treeInfo)
    {
        //先全部隐藏
        SetIconVisiable(false);
        // All icons were hidden just above, so these early returns leave nothing shown.
        if (treeInfo == null)
        {
            return;
        }
        //非正常场景不显示Icon
        if (HopEnvController.Current != null && HopEnvController.Current.Status != HopEnvStatus.Normal)
        {
            SetIconVisiable(false);
            return;
        }
        // Seed, Germinant and HasBranch show water icon 0, 1 and 2. Luxuriant shows the harvest
        // icon, along with water icon 3 if the array has that many entries.
        switch (treeInfo.status)
        {
            case SpringTreeStatus.Seed:
                SetIconVisiable(true);
                break;
            case SpringTreeStatus.Germinant:
                SetIconVisiable(true, 1);
                break;
            case SpringTreeStatus.HasBranch:
                SetIconVisiable(true, 2);
                break;
            case SpringTreeStatus.Luxuriant:
                SetIconVisiable(true, 3);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 设置某个period下的图标显示状态
    /// </summary>
    /// <param name="isVisiable"></param>
    /// <param name="period"></param>
    private void SetIconVisiable(bool isVisiable, int period = 0)
    {
        for (int i = 0; i < _waterIconTrans.Length; i++)
        {
            if (_waterIconTrans[i] != null)
            {
                _waterIconTrans[i].gameObject.SetActive(isVisiable && i == period);
            }
        }
        if (_gainIconTrans != null)
        {
            _gainIconTrans.gameObject.SetActive(isVisiable && period == 3);
        }
    }

    /// <summary>
    /// 隐藏显示进度条
    /// </summary>
    /// <param name="isVisiable"></param>
    private void SetProgressVisiable(bool isVisiable)
    {
        if (_countDownPanel != null)
        {
            _countDownPanel.SetActive(isVisiable);
        }
    }

    #endregion

    #region CS事件

    private void OnCutsceneStart(Cutscene cutscene, CutsceneStartType startType)
    {
        // Only blocking cutscenes hide the icons and the progress bar.
        if (CutsceneStartType.Block.Has(startType))
        {
            SetIconVisiable(false);
            SetProgressVisiable(false);
        }
    }

    private void OnCutsceneFinished(Cutscene cutscene, CutsceneStartType startType)
    {
        if (CutsceneStartType.Block.Has(startType))
        {
            // Passing false keeps the tree animation from the cutscene; after that only the icons
            // and the bar are refreshed.
            UpdateDisplay(false);
            SetProgressVisiable(ShouldShowProgress());
        }
    }

    #endregion

    #region 事件处理

    /// <summary>
    /// 判断是否要显示花费水滴的进度条
    /// </summary>
    /// <returns></returns>
    private bool ShouldShowProgress()
    {
        var treeInfo = treeDataModel.GetTree(_treeType);
        if (treeInfo == null)
        {
            return false;
        }
        if (treeInfo.status == SpringTreeStatus.GotAward || treeInfo.status == SpringTreeStatus.Luxuriant)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 点击水滴点击事件
    /// </summary>
    private void OnClickWaterIcon(GameObject obj)
    {
        gameObject.StopAllActions();
        //检测是否有水滴可浇水
        if (treeDataModel.waterCount <= 0)
        {
            SpringTreeAddWaterPromptUI.OpenView();
            return;
        }
        PopupPanelManager.Current.OpenSpringTreeChoseWaterBox(treeDataModel.GetTree(_treeType));
    }

    /// <summary>
    /// 倒计时结束事件
    /// </summary>
    /// <param name="treeType"></param>
    private void OnSpringTreeTreeTimeOut(SpringTreeType treeType)
    {
        // Every view receives these events, so each one ignores events for other tree types.
        if (treeType != _treeType)
        {
            return;
        }
        UpdateDisplay();
    }

    private void OnSpringTreeNewTree(SpringTreeType treeType)
    {
        if (treeType != _treeType)
        {
            return;
        }
        var treeInfo = treeDataModel.GetTree(_treeType);
        // Only the bar values and soil pit are updated here, and the countdown panel's visibility
        // is not changed.
        UpdateProgressValue(treeInfo);
        _soilPit.gameObject.SetActive(true);
        SpineUtil.PlayAnim(_soilPit, "moren_1", true, 0f);
    }

    /// <summary>
    /// 点击收获点击事件
    /// </summary>
    /// <param name="obj"></param>
    private void OnClickGainIcon(GameObject obj)
    {
        // Pending grow-up actions are stopped before the award cutscene is requested.
        gameObject.StopAllActions();
        SpringTreeController.instance.TryPlayGetTreeAwardCutscene(_treeType);
    }

    #endregion
}
