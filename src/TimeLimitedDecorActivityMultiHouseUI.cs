/*
 * Shows the map-level list of activity houses. On Show, it collects the houses whose key was
 * obtained, initialises the loop list with one extra trailing coming-soon item, and focuses a
 * default item. It slides the panel in and re-enables map UI events when the animation ends. Hide
 * slides the panel out and clears the list when that animation ends. As the list's helper, it
 * picks the prefab name for each index and binds house data to recycled items.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimeLimitedDecorActivityMultiHouseUI : MapUIBase, ILoopListHelper
{
    [SerializeField]
    private LoopList _houseItemUILoopList;

    // 活动配置数据
    private TimeLimitedDecorActivityController _controller;
    // 房间数据模型
    private TimeLimitedDecorHouseUserDataModel _houseDataModel;
    private TimeLimitedDecorHouseUserDataModel houseDataModel
    {
        get
        {
            if (_houseDataModel == null)
            {
                _houseDataModel = QuabeRex.Singleton<GameManager>.Instance.User.GetDataModel<TimeLimitedDecorHouseUserDataModel>();
            }
            return _houseDataModel;
        }
    }

    /// <summary>
    /// Rebuilt on every BindData. Its order is the list order, and it holds only houses with a key.
    /// </summary>
    private List<TimeLimitedDecorHouseInfo> _houseInfoList = new List<TimeLimitedDecorHouseInfo>();

    /// <summary>
    /// Maps each running curve to the transform it was started on, so ClearCurveTemplates can stop
    /// it.
    /// </summary>
    private Dictionary<CurveTemplate, Transform> _currCurveTemplates = new Dictionary<CurveTemplate, Transform>();

    private int totalItemCount
    {
        // The extra slot at the end is the coming-soon item, so three houses give four items.
        get { return _houseInfoList.Count + 1; }
    }
    /// <summary>
    /// 界面唤醒事件
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        if (IphoneXAdapterManager.isIphoneX)
        {
            // On iPhone X layouts the whole panel is shrunk to 95%.
            transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
        }
    }
    /// <summary>
    /// 显示UI方法
    /// </summary>
    public override void Show()
    {
        Debug.Log("[TimeLimitedDecorActivityMultiHouseUI] ShowMultiHouseUI");
        Tracker.Instance.TrackMedonMultiHouseUI((int)TrackType.Show, string.Empty, 0, (int)QuabeRex.Singleton<ActivityManager>.Instance.GetTimeLeft(ActivityType.TimeLimitedDecor));
        base.Show();
        BindData();
        ClearCurveTemplates();
        // Map UI events are turned back on only when this slide-in curve finishes.
        CurveTemplate curveIn = CreateCurveTemplateIn(gameObject.transform.GetChild(0), 0, 2000);
        curveIn.endCallBack = () =>
        {
            if (MapUIInfo.Current != null)
            {
                MapUIInfo.Current.SetUIEventState(true);
            }
        };
    }
    /// <summary>
    /// 隐藏UI方法
    /// </summary>
    public override void Hide(float delay, HopEnvStatus status, string cutscene, CutsceneStartType type)
    {
        Debug.Log("[TimeLimitedDecorActivityMultiHouseUI] HideMultiHouseUI");
        Tracker.Instance.TrackMedonMultiHouseUI((int)TrackType.Hide, string.Empty, 0, (int)QuabeRex.Singleton<ActivityManager>.Instance.GetTimeLeft(ActivityType.TimeLimitedDecor));
        base.Hide(delay, status, cutscene, type);
        ClearCurveTemplates();
        CurveTemplate curve = CreateCurveTemplateOut(gameObject.transform.GetChild(0), 0, 2000);
        // The list is cleared only after the slide-out completes, so items stay visible while they
        // move. The callback then removes itself.
        curve.endCallBack = () =>
        {
            Clear();
            curve.endCallBack = null;
        };
    }

    /// <summary>
    /// 设置窗口出入场动画方法
    /// </summary>
    /// <param name="target">目标位置</param>
    /// <param name="delayTime">延迟时间</param>
    /// <param name="distanceX">水平位置</param>
    /// <returns></returns>
    private CurveTemplate CreateCurveTemplateOut(Transform target, float delayTime, float distanceX)
    {
        GetComponent<CanvasGroupFade>().FadeOutAnim();
        CurveTemplate curveOut = AssetUtility.CreateCurveTemplate("window2_out");
        curveOut.target = target;
        curveOut.info.delay = delayTime;
        curveOut.info.duration = 0.3f;
        curveOut.info.distanceX = -distanceX;
        curveOut.isExecute = true;
        // Dictionary.Add throws on a duplicate key; each call creates a new template, so keys stay
        // distinct.
        _currCurveTemplates.Add(curveOut, curveOut.target);
        return curveOut;
    }

    /// <summary>
    /// 设置窗口出入场动画方法
    /// </summary>
    /// <param name="target">目标位置</param>
    /// <param name="delayTime">延迟时间</param>
    /// <param name="distanceX">水平位置</param>
    /// <returns></returns>
    private CurveTemplate CreateCurveTemplateIn(Transform target, float delayTime, float distanceX)
    {
        GetComponent<CanvasGroupFade>().FadeInAnim();
        CurveTemplate curveIn = AssetUtility.CreateCurveTemplate("window2_in");
        curveIn.target = target;
        curveIn.info.delay = delayTime;
        curveIn.info.duration = 1f;
        curveIn.info.distanceX = -distanceX;
        (curveIn.target.GetComponent<RectTransform>()).anchoredPosition = Vector3.right * distanceX;
        curveIn.isExecute = true;
        _currCurveTemplates.Add(curveIn, curveIn.target);
        return curveIn;
    }

    /// <summary>
    /// 清除当前页面已经播放的动画
    /// </summary>
    private void ClearCurveTemplates()
    {
        foreach (var item in _currCurveTemplates)
        {
            // A template is stopped only if it still targets the transform it was started on.
            if (item.Key.target == item.Value)
            {
                item.Key.isExecute = false;
            }
        }
        _currCurveTemplates.Clear();
    }

    /// <summary>
    /// 绑定数据
    /// </summary>
    private void BindData()
    {
        Debug.Log("[TimeLimitedDecorActivityMultiHouseUI] BindData");
        _controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<TimeLimitedDecorActivityController>(ActivityType.TimeLimitedDecor);
        _houseInfoList.Clear();
        for (int i = 0; i < houseDataModel.houseInfoList.Count; i++)
        {
            TimeLimitedDecorHouseInfo houseInfo = houseDataModel.houseInfoList[i];
            if (houseInfo.gotHouseKey)
            {
                _houseInfoList.Add(houseInfo);
            }
        }
        _houseItemUILoopList.Init(this, totalItemCount, GetDefaultFocusOnItemIndex(), AlignType.AlignCenter);
    }

    private int GetDefaultFocusOnItemIndex()
    {
        // Focus goes to the activity's default house while the activity is open, otherwise to the
        // last visited house. If neither is in the list, it goes to the last index, the
        // coming-soon item: with three houses, index 3.
        int defaultFocusOnItemIndex = -1;
        if (_controller != null && !_controller.GetUserModel().isClosed && _controller.GetDefaultHouseInfo() != null)
        {
            defaultFocusOnItemIndex = GetHouseInfoIndex(_controller.GetDefaultHouseInfo());
        }
        if (defaultFocusOnItemIndex < 0)
        {
            defaultFocusOnItemIndex = GetHouseInfoIndex(houseDataModel.GetLastVisitedHouseInfo());
        }

        if (defaultFocusOnItemIndex >= 0 && defaultFocusOnItemIndex < totalItemCount)
        {
            return defaultFocusOnItemIndex;
        }
        return totalItemCount - 1;
    }

    private int GetHouseInfoIndex(TimeLimitedDecorHouseInfo houseInfo)
    {
        for (int i = 0; i < _houseInfoList.Count; i++)
        {
            if (houseInfo == _houseInfoList[i])
            {
                return i;
            }
        }
        return -1;
    }

    private void Clear()
    {
        Debug.Log("[TimeLimitedDecorActivityMultiHouseUI] clear");
        _houseItemUILoopList.Clear();
    }

    public string GetItemName(int itemIndex)
    {
        // Indices past the house list use the coming-soon prefab.
        if (itemIndex < _houseInfoList.Count)
        {
            return "SceneItem";
        }
        return "Commingsoon";
    }

    public void OnItemIndexChanged(LoopListItemBase item, int itemIndex)
    {
        TimeLimitedDecorActivityHouseItemUI houseItemUI = item as TimeLimitedDecorActivityHouseItemUI;
        // The coming-soon item is not a house item and is left unbound.
        if (houseItemUI != null && itemIndex < _houseInfoList.Count)
        {
            houseItemUI.BindData(_houseInfoList[itemIndex]);
        }
    }
}
