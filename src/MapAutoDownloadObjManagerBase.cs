/*
 * Base MonoBehaviour that holds off building its map objects until their models are downloaded and
 * a configured task is active, then calls the overridable Refresh. Start subscribes to four
 * events, passes _objNames to the download controller with its second argument true, and tries
 * Init once. Download completions and both kinds of task finish retry Init, while an activity
 * start forces it. Init runs its checks in a fixed order and sets _hasInit, so that, unless
 * forced, Refresh runs at most once. OnDestroy removes the same four subscriptions.
 */
using UnityEngine;
using QuabeRex;

public class MapAutoDownloadObjManagerBase : MonoBehaviour
{
    [Tooltip("可随机对象的名字")]
    [SerializeField]
    protected string[] _objNames;
    [Tooltip("激活任务")]
    [SerializeField]
    private string activeTask;
    [Tooltip("限时房间的激活任务")]
    [SerializeField]
    private string activeLimitedDecorTask;


    //初始化操作
    protected bool _hasInit = false;
	 [Tooltip("是否需要后下载")]
	[SerializeField]
	protected bool _needDownload = true;


	
    //Unity函数
    protected virtual void Start()
    {
        QuabeRex.EventManager.RegisterEvent<AssetInfo>("AssetBundleManager.DownloadMissingAssetComplete", OnAssetDownloadComplete);
        QuabeRex.EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_START", OnActivityStart);
        QuabeRex.EventManager.RegisterEvent<string>(TaskInfo.FinishTaskEvent, OnTaskUpdate);
        QuabeRex.EventManager.RegisterEvent<int>("TimeLimitedDecor_Task_Finished_Event", OnLimitedDecorTaskUpdate);

        //下载对象
        DownLoadAb();
        Init(false);
    }

    /// <summary>
    /// activeTask takes precedence, so when it is set activeLimitedDecorTask is not consulted. With
    /// neither set the object counts as active, but only while MapManager.Current exists.
    /// </summary>
    protected bool IsActive()
    {
        if (MapManager.Current == null)
        {
            return false;
        }
        if (!string.IsNullOrEmpty(activeTask))
        {
            return MapManager.Current.User.IsActive(activeTask);
        }
        if (!string.IsNullOrEmpty(activeLimitedDecorTask))
        {
            if (TimeLimitedDecorMapController.Current == null || TimeLimitedDecorMapController.Current.CurrentHouseInfo == null)
            {
                return false;
            }
            return TimeLimitedDecorMapController.Current.CurrentHouseInfo.IsObjUnlocked(activeLimitedDecorTask);
        }

        return true;
    }

    /// <summary>
    /// 下载列表里的所有模型
    /// </summary>
    protected void DownLoadAb()
    {
        if (_needDownload )
        {
        MapObjectModelAutoDownloadController.HasMissingModels(_objNames, true);
    }
	}

    //事件
    protected virtual void OnDestroy()
    {
        // The event names and handlers must match those registered in Start for each subscription
        // to be removed.
        QuabeRex.EventManager.UnregisterEvent<AssetInfo>("AssetBundleManager.DownloadMissingAssetComplete", OnAssetDownloadComplete);
        QuabeRex.EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_START", OnActivityStart);
        QuabeRex.EventManager.UnregisterEvent<string>(TaskInfo.FinishTaskEvent, OnTaskUpdate);
        QuabeRex.EventManager.UnregisterEvent<int>("TimeLimitedDecor_Task_Finished_Event", OnLimitedDecorTaskUpdate);
    }

    protected virtual void OnAssetDownloadComplete(AssetInfo asset)
    {

		//如果不需要更新ab
		if (!_needDownload)
		{
			return ; 
		}
        //判断所有的模型  有没下载 - （bool）
        if (MapObjectModelAutoDownloadController.HasMissingModels(_objNames,false))
        {
            return;
        }

        Init(false);

    }

    protected virtual void OnActivityStart(ActivityType activityType)
    {
        // Forced, so Refresh runs again even if it has already run.
        Init(true);
    }

    /// <summary>
    /// 初始化
    /// </summary>
    protected virtual void Init(bool isForce)
    {
        // The checks run in order: validity, downloads, activation, then the once-only guard. A
        // failure at any step leaves _hasInit unchanged, so a later event can retry.
        if (!CheckVaild())
        {
            return;
        }
		//如果需要后下载
		if (_needDownload)
		{
        //判断所有的模型  有没下载 - （bool）
        if (MapObjectModelAutoDownloadController.HasMissingModels(_objNames,false))
        {
            return;
        }
		}
        if (!IsActive())
        {
            return;
        }

        if (_hasInit && !isForce)
        {
            return;
        }

        _hasInit = true;
        //刷新
        Refresh();

    }

    protected void OnTaskUpdate(string task)
    {
        Init(false);
    }

    protected void OnLimitedDecorTaskUpdate(int taskCount)
    {
        Init(false);
    }

    /// <summary>
    ///实际的初始化与更新
    /// </summary>
    protected virtual void Refresh()
    {

    }

    /// <summary>
    /// 检查是否合法
    /// </summary>
    protected virtual bool CheckVaild()
    {
		//需要后下载ab
		if (_needDownload)
		{
        // When _needDownload is false, a null or empty list is accepted.
        if (_objNames == null || _objNames.Length <= 0)
        {
            MTDebug.LogError("The _objNames is Empty!");
            return false;
        }
		}

        return true;
    }

    /// <summary>
    /// 实例化对象
    /// </summary>
    /// <param name="modelName"></param>
    /// <returns></returns>
    protected GameObject InstanceObj(string modelName)
    {
        // modelName becomes the prefab file name inside a fixed folder.
        string path = string.Format("Assets/Art/AbResources/HopEnv/Pedestrian/{0}.prefab", modelName);

        //这里不需要下载模型 （前面判断了）
        return AssetUtility.InstantiatePrefab(path, true, true, true);
    }
}
