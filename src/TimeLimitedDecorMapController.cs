/*
 * Drives the decorating map of a time-limited activity house. It maps each configured object to
 * the scene furniture it controls, decides which task indicators to show, and runs the
 * buy-and-unlock flow for a chosen object. Awake finds the house record for the current map and
 * subscribes to events. Before the map's enter animation, BeforeEnterLoadingAnim rebuilds the
 * lookup tables, then applies skins, indicator states, the camera and animal areas in that order.
 * FinishTask opens either the skin panel or the finish box, and their cancel and confirm callbacks
 * either revert the preview or buy and unlock the object, sharing the house record, the tables and
 * _currentObjId.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TimeLimitedDecorMapController : MonoBehaviour
{
    public const string TIMELIMTEDDECOR_PROGRESS_CHAGNE = "TIMELIMTEDDECOR_PROGRESS_CHAGNE_EVENT";
    public const string TIMELIMTEDDECOR_TASKBOX_PATH = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/common/TimeLimitedDecorTaskPanel.prefab";
    public const string CLEAN_TASK_CUTSCENE_PATH = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/common/Cutscenes/E_DecorationClean_{0}.prefab";
    /// <summary>
    /// Raised by UnLockFurniture with the number of unlocked objects as its int argument.
    /// </summary>
    public const string TIMELIMITEDDECOR_TASK_FINISHED_EVENT = "TimeLimitedDecor_Task_Finished_Event";

    /// <summary>
    /// Looked up once in Awake from the user's current map. It stays null when the user data has no
    /// entry for that map, which is only logged.
    /// </summary>
    private TimeLimitedDecorHouseInfo _currentHouseInfo = null;
    public TimeLimitedDecorHouseInfo CurrentHouseInfo
    {
        get { return this._currentHouseInfo; }
    }

    private TimeLimitedDecorHouseUserDataModel _houseUserModel;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Current is null outside this component's lifetime;
    /// with two instances the last one to wake wins.
    /// </summary>
    private static TimeLimitedDecorMapController _instance = null;
    public static TimeLimitedDecorMapController Current
    {
        get { return TimeLimitedDecorMapController._instance; }
    }

    /// <summary>
    /// 一个物件id对应多个家具列表
    /// </summary>
    private Dictionary<string, List<MapEnviromentObject>> _furnitureDic = null;
    /// <summary>
    /// Task indicators under this GameObject, keyed by their id. They are rebuilt by
    /// InitPurnitureDic, so the table is null until the first enter animation.
    /// </summary>
    private Dictionary<string, TimeLimitedDecorMapIndicatorObject> _taskIndicatorDic;
    /// <summary>
    /// Map manager indicators for configured objects. Those of locked objects are hidden while
    /// editing, and all are reactivated in OnDestroy.
    /// </summary>
    private Dictionary<string, MapIndicatorObject> _mapIndicatorDic;

    /// <summary>
    /// Collected with includeInactive, so areas that start disabled are still refreshed by
    /// UpdateAnimalAreas.
    /// </summary>
    private TimeLimitedMapAnimalArea[] _animalArea;

    private void Awake()
    {
        TimeLimitedDecorMapController._instance = this;

        this._houseUserModel = QuabeRex.Singleton<GameManager>.Instance.User.GetDataModel<TimeLimitedDecorHouseUserDataModel>();
        // The string form of the current map is the key into the user's house records.
        this._currentHouseInfo = this._houseUserModel.GetHouseInfo(QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap.ToString());
        if (this._currentHouseInfo == null)
        {
            MTDebug.LogError(string.Format("[TimeLimitedDecorMapController]当前地图{0}，在TimeLimitedDecorHouseUserDataModel里找不到对应的房间信息",QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap));
        }

        // Adds the feedback manager to this GameObject only when none is registered as Current
        // yet.
        if (TimeLimitedDecorFeedBackManager.Current == null)
        {
            this.gameObject.AddComponent<TimeLimitedDecorFeedBackManager>();
        }

        // Each of these four subscriptions is undone in OnDestroy with the same handler, so adding
        // one here needs a matching removal there.
        QuabeRex.EventManager.RegisterEvent<bool>(HopEnvController.BeforeEnterMapAnimEvent, BeforeEnterLoadingAnim);
        QuabeRex.EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChange);
        QuabeRex.EventManager.RegisterEvent<string>(TutorialManager.TutorialStartEvent, this.OnTutorialStart);
        QuabeRex.EventManager.RegisterEvent<bool>("TimeLimitedDecor_Activity_TaskFinishBox_Visiable_Change", this.OnFinishTaskBoxChange);
    }

    /// <summary>
    /// Rebuilds the three lookup tables from the house configuration and the scene. It must run
    /// before any method that indexes _furnitureDic or _taskIndicatorDic, and it needs
    /// _currentHouseInfo to be non-null.
    /// </summary>
    private void InitPurnitureDic()
    {
        if (this._furnitureDic == null)
        {
            this._furnitureDic = new Dictionary<string, List<MapEnviromentObject>>();
        }
        // The tables are reused and cleared rather than replaced, so each enter animation starts
        // from empty tables.
        this._furnitureDic.Clear();

        if (this._taskIndicatorDic == null)
        {
            this._taskIndicatorDic = new Dictionary<string, TimeLimitedDecorMapIndicatorObject>();
        }
        this._taskIndicatorDic.Clear();

        if (this._mapIndicatorDic == null)
        {
            this._mapIndicatorDic = new Dictionary<string, MapIndicatorObject>();
        }
        this._mapIndicatorDic.Clear();

        for (int i = 0; i < this._currentHouseInfo.allObjConfItems.Count; i++)
        {
            string objId = this._currentHouseInfo.allObjConfItems[i].objectId;
            // An object with no furniture ids is a skin-type object, and its scene objects come
            // from the skin config entry with the same id. Otherwise the listed furniture ids are
            // used directly.
            if (this._currentHouseInfo.allObjConfItems[i].furnitureIds.Length == 0)
            {
                var skinItem = SkinConfig.Current.GetSkinItem(objId);
                if (skinItem == null)
                {
                    MTDebug.LogError("[TimeLimitedDecorMapController]The skin id is not exist! id : " + objId);
                    continue;
                }
                // For a duplicate object id the first entry is kept, and the rest of this
                // iteration is skipped, including the indicator lookup below.
                if (this._furnitureDic.ContainsKey(objId))
                {
                    MTDebug.LogError(string.Format("[TimeLimitedDecorMapController]The TimeLimitedDecor obj {0} repeat", objId));
                    continue;
                }
                this._furnitureDic.Add(objId, new List<MapEnviromentObject>());
                for (int j = 0; j < skinItem.objs.Count; j++)
                {
                    // Scene objects the map manager cannot find are dropped, so a list can end up
                    // shorter than configured, or empty.
                    MapEnviromentObject mapObj = MapManager.Current.GetMapEnviromentObject(skinItem.objs[j]);
                    if (mapObj != null)
                    {
                        this._furnitureDic[objId].Add(mapObj);
                    }
                }
            }
            else
            {
                string[] furnitureIds = this._currentHouseInfo.allObjConfItems[i].furnitureIds;
                if (this._furnitureDic.ContainsKey(objId))
                {
                    MTDebug.LogError(string.Format("[TimeLimitedDecorMapController]The TimeLimitedDecor obj {0} repeat", objId));
                    continue;
                }
                this._furnitureDic.Add(objId, new List<MapEnviromentObject>());
                for (int j = 0; j < furnitureIds.Length; j++)
                {
                    MapEnviromentObject mapObj = MapManager.Current.GetMapEnviromentObject(furnitureIds[j]);
                    if (mapObj != null)
                    {
                        this._furnitureDic[objId].Add(mapObj);
                    }
                }
            }

            // Reached only for ids newly added above, so this Add never meets an existing key.
            if (MapManager.Current.Indicators.ContainsKey(objId))
            {
                this._mapIndicatorDic.Add(objId, MapManager.Current.Indicators[objId]);
            }
        }

        TimeLimitedDecorMapIndicatorObject[] allIndicatorObjs = this.gameObject.GetComponentsInChildren<TimeLimitedDecorMapIndicatorObject>();
        for (int i = 0; i < allIndicatorObjs.Length; i++)
        {
            // When two child indicators share an id, the first one found is kept; later ones are
            // neither stored nor reset.
            if (this._taskIndicatorDic.ContainsKey(allIndicatorObjs[i].id))
            {
                MTDebug.LogError("[TimeLimitedDecorMapController]: more than one indicatorObject = " + allIndicatorObjs[i].id);
            }
            else
            {
                this._taskIndicatorDic.Add(allIndicatorObjs[i].id, allIndicatorObjs[i]);
                allIndicatorObjs[i].Reset();
            }
        }
    }

    /// <summary>
    /// Handler for the enter-map animation event; the changeScene flag is not used. The order
    /// matters: the tables must exist before skins and indicators are updated, and the camera step
    /// reads the indicator states just applied.
    /// </summary>
    private void BeforeEnterLoadingAnim(bool changeScene)
    {
        this.InitPurnitureDic();
        this.UpdateMapObjSkins();
        this.UpdateIndicatorView();
        this.UpdateViewPoint();

        // Animal areas are collected here rather than in Awake, so they exist only after the first
        // enter animation. Until then UpdateAnimalAreas does nothing.
        this._animalArea = this.GetComponentsInChildren<TimeLimitedMapAnimalArea>(true);
        this.UpdateAnimalAreas();
    }

    /// <summary>
    /// Points the map camera at the viewpoint component on the task chosen by
    /// GetMostCheatActiveTaskIndicator. A missing task, viewpoint or map manager ends the call with
    /// no camera move.
    /// </summary>
    private void UpdateViewPoint()
    {
        TimeLimitedDecorMapIndicatorObject act = this.GetMostCheatActiveTaskIndicator();
        if (act == null)
        {
            return ;
        }
        MapCameraViewPoint viewpoint = act.GetComponent<MapCameraViewPoint>();
        if (viewpoint == null)
        {
            return ;
        }
        if (MapManager.Current == null)
        {
            return;
        }
        MapManager.Current.mapCamera.ViewViewPoint(viewpoint);

    }

    /// <summary>
    /// In Editer status the task indicators are hidden and map indicators are shown only for
    /// unlocked objects, so locked objects get no editor marker. Returning to the activity map
    /// shows the task indicators again, and other statuses change nothing.
    /// </summary>
    private void OnHopEnvStatusChange(HopEnvStatus status)
    {
        if (status == HopEnvStatus.Editer)
        {
            this.SetIndicatorVisiable(false);
            var e = this._mapIndicatorDic.GetEnumerator();
            while (e.MoveNext())
            {
                string objId = e.Current.Key;
                e.Current.Value.gameObject.SetActive(this._currentHouseInfo.IsObjUnlocked(objId));
            }
        }
        else if (status == HopEnvStatus.TimeLimitedDecorMap)
        {
            this.SetIndicatorVisiable(true);
        }
    }

    /// <summary>
    /// Only the closing of the finish box is handled here; when it opens, ShowGainFurnitureUI has
    /// already hidden the indicators.
    /// </summary>
    private void OnFinishTaskBoxChange(bool isVisable)
    {
        if (isVisable == false)
        {
            this.SetIndicatorVisiable(true);
        }
    }

    /// <summary>
    /// For the one tutorial id below, grants inspiration equal to the cost returned by
    /// GetMostCheatActiveTaskCost and plays the matching gain effect. That lookup also moves the
    /// camera to the chosen task.
    /// </summary>
    private void OnTutorialStart(string tutorialID)
    {
        string firstClickIndicatorTutorialID = "404.TimeLimitedDecorGuide_GotInspiration";
        if (tutorialID != firstClickIndicatorTutorialID)
        {
            return ;
        }
        int presentCost = this.GetMostCheatActiveTaskCost();
        this._houseUserModel.AddInspiration(presentCost,AddInspirationSource.NewbieTask);
        var activityControler = QuabeRex.Singleton<ActivityManager>.Instance.GetController<TimeLimitedDecorActivityController>(ActivityType.TimeLimitedDecor);
        activityControler.PlayAddInspiration(presentCost);
    }

    /// <summary>
    /// Puts every locked object's scene objects on skin index -1 and keeps that skin visible;
    /// unlocked objects keep whatever skin they have. Does nothing before InitPurnitureDic has run.
    /// </summary>
    private void UpdateMapObjSkins()
    {
        if (this._furnitureDic == null)
        {
            return;
        }
        for (int i = 0; i < this._currentHouseInfo.allObjConfItems.Count; i++)
        {
            string objId = this._currentHouseInfo.allObjConfItems[i].objectId;
            if (this._currentHouseInfo.IsObjUnlocked(objId))
            {
                continue;
            }
            if (this._currentHouseInfo.allObjConfItems[i].furnitureIds.Length == 0)
            {
                // Unlike InitPurnitureDic, a missing skin entry falls back to the map object
                // config and treats the id itself as a single scene object. An error is logged
                // only when both lookups fail.
                var skinItem = SkinConfig.Current.GetSkinItem(objId);
                if (skinItem == null)
                {
                    var mapObjItem = MapObjectConfig.Current.GetItem(objId);
                    if (mapObjItem == null)
                    {
                        MTDebug.LogError("[TimeLimitedDecorMapController]The skin id is not exist! id : " + objId);
                    }
                    else
                    {
                        MapEnviromentObject mapObj = MapManager.Current.GetMapEnviromentObject(objId);
                        if (mapObj != null)
                        {
                            mapObj.SetSkin(-1);
                            if (mapObj.CurrSkin != null)
                            {
                                mapObj.CurrSkin.SetActive(true);
                            }
                        }
                    }
                    continue;
                }
                for (int j = 0; j < skinItem.objs.Count; j++)
                {
                    MapEnviromentObject mapObj = MapManager.Current.GetMapEnviromentObject(skinItem.objs[j]);
                    if (mapObj != null)
                    {
                        mapObj.SetSkin(-1);
                        if (mapObj.CurrSkin != null)
                        {
                            mapObj.CurrSkin.SetActive(true);
                        }
                    }
                }
            }
            else
            {
                string[] furnitureIds = this._currentHouseInfo.allObjConfItems[i].furnitureIds;
                for (int j = 0; j < furnitureIds.Length; j++)
                {
                    MapEnviromentObject mapObj = MapManager.Current.GetMapEnviromentObject(furnitureIds[j]);
                    if (mapObj != null)
                    {
                        mapObj.SetSkin(-1);
                        if (mapObj.CurrSkin != null)
                        {
                            mapObj.CurrSkin.SetActive(true);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Chooses which task indicators show, at most three, taken in ascending priority from the
    /// eligible tasks. It then sets each furniture object's IsLock flag from the unlock state.
    /// </summary>
    private void UpdateIndicatorView()
    {
        //先遍历可见的
        List<string> activeObjIds = new List<string>();
        var e = this._taskIndicatorDic.GetEnumerator();
        while (e.MoveNext())
        {
            string key = e.Current.Key;
            if (this._currentHouseInfo.IsObjUnlocked(key))
            {
                continue;
            }

            // A task is eligible when its object is still locked and every id in preObjIds is
            // unlocked; an empty preObjIds list makes it eligible at once.
            var objCfgItem = this._currentHouseInfo.GetObjConfItem(key);
            bool isActiveIndicator = true;
            if (objCfgItem.preObjIds.Length == 0)
            {
                isActiveIndicator = true;
            }
            else
            {
                for (int j = 0; j < objCfgItem.preObjIds.Length; j++)
                {
                    if (this._currentHouseInfo.IsObjUnlocked(objCfgItem.preObjIds[j]) == false)
                    {
                        isActiveIndicator = false;
                        break;
                    }
                }
            }
            if (isActiveIndicator == false)
            {
                continue;
            }

            // Until the clean task is finished, only clean-task indicators can be shown.
            if (this._currentHouseInfo.finishedCleanTask == false)
            {
                if (e.Current.Value.IsCleanTask == false)
                {
                    continue;
                }
            }

            activeObjIds.Add(key);
        }
        //排序，优先级从小到大
        Comparison<string> comparison = (x, y) =>
        {
            var objCfgItemX = _currentHouseInfo.GetObjConfItem(x);
            var objCfgItemY = _currentHouseInfo.GetObjConfItem(y);
            return objCfgItemX.priority - objCfgItemY.priority;
        };
        activeObjIds.Sort(comparison);
        // Example: eligible tasks with priorities 4, 1, 7, 2 and 9 sort to 1, 2, 4, 7, 9. The two
        // extra entries, 9 and then 7, are removed from the end, leaving 1, 2 and 4.
        const int MaxMapIndicatorNum = 3;
        if (activeObjIds.Count > MaxMapIndicatorNum)
        {
            //超过的数量
            int rmNum = activeObjIds.Count - MaxMapIndicatorNum;
            for(int i = 0; i < rmNum; i ++)
            {
                activeObjIds.RemoveAt(activeObjIds.Count - 1);
            }
        }

        e = this._taskIndicatorDic.GetEnumerator();
        while (e.MoveNext())
        {
            // Every indicator is given a state, so ones that are no longer eligible are switched
            // off rather than left as they were.
            e.Current.Value.SetActive(activeObjIds.Contains(e.Current.Key));
        }

        //遍历家具是否是可操作的
        var eF = this._furnitureDic.GetEnumerator();
        while (eF.MoveNext())
        {
            // This runs over every table entry, not only the tasks shown: each locked object gets
            // IsLock true on all of its scene objects.
            bool isLock = !this._currentHouseInfo.IsObjUnlocked(eF.Current.Key);
            for (int i = 0; i < eF.Current.Value.Count; i++)
            {
                eF.Current.Value[i].IsLock = isLock;
            }
        }
    }

    /// <summary>
    /// 外部指示器的显示与隐藏，控制这个控制器，代表指示器所有显隐全显，推荐者控制mapIndicatorControler
    /// </summary>
    /// <param name="isActive"></param>
    private void SetIndicatorVisiable(bool isActive)
    {
        // Turns the GameObjects of all task indicators on or off together, without regard to
        // eligibility; UpdateIndicatorView narrows them down again. Returns early if the table
        // does not exist yet.
        if (this._taskIndicatorDic == null)
        {
            return;
        }
        var etask = this._taskIndicatorDic.GetEnumerator();
        while (etask.MoveNext())
        {
            if (etask.Current.Value == null || etask.Current.Value.gameObject == null)
            {
                continue;
            }
            etask.Current.Value.gameObject.SetActive(isActive);
        }
    }

    /// <summary>
    /// The object the open skin panel or finish box is for. ShowGainFurnitureUI sets it, and the
    /// cancel and confirm callbacks and UnLockFurniture's highlight check read it.
    /// </summary>
    private string _currentObjId = string.Empty;
    /// <summary>
    /// Starts the task flow for one object. Skin-type objects open the skin panel and switch to
    /// Editer status; other objects aim the camera and open the finish box. In both cases every
    /// scene object of skinId previews skin index 0, and skinId must be a key of _furnitureDic or
    /// the indexer below throws KeyNotFoundException.
    /// </summary>
    private void ShowGainFurnitureUI(string skinId, bool isTutorial)
    {
        this._currentObjId = skinId;
        this.SetIndicatorVisiable(false);
        

        TimeLimitedDecorActivityObjConfItem objItem = this._currentHouseInfo.GetObjConfItem(skinId);
        if (objItem.furnitureIds.Length == 0)
        {
            QuabeRex.EventManager.ExecuteEvent<string, SkinCustomizePanelEntry, int, bool>(SkinCustomizePanel.UpdateEditerSkinEvent, skinId, SkinCustomizePanelEntry.TimeLimitedDecorActivity, 0, (isTutorial == false));
            // The panel's cancel and confirm call back into this controller, and confirm receives
            // the chosen skin index.
            ContentUIBase<SkinCustomizePanel>.Current.cancelCallbcak = this.OnCancleTaskCallback;
            ContentUIBase<SkinCustomizePanel>.Current.confirmCallback = this.OnConfirmTaskCallback;

            HopEnvController.Current.Status = HopEnvStatus.Editer;
        }
        else
        {
            if (this._taskIndicatorDic.ContainsKey(skinId) && this._taskIndicatorDic[skinId].ViewPoint != null)
            {
                MapManager.Current.mapCamera.ViewViewPoint(this._taskIndicatorDic[skinId].ViewPoint);

            }
            // The finish box confirms through OnFinishNonSkinsTaskCB, which passes skin index 0.
            PopupPanelManager.Current.ShowTimeLimitedDecorFinishTaskBox(this.OnCancleTaskCallback, this.OnFinishNonSkinsTaskCB, isTutorial);

        }

        for (int i = 0; i < this._furnitureDic[skinId].Count; i++)
        {
            this._furnitureDic[skinId][i].SetSkin(0);
            if (this._furnitureDic[skinId][i].CurrSkin != null)
            {
                this._furnitureDic[skinId][i].CurrSkin.SetActive(true);
            }

            // The selection highlight is applied only to non-skin furniture; OnCancleTaskCallback
            // and UnLockFurniture remove it.
            if (objItem.furnitureIds.Length != 0 && string.IsNullOrEmpty(this._currentObjId) == false)
            {
                MapObjectSeletedEffect.Selected(this._furnitureDic[skinId][i].CurrSkin);
            }
        }

        // Furniture with a smoke animation plays its show animation now, during the preview, and
        // UnLockFurniture then skips it for these objects.
        if (objItem.furnitureIds.Length != 0 && objItem.needPlaySmokeAnim)
        {
            this.PlayFurnitureShowAnim(skinId);
        }
    }

    /// <summary>
    /// Undoes the preview. It refreshes the indicators, puts each scene object of the current
    /// object back on skin -1, hides CurrZuZhuangSKinObj for smoke-animated objects while
    /// IsPlayingZuZhuangAnim is set, and drops the highlight. Logs and stops if no object id is set
    /// or the id has no table entry.
    /// </summary>
    private void OnCancleTaskCallback()
    {
        this.UpdateIndicatorView();
        if (string.IsNullOrEmpty(_currentObjId))
        {
            MTDebug.LogError("[TimeLimitedDecorMapController] _currentObjId 为空！");
            return;
        }

        if (!this._furnitureDic.ContainsKey(_currentObjId))
        {
            MTDebug.LogError(string.Format("[TimeLimitedDecorMapController] _currentObjId:{0} 在 _furnitureDic 里不存在", _currentObjId));
            return;
        }

        var objItem = this._currentHouseInfo.GetObjConfItem(_currentObjId);

        for (int i = 0; i < this._furnitureDic[_currentObjId].Count; i++)
        {
            this._furnitureDic[_currentObjId][i].SetSkin(-1);
            if (this._furnitureDic[_currentObjId][i].CurrSkin != null)
            {
                this._furnitureDic[_currentObjId][i].CurrSkin.SetActive(true);
            }
            if (objItem.needPlaySmokeAnim && this._furnitureDic[_currentObjId][i].IsPlayingZuZhuangAnim && this._furnitureDic[_currentObjId][i].CurrZuZhuangSKinObj != null)
            {
                this._furnitureDic[_currentObjId][i].CurrZuZhuangSKinObj.SetActive(false);
            }
            if (objItem.furnitureIds.Length != 0 && string.IsNullOrEmpty(this._currentObjId) == false)
            {
                MapObjectSeletedEffect.Cancel(this._furnitureDic[_currentObjId][i].CurrSkin);
            }
        }
    }

    /// <summary>
    /// Confirm path shared by the skin panel, with the chosen index, and the finish box, with index
    /// 0. On success it refreshes animal areas, unlocks the furniture and shows progress feedback.
    /// Too little inspiration opens the prompt and reverts the preview, any other result logs and
    /// reverts, and indicators are refreshed in every case.
    /// </summary>
    private void OnConfirmTaskCallback(int index, bool allowCancel)
    {
        // When cancelling is not allowed, the tutorial text is shown before the purchase is
        // attempted.
        if (allowCancel == false)
        {
            this.TriggerInspirtionTutorial();
        }
        var result = this._houseUserModel.BuyHouseObj(this._currentHouseInfo.config.houseId, this._currentObjId);
        if (result == BuyHouseObjResult.InspirationNotEnough)
        {
            TimeLimitedDecorActivityAddInspirationPromptUI.OpenView();
            this.OnCancleTaskCallback();
        }
        else if (result == BuyHouseObjResult.Success)
        {
            //更新动物室内动画
            this.UpdateAnimalAreas();
            //家具解锁
            this.UnLockFurniture(_currentObjId,index);
            this.OnProgressUpdate();

        }
        else
        {
            MTDebug.LogError(string.Format("[TimeLimitedDecorMapController] FinishedTask {0} faild! the reason : {1}", this._currentObjId, result));
            this.OnCancleTaskCallback();
        }
        this.UpdateIndicatorView();
    }

    /// <summary>
    /// Shows the localized tutorial text through the progress display event, with false as its flag
    /// and the inspiration prompt as the follow-up action.
    /// </summary>
    private void TriggerInspirtionTutorial()
    {
        //显示预完成的文案
        QuabeRex.EventManager.ExecuteEvent<string,bool,System.Action>("Show_TimeLimitedDecorProgressDisplay_Event", LangConfig.Current.GetLangByKey("Medon_Obtain_Tutorial_7"),false,TimeLimitedDecorActivityAddInspirationPromptUI.OpenView);
    }

    /// <summary>
    /// The finish box supplies no skin index, so 0 is used.
    /// </summary>
    private void OnFinishNonSkinsTaskCB(bool allowCancel)
    {
        this.OnConfirmTaskCallback(0, allowCancel);
    }

    /// <summary>
    /// Applies an unlock in the scene after a purchase and announces it with the unlocked count.
    /// Skin-type objects grant skins, set the chosen index and play the show animation. Other
    /// furniture switches to skin 0 and plays the animation only when no smoke animation already
    /// played during the preview.
    /// </summary>
    private void UnLockFurniture(string objId,int index)
    {
        int total = this._currentHouseInfo.unlockedObjIds.Count;
        // A count of zero or less is logged, and a negative count is raised to 0 before the event.
        if (total <= 0)
        {
            MTDebug.LogError("[TimeLimitedDecorMapController]当前已解锁的任务未：" + total);
            total = 0;
        }
        QuabeRex.EventManager.ExecuteEvent<int>(TIMELIMITEDDECOR_TASK_FINISHED_EVENT, total);

        TimeLimitedDecorActivityObjConfItem objItem = this._currentHouseInfo.GetObjConfItem(objId);
        bool isSkin = objItem.furnitureIds.Length == 0;
        if (isSkin)
        {
            var skinStatus = QuabeRex.Singleton<GameManager>.Instance.User.GetSkinStatus(objId, true);
            if (skinStatus == null)
            {
                MTDebug.LogError("[TimeLimitedDecorMapController] ths skin status is not found! id : " + objId);
                return;
            }

            // Every unlockable skin index that is not owned is unlocked before the chosen index is
            // granted and made current.
            var unLockedSkins = skinStatus.UnlockSkins;
            foreach (var unlockindex in unLockedSkins)
            {
                if (skinStatus.IsOwnSkin(unlockindex) == false)
                {
                    skinStatus.UnlockSkin(unlockindex, TrackGotSource.TimeLimitedDecorActivityMap);
                }
            }


            skinStatus.GotSkin(index, TrackGotSource.TimeLimitedDecorActivityMap);
            skinStatus.CurrSkin = index;
            for (int i = 0; i < this._furnitureDic[objId].Count; i++)
            {
                this._furnitureDic[objId][i].SetSkin(index);
                if (this._furnitureDic[objId][i].CurrSkin != null)
                {
                    this._furnitureDic[objId][i].CurrSkin.SetActive(true);
                }
            }

            this.PlayFurnitureShowAnim(objId);

            // Skin group indices not yet owned are granted as well; with no group status the
            // method ends here.
            var skinGroupStatus = QuabeRex.Singleton<GameManager>.Instance.User.GetSkinGroupStatus(objId);
            if (skinGroupStatus == null)
            {
                return;
            }
            foreach (var greoupIndex in skinGroupStatus.UnlockSkins)
            {
                if (skinStatus.IsOwnSkin(greoupIndex) == false)
                {
                    skinStatus.GotSkin(greoupIndex, TrackGotSource.TimeLimitedDecorActivityMap);
                }
            }
        }
        else
        {
            for (int i = 0; i < this._furnitureDic[objId].Count; i++)
            {
                this._furnitureDic[objId][i].SetSkin(0);
                if (this._furnitureDic[objId][i].CurrSkin != null)
                {
                    // For smoke-animated furniture whose IsPlayingZuZhuangAnim is still set, the
                    // new skin stays hidden.
                    if (objItem.needPlaySmokeAnim && this._furnitureDic[objId][i].IsPlayingZuZhuangAnim)
                    {
                        this._furnitureDic[objId][i].CurrSkin.SetActive(false);
                    }
                }
                // Clears the preview highlight whenever a task object id is set; when called from
                // FinishCleanTask, this depends on whatever _currentObjId holds.
                if (string.IsNullOrEmpty(this._currentObjId) == false)
                {
                    MapObjectSeletedEffect.Cancel(this._furnitureDic[objId][i].CurrSkin);
                }
            }
            if (objItem.needPlaySmokeAnim == false)
            {
                this.PlayFurnitureShowAnim(objId);
            }
        }
    }

    /// <summary>
    /// Plays the configured finish cutscene without blocking if there is one; otherwise each scene
    /// object plays its change-skin animation. Ids missing from _furnitureDic are ignored.
    /// </summary>
    private void PlayFurnitureShowAnim(string skinId)
    {
        if (!this._furnitureDic.ContainsKey(skinId))
        {
            return;
        }

        var objItem = this._currentHouseInfo.GetObjConfItem(skinId);
        // The check reads finishCutscene, while finishCutscenePath is what gets played.
        if (objItem != null && string.IsNullOrEmpty(objItem.finishCutscene) == false)
        {
            CutsceneManager.Current.Play(objItem.finishCutscenePath, CutsceneStartType.OtherNoBlock, true, false);
        }
        else
        {
            for (int i = 0; i < this._furnitureDic[skinId].Count; i++)
            {
                this._furnitureDic[skinId][i].PlayChangeSkinAnim(true);
            }
        }
    }

    /// <summary>
    /// Clears the singleton, undoes the four subscriptions from Awake, and reactivates every map
    /// indicator hidden during editing, skipping any that were destroyed.
    /// </summary>
    private void OnDestroy()
    {
        TimeLimitedDecorMapController._instance = null;
        QuabeRex.EventManager.UnregisterEvent<bool>(HopEnvController.BeforeEnterMapAnimEvent, BeforeEnterLoadingAnim);
        QuabeRex.EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChange);
        QuabeRex.EventManager.UnregisterEvent<string>(TutorialManager.TutorialStartEvent, this.OnTutorialStart);
        QuabeRex.EventManager.UnregisterEvent<bool>("TimeLimitedDecor_Activity_TaskFinishBox_Visiable_Change", this.OnFinishTaskBoxChange);
        //退出时让被关闭的指示器显示
        if (this._mapIndicatorDic != null)
        {
            var e = this._mapIndicatorDic.GetEnumerator();
            while (e.MoveNext())
            {
                if (e.Current.Value != null)
                {
                    if (e.Current.Value.gameObject != null)
                    {
                        e.Current.Value.gameObject.SetActive(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Looks up feedback text from the two values GetProgress returns for true and false. When
    /// there is no text, nothing is displayed.
    /// </summary>
    private void OnProgressUpdate()
    {
        float progress = this._currentHouseInfo.GetProgress(true);
        float progressBefore = this._currentHouseInfo.GetProgress(false);

        string text = TimeLimitedDecorActivityFeedbackConf.Current.GetFeedbackContent(progress,progressBefore);
        if (string.IsNullOrEmpty(text)) 
        {
            return;
        }
        // Unlike the tutorial text, this passes true and no follow-up action.
        QuabeRex.EventManager.ExecuteEvent<string, bool, Action>("Show_TimeLimitedDecorProgressDisplay_Event", text, true,null);
    }

    /// <summary>
    /// Passes the current house record to every non-null animal area; nothing happens before
    /// BeforeEnterLoadingAnim has collected them.
    /// </summary>
    private void UpdateAnimalAreas()
    {
        if (this._animalArea != null && this._animalArea.Length != 0)
        {
            for (int i = 0; i < this._animalArea.Length; i++)
            {
                if (this._animalArea[i] != null)
                {
                    this._animalArea[i].UpdateActive(this._currentHouseInfo);
                }
            }
        }
        
    }

    /// <summary>
    /// Completes the clean task. It marks the task finished before buying, so the
    /// UpdateIndicatorView below can show non-clean tasks, ignores the purchase result and unlocks
    /// with skin index 0. Progress feedback is skipped while a tutorial runs, and objId must be in
    /// _furnitureDic.
    /// </summary>
    public void FinishCleanTask(string objId)
    {
        this._currentHouseInfo.finishedCleanTask = true;
        this._houseUserModel.BuyHouseObj(this._currentHouseInfo.config.houseId, objId);

        //更新动物室内动画
        this.UpdateAnimalAreas();
        this.UnLockFurniture(objId, 0);

        this.UpdateIndicatorView();
        if (TutorialManager.Current == null || TutorialManager.Current.Tutorial == null)
        {
            this.OnProgressUpdate();
        }
        this.PlayFurnitureShowAnim(objId);
    }


    /// <summary>
    /// Entry point for a task. Tutorial mode is on whenever a tutorial is running, and the skin
    /// panel receives its inverse as its last argument.
    /// </summary>
    public void FinishTask(string objID)
    {
        if (TutorialManager.Current != null && TutorialManager.Current.Tutorial != null)
        {
            this.ShowGainFurnitureUI(objID,true);
        }
        else
        {
            this.ShowGainFurnitureUI(objID,false);
        }
    }

    /// <summary>
    /// 将要购买的家具所需的灵感数
    /// </summary>
    /// <returns></returns>
    public int GetTaskCostNum(string objId)
    {
        // Returns 0 when there is no house info or the id is null or empty; otherwise returns the
        // house record's cost for the object.
        if (this._currentHouseInfo == null)
        {
            return 0;
        }
        if (string.IsNullOrEmpty(objId))
        {
            return 0;
        }
        return this._currentHouseInfo.GetObjCost(objId);
    }

    /// <summary>
    /// Picks the best of the currently active indicators, moves the camera to it and returns its
    /// id. Returns an empty string when there are no indicators or none is active. Fewer furniture
    /// ids wins and ties go to the lower cost: A (2 furniture, cost 50), B (2, cost 30) and C (0
    /// furniture, cost 100) sort as C, B, A, so C is returned.
    /// </summary>
    public string GetCurrentMostCheapActiveTask()
    {
        if (this._taskIndicatorDic == null || this._taskIndicatorDic.Count == 0)
        {
            return string.Empty;
        }
        List<string> objIds = new List<string>();
        var eI = this._taskIndicatorDic.GetEnumerator();
        while (eI.MoveNext())
        {
            if (eI.Current.Value.IsActive)
            {
                objIds.Add(eI.Current.Key);
            }
        }
        //可见的任务中
        //家具数少的任务先进行
        //价格便宜的任务先制作
        if (objIds.Count == 0)
        {
            return string.Empty;
        }

        Comparison<string> comparison = (x, y) =>
        {
            var cfgItemX = this._currentHouseInfo.GetObjConfItem(x);
            var cfgItemY = this._currentHouseInfo.GetObjConfItem(y);
            if (cfgItemX.furnitureIds.Length != cfgItemY.furnitureIds.Length)
            {
                return cfgItemX.furnitureIds.Length - cfgItemY.furnitureIds.Length;//越少位置越好
            }

            return cfgItemX.cost - cfgItemY.cost;//越少位置越好
        };
        objIds.Sort(comparison);
        //指向
        if (this._taskIndicatorDic.ContainsKey(objIds[0]))
        {
            MapCameraViewPoint viewpoint = this._taskIndicatorDic[objIds[0]].GetComponent<MapCameraViewPoint>();
            if (viewpoint != null && MapManager.Current != null)
            {
                MapManager.Current.mapCamera.ViewViewPoint(viewpoint);
            }
        }
        return objIds[0];
    }

    /// <summary>
    /// Makes the same choice as GetCurrentMostCheapActiveTask, including its camera move, but
    /// returns the indicator instead of the id, or null when no task is active.
    /// </summary>
    public TimeLimitedDecorMapIndicatorObject GetMostCheatActiveTaskIndicator()
    {
        string targetId = this.GetCurrentMostCheapActiveTask();
        if (string.IsNullOrEmpty(targetId))
        {
            return null;
        }

        if (this._taskIndicatorDic != null && this._taskIndicatorDic.ContainsKey(targetId))
        {
            return this._taskIndicatorDic[targetId];
        }

        return null;
    }

    /// <summary>
    /// Cost of the task GetCurrentMostCheapActiveTask picks, so calling this also moves the camera.
    /// Returns 0 when no config item is found for the returned id.
    /// </summary>
    public int GetMostCheatActiveTaskCost()
    {
        string targetIndicatorId = this.GetCurrentMostCheapActiveTask();

        var objItem = this._currentHouseInfo.GetObjConfItem(targetIndicatorId);
        if (objItem == null)
        {
            return 0;
        }
        return objItem.cost;
    }
}
