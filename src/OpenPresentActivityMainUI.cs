/*
 * Main popup of the open-present activity. On show it looks up the controller and user model and
 * closes itself if either is missing. It reads from the popup data whether it was auto-shown, then
 * builds one of two layouts from the configured award count: a single target level, or two targets
 * with a progress bar. Update refreshes the countdown once per whole second and closes the panel
 * at zero. Hiding a manually opened panel opens the level start box, and both showing and hiding
 * are reported to the tracker.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class OpenPresentActivityMainUI : PopupPanel
{
    //第二版开启有礼
    public void OnClosed()
    {
        // The IsHiding check stops a second hide request while the panel is already closing, for
        // example when escape and the countdown both trigger a close.
        if (!IsHiding() && PopupPanelManager.Current != null)
        {
            PopupPanelManager.Current.HideOpenPresentMainUI(this);
        }
    }

    public override bool CanEscape()
    {
        // When the base allows escape, the close is started here and true is returned.
        if (base.CanEscape())
        {
            OnClosed();
            return true;
        }
        else
        {
            return false;
        }
    }

    private OpenPresentActivityController _controller;
    private OpenPresentActivityUserModel _userModel;

    private bool _isAutoShow;

    #region 顶部：活动倒计时

    [SerializeField]
    private Text _timeLabel;
    /// <summary>
    /// Holds the last whole-second value written, so the label is reformatted only when the
    /// truncated time left changes.
    /// </summary>
    private int _lastTimeLeft = 0;

    #endregion

    #region 中上：奖励

    [SerializeField]
    private UITextLanguage _desText;
    [SerializeField]
    private Transform _awardParent;

    [SerializeField]
    private GameObject _prefabUnlimitedEnergy;
    [SerializeField]
    private GameObject _prefabGold;
    [SerializeField]
    private GameObject _prefabProp;

    //由于当前只有两类样式，只能是这样，一个断点，一个不在断点
    private const string _ONE_AWARD_KEY = "openpresent_content_a";
    private const string _FIRST_AWARD_OF_TWO_KEY = "openpresent_content_b1";
    private const string _SECOND_AWARD_OF_TWO_KEY = "openpresent_content_b2";

    //指示箭头
    [SerializeField]
    private Transform _arrowUI;

    //一关开启的状态
    [SerializeField]
    private GameObject _oneAwardParent;
    [SerializeField]
    private Transform _oneAwardArrowParent;

    //两关开启的状态
    [SerializeField]
    private GameObject _twoAwardParent;
    [SerializeField]
    private SkeletonGraphic[] _awardSpines;
    [SerializeField]
    private Transform _firstAwardOfTwoArrowParent;
    [SerializeField]
    private Transform _secondAwardOfTwoArrowParent;

    #endregion

    #region 底部：进度条

    [SerializeField]
    private RectTransform[] _lineRects;
    [SerializeField]
    private Text[] _lineTexts;

    [SerializeField]
    private ProgressBar _progress;

    #endregion

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        if (QuabeRex.Singleton<ActivityManager>.Instance == null)
        {
            OnClosed();
            return;
        }

        _controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<OpenPresentActivityController>(ActivityType.OpenPresent, false);
        if (_controller == null)
        {
            OnClosed();
            return;
        }

        _userModel = _controller.GetUserModel() as OpenPresentActivityUserModel;
        if (_userModel == null)
        {
            OnClosed();
            return;
        }

        //初始化
        _isAutoShow = (bool) _popupPanelAnimInfo.data;

        int awardCount = _controller.ConfigAwardCount;
        List<int> awardLevels = OpenPresentConfig.Instance.GetAwardLevels(awardCount, _userModel.startLevel);
        // Both init methods run, and each turns on its own layout only for its matching count. Any
        // other count leaves both layouts hidden.
        InitOneAwardState(awardCount);
        InitTwoAwardState(awardCount, awardLevels);

        // 743 is the bar width and 40 the right border, both used by InitProgress.
        if (awardCount == 2)
            InitProgress(743, 40, awardLevels);

        // "0" reports showing and "1" (in OnHideEffectStart) reports hiding.
        TrackPanel("0");
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();

        //手动打开的情况下，点击关闭会打开关卡界面
        if (!_isAutoShow)
        {
            PopupPanelManager.Current.ShowStartBox(MapUINormal.GetPlayLevelID(), PopupPanelWayType.Normal, ShowStartBoxReason.fromOpenPresentActivity);
        }

        TrackPanel("1");
    }

    private void UpdateDesText(string key, string arg)
    {
        _desText.langKey = key;
        _desText.arg = arg;
        _desText.Refresh();
    }

    /// <summary>
    /// Adds one view per award under _awardParent, choosing the prefab by type. Diamond uses the
    /// gold prefab, UnlimitEnergy its own prefab, and every other type the prop prefab. Views are
    /// only added; earlier ones are not removed.
    /// </summary>
    private void UpdateAwardViews(List<SystemAwardItem> awards)
    {
        for (int i = 0; i < awards.Count; i++)
        {
            SystemAwardItem award = awards[i];

            GameObject prefab = null;
            if (award.type == SysteItemType.Diamond)
            {
                prefab = _prefabGold;
            }
            else if (award.type == SysteItemType.UnlimitEnergy)
            {
                prefab = _prefabUnlimitedEnergy;
            }
            else
            {
                prefab = _prefabProp;
            }

            GameObject obj = Object.Instantiate(prefab, _awardParent);
            SystemAwardItemView view = obj.GetComponent<SystemAwardItemView>();
            view.UpdateView(award);
        }
    }

    /// <summary>
    /// The single arrow is moved between anchors. Assigning Transform.parent keeps the world
    /// position, so the local transform is reset to sit exactly on the new anchor.
    /// </summary>
    private void SetArrowParent(Transform parent)
    {
        _arrowUI.parent = parent;
        _arrowUI.localPosition = Vector3.zero;
        _arrowUI.localScale = Vector3.one;
        _arrowUI.localRotation = Quaternion.identity;
    }

    private void InitOneAwardState(int configAwardCount)
    {
        if (configAwardCount == 1)
        {
            _oneAwardParent.SetActive(true);

            int startLevel = _userModel.startLevel;
            // In the one-award layout, the first entry of the award levels is the only target.
            int targetLevel = OpenPresentConfig.Instance.GetAwardLevels(configAwardCount, startLevel)[0];

            UpdateDesText(_ONE_AWARD_KEY, targetLevel.ToString());

            List<SystemAwardItem> awards = OpenPresentConfig.Instance.GetAwards(configAwardCount, startLevel, targetLevel);
            UpdateAwardViews(awards);

            SetArrowParent(_oneAwardArrowParent);
        }
        else
        {
            _oneAwardParent.SetActive(false);
        }
    }

    private void InitTwoAwardState(int configAwardCount, List<int> levels)
    {
        if (configAwardCount == 2)
        {
            int startLevel = _userModel.startLevel;

            _twoAwardParent.SetActive(true);

            // The next award level decides which target is pending. For example, with levels [3,
            // 6] a next level of 3 gives key b1, index 0 and no box opened. A next level of 6
            // gives key b2 and index 1, so the first box shows as opened.
            int targetLevel = OpenPresentConfig.Instance.GetNextAwardLevel(configAwardCount, startLevel, _userModel.levelPass);
            
            string key = null;
            int awardIndex = 0;
            if (targetLevel == levels[0])
            {
                key = _FIRST_AWARD_OF_TWO_KEY;
                awardIndex = 0;

                SetArrowParent(_firstAwardOfTwoArrowParent);
            }
            else
            {
                key = _SECOND_AWARD_OF_TWO_KEY;
                awardIndex = 1;

                SetArrowParent(_secondAwardOfTwoArrowParent);
            }

            UpdateDesText(key, targetLevel.ToString());
            SetAwardBoxState(awardIndex);

            List<SystemAwardItem> awards = OpenPresentConfig.Instance.GetAwards(configAwardCount, startLevel, targetLevel);
            UpdateAwardViews(awards);
        }
        else
        {
            _twoAwardParent.SetActive(false);
        }
    }

    /// <summary>
    /// Boxes with an index below opendCount play still_2 and the rest play still_1, without
    /// looping. For example, opendCount 1 with two spines gives still_2 then still_1.
    /// </summary>
    private void SetAwardBoxState(int opendCount)
    {
        for (int i = 0; i < _awardSpines.Length; i++)
        {
            string anim = null;
            if (i < opendCount)
                anim = "still_2";
            else
                anim = "still_1";

            SpineUtil.PlayAnim(_awardSpines[i], anim, false, 0f);
        }
    }

    /// <summary>
    /// 初始化进度条
    /// </summary>
    private void InitProgress(int progresswidth, int rightBorderWidth, List<int> values)
    {
        // The last value is the full scale, and integer division truncates perWidth. For values
        // [3, 6]: perWidth = (743 - 40) / 6 = 117, so the lines sit at 351 and 702. values must be
        // non-empty with a non-zero last entry, and each array needs at least values.Count
        // elements.
        int rightValue = values[values.Count - 1];
        int perWidth = (progresswidth - rightBorderWidth) / rightValue;

        for (int i = 0; i < values.Count; i++)
        {
            //设置线的位置和文本
            int lineX = values[i] * perWidth;

            Vector2 anchoredPosition = _lineRects[i].anchoredPosition;
            anchoredPosition.x = lineX;
            _lineRects[i].anchoredPosition = anchoredPosition;

            _lineTexts[i].text = values[i].ToString();
        }

        //设置进度
        float progerss = _userModel.levelPass * (float)perWidth / progresswidth;
        _progress.SetValueImmedia(progerss);
    }

    private void Update()
    {
        // The cast truncates toward zero, so the label changes once per whole second.
        int nowTimeLeft = (int)_userModel.timeLeft;
        if (_lastTimeLeft != nowTimeLeft)
        {
            _lastTimeLeft = nowTimeLeft;

            _timeLabel.text = UserInfo.FormatUnlimitedTime(_lastTimeLeft);

            if (_lastTimeLeft <= 0)
            {
                OnClosed();
            }
        }
    }

    /// <summary>
    /// Reports "0" for an auto-shown panel and "1" for a manual one, along with progress, the max
    /// level and seconds left. Nothing is sent if the controller or model was not found.
    /// </summary>
    private void TrackPanel(string action)
    {
        if (_controller != null && _userModel != null)
        {
            ActivityConfig config = _controller.GetConfig();
            int maxLevel = OpenPresentConfig.Instance.GetMaxLevel(config.AwardCount, _userModel.startLevel);
            Tracker.Instance.TrackOpenPresentMainUI(config.Id, action, _isAutoShow ? "0" : "1", _userModel.levelPass, maxLevel, (int)_userModel.timeLeft);
        }
    }
}
