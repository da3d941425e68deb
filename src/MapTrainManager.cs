/*
 * Sets up a clickable map train and passes it its timings and stop position. On each Refresh,
 * inherited from MapAutoDownloadObjManagerBase, it finds the train once. It either instantiates
 * the first configured name when _needDownload is set, or takes a MapTrainObject already among its
 * children. It then reactivates the train and restarts its cycle. Clicks on this object reach the
 * train only when clicks are enabled and the current HopEnvController is in Normal or
 * TimeLimitedDecorMap status.
 */
using UnityEngine;
using QuabeRex.Actions;

/// <summary>
/// 地图小火车管理
/// </summary>
public class MapTrainManager : MapAutoDownloadObjManagerBase
{
    [Tooltip("火车停站位置")]
    [SerializeField]
    private Transform _stopPos;

    [Tooltip("是否可点击")]
    [SerializeField]
    private bool CanTriggerClickAnim;

    [Tooltip("火车停站的时长")]
    [SerializeField]
    private float _trainShowTime = 5f;

    [Tooltip("火车延迟出现的最小时间")]
    [SerializeField]
    private float _minComeDelayTime = 5f;

    [Tooltip("火车延迟出现的最大时间")]
    [SerializeField]
    private float _maxComeDelayTime = 20f;

    [Tooltip("离开之后是否自动出站")]
    [SerializeField]
    private bool CanAutoShowWhenLeaving = true;

    [Tooltip("离站之后多久自动出站")]
    [SerializeField]
    private float AutoShowDelayTimeWhenLeaving;

    private MapTrainObject _mapTrain;


	protected override void OnActivityStart(ActivityType activityType)
	{

	}

	void Awake ()
	{
        EventTriggerListener clicker = EventTriggerListener.Get(this.gameObject);
        clicker.onClick += OnClick;
	}

    public void OnClick(GameObject obj)
    {
        if(!CanTriggerClickAnim)
        {
            return;
        }

        if (HopEnvController.Current == null)
        {
            return;
        }

        if (HopEnvController.Current.Status != HopEnvStatus.Normal
            && HopEnvController.Current.Status != HopEnvStatus.TimeLimitedDecorMap)
        {
            return;
        }
        // Relies on Refresh having found the train first, since _mapTrain is only assigned there.
        _mapTrain.OnClick();
    }



    protected override bool CheckVaild()
    {
       
        return base.CheckVaild();
    }


    protected override void Refresh()
    {
        base.Refresh();
     
        // The train is located only once; later refreshes reuse it and just restart its cycle.
        if(_mapTrain == null)
        {
            if(_needDownload)
            {
                GameObject obj = InstanceObj(_objNames[0]);

                if(obj == null)
                {
                    MTDebug.LogError("创建小火车失败 ： " + _objNames[0]);
                    return;
                }

                obj.transform.parent = this.transform;
                obj.name = _objNames[0];
                _mapTrain = obj.GetComponent<MapTrainObject>();
            }
            else
            {
                _mapTrain = GetComponentInChildren<MapTrainObject>();
            }


            if(_mapTrain == null)
            {
                MTDebug.LogError("创建的小火车上没有脚本 MapTrainObj");
                return;
            }
        }


        _mapTrain.gameObject.SetActive(true);
        // StartTrain resets the cycle to Delaying at _stopPos, with a random wait between the min
        // and max delay times before the train arrives.
        _mapTrain.StartTrain(_minComeDelayTime, _maxComeDelayTime, _trainShowTime, _stopPos.position, 
            CanAutoShowWhenLeaving, AutoShowDelayTimeWhenLeaving);




    }

    [ContextMenu("强制刷新")]
    public void ForceRefresh()
    {
        Refresh();
    }

}
