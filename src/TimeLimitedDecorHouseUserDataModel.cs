/*
 * Holds a user's time-limited decoration state: an inspiration balance, the last visited house id
 * and a list of per-house records, and converts them to and from MTJSONObject. Inspiration is
 * spent on house objects through BuyHouseObj, while AddUnlockHouse and GotHouseKey add houses to
 * the list and mark them. For the current user, SetUserModel subscribes to scene-transition events
 * that create or remove the map HUD and an inspiration counter shown in place of the star counter.
 * Static helpers check whether a map is an activity house and switch into or out of one behind a
 * loading animation.
 */
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;

public class TimeLimitedDecorHouseUserDataModel : IDataModel
{
    /// <summary>
    /// DeserializeFromJson writes this field directly. Loading therefore raises no change
    /// notification and does not mark sync dirty, unlike every change that goes through the
    /// inspiration setter.
    /// </summary>
    private int _inspiration;
    private string _lastVisitedHouseId;
    
    /// <summary>
    /// Non-null only while the counter view exists. TryCreateInspirationPropertyView sets it,
    /// TryDestroyInspirationPropertyView clears it, and OnActivityClosed only hides it.
    /// </summary>
    private TimeLimitedDecoActivityInspirationPropertyView _inspirationPropertyView;

    private UserModel _user;
    
    /// <summary>
    /// Re-sorted by unlockedTimestamp after each load and each newly added house. Lookups scan it
    /// linearly by houseId.
    /// </summary>
    public List<TimeLimitedDecorHouseInfo> houseInfoList = new List<TimeLimitedDecorHouseInfo>();
    
    public MTJSONObject Data { get; set; }

    public int inspiration
    {
        get => _inspiration;
        private set
        {
            // Assigning an equal value does nothing. For example, going from 5 to 5 neither
            // notifies the "TLDActivity.Inspiration" binding nor marks sync dirty.
            if (_inspiration != value)
            {
                _inspiration = value;
                ModelBinder.OnPropChanged("TLDActivity.Inspiration", _inspiration);
                if (_user.CurrUser)
                {
                    GameManager.Instance.MarkUserDataSyncIsDirty();
                }
            }
        }
    }
    
    public string GetMainKey()
    {
        return "tldHouseData";
    }


    public DataModelPriority GetPriority()
    {
        return DataModelPriority.Low;
    }

    public void SetUserModel(UserModel user)
    {
        _user = user;
        // Only the current user's model subscribes. Unregistering before registering means
        // repeated SetUserModel calls leave one subscription per event instead of duplicates.
        if (user.CurrUser)
        {
            EventManager.UnregisterEvent<bool>(HopEnvController.BeforeEnterMapAnimEvent, OnReadyToEnterMapScene);
            EventManager.RegisterEvent<bool>(HopEnvController.BeforeEnterMapAnimEvent, OnReadyToEnterMapScene);

            EventManager.UnregisterEvent<LevelStatus>("LoadingScene_LEVEL_SCENE_WALLPAPER_HIDED", OnReadyEnterLevelScene);
            EventManager.RegisterEvent<LevelStatus>("LoadingScene_LEVEL_SCENE_WALLPAPER_HIDED", OnReadyEnterLevelScene);

            EventManager.UnregisterEvent("TLDActivity.Closed", OnActivityClosed);
            EventManager.RegisterEvent("TLDActivity.Closed", OnActivityClosed);
        }
    }

    public string lastVisitedHouseId
    {
        get => _lastVisitedHouseId;
        set
        {
            _lastVisitedHouseId = value;
        }
    }
    
    public MTJSONObject SerializeToJson(UserDataSerializeType type)
    {
        // Data is replaced with a fresh dictionary on every call. Houses are keyed by houseId.
        Data = MTJSONObject.CreateDict();
        Data.Add("inspiration", inspiration);
        if (type == UserDataSerializeType.Local)
        {
            Data.Add("lastVisitedHouseId", _lastVisitedHouseId);
        }
        MTJSONObject houseInfoJson = MTJSONObject.CreateDict();
        Data.Add("houseInfos",  houseInfoJson);
        for (int i = 0; i < houseInfoList.Count; i++)
        {
            TimeLimitedDecorHouseInfo houseInfo = houseInfoList[i];
            // Server-full payloads keep only houses whose key was obtained. With three houses of
            // which one has its key, only that one is written.
            if (type == UserDataSerializeType.ServerFull && !houseInfo.gotHouseKey)
            {
                continue;
            }
            houseInfoJson.Add(houseInfo.config.houseId, houseInfo.SerializeToJson(type));
        }
        return Data;
    }

    public void DeserializeFromJson(MTJSONObject jsonData, UserDataDeserializeType type)
    {
        if (jsonData != null)
        {
            // A server override wipes the current state first, through Reset, which only acts for
            // the current user. Other load types merge onto the existing fields.
            if (type == UserDataDeserializeType.ServerOverride)
            {
                Reset();
            }
            Data = jsonData;
            if (type == UserDataDeserializeType.Local)
            {
                // Only local data restores the last visited id. For other load types, or when the
                // key is absent, the current value is kept.
                _lastVisitedHouseId = jsonData.GetString("lastVisitedHouseId", _lastVisitedHouseId);
            }
            _inspiration = jsonData.GetInt("inspiration", _inspiration);
            MTJSONObject houseInfoJson = jsonData.Get("houseInfos");
            // The list is rebuilt from scratch, so any house missing from houseInfos is dropped.
            // Each entry gets a new record from its config before its own data is applied.
            houseInfoList.Clear();
            if (houseInfoJson != null)
            {
                foreach (var item in houseInfoJson.dict)
                {
                    string houseId = item.Key;
                    MTJSONObject houseInfoData = item.Value;
                    
                    TimeLimitedDecorHouseInfo houseInfo = GetHouseInfo(houseId);
                    if (houseInfo == null)
                    {
                        TimeLimitedDecorActivityHouseConfItem houseConfig = TimeLimitedDecorActivityHouseConf.Instance.GetHouseConfById(houseId);
                        // Entries whose id has no config are skipped. An error is logged only for
                        // the current user.
                        if (houseConfig != null)
                        {
                            houseInfo = new TimeLimitedDecorHouseInfo(houseConfig);
                            houseInfoList.Add(houseInfo);
                        }
                        else if(_user != null && _user.CurrUser)
                        {
                            MTDebug.LogError($"[限时装饰] 找不到HouseId={houseId}的房间配置");
                        }
                    }
                    
                    if (houseInfo != null)
                    {
                        houseInfo.DeserializeFromJson(houseInfoData, type);
                    }
                }
            }
            SortHouseInfoList();
        }
        else
        {
            Reset();
        }
    }
    
    

    public void Reset()
    {
        // Does nothing unless _user is set and is the current user, so models of other users keep
        // their data. ClearInspiration goes through the setter, so it notifies and marks sync
        // dirty when the balance was non-zero.
        if (_user != null && _user.CurrUser)
        {
            houseInfoList.Clear();
            ClearInspiration();
            _lastVisitedHouseId = string.Empty;
            Data = MTJSONObject.CreateDict();
        }
    }

    public void ChangeUID()
    {
       
    }

    private void SortHouseInfoList()
    {
        // Orders houses by ascending unlockedTimestamp, earliest unlock first. For example,
        // timestamps 100 and 50 end up as 50, 100.
        if (houseInfoList.Count > 1)
        {
            houseInfoList.Sort((houseA, houseB) => (int)(houseA.unlockedTimestamp - houseB.unlockedTimestamp));
        }
    }

    private void OnActivityClosed()
    {
        // The view is only hidden and its reference kept, so TryCreateInspirationPropertyView will
        // not build a second one.
        if (_inspirationPropertyView != null)
        {
            _inspirationPropertyView.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// 进入地图场景前回调
    /// </summary>
    private void OnReadyToEnterMapScene(bool changeScene)
    {
        if (!_user.CurrUser)
        {
            return;
        }
        // In an activity house this builds the HUD and counter and hides the star counter. On the
        // main map it removes the counter. Any other map is left as it is.
        if (IsInTimeLimitedDecorActivityHouse())
        {
            CreateMapUI();
            TryCreateInspirationPropertyView();
            if(UserInfo.Current != null)
            {
                UserInfo.Current.starPropertyView.gameObject.SetActive(false);
            }

            // Map entry is tracked here only when the scene actually changes and the previous
            // scene was a level. With no controller or default house, the object count is 0 and
            // the house id is null.
            if (changeScene && GameManager.Instance.LastSceneType == SceneType.LevelScene)
            {
                TimeLimitedDecorActivityController controller = ActivityManager.Instance.GetController<TimeLimitedDecorActivityController>(ActivityType.TimeLimitedDecor, false);
                TimeLimitedDecorHouseInfo defaultHouse = controller?.GetDefaultHouseInfo();
                int unlockedObjCount = defaultHouse == null ? 0 : defaultHouse.UnlockedObjCount();
                string houseId = defaultHouse?.config.houseId;
                int timeLeft = (int)ActivityManager.Instance.GetTimeLeft(ActivityType.TimeLimitedDecor);
                Tracker.Instance.TrackMedonEnterMap(EnterTLDActivityHouseSource.LevelComplete, inspiration, unlockedObjCount, timeLeft, houseId);
            }
        }
        else if (GameManager.Instance.IsMainMapScene())
        {
            TryDestroyInspirationPropertyView();
        }
    }
    
    private void OnReadyEnterLevelScene(LevelStatus levelStatus)
    {
        // Entering a level scene always removes the counter and detaches it from UserInfo.
        TryDestroyInspirationPropertyView();
    }

    /// <summary>
    /// Creates the HUD only when no TimeLimitedDecoActivityMapUI instance exists, so repeated map
    /// entries reuse one HUD.
    /// </summary>
    private void CreateMapUI()
    {
        if (TimeLimitedDecoActivityMapUI.Instance == null)
        {
            // 创建地图相关UI
            UIManager.Instance.AddToHolder(UIHolderType.HUD, AssetUtility.InstantiatePrefab("Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/common/TimeLimitedUINormal.prefab").transform);
        }
    }
    
    
    public void TryCreateInspirationPropertyView()
    {
        // The counter is built only when none exists, a controller is present, a default house
        // exists, the activity is not closed, and the current map's name equals that house's id by
        // ordinal comparison. Otherwise nothing happens.
        if (_inspirationPropertyView == null)
        {
            TimeLimitedDecorActivityController controller =  ActivityManager.Instance.GetController<TimeLimitedDecorActivityController>(ActivityType.TimeLimitedDecor, false);
            if (controller != null)
            {
                string currentMapId = GameManager.Instance.User.CurrentMap.ToString();
                TimeLimitedDecorHouseInfo defaultHouse = controller.GetDefaultHouseInfo();
                if (defaultHouse != null && !controller.GetUserModel().isClosed && currentMapId.Equals(defaultHouse.config.houseId, System.StringComparison.Ordinal))
                {
                    GameObject go = Object.Instantiate(AssetBundleManager.Instance.LoadAsset<GameObject>("Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/common/TimeLimitedInspirationInfo.prefab"));
                    _inspirationPropertyView = go.GetComponent<TimeLimitedDecoActivityInspirationPropertyView>();
                    if (_inspirationPropertyView != null)
                    {
                        // Placed beside the star counter under the same parent and registered with
                        // UserInfo as the current star view.
                        _inspirationPropertyView.transform.SetParent(UserInfo.Current.starPropertyView.transform.parent);
                        _inspirationPropertyView.transform.localPosition = Vector3.zero;
                        _inspirationPropertyView.transform.localScale = Vector3.one;
                        _inspirationPropertyView.transform.localEulerAngles = Vector3.zero;
                        _inspirationPropertyView.GetComponent<RectTransform>().SetAsLastSibling();
                        UserInfo.Current.SetCurrStarPropertyView(_inspirationPropertyView);
                    }
                }
            }
        }
    }

    private void TryDestroyInspirationPropertyView()
    {
        // UserInfo's reference is cleared before the object is destroyed. When no view exists, the
        // only effect is clearing UserInfo's reference again.
        if (UserInfo.Current != null)
        {
            UserInfo.Current.SetCurrStarPropertyView(null);
        }
        if (_inspirationPropertyView != null)
        {
            GameObject.Destroy(_inspirationPropertyView.gameObject);
            _inspirationPropertyView = null;
        }
    }
    
    public static bool IsInTimeLimitedDecorActivityHouse()
    {
        // Checks the current map through the MapType overload against the house config.
        return IsTimeLimitedDecorActivityHouse(GameManager.Instance.User.CurrentMap);
    }
    
    public static bool IsTimeLimitedDecorActivityHouse(string houseId)
    {
        return TimeLimitedDecorActivityHouseConf.Instance.Contains(houseId);
    }
    
    public static bool IsTimeLimitedDecorActivityHouse(MapType mapType)
    {
        return TimeLimitedDecorActivityHouseConf.Instance.Contains(mapType);
    }
    
    public void AddInspiration(int count, AddInspirationSource source)
    {
        // Zero or negative counts are ignored, so the balance never drops through this method.
        if (count <= 0)
        {
            return;
        }
        inspiration += count;
        if (_user.CurrUser)
        {
            TimeLimitedDecorActivityController controller =  ActivityManager.Instance.GetController<TimeLimitedDecorActivityController>(ActivityType.TimeLimitedDecor, false);
            // The house id is empty when there is no controller or no default house.
            string houseId = controller?.GetDefaultHouseInfo()?.config.houseId ?? string.Empty;
            int activityId = controller != null ? controller.GetConfig().Id : -1;
            // Cheat grants still change the balance but are not tracked. Without a controller the
            // activity id reported is -1.
            if (source != AddInspirationSource.Cheat)
            {
                Tracker.Instance.TrackMedonGotInspiration(count, inspiration, houseId, activityId, source);
            }
        }
    }
    
    public void UseInspiration(int count)
    {
        // There is no balance check here. BuyHouseObj compares the balance with the cost before
        // calling, and other callers must do the same.
        if (count <= 0)
        {
            return;
        }
        inspiration -= count;
    }
    
    public void ClearInspiration()
    {
        inspiration = 0;
    }
    
    public TimeLimitedDecorHouseInfo AddUnlockHouse(string unlockHouseId, long unlockedTimestamp)
    {
        // An existing record is returned unchanged, and its timestamp is not updated. The method
        // returns null when the id has no config.
        TimeLimitedDecorHouseInfo newHouse = GetHouseInfo(unlockHouseId);
        if (newHouse == null)
        {
            TimeLimitedDecorActivityHouseConfItem newHouseConfig = TimeLimitedDecorActivityHouseConf.Instance.GetHouseConfById(unlockHouseId);
            if (newHouseConfig != null)
            {
                newHouse = new TimeLimitedDecorHouseInfo(newHouseConfig);
                newHouse.unlockedTimestamp = unlockedTimestamp;
                houseInfoList.Add(newHouse);
                SortHouseInfoList();
            }
            else if(_user != null && _user.CurrUser)
            {
                MTDebug.LogError($"[限时装饰] 找不到HouseId={unlockHouseId}的房间配置");
            }
        }
        return newHouse;
    }
    
    public void GotHouseKey(TimeLimitedDecorHouseInfo houseInfo)
    {
        TimeLimitedDecorHouseInfo storeHouse = GetHouseInfo(houseInfo.config.houseId);
        // Acts only when the argument is the very instance stored in the list and its key is not
        // yet obtained. A second call or a copy of the record changes nothing.
        if (storeHouse == houseInfo && !houseInfo.gotHouseKey)
        {
            houseInfo.gotHouseKey = true;
            // Obtaining a key also makes this house the last visited one, which
            // GetLastVisitedHouseInfo later returns.
            lastVisitedHouseId = houseInfo.config.houseId;
            if (_user.CurrUser)
            {
                EventManager.ExecuteEvent("TLDActivity.GotHouseKey", houseInfo.config.houseId);
                GameManager.Instance.MarkUserDataSyncIsDirty();
            }
        }
    }

    public BuyHouseObjResult BuyHouseObj(string houseId, string objId)
    {
        TimeLimitedDecorHouseInfo houseInfo = GetHouseInfo(houseId);
        // Checks run in order: house exists, house open, object exists, object still locked,
        // enough inspiration. The first failure is returned and nothing changes.
        if (houseInfo == null)
        {
            return BuyHouseObjResult.HouseNotExist;
        }

        if (!houseInfo.isOpen)
        {
            return BuyHouseObjResult.HouseNotOpen;
        }
        
        if (!houseInfo.HasObj(objId))
        {
            return BuyHouseObjResult.ObjectNotExist;
        }

        if (houseInfo.IsObjUnlocked(objId))
        {
            return BuyHouseObjResult.ObjectAlreadyUnlocked;
        }

        // The configured cost's absolute value is charged. With a balance of 12 and a cost of -5,
        // need is 5 and the balance becomes 7.
        int need = System.Math.Abs(houseInfo.GetObjCost(objId));
        if (inspiration < need)
        {
            return BuyHouseObjResult.InspirationNotEnough;
        }
        UseInspiration(need);
        houseInfo.AddUnlockObj(objId);
        // The purchase event fires for any user. Sync marking and tracking happen only for the
        // current user.
        EventManager.ExecuteEvent("TLDActivity.BoughtHouseObj", houseId, objId);
        if (_user.CurrUser)
        {
            GameManager.Instance.MarkUserDataSyncIsDirty();
            
            int goingOnActivityId = ActivityManager.Instance.GetGoingOnActivityId(ActivityType.TimeLimitedDecor);
            Tracker.Instance.TrackMedonUseInspiration(need, 0, objId, inspiration, houseId, goingOnActivityId);
            Tracker.Instance.TrackMedonUnlockFurniture(objId, houseInfo.UnlockedObjCount(), houseId, goingOnActivityId);
            if (houseInfo.UnlockedAllObjs())
            {
                Tracker.Instance.TrackMedonHouseComplete(houseInfo.UnlockedObjCount(), inspiration, houseId, (int)ActivityManager.Instance.GetTimeLeft(ActivityType.TimeLimitedDecor), goingOnActivityId);
            }
        }
        return BuyHouseObjResult.Success;
    }
    
    public TimeLimitedDecorHouseInfo GetHouseInfo(string houseId)
    {
        // A null or empty id returns null without searching. Otherwise the first ordinal match
        // wins.
        if (string.IsNullOrEmpty(houseId))
        {
            return null;
        }
        int houseCount = houseInfoList.Count;
        for (int i = 0; i < houseCount; i++)
        {
            if (houseInfoList[i].config.houseId.Equals(houseId, System.StringComparison.Ordinal))
            {
                return houseInfoList[i];
            }
        }
        return null;
    }
    
    public TimeLimitedDecorHouseInfo GetLastVisitedHouseInfo()
    {
        return GetHouseInfo(_lastVisitedHouseId);
    }
    
    public bool CanEnterHouseScene(string houseId)
    {
        TimeLimitedDecorHouseInfo houseInfo = GetHouseInfo(houseId);
        // A house can be entered when it is open or all of its objects are unlocked, the same test
        // EnterHouseScene applies.
        return houseInfo != null && (houseInfo.isOpen || houseInfo.UnlockedAllObjs());
    }

    public static bool EnterHouseScene(string houseId, EnterTLDActivityHouseSource enterMapSource)
    {
        // Resolves the id against the current user's model. An unknown id yields null, so the
        // method returns false.
        TimeLimitedDecorHouseUserDataModel houseData = GameManager.Instance.User.GetDataModel<TimeLimitedDecorHouseUserDataModel>();
        TimeLimitedDecorHouseInfo houseInfo = houseData.GetHouseInfo(houseId);
        return EnterHouseScene(houseInfo, enterMapSource);
    }

    public static bool EnterHouseScene(TimeLimitedDecorHouseInfo houseInfo, EnterTLDActivityHouseSource enterMapSource)
    {
        if (houseInfo == null)
        {
            return false;
        }
        if (houseInfo.isOpen || houseInfo.UnlockedAllObjs())
        {
            TimeLimitedDecorHouseUserDataModel houseData = GameManager.Instance.User.GetDataModel<TimeLimitedDecorHouseUserDataModel>();
            Tracker.Instance.TrackMedonEnterMap(enterMapSource, houseData.inspiration, houseInfo.UnlockedObjCount(), (int)ActivityManager.Instance.GetTimeLeft(ActivityType.TimeLimitedDecor), houseInfo.config.houseId);
            // The scene name is the house id, and it is stored as last visited before loading
            // starts.
            houseData._lastVisitedHouseId = houseInfo.config.houseId;
            string sceneName = houseInfo.config.houseId;
            // The map change runs inside the callback given to LoadingTips.Show. The method
            // returns true without waiting for it.
            LoadingTips.Instance.Show(true, () =>
            {
                TimeLimitedDecoActivityMapUI.enterSource = enterMapSource;
                HopEnvController.Current.ChangeMap(sceneName, null, HopEnvStatus.TimeLimitedDecorMap, HopEnvController.Current.Status);
            }, LoadingAnimBase.LoadingAnimType.MapSwitchAnim);
            
            return true;
        }
        return false;
    }
    
    public static bool ExitHouseScene(bool openMultiHouseUI = false)
    {
        // Returns false and does nothing unless the current map is an activity house.
        if (IsInTimeLimitedDecorActivityHouse())
        {
            TimeLimitedDecorHouseUserDataModel houseDataModel = GameManager.Instance.User.GetDataModel<TimeLimitedDecorHouseUserDataModel>();
            LoadingTips.Instance.Show(true, () =>
            {
                houseDataModel.TryDestroyInspirationPropertyView();
                MapType lastMap = GameManager.Instance.User.LastMap;
                string sceneName = lastMap.ToString();
                // The flag picks the debug-test UI status instead of the normal one. Either way
                // the game returns to the user's LastMap.
                HopEnvStatus hopEnvStatus = openMultiHouseUI ? HopEnvStatus.TimeLimitedDecorUIMapDebugTestMap : HopEnvStatus.TimeLimitedDecorUIMap;
                HopEnvController.Current.ChangeMap(sceneName, null, hopEnvStatus, HopEnvStatus.None);
            }, LoadingAnimBase.LoadingAnimType.MapSwitchAnim);
            return true;
        }
        return false;
    }
}
