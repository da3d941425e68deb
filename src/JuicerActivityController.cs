/*
 * Runs the juicer event: it turns color elements collected in levels into juices that fill
 * customer orders, pays order and milestone rewards, and replaces finished or expired orders.
 * Level completion adds elements to the user model and arms a map-entry collect animation. The
 * animation then checks whether any order can be filled and, if so, asks for the main UI to open.
 * MakeJuice spends elements, rewards completed orders, checks milestone rewards and refreshes the
 * order slots, in that order, and leaves the results in makeJuiceData for the UI. Granted diamonds
 * and energy are held back in the property views per order id until the reward box view closes.
 */
using UnityEngine;
using QuabeRex;
using System.Collections.Generic;
using QuabeRex.Utils;
using System.Text;

public class JuicerActivityController : ActivityController
{
    /// <summary>
    /// Asset paths for the event UI prefabs and the level effect, loaded through
    /// AssetBundleManager; the paths sit inside the bundles listed in GetDownloadResNames.
    /// </summary>
    public const string MAIN_UI_PREFAB = "Assets/Art/AbResources/Activity/JuicerEvent/UI/Juicer_MainUI.prefab";
    public const string INTRO_UI_PREFAB = "Assets/Art/AbResources/Activity/JuicerEvent/UI/Juicer_ExplainPopup.prefab";
    public const string MAP_ENTRY_PREFAB = "Assets/Art/AbResources/Activity/JuicerEvent/UI/Juicer_Entry.prefab";
    public const string BTN_DECO_TEMPLETE = "Assets/Art/AbResources/Activity/JuicerEvent/UI/Juicer_DecoIcon.prefab";
    public const string LEVEL_UI_QUIT_CONFIRM = "Assets/Art/AbResources/Activity/JuicerEvent/UI/JuicerLevel_QuitConfirm.prefab";
    public const string LEVEL_UI_REWARD = "Assets/Art/AbResources/Activity/JuicerEvent/UI/JuicerLevel_Reward.prefab";
    public const string UI_TREASURE_BOX_PREFAB = "Assets/Art/AbResources/Activity/JuicerEvent/UI/Juicer_TreasureBox.prefab";
    public const string UI_ADDSTAR_BOX_PREFAB = "Assets/Art/AbResources/Activity/JuicerEvent/UI/Juicer_AddStarBox.prefab";
    public const string LEVEL_EFFECT_PATH = "Assets/Art/AbResources/Activity/JuicerEvent/LevelEffects/JuicerLevel_Effect.prefab";

    /// <summary>
    /// Sound asset paths for the juice-making steps and for a special order appearing.
    /// </summary>
    public const string SOUND_JUICE_MAKE_START = "Assets/Art/AbResources/Activity/JuicerEvent/Sounds/Juice_Make.wav";
    public const string SOUND_JUICE_MAKE_PROGRESS = "Assets/Art/AbResources/Activity/JuicerEvent/Sounds/Juice_Making.wav";
    public const string SOUND_JUICE_MAKE_FINISH = "Assets/Art/AbResources/Activity/JuicerEvent/Sounds/Juice_Made.wav";
    public const string SOUND_SPECIAL_ORDER_APPEAR = "Assets/Art/AbResources/Activity/JuicerEvent/Sounds/Juice_SpeicalOrder_Appear.wav";

    /// <summary>
    /// Event names raised through EventManager: ON_JUICE_MAKEN_EVENT after orders change, and
    /// ON_JUICE_REWARD_BOX_TAKEN when a juicer reward box view closes.
    /// </summary>
    public const string ON_JUICE_MAKEN_EVENT = "JuicerActivity.OnJuiceMakenEvent";
    public const string ON_JUICE_REWARD_BOX_TAKEN = "JuicerActivity.OnJuiceRewardBoxTaken";
    public const string ON_JUICE_NEW_GUIDE_STEP_CHANGE = "JuicerActivity.OnJuiceNewGuideStepChange";
    /// <summary>
    /// Step of the juice-making flow. In this class any value other than None blocks timed order
    /// updates, closing and other map auto-shows. The two Sending*Reward values choose which source
    /// the box-taken event reports.
    /// </summary>
    public enum JuicerProcessingState
    {
        None,
        MakingJuice,
        JuicesMaken,
        CheckingOrderCompleted,
        OrdersCountProgress,
        SendingSpecialOrderReward,
        SendingJuiceCountReward,
        SendingNormalOrderReward,
        GeneratingNewOrder
    }

    /// <summary>
    /// Tutorial step. Any value other than None keeps the activity from closing after time runs out
    /// and suppresses the tutorial auto-show of the main UI.
    /// </summary>
    public enum NewGuideStep
    {
        None,
        OrdersList,
        SpecialOrder,
        JuicePanel,
        JuiceButton,
        EmptyJuicer,
        JuiceButtonShowLevel
    }

    /// <summary>
    /// Number of order slots. Order generation always tops up to this many, and the exclusion
    /// window in GenerateNpcData depends on it.
    /// </summary>
    public const int NPC_MAX_COUNT = 3;
    /// <summary>
    /// Pseudo order id used to key delay infos for milestone (order count) rewards, and to pick the
    /// milestone skin of the reward box.
    /// </summary>
    public const int FAKE_ORDER_ID_JUICE_COUNT = -1;
    /// <summary>
    /// Marker for no reward box currently open; _awardsOrderId returns to it when the box view
    /// closes.
    /// </summary>
    public const int FAKE_ORDER_ID_NONE = -99;

    /// <summary>
    /// Delay infos kept per order id, so the gold and energy displays can be released when that
    /// order's reward box is closed.
    /// </summary>
    private JuicerPropertyViewDelayInfo _propertyViewDelayInfo = new JuicerPropertyViewDelayInfo();
    private JuicerActivityUserModel _userModel = new JuicerActivityUserModel();
    /// <summary>
    /// Order id whose reward box is open; OnOpenGiftViewClosed releases that id's delay infos.
    /// </summary>
    private int _awardsOrderId = FAKE_ORDER_ID_NONE;

    /// <summary>
    /// Per-color element counts from the last completed level. Used to size the collect animation,
    /// and set to null when the activity cannot show or close.
    /// </summary>
    public Dictionary<ElementColor, int> lastCollectedElements;
    /// <summary>
    /// Gates the timed order refresh in UpdateNpcOrders; this class only reads it.
    /// </summary>
    public bool canHandleNewOrder = false;
    /// <summary>
    /// Collect animation state machine, advanced by CheckActUIBlockMapSceneAutoShow and
    /// OnCollectAnimComplete, and armed by OnLevelCompleted.
    /// </summary>
    private CollectAnimStatus _collectAnimStatus = CollectAnimStatus.None;
    public int nextSpecialNpc = 0;//for test
    public bool repeatActivityFlag = false;//for test
    /// <summary>
    /// Set outside this class; None means idle, which is the precondition for timed order updates
    /// and for closing.
    /// </summary>
    public JuicerProcessingState juicerProcessingState = JuicerProcessingState.None;
    public NewGuideStep newGuideStep = NewGuideStep.None;

    /// <summary>
    /// Result of the last MakeJuice or order change: touched orders with the indexes of juices
    /// made, new orders and the milestone index. It is reused, not reallocated, so consumers read
    /// it before the next MakeJuice clears it.
    /// </summary>
    public MakeJuiceData makeJuiceData = new MakeJuiceData();
    
    /// <summary>
    /// None means idle, WaitingForPlaying means elements were collected but not yet animated,
    /// Playing means the entry animation is running, and WaitingForMainUIShown means an order can
    /// be filled and the main UI should open.
    /// </summary>
    private enum CollectAnimStatus
    {
        None,
        WaitingForPlaying,
        Playing,
        WaitingForMainUIShown,
    }

    public override bool ContainsMapEntry()
    {
        return true;
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.JuicerEvent;
    }

    public override string GetActivityName()
    {
        return "榨汁机活动";
    }

    protected override string[] GetDownloadResNames()
    {
        return new string[] { "juicerevent.ab" ,"c108.ab"};
    }

    public override System.Type GetEntryType
    {
        get
        {
            return typeof(JuicerActivityEntry);
        }
    }

    public override string GetEntryPrefabPath
    {
        get
        {
            return MAP_ENTRY_PREFAB;
        }
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    public override bool IsCanGetAwardsInLevel(LevelStatus levelStatus)
    {
        // Awards count in a level only while the activity status is Normal and a user model
        // exists, on top of the base checks.
        return base.IsCanGetAwardsInLevel(levelStatus) && _userModel != null && GetStatus() == ActivityStatus.Normal;
    }

    public override bool IsNeedShowLevelAwardsUI(LevelStatus levelStatus)
    {
        // The level awards UI needs the per-color juicer counts that the level log gathered;
        // without them there is nothing to display.
        return base.IsNeedShowLevelAwardsUI(levelStatus) && LevelController.Current.levelLog.colorElementCountForJuicer != null;
    }

    protected override bool GetIsMapItemsReady()
    {
        // Map items count as ready once the map car singleton exists, which UpdateMapItemsStatus
        // creates by instantiating its prefab.
        return JuicerActivityMapCar.Instance != null;
    }

    protected override void OnInited()
    {
        // Forgets delay infos without calling RemoveDelayInfo on the property views;
        // RemoveAllDelayInfos is the variant that also releases them there.
        _propertyViewDelayInfo.ClearDelayInfos();
        lastCollectedElements = null;
        _collectAnimStatus = CollectAnimStatus.None;
        _awardsOrderId = FAKE_ORDER_ID_NONE;
    }

    protected override void OnUserModelDeserialized()
    {
        // A loaded model that already reached the maximum order count is marked completed right
        // away, so GetIsCanClose can close it.
        CheckMaxOrdersCount();
    }

    protected override void OnStarted()
    {
        // The tutorial counts as shown if any stored record of this activity type has isTutoShown.
        // The loop stops at the first true, so the flag ends false only when no record has it set.
        var datalist = ActivityManager.Instance.GetAllActivityDataOfTypeList(ActivityType.JuicerEvent);
        foreach (MTJSONObject data in datalist)
        {
            _userModel.isTutoShown = data.GetBool("isTutoShown", false);
            if (_userModel.isTutoShown)
            {
                break;
            }
        }
        // Players who saw the tutorial get three weighted random orders. Others get the scripted
        // tutorial elements and orders.
        if (_userModel.isTutoShown)
        {
            GenerateNewNpcData();
        }
        else
        {
            CreateDataForNewGuide();
        }
    }

    protected override void OnReadyToShowMapScene(MapType mapType)
    {
        // Only forgets delay infos before the map scene shows; the property views are not told to
        // release them here.
        _propertyViewDelayInfo.ClearDelayInfos();
    }

    protected override void UpdateMapItemsStatus(HopEnvStatus status)
    {
        // Outside the main map, or while visiting, the car is hidden but kept.
        if (!GameManager.Instance.IsMainMapScene() || status == HopEnvStatus.Visit)
        {
            if (JuicerActivityMapCar.Instance != null)
            {
                JuicerActivityMapCar.Instance.gameObject.SetActive(false);
            }
            return;
        }
        // Between start and close, and until the close cutscene finishes, the car must exist.
        // Otherwise it is destroyed.
        if (ActivityManager.IsStarted2Closed(GetPeriod()) && !_userModel.isCloseCutsceneFinished)
        {
            if (JuicerActivityMapCar.Instance == null && !GameManager.Instance.IsActivityMap())
            {
                // Path and name templates from the common config are formatted with the current
                // map, so each map gets its own car prefab; the car is not created on an activity
                // map.
                string mapItemPath = string.Format(ActivityCommonConfig.Instance.GetActivityMapItemPath(ActivityType.JuicerEvent), GameManager.Instance.User.CurrentMap.ToString());
                string mapItemName = string.Format(ActivityCommonConfig.Instance.GetActivityMapItemName(ActivityType.JuicerEvent), GameManager.Instance.User.CurrentMap.ToString());
                GameObject obj = AssetBundleManager.Instance.LoadAsset<GameObject>(mapItemPath);
                if (obj != null)
                {
                    GameObject gobj = GameObject.Instantiate<GameObject>(obj);
                    gobj.name = mapItemName;
                }
            }
            if (JuicerActivityMapCar.Instance != null)
            {
                // The car stays hidden until the opening cutscene has been triggered.
                JuicerActivityMapCar.Instance.gameObject.SetActive(_userModel.isOpenCutsceneTriggered);
            }
        }
        else
        {
            if (JuicerActivityMapCar.Instance != null)
                GameObject.DestroyImmediate(JuicerActivityMapCar.Instance.gameObject);
        }
    }

    public override bool Refresh(float delta)
    {
        // The base refresh result is returned unchanged; order timers simply advance on every
        // refresh.
        bool update = base.Refresh(delta);
        UpdateNpcOrders(delta);
        return update;
    }

    private void UpdateNpcOrders(float delta)
    {
        // No order changes while a juice flow is running or before the tutorial is done, so
        // makeJuiceData and the order list are not rebuilt under the UI.
        if (juicerProcessingState != JuicerProcessingState.None)
        {
            return;
        }
        if (!_userModel.isTutoShown)
        {
            return;
        }
        // When UpdateSpecialNpcOrder returns true and new orders are allowed, expired or finished
        // orders are swapped out. The false argument makes CheckJuicerNpcOrdersChange record the
        // removed orders in makeJuiceData itself.
        if (_userModel.UpdateSpecialNpcOrder(delta) && canHandleNewOrder)
        {
            //产生新的客户订单
            CheckJuicerNpcOrdersChange(false);
        }
    }

    /// <summary>
    /// Grants every award to the user at once. For diamonds, energy and unlimited energy it also
    /// registers a property view delay info with float.MaxValue, filed under orderID so the
    /// displayed value can be released per order. A null list grants nothing.
    /// </summary>
    private void AddAwardsToUser(int orderID, List<SystemAwardItem> awards)
    {
        if (awards != null)
        {
            foreach (SystemAwardItem rewardItem in awards)
            {
                GameManager.Instance.User.GetAward(rewardItem, TrackGotSource.JuicerEvent);
                if (rewardItem.type == SysteItemType.Diamond)
                {
                    PropertyViewDelayInfo<int> delayInfo = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, rewardItem.num, true);
                    _propertyViewDelayInfo.AddGoldDelayInfo(orderID, delayInfo);
                }
                else if (rewardItem.type == SysteItemType.Energy)
                {
                    // Plain energy fills the first EnergyStruct field, while unlimited energy
                    // below fills the second.
                    PropertyViewDelayInfo<EnergyStruct> delayInfo = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(rewardItem.num, 0), true);
                    _propertyViewDelayInfo.AddEnergyDelayInfo(orderID, delayInfo);
                }
                else if (rewardItem.type == SysteItemType.UnlimitEnergy)
                {
                    PropertyViewDelayInfo<EnergyStruct> delayInfo = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(0, rewardItem.num), true);
                    _propertyViewDelayInfo.AddEnergyDelayInfo(orderID, delayInfo);
                }
            }
        }
    }

    //为了在不等待动画的情况下，正常升级或UI更新
    public void RemoveDelayInfo(int orderId, bool remove = false)
    {
        // Releases this order's delay infos from both property views straight away, without
        // waiting for the reward box to close.
        _propertyViewDelayInfo.RemoveDelayInfo(orderId, remove);
    }

    public void RemoveAllDelayInfos()
    {
        // Releases every stored delay info from the gold and energy views and empties both maps.
        _propertyViewDelayInfo.RemoveAllDelayInfos();
    }

    public void ShowOpenGiftView(int orderId, List<SystemAwardItem> awards)
    {
        // Instantiates the treasure box under the effect holder with a reset transform, so it sits
        // at the holder origin at unit scale.
        GameObject boxObj = GameObject.Instantiate<GameObject>(AssetBundleManager.Instance.LoadAsset<GameObject>(UI_TREASURE_BOX_PREFAB));
        boxObj.transform.SetParent(UIManager.Instance.GetHolderByType(UIHolderType.Effect));
        boxObj.transform.localPosition = Vector3.zero;
        boxObj.transform.localScale = Vector3.one;
        boxObj.transform.localEulerAngles = Vector3.zero;

        Spine.Unity.SkeletonGraphic graphic = null;
        graphic = boxObj.gameObject.GetComponent<Spine.Unity.SkeletonGraphic>();
        // Milestone rewards use skin "3" and orders use skin "1". A default mix of 0 and a zero
        // mix from the still animation to "shou" make that switch cut instantly, with no
        // cross-fade.
        if (orderId == FAKE_ORDER_ID_JUICE_COUNT)
        {
            graphic.Skeleton.SetSkin("3");
            graphic.AnimationState.Data.DefaultMix = 0;
            graphic.AnimationState.Data.SetMix("still2", "shou", 0f);
        }
        else
        {
            graphic.Skeleton.SetSkin("1");
            graphic.AnimationState.Data.DefaultMix = 0;
            graphic.AnimationState.Data.SetMix("still0", "shou", 0f);
        }

        // Only the first gold and the first energy delay info filed under this order id are passed
        // to the view; any other entries under that id are released when the view closes.
        PropertyViewDelayInfo<int> delayInfo_gold = _propertyViewDelayInfo.GetGoldDelayInfoByOrderId(orderId);
        PropertyViewDelayInfo<EnergyStruct> delayInfo_energy = _propertyViewDelayInfo.GetEnergyDelayInfoByOrderId(orderId);
        PopupPanelManager.Current.ShowOpenGiftView(new OpenGiftView.Data(rewards: awards, spawnClickEffectTar: boxObj.transform, property1_delayInfo: delayInfo_gold, property2_delayInfo: delayInfo_energy));
        // The handler stays registered until a close with the JuicerEvent source arrives.
        // _awardsOrderId is set after showing, and the handler reads it when that close comes.
        EventManager.RegisterEvent<RewardBoxSourceType>("OPEN_GIFT_VIEW_CLOSED", OnOpenGiftViewClosed);
        _awardsOrderId = orderId;
    }

    private void OnOpenGiftViewClosed(RewardBoxSourceType sourceType)
    {
        // Closes from other reward box sources are ignored, so their views keep this handler
        // registered.
        if (sourceType == RewardBoxSourceType.JuicerEvent)
        {
            _propertyViewDelayInfo.RemoveDelayInfo(_awardsOrderId, true);
            // The current processing state tells the main UI which reward flow it is returning
            // from. Other states fire no event.
            if (juicerProcessingState == JuicerProcessingState.SendingSpecialOrderReward)
            {
                EventManager.ExecuteEvent(ON_JUICE_REWARD_BOX_TAKEN, JuicerActivityMainUI.OpenSource.AfterSpecialNpcReward);
            }
            else if (juicerProcessingState == JuicerProcessingState.SendingJuiceCountReward)
            {
                EventManager.ExecuteEvent(ON_JUICE_REWARD_BOX_TAKEN, JuicerActivityMainUI.OpenSource.AfterJuiceCountReward);
            }
            // Resets the open-box marker and unregisters, so a later box registers afresh and is
            // handled once.
            _awardsOrderId = FAKE_ORDER_ID_NONE;
            EventManager.UnregisterEvent<RewardBoxSourceType>("OPEN_GIFT_VIEW_CLOSED", OnOpenGiftViewClosed);
        }
    }

    protected override string GetStartCutscenePath(MapType mapType)
    {
        // Map types other than House, Island and Downtown have no start cutscene and yield null.
        if (mapType == MapType.House)
        {
            return JuicerActivityConfig.Current.cutsceneConfig.beginCutscenePath_House;
        }
        else if (mapType == MapType.Island)
        {
            return JuicerActivityConfig.Current.cutsceneConfig.beginCutscenePath_Island;
        }
        else if (mapType == MapType.Downtown)
        {
            return JuicerActivityConfig.Current.cutsceneConfig.beginCutscenePath_Downtown;
        }
        // Null for any other map type.
        return null;
    }

    protected override string GetCloseCutscenePath(MapType mapType)
    {
        if (mapType == MapType.House)
        {
            return JuicerActivityConfig.Current.cutsceneConfig.endCutscenePath_House;
        }
        else if (mapType == MapType.Island)
        {
            return JuicerActivityConfig.Current.cutsceneConfig.endCutscenePath_Island;
        }
        else if (mapType == MapType.Downtown)
        {
            return JuicerActivityConfig.Current.cutsceneConfig.endCutscenePath_Downtown;
        }
        return null;
    }

    protected override void OnCutsceneStarted(string cutscenePath, string cutsceneName)
    {
        if (JuicerActivityMapCar.Instance)
        {
            JuicerActivityMapCar.Instance.OnCutsceneStarted();
        }
    }

    protected override void OnCutsceneCompleted(string cutscenePath, string cutsceneName)
    {
        // Cutscenes are told apart by comparing their path with the configured start and close
        // paths for the current map.
        if (cutscenePath == GetStartCutscenePath(GameManager.Instance.User.CurrentMap))
        {
            // Opens the main UI only while the activity is in the Started period.
            if (GetPeriod() == ActivityPeriod.Started)
            {
                PopupPanelManager.Current.ShowJuicerActivityMainUI(JuicerActivityMainUI.OpenSource.AfterTutoUIAutoShow);
            }
        }
        else if (cutscenePath == GetCloseCutscenePath(GameManager.Instance.User.CurrentMap))
        {
            // In cheat mode with the repeat flag set, finishing the close cutscene resets the user
            // model so the event can be played again.
            if (GameManager.Instance.IsCheat && repeatActivityFlag)
            {
                _userModel.Reset();
            }
        }

        // Both start and close cutscenes return the map car to its normal state.
        if (JuicerActivityMapCar.Instance)
        {
            JuicerActivityMapCar.Instance.OnCutsceneFinished();
        }
    }

    private void OnCollectAnimComplete()
    {
        // After the entry animation, an activity that can close or has no visible entry drops the
        // collected counts. Otherwise CheckJuicerNpcOrderComplete may arm WaitingForMainUIShown
        // for the next auto-show check.
        _collectAnimStatus = CollectAnimStatus.None;
        if (GetIsCanClose() || !GetIsCanShowMapEntry())
        {
            lastCollectedElements = null;
            return;
        }
        CheckJuicerNpcOrderComplete();
    }

    public override bool CheckActUIBlockMapSceneAutoShow(MapType mapType)
    {
        // Returning true blocks other map auto-shows for this pass. Each branch moves the collect
        // state machine at most one step per call.
        if (GameManager.Instance.IsActiveMainMapScene() && GetStatus() == ActivityStatus.Normal)
        {
            var period = GetPeriod();
            // The tutorial main UI takes priority while the tutorial is unseen and no guide step
            // is active, in the Started or TimeUp period.
            if (GameManager.Instance.IsActiveMainMapScene() && !_userModel.isTutoShown && newGuideStep == NewGuideStep.None)
            {
                if (period == ActivityPeriod.Started || period == ActivityPeriod.TimeUp)
                {
                    PopupPanelManager.Current.ShowJuicerActivityMainUI(JuicerActivityMainUI.OpenSource.AfterTutoUIAutoShow);
                    return true;
                }
            }
            // A running entry animation blocks the map until OnCollectAnimComplete clears it.
            if (_collectAnimStatus == CollectAnimStatus.Playing)
            {
                return true;
            }
            else if (_collectAnimStatus == CollectAnimStatus.WaitingForMainUIShown)
            {
                // Cleared before showing, so the main UI opens once per fillable-order detection.
                // It opens only in the Started period, but the map is still blocked for this pass.
                _collectAnimStatus = CollectAnimStatus.None;
                if (period == ActivityPeriod.Started)
                {
                    PopupPanelManager.Current.ShowJuicerActivityMainUI(JuicerActivityMainUI.OpenSource.AfterFlyPillowAutoShow);
                }
                return true;
            }
            else if (_collectAnimStatus == CollectAnimStatus.WaitingForPlaying && GetIsCanShowMapEntry())
            {
                // Sums every color, for example Red 3 plus Green 2 gives 5 elements to fly into
                // the entry. A sum of 0 leaves the status None and does not block.
                _collectAnimStatus = CollectAnimStatus.None;
                int collectedElementCount = 0;//收集了不同颜色元素合计值
                foreach (var kv in lastCollectedElements)
                {
                    collectedElementCount += kv.Value;
                }
                // With no entry controller, no animation plays and the status stays None.
                if (collectedElementCount > 0)
                {
                    JuicerActivityEntry entryController = (JuicerActivityEntry)GetEntry();
                    if (entryController != null)
                    {
                        _collectAnimStatus = CollectAnimStatus.Playing;
                        entryController.PlayCollectAnim(collectedElementCount, OnCollectAnimComplete);
                    }
                    return true;
                }
            }
        }
        return false;
    }

    public override bool CheckActOverBlockMapSceneAutoShow(MapType maptype)
    {
        if (GameManager.Instance.IsActiveMainMapScene())
        {
            // Blocks while a juice flow is still running, so the close sequence waits for it.
            if (juicerProcessingState != JuicerProcessingState.None)
            {
                return true;
            }
            // A pending close cutscene also blocks other auto-shows.
            if (CheckPlayCloseCutscene() != null)
            {
                return true;
            }
        }
        return false;
    }

    public override bool CheckActBeginBlockMapSceneAutoShow(MapType maptype)
    {
        // Blocks only while the start cutscene is due on the active main map.
        if (GameManager.Instance.IsActiveMainMapScene() && CheckPlayStartCutscene() != null)
        {
            return true;
        }
        return false;
    }

    public override bool IsLevelTypeAvailable(LevelStatus levelStatus)
    {
        // Cheat mode also accepts the other level types. Normally only main or bonus levels
        // collect elements, and a null status is never available.
        if (GameManager.Instance.IsCheat)
        {
            return levelStatus != null && (levelStatus.IsMainOrBonusLevel() || levelStatus.IsOtherLevel());
        }
        return levelStatus != null && levelStatus.IsMainOrBonusLevel();
    }

    protected override void OnLevelStarted(LevelStatus levelStatus)
    {
        // Starting a level discards the collected counts and any pending collect animation from
        // the previous level.
        lastCollectedElements = null;
        _collectAnimStatus = CollectAnimStatus.None;
    }

    public override void OnLevelCompleted(LevelStatus levelStatus)
    {
        if (IsCanGetAwardsInLevel(levelStatus))
        {
            // Keeps the level log's per-color dictionary as the last collection. A null dictionary
            // adds nothing and arms no animation.
            lastCollectedElements = LevelController.Current.levelLog.colorElementCountForJuicer;
            if (lastCollectedElements != null)
            {
                AddElementsAfterLevel(lastCollectedElements);
                // Any entry, even one with a zero count, arms the collect animation. The zero-sum
                // case is then dropped in CheckActUIBlockMapSceneAutoShow.
                if (lastCollectedElements.Count > 0)
                {
                    _collectAnimStatus = CollectAnimStatus.WaitingForPlaying;
                }
            }
        }
    }

    private void AddElementsAfterLevel(Dictionary<ElementColor, int> elements)
    {
        // Adds each color's count into the persistent stock, creating the color entry when it is
        // missing.
        foreach (var kv in elements)
        {
            if (_userModel.elementsData.ContainsKey(kv.Key))
            {
                _userModel.elementsData[kv.Key] += kv.Value;
            }
            else
            {
                _userModel.elementsData.Add(kv.Key, kv.Value);
            }
        }
        // Tracks this level's gain and the new total as "Red.Yellow.Green" strings, with source
        // flag "0" (the tutorial grant uses "1").
        string strChnElement = GetTrackElementsString(elements);
        string strTotalElement = GetTrackElementsString(_userModel.elementsData);
        Tracker.Instance.TrackGotJuiceElements(strChnElement, strTotalElement, GetConfig().Id.ToString(), "0");
    }

    public void CheckJuicerNpcOrderComplete()
    {
        //检查是否有客户订单可以完成
        bool isCompleted = true;
        // Works on a copy of the stock, so this check never changes the real element counts.
        Dictionary<ElementColor, int> restElementsData = new Dictionary<ElementColor, int>();
        foreach (var kv in _userModel.elementsData)
        {
            restElementsData.Add(kv.Key, kv.Value);
        }

        // Orders are checked in list order and deductions accumulate across them. With Red 5, an
        // order needing Red 3 and an unknown juice fails but leaves Red 2, and a later order
        // needing Red 3 then also fails.
        for (int i = 0; i < _userModel.npcDataProcessing.Count; i++)
        {
            var npcdata = _userModel.npcDataProcessing[i];
            isCompleted = true;
            for (int j = 0; j < npcdata.juices.Count; j++)
            {
                if (!npcdata.juices[j].isMaken)
                {
                    // A juice whose id is missing from the config makes its order count as not
                    // fillable.
                    if (!JuicerActivityConfig.Current.juiceItems.ContainsKey(npcdata.juices[j].juiceID))
                    {
                        isCompleted = false;
                        break;
                    }

                    var juiceConfData = JuicerActivityConfig.Current.juiceItems[npcdata.juices[j].juiceID];
                    if (!restElementsData.ContainsKey(juiceConfData.elementColor) || restElementsData[juiceConfData.elementColor] < juiceConfData.elementsRequired)
                    {
                        isCompleted = false;
                        break;
                    }
                    // Juices already made cost nothing; each unmade juice reserves its elements
                    // from the copy.
                    restElementsData[juiceConfData.elementColor] -= juiceConfData.elementsRequired;
                }
            }
            // One fillable order is enough: the main UI is queued and the remaining orders are
            // skipped.
            if (isCompleted)
            {
                _collectAnimStatus = CollectAnimStatus.WaitingForMainUIShown;
                break;//只要一个订单能完成就跳出循环弹主UI
            }
        }
    }

    protected override bool GetIsCanClose()
    {
        // Once time has run out, the activity closes only when it is idle: no juice flow, no
        // collect animation, tutorial seen and no guide step.
        if (_userModel.timeLeft <= 0)
        {
            if (juicerProcessingState != JuicerProcessingState.None || _collectAnimStatus != CollectAnimStatus.None || !_userModel.isTutoShown || newGuideStep != NewGuideStep.None)
            {
                return false;
            }
            return true;
        }
        else
        {
            // Before time runs out, it closes early only after reaching the maximum order count
            // and while idle.
            if (_userModel.isCompleted && juicerProcessingState == JuicerProcessingState.None && _collectAnimStatus == CollectAnimStatus.None)
            {
                return true;
            }
        }
        return false;
    }

    protected override void OnClosed(bool byServer)
    {
        // Closing drops the collected counts so no collect animation fires afterwards.
        lastCollectedElements = null;
    }

    protected override bool IsEverythingFinished()
    {
        // Everything counts as finished only once the close cutscene has played.
        return _userModel.isCloseCutsceneFinished;
    }

    public bool CanMakeJuice()
    {
        // True as soon as any single unmade juice can be paid from the full stock. Juices are
        // checked one by one, not against a shared budget, and unknown ids are skipped.
        for (int i = 0; i < _userModel.npcDataProcessing.Count; i++)
        {
            var npcdata = _userModel.npcDataProcessing[i];
            for (int j = 0; j < npcdata.juices.Count; j++)
            {
                if (npcdata.juices[j].isMaken)
                {
                    continue;
                }
                if (!JuicerActivityConfig.Current.juiceItems.ContainsKey(npcdata.juices[j].juiceID))
                {
                    continue;
                }
                var juiceConfData = JuicerActivityConfig.Current.juiceItems[npcdata.juices[j].juiceID];
                if (_userModel.elementsData.ContainsKey(juiceConfData.elementColor) && _userModel.elementsData[juiceConfData.elementColor] >= juiceConfData.elementsRequired)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void MakeJuice()
    {
        // Clears the results of the previous call, so after this method makeJuiceData describes
        // only this batch.
        makeJuiceData.Clear();
        Dictionary<ElementColor, int> juiceColorsCount = new Dictionary<ElementColor, int>();
        // Greedy in list order: each affordable unmade juice is paid from the real stock
        // immediately, so earlier orders take precedence. For example, with Red 4, order A needing
        // Red 3 gets it, and order B needing Red 3 is skipped.
        for (int i = 0; i < _userModel.npcDataProcessing.Count; i++)
        {
            var npcdata = _userModel.npcDataProcessing[i];
            var makenJuiceIndexList = new List<int>();
            for (int j = 0; j < npcdata.juices.Count; j++)
            {
                if (npcdata.juices[j].isMaken)
                {
                    continue;
                }

                // An unknown juice id stops processing the remaining juices of this order; juices
                // already made in this order stay made.
                if (!JuicerActivityConfig.Current.juiceItems.ContainsKey(npcdata.juices[j].juiceID))
                {
                    break;
                }

                var juiceConfData = JuicerActivityConfig.Current.juiceItems[npcdata.juices[j].juiceID];
                // An unaffordable juice is skipped, and later juices in the same order may still
                // be made.
                if (!_userModel.elementsData.ContainsKey(juiceConfData.elementColor) || _userModel.elementsData[juiceConfData.elementColor] < juiceConfData.elementsRequired)
                {
                    continue;
                }

                _userModel.elementsData[juiceConfData.elementColor] -= juiceConfData.elementsRequired;
                makeJuiceData.juicesCount++;
                npcdata.juices[j].isMaken = true;
                makenJuiceIndexList.Add(j);

                if (!makeJuiceData.usedElements.ContainsKey(juiceConfData.elementColor))
                {
                    makeJuiceData.usedElements.Add(juiceConfData.elementColor, 0);
                }
                makeJuiceData.usedElements[juiceConfData.elementColor] += juiceConfData.elementsRequired;

                if(!juiceColorsCount.ContainsKey(juiceConfData.elementColor))
                {
                    juiceColorsCount.Add(juiceConfData.elementColor, 0);
                }
                juiceColorsCount[juiceConfData.elementColor]++;
            }
            // Orders with at least one juice made are recorded, and makenJuiceIndexList stays
            // index-aligned with npcOrders. The order count counts only orders that this batch
            // completed.
            if (makenJuiceIndexList.Count > 0)
            {
                makeJuiceData.npcOrders.Add(npcdata);
                makeJuiceData.makenJuiceIndexList.Add(makenJuiceIndexList);
                if (npcdata.IsCompleted())
                {
                    makeJuiceData.completedOrdersCount++;
                }
            }
        }

        // Nothing was affordable, so totals, tracking, rewards and orders stay as they were.
        if (makeJuiceData.juicesCount == 0)
        {
            return;
        }

        // Lifetime totals are updated before milestone rewards are checked, because
        // CheckJuiceCountReward reads completedOrdersCount.
        _userModel.juicesCount += makeJuiceData.juicesCount;
        _userModel.completedOrdersCount += makeJuiceData.completedOrdersCount;

        //上报使用元素颜色
        string strUsedElement = GetTrackElementsString(juiceColorsCount);
        string strRestElement = GetTrackElementsString(_userModel.elementsData);
        Tracker.Instance.TrackMakeJuice(strUsedElement, _userModel.juicesCount.ToString(), strRestElement, GetConfig().Id.ToString());

        // Rewards must be sent while completed orders are still in npcDataProcessing;
        // CheckJuicerNpcOrdersChange below removes them.
        SendJuiceRewardsAfterMakeJuice();

        // Records the milestone index reached, or -1 if none, for the UI.
        makeJuiceData.countRewardIndex = CheckJuiceCountReward();

        // True marks this as a juice-making pass: completed orders are already in npcOrders, and
        // tutorial orders may be generated.
        CheckJuicerNpcOrdersChange(true);
    }

    private void SendJuiceRewardsAfterMakeJuice()
    {
        // Rewards every completed order in the list and tracks a summary: order counts as
        // "normal.special", juice colors across completed orders, and diamonds taken from the
        // per-juice reward config.
        Dictionary<ElementColor, int> juiceColorsCount = new Dictionary<ElementColor, int>();
        int juiceSpecialNpcCount = 0;
        int juiceNormalNpcCount = 0;
        int juiceDiamonds = 0;
        for (int i = 0; i < _userModel.npcDataProcessing.Count; i++)
        {
            //发送订单结算奖励,没完成的订单不发任何奖励
            var npc = _userModel.npcDataProcessing[i];
            // Orders that are not yet completed get nothing, not even for juices already made.
            if (npc.IsCompleted())
            {
                for (int j = 0; j < npc.juices.Count; j++)
                {
                    ElementColor jcolor = npc.juices[j].juiceColor;
                    if (!juiceColorsCount.ContainsKey(jcolor))
                    {
                        juiceColorsCount.Add(jcolor, 0);
                    }
                    juiceColorsCount[jcolor]++;
                }
                if (npc.IsSpecialNpc())
                {
                    juiceSpecialNpcCount++;
                }
                else
                {
                    juiceNormalNpcCount++;
                }
                List<SystemAwardItem> npcRewards = JuicerActivityConfig.Current.GetNpcJuiceReward(npc.npcID, npc.juices.Count);
                foreach (SystemAwardItem reward in npcRewards)
                {
                    if (reward.type == SysteItemType.Diamond)
                    { 
                        juiceDiamonds += reward.num;
                    }
                }
                // Diamonds from a special order's special reward are not part of the tracked sum,
                // but SendJuiceReward still grants them.
                SendJuiceReward(npc);
            }
        }
        string strJuiceNPCNum = string.Format("{0}.{1}", juiceNormalNpcCount, juiceSpecialNpcCount);
        string strJuiceNPCChn = GetTrackElementsString(juiceColorsCount);
        Tracker.Instance.TrackGotJuiceReward(strJuiceNPCNum, strJuiceNPCChn, juiceDiamonds.ToString(), GetConfig().Id.ToString());
    }

    private void SendJuiceReward(JuicerActivityUserModel.JuiceNpc npcdata)
    {
        // Special orders get their special reward as well as the per-juice reward that every
        // completed order gets.
        if (npcdata.IsSpecialNpc())
        {
            var npcConf = JuicerActivityConfig.Current.GetNpcConfByNpcID(npcdata.npcID);

            var rewards = npcConf.specialRewards;
            int orderID = npcdata.orderID;
            // A tutorial special order whose scripted entry has its own special rewards uses those
            // instead. They are filed under orderID + 1000 so their delay infos stay apart from
            // the juice rewards filed under orderID.
            if (npcdata.isNewGuide && npcdata.IsSpecialNpc() && npcdata.orderID < JuicerActivityConfig.Current.globalConfig.newGuideOrders.Count)
            {
                var newGuideOrderData = JuicerActivityConfig.Current.globalConfig.newGuideOrders[npcdata.orderID];
                if (newGuideOrderData.specialRewards.Count > 0)
                {
                    rewards = newGuideOrderData.specialRewards;
                    orderID += 1000;
                }
            }
            AddAwardsToUser(orderID, rewards);
        }
        // The per-juice reward depends on the customer id and the number of juices in the order.
        var juiceRewards = JuicerActivityConfig.Current.GetNpcJuiceReward(npcdata.npcID, npcdata.juices.Count);
        AddAwardsToUser(npcdata.orderID, juiceRewards);
    }

    public int CheckJuiceCountReward()
    {
        // Milestones compare the completed order count, not the juice count, with each entry's
        // juiceCount threshold; rewardsTakenFlag holds one flag per milestone.
        var rewards = JuicerActivityConfig.Current.juiceRewards;
        for (int i = 0; i < rewards.Count; i++)
        {
            if (_userModel.completedOrdersCount >= rewards[i].juiceCount && !_userModel.rewardsTakenFlag[i])
            {
                AddAwardsToUser(FAKE_ORDER_ID_JUICE_COUNT, rewards[i].rewards);
                _userModel.rewardsTakenFlag[i] = true;
                Tracker.Instance.TrackGotJuiceCountReward(_userModel.completedOrdersCount.ToString(), (i + 1).ToString(), GetConfig().Id.ToString());
                // Grants at most one milestone per call, the first one reached and unclaimed; any
                // further reached milestone waits for a later call.
                return i;
            }
        }
        return -1;
    }

    public void CheckJuicerNpcOrdersChange(bool makingJuice)
    {
        // Slots to fill start as the free slots, plus one for each order removed below. For
        // example, three orders with one completed give 0 + 1 = 1 new order.
        int musGenerateNpcCount = NPC_MAX_COUNT - _userModel.npcDataProcessing.Count;
        for (int i = 0; i < _userModel.npcDataProcessing.Count; i++)
        {
            // The i-- expects each call to take the entry out of npcDataProcessing, so the entry
            // that moves into this index is still checked.
            if (_userModel.npcDataProcessing[i].IsCompleted())
            {
                if (!makingJuice)
                {
                    makeJuiceData.npcOrders.Add(_userModel.npcDataProcessing[i]);
                }

                _userModel.FinishNpcOrder(i--);
                musGenerateNpcCount++;
            }
            else if (_userModel.npcDataProcessing[i].IsSpecialNpcExpired())
            {
                if (!makingJuice)
                {
                    makeJuiceData.npcOrders.Add(_userModel.npcDataProcessing[i]);
                }

                _userModel.RemoveExpiredSpecialNpc(i--);
                musGenerateNpcCount++;
            }
        }

        // During the tutorial, scripted orders fill the free slots first, and only the slots they
        // leave open get random orders. Slots filled this way are counted and recorded as new
        // orders.
        if (!_userModel.isTutoShown && makingJuice)
        {
            int originCount = _userModel.npcDataProcessing.Count;
            int newOrderCount = GenerateNewNpcDataForNewGuide();
            for (int i = originCount; i < _userModel.npcDataProcessing.Count; i++)
            {
                makeJuiceData.newNpcOrders.Add(_userModel.npcDataProcessing[i]);
            }
            musGenerateNpcCount -= newOrderCount;
        }

        // Random orders fill whatever slots remain; GenerateNpcData adds each one to the model
        // itself.
        for (int i = 0; i < musGenerateNpcCount; i++)
        {
            makeJuiceData.newNpcOrders.Add(GenerateNpcData());
        }

        // Saves and notifies only when some order was finished or removed; a pass that changes
        // nothing stays silent.
        if (makeJuiceData.npcOrders.Count > 0)
        {
            GameManager.Instance.SaveData();
            EventManager.ExecuteEvent(ON_JUICE_MAKEN_EVENT);
        }
    }

    public void GenerateEnoughOrders()
    {
        // Tops the order list up to NPC_MAX_COUNT without touching existing orders.
        for (int i = _userModel.npcDataProcessing.Count; i < NPC_MAX_COUNT; i++)
        {
            GenerateNpcData();
        }
    }

    public void GenerateNewNpcData()
    {
        // Replaces all current orders with three fresh ones. Each new order is excluded from the
        // next pick because it is already in the list.
        _userModel.npcDataProcessing.Clear();
        for (int i = 0; i < NPC_MAX_COUNT; i++)
        {
            GenerateNpcData();
        }
    }

    private JuicerActivityUserModel.JuiceNpc GenerateNpcData()
    {
        var globalConf = JuicerActivityConfig.Current.globalConfig;

        // Customers already present are excluded, and so are recent completed ones. The lookback
        // covers cooldownNormal plus the free slots; with cooldownNormal 2 and 2 orders present,
        // the last 3 completed customers are excluded.
        List<int> excudeNpcIndexes = new List<int>();
        for (int i = 0; i < _userModel.npcDataProcessing.Count; i++)
        {
            excudeNpcIndexes.Add(_userModel.npcDataProcessing[i].npcID);
        }
        for (int i = 0; i < JuicerActivityConfig.Current.globalConfig.cooldownNormal + NPC_MAX_COUNT - _userModel.npcDataProcessing.Count; i++)
        {
            int orderIndex = _userModel.npcDataCompleted.Count - (i + 1);
            if (orderIndex >= 0)
            {
                excudeNpcIndexes.Add(_userModel.npcDataCompleted[orderIndex].npcID);
            }
        }

        // Candidates are the configured customers whose ids were not excluded.
        List<JuicerActivityConfig.JuicerNpcConf> availableNpcs = new List<JuicerActivityConfig.JuicerNpcConf>();
        var global_npcDict = JuicerActivityConfig.Current.juiceNpcs;
        foreach (var npc in global_npcDict)
        {
            if (!excudeNpcIndexes.Contains(npc.Key))
            {
                availableNpcs.Add(npc.Value);
            }
        }

        //计算是否有特殊客人
        int specialNpcCD = _userModel.lastNpcOrderID - _userModel.lastSpecialNpcOerderID;
        // Special customers are allowed only after more than cooldownSpecial orders since the last
        // special one. The chance is then probabilitySpecial times factorSpecial to the power of
        // the orders beyond that. With cooldown 3 and a gap of 4 the power is 0, so the base
        // chance applies; with a gap of 6 it is factorSpecial squared.
        bool specialOpen = specialNpcCD > globalConf.cooldownSpecial;
        float specialExponentDecr = specialOpen ? Mathf.Pow(globalConf.factorSpecial, specialNpcCD - globalConf.cooldownSpecial - 1) : 0;
        float pProbabilitySpecial = globalConf.probabilitySpecial * specialExponentDecr;
        // Cheat mode can force the next nextSpecialNpc orders to be special by setting the chance
        // to 1.
        if (GameManager.Instance.IsCheat && nextSpecialNpc > 0)
        {
            nextSpecialNpc--;
            pProbabilitySpecial = 1f;
        }

        int totalWeight = 0;
        for (int i = 0; i < availableNpcs.Count; i++)
        {
            totalWeight += availableNpcs[i].weightNpc;
        }
        // Random.Range with ints excludes the upper bound, so this draws from 1 to totalWeight
        // inclusive.
        int randomNumber = UnityEngine.Random.Range(1, totalWeight + 1);

        totalWeight = 0;
        //根据权重挑选客人数据
        JuicerActivityUserModel.JuiceNpc selectNpc = new JuicerActivityUserModel.JuiceNpc();
        // Cumulative weight pick. With weights 5, 3 and 2, a draw of 7 passes 5, stops at 8 and
        // picks the second customer.
        for (int i = 0; i < availableNpcs.Count; i++)
        {
            totalWeight += availableNpcs[i].weightNpc;
            if (randomNumber <= totalWeight)
            {
                selectNpc.GenerateFromNpcConf(availableNpcs[i], pProbabilitySpecial);
                break;
            }
        }

        // The order is added to the model and tracked, and also returned so callers can list it as
        // new.
        _userModel.AddNewNpcData(selectNpc);
        TrackCreateNpcOrder(selectNpc);

        return selectNpc;
    }

    private void CreateDataForNewGuide()
    {
        // Tutorial stock overwrites each configured color rather than adding to it.
        foreach (var kv in JuicerActivityConfig.Current.globalConfig.newGuideElements)
        {
            _userModel.elementsData[kv.Key] = kv.Value;
        }
        // The same string serves as gain and total because this grant sets the stock; source flag
        // "1" marks the tutorial grant.
        string strTotalChinju = GetTrackElementsString(JuicerActivityConfig.Current.globalConfig.newGuideElements);
        Tracker.Instance.TrackGotJuiceElements(strTotalChinju, strTotalChinju, GetConfig().Id.ToString(), "1");

        // Starts the tutorial with an empty order list and fills it only from the scripted orders.
        _userModel.npcDataProcessing.Clear();
        GenerateNewNpcDataForNewGuide();
    }

    private int GenerateNewNpcDataForNewGuide()
    {
        // Returns how many scripted orders were added, which may be fewer than the free slots once
        // the scripted list runs out.
        int musGenerateNpcCount = NPC_MAX_COUNT - _userModel.npcDataProcessing.Count;
        var newGuideOrders = JuicerActivityConfig.Current.globalConfig.newGuideOrders;
        int musGenerateNormalCount = 0;
        // The next scripted index is the number of orders created so far, completed plus in
        // progress. For example, 2 completed and 1 in progress with 2 free slots take scripted
        // entries 3 and 4, if they exist.
        int orderStartIndex = _userModel.npcDataCompleted.Count + _userModel.npcDataProcessing.Count;
        for (int i = orderStartIndex; i < newGuideOrders.Count && i < orderStartIndex + musGenerateNpcCount; i++)
        {
            JuicerActivityUserModel.JuiceNpc newnpc = new JuicerActivityUserModel.JuiceNpc();
            newnpc.GenerateFromNewGuide(newGuideOrders[i]);
            _userModel.AddNewNpcData(newnpc);
            TrackCreateNpcOrder(newnpc);
            ++musGenerateNormalCount;
        }
        return musGenerateNormalCount;
    }

    private void TrackCreateNpcOrder(JuicerActivityUserModel.JuiceNpc newnpc)
    {
        // Tracks each new order by its juice count per color and a "1" or "0" special flag.
        Dictionary<ElementColor, int> juiceColorsCount = new Dictionary<ElementColor, int>();
        for (int i = 0; i < newnpc.juices.Count; i++)
        {
            ElementColor jcolor = newnpc.juices[i].juiceColor;
            if (!juiceColorsCount.ContainsKey(jcolor))
            {
                juiceColorsCount.Add(jcolor, 0);
            }
            juiceColorsCount[jcolor]++;
        }

        string strTaskChinju = GetTrackElementsString(juiceColorsCount);
        Tracker.Instance.TrackJuicerCreateJuiceOrder(strTaskChinju, (newnpc.IsSpecialNpc() ? "1" : "0"), GetConfig().Id.ToString(), newnpc.orderID.ToString());
    }

    public static string GetTrackElementsString(Dictionary<ElementColor, int> elementsDict)
    {
        // Always writes three dot-separated counts in Red, Yellow, Green order, using 0 for
        // missing colors; for example {Red: 4, Green: 2} gives "4.0.2".
        ElementColor[] chinjus = { ElementColor.Red, ElementColor.Yellow, ElementColor.Green };

        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < chinjus.Length; i++)
        {
            if (i > 0)
            {
                sb.Append(".");
            }
            if (elementsDict.ContainsKey(chinjus[i]))
            {
                sb.Append(elementsDict[chinjus[i]].ToString());
            }
            else
            {
                sb.Append("0");
            }
        }
        return sb.ToString();
    }

    public bool CheckMaxOrdersCount()
    {
        // Once lifetime completed orders reach the configured maximum, the model is marked
        // completed, which lets GetIsCanClose close early; returns whether that happened.
        if (_userModel.completedOrdersCount >= JuicerActivityConfig.Current.globalConfig.maxOrdersCount)
        {
            _userModel.isCompleted = true;
            return true;
        }
        return false;
    }

    #region class define

    /// <summary>
    /// Holds the property view delay infos created by AddAwardsToUser, one list per order id and
    /// currency, so one order's held display can be released without touching the others.
    /// </summary>
    private class JuicerPropertyViewDelayInfo
    {
        private Dictionary<int, List<PropertyViewDelayInfo<int>>> _goldDelayInfos = new Dictionary<int, List<PropertyViewDelayInfo<int>>>();
        private Dictionary<int, List<PropertyViewDelayInfo<EnergyStruct>>> _energyDelayInfos = new Dictionary<int, List<PropertyViewDelayInfo<EnergyStruct>>>();

        /// <summary>
        /// Releases every stored entry from its property view first, then forgets them all.
        /// </summary>
        public void RemoveAllDelayInfos()
        {
            foreach (var kv in _goldDelayInfos)
            {
                List<PropertyViewDelayInfo<int>> dInfos = kv.Value;
                if (dInfos != null)
                {
                    foreach (var dInfo in dInfos)
                    {
                        UserInfo.Current.goldPropertyView.RemoveDelayInfo(dInfo);
                    }
                }
            }
            foreach (var kv in _energyDelayInfos)
            {
                List<PropertyViewDelayInfo<EnergyStruct>> dInfos = kv.Value;
                if (dInfos != null)
                {
                    foreach (var dInfo in dInfos)
                    {
                        UserInfo.Current.energyPropertyView.RemoveDelayInfo(dInfo);
                    }
                }
            }
            _goldDelayInfos.Clear();
            _energyDelayInfos.Clear();
        }

        /// <summary>
        /// Takes both lists out of the maps before releasing them, so the id is gone even if it had
        /// only one kind. An id with no entries does nothing.
        /// </summary>
        public void RemoveDelayInfo(int orderId, bool remove = false)
        {
            List<PropertyViewDelayInfo<int>> dInfos_gold = null;
            if (_goldDelayInfos.ContainsKey(orderId))
            {
                dInfos_gold = _goldDelayInfos[orderId];
                _goldDelayInfos.Remove(orderId);
            }
            List<PropertyViewDelayInfo<EnergyStruct>> dInfos_energy = null;
            if (_energyDelayInfos.ContainsKey(orderId))
            {
                dInfos_energy = _energyDelayInfos[orderId];
                _energyDelayInfos.Remove(orderId);
            }
            if (dInfos_gold != null)
            {
                foreach (var dInfo in dInfos_gold)
                {
                    UserInfo.Current.goldPropertyView.RemoveDelayInfo(dInfo);
                }
            }
            if (dInfos_energy != null)
            {
                foreach (var dInfo in dInfos_energy)
                {
                    UserInfo.Current.energyPropertyView.RemoveDelayInfo(dInfo);
                }
            }
        }

        /// <summary>
        /// Only the first entry of an order's list is returned; null when the order has none.
        /// </summary>
        public PropertyViewDelayInfo<int> GetGoldDelayInfoByOrderId(int orderId)
        {
            if (_goldDelayInfos.ContainsKey(orderId) && _goldDelayInfos[orderId].Count > 0)
            {
                return _goldDelayInfos[orderId][0];
            }
            return null;
        }

        public PropertyViewDelayInfo<EnergyStruct> GetEnergyDelayInfoByOrderId(int orderId)
        {
            if (_energyDelayInfos.ContainsKey(orderId) && _energyDelayInfos[orderId].Count > 0)
            {
                return _energyDelayInfos[orderId][0];
            }
            return null;
        }

        /// <summary>
        /// Several awards of the same kind for one order append to that order's list.
        /// </summary>
        public void AddGoldDelayInfo(int orderID, PropertyViewDelayInfo<int> delayInfo)
        {
            if (!_goldDelayInfos.ContainsKey(orderID))
            {
                _goldDelayInfos.Add(orderID, new List<PropertyViewDelayInfo<int>>());
            }
            _goldDelayInfos[orderID].Add(delayInfo);
        }

        public void AddEnergyDelayInfo(int orderID, PropertyViewDelayInfo<EnergyStruct> delayInfo)
        {
            if (!_energyDelayInfos.ContainsKey(orderID))
            {
                _energyDelayInfos.Add(orderID, new List<PropertyViewDelayInfo<EnergyStruct>>());
            }
            _energyDelayInfos[orderID].Add(delayInfo);
        }

        /// <summary>
        /// Forgets entries without releasing them from the property views.
        /// </summary>
        public void ClearDelayInfos()
        {
            _goldDelayInfos.Clear();
            _energyDelayInfos.Clear();
        }

        /// <summary>
        /// True while any order still has a gold or energy list filed, even an empty one.
        /// </summary>
        public bool HasDelayInfo()
        {
            return _goldDelayInfos.Count > 0 || _energyDelayInfos.Count > 0;
        }
    }

    /// <summary>
    /// Batch result built by MakeJuice and CheckJuicerNpcOrdersChange and read by the UI; Clear
    /// resets it at the start of each MakeJuice.
    /// </summary>
    public class MakeJuiceData
    {
        public int juicesCount = 0;
        public int completedOrdersCount = 0;
        public Dictionary<ElementColor, int> usedElements = new Dictionary<ElementColor, int>();
        /// <summary>
        /// Orders touched by this batch: those with juices made, plus orders removed during a
        /// refresh outside juice making.
        /// </summary>
        public List<JuicerActivityUserModel.JuiceNpc> npcOrders = new List<JuicerActivityUserModel.JuiceNpc>();
        /// <summary>
        /// One list of juice indexes per entry of npcOrders, at the same position, filled only by
        /// MakeJuice.
        /// </summary>
        public List<List<int>> makenJuiceIndexList = new List<List<int>>();
        public List<JuicerActivityUserModel.JuiceNpc> newNpcOrders = new List<JuicerActivityUserModel.JuiceNpc>();
        /// <summary>
        /// Milestone index granted in this batch, or -1 for none.
        /// </summary>
        public int countRewardIndex = -1;

        /// <summary>
        /// True when the batch has no touched orders, no milestone and no completed orders; new
        /// orders alone do not count.
        /// </summary>
        public bool IsDone()
        {
            return npcOrders.Count == 0 && countRewardIndex == -1 && completedOrdersCount == 0;
        }

        /// <summary>
        /// Returns every field to its empty state, with countRewardIndex back at -1.
        /// </summary>
        public void Clear()
        {
            usedElements.Clear();
            npcOrders.Clear();
            makenJuiceIndexList.Clear();
            newNpcOrders.Clear();
            countRewardIndex = -1;
            juicesCount = 0;
            completedOrdersCount = 0;
        }
    }

    #endregion
}
