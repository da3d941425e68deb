/*
 * Runs the spring tree activity on a map. It keeps a static Current pointer to the live instance,
 * registers its event handlers in Awake and unregisters them in OnDestroy, and shows a water can
 * bubble that moves the camera when clicked. Watering starts in WaterTree, which picks a cutscene
 * from how many growth periods the water adds. The public helpers such as SetWaterCanPos,
 * PlayWaterTreeAnim and GetTreeSpine then act on whichever tree _currentTree names, so that field
 * must be set before they run. On a map that is not an activity map, CreatePrefab instantiates the
 * controller prefab and hides the configured mask objects.
 */
using UnityEngine;
using System;
using CinemaDirector;
using Spine.Unity;
using QuabeRex;

/// <summary>
/// 初春解密关卡地图主控
/// </summary>
public class SpringTreeMapController : ActivityMapBaseController {

    /// <summary>
    /// InitWaterCanIcon instantiates this prefab and puts it in the bubble's image slot 0.
    /// </summary>
    private const string WaterCanIconPrefabPath = "Assets/Art/AbResources/Activity/SpringSale/SpringSale_GuideBubble.prefab";
    /// <summary>
    /// WaterCanIcon点击标记
    /// </summary>
    private const string WaterCanClickEventArg = "Activty_SpringSale_Tree_WaterCan_IconClick";

    /// <summary>
    /// Raising this event makes OnWaterEvent recompute the bubble's state from the current water
    /// count and tree statuses.
    /// </summary>
    public const string WATER_TREE_EVENT = "SPRING_WATER_TREE_EVENT";

    [Tooltip("Content")]
    [SerializeField]
    private GameObject _content;
    [Tooltip("苹果树")]
    [SerializeField]
    private SpringTreeView _appleTreeView;
    [Tooltip("樱桃树")]
    [SerializeField]
    private SpringTreeView _cherryTreeView;
    [Tooltip("可可树")]
    [SerializeField]
    private SpringTreeView _cacaoTreeView;
    [Tooltip("浇水壶的节点，用来移动到对应位置的")]
    [SerializeField]
    private Transform _waterCanTrans;
    [Tooltip("点击水壶Icon的镜头锁定位置")]
    [SerializeField]
    private MapCameraViewPoint _canViewPoint;
    [Tooltip("水壶的Icon在水壶上的位置")]
    [SerializeField]
    private GameObject _bubbleRoot;

    /// <summary>
    /// Created on _bubbleRoot in InitWaterCanIcon and may stay null, so every user checks it first.
    /// </summary>
    private ImaginationBubble _waterCanBubble;

    /// <summary>
    /// Shared selector for CurrentTreeView and every helper built on it. WaterTree,
    /// SetCurrentTreeType, RemoveTree and the remove event set it; until then it holds the enum's
    /// default value.
    /// </summary>
    private SpringTreeType _currentTree;
    
    private SpringTreeDataModel _treeDataModel;
    /// <summary>
    /// Fetches the user's SpringTreeDataModel on first access and reuses that reference for the
    /// rest of this instance's life.
    /// </summary>
    private SpringTreeDataModel treeDataModel {
        get {
            if (_treeDataModel == null) {
                _treeDataModel = GameManager.Instance.User.GetDataModel<SpringTreeDataModel>();
            }
            return _treeDataModel;
        }
    }

    public SpringTreeType currentSpringTreeType {
        get { return _currentTree; }
    }

    /// <summary>
    /// Set in Awake and cleared unconditionally in OnDestroy; InitSpringMapController treats null
    /// as meaning no controller exists yet.
    /// </summary>
    private static SpringTreeMapController _current;
    public static SpringTreeMapController Current {
        get { return _current; }
    }

    /// <summary>
    /// Water count from the last WaterTree call, which PlayWaterTreeAnim replays; it stays 1 until
    /// WaterTree runs.
    /// </summary>
    private int _waterNum = 1;

    protected override void Awake() {
        base.Awake();
        _current = this;

        // Every registration here has a matching unregistration in OnDestroy; keep the two lists
        // in step so no handler stays registered after this object is destroyed.
        EventManager.RegisterEvent<SpringTreeType>("SpringTree.RemoveTree", OnSpringTreeRemove);
        EventManager.RegisterEvent<string>(ImaginationBubble.OnClickEvent, OnClickWaterCanIcon);
        EventManager.RegisterEvent("SpringTree.Close", OnTreeClose);
        EventManager.RegisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneStartEvent, OnCutsceneStart);
        EventManager.RegisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
        EventManager.RegisterEvent(WATER_TREE_EVENT, OnWaterEvent);
        EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChange);

        // Builds the bubble from the data model as it is at load time; later changes reach the
        // bubble only through OnWaterEvent.
        InitWaterCanIcon();
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        _current = null;

        EventManager.UnregisterEvent<SpringTreeType>("SpringTree.RemoveTree", OnSpringTreeRemove);
        EventManager.UnregisterEvent<string>(ImaginationBubble.OnClickEvent, OnClickWaterCanIcon);
        EventManager.UnregisterEvent("SpringTree.Close", OnTreeClose);
        EventManager.UnregisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneStartEvent, OnCutsceneStart);
        EventManager.UnregisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
        EventManager.UnregisterEvent(WATER_TREE_EVENT, OnWaterEvent);
        EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChange);
    }

    /// <summary>
    /// Maps _currentTree to its serialized view. An unmatched type or an unassigned field logs an
    /// error and returns null.
    /// </summary>
    private SpringTreeView CurrentTreeView() {
        SpringTreeView treeView = null;
        switch (_currentTree) {
            case SpringTreeType.Apple:
                treeView = _appleTreeView;
                break;
            case SpringTreeType.Cherry:
                treeView = _cherryTreeView;
                break;
            case SpringTreeType.Cacao:
                treeView = _cacaoTreeView;
                break;
        }
        if (treeView == null) {
            MTDebug.LogError("[SpringTreeMapController] CurrentTreeView为空，TreeType : " + currentSpringTreeType);
        }
        return treeView;
    }

    /// <summary>
    /// （接受信号）当树被移除时
    /// </summary>
    private void OnSpringTreeRemove(SpringTreeType treeType) {
        // Must be stored before the lookup, because CurrentTreeView reads _currentTree.
        _currentTree = treeType;
        if (CurrentTreeView() == null) {
            return;
        }
        CurrentTreeView().UpdateDisplay(true);
    }

    private void OnClickWaterCanIcon(string clickEventArg) {
        // The bubble click event carries a string argument; clicks that carry any other argument
        // are ignored here.
        if (!clickEventArg.Equals(WaterCanClickEventArg)) {
            return;
        }
        // If no view point was assigned, falls back to one on this object and caches it in the
        // field.
        if (_canViewPoint == null) {
            _canViewPoint = GetComponent<MapCameraViewPoint>();
        }
        if (_canViewPoint == null) {
            return;
        }
        if (MapManager.Current != null && MapManager.Current.mapCamera != null) {
            MapManager.Current.mapCamera.ViewViewPoint(_canViewPoint);
        }
    }

    private void InitWaterCanIcon() {
        _waterCanBubble = _bubbleRoot.Bubble<ImaginationBubble>();
        GameObject iconPrefab = AssetUtility.InstantiatePrefab(WaterCanIconPrefabPath);
        if (_waterCanBubble != null && iconPrefab != null) {
            bool hasTreeToWater = false;
            // A tree counts as waterable when it exists and is not Expired, GotAward or Luxuriant.
            // For example, trees that are Expired and Luxuriant give false, so the icon flag is
            // false even with water left.
            for (int i = 0; i < treeDataModel.trees.Count; i++) {
                if (treeDataModel.trees[i] != null &&
                    treeDataModel.trees[i].status != SpringTreeStatus.Expired &&
                    treeDataModel.trees[i].status != SpringTreeStatus.GotAward &&
                    treeDataModel.trees[i].status != SpringTreeStatus.Luxuriant) {
                    hasTreeToWater = true;
                }
            }
            // The fourth argument is true only when water remains and some tree is waterable; the
            // click argument routes clicks back to OnClickWaterCanIcon.
            _waterCanBubble.Image(0, iconPrefab, false, treeDataModel.waterCount > 0 && hasTreeToWater, WaterCanClickEventArg);
        }
    }

    /// <summary>
    /// Hides all three tree views and this controller's own object, then stops the bubble.
    /// </summary>
    private void OnTreeClose() {
        if (_appleTreeView != null) {
            _appleTreeView.gameObject.SetActive(false);
        }
        if (_cherryTreeView != null) {
            _cherryTreeView.gameObject.SetActive(false);
        }
        if (_cacaoTreeView != null) {
            _cacaoTreeView.gameObject.SetActive(false);

        }
        gameObject.SetActive(false);
        if (_waterCanBubble != null) {
            _waterCanBubble.Stop();
        }
    }

    private void OnCutsceneStart(Cutscene cutscene, CutsceneStartType startType) {
        // Both handlers act only on cutscenes started with the Block flag.
        bool isBlock = CutsceneStartType.Block.Has(startType);
        //阻塞型剧情时隐藏浇水Icon
        if (isBlock && _waterCanBubble != null) {
            _waterCanBubble.gameObject.SetActive(false);
        }
        //阻塞型剧情时，隐藏树
        if (isBlock && IsSpringTreeCutscene(cutscene.name)) {
            // For a tree cutscene, hides every CharactorSlice under each MapCharactorObject that
            // the cutscene's TransformItems reference. OnCutsceneFinished does not reshow them; it
            // replays the building cutscene instead.
            var transforms = cutscene.GetComponentsInChildren<TransformItem>();
            for (int i = 0; i < transforms.Length; i++) {
                if (transforms[i].Item == null) {
                    continue;
                }
                var treeObject = transforms[i].Item.GetComponent<MapCharactorObject>();
                if (treeObject != null) {
                    var charactorSlices = treeObject.GetComponentsInChildren<CharactorSlice>();
                    for (int j = 0; j < charactorSlices.Length; j++) {
                        charactorSlices[j].gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    private void OnCutsceneFinished(Cutscene cutscene, CutsceneStartType startType) {
        bool isBlock = CutsceneStartType.Block.Has(startType);
        //阻塞型剧情时显示浇水Icon
        if (isBlock && _waterCanBubble != null && SpringTreeController.instance.isOpen) {
            _waterCanBubble.gameObject.SetActive(true);
        }
        //阻塞型树的剧情播完后，重播 建筑剧情
        if (isBlock && IsSpringTreeCutscene(cutscene.name)) {
            TryRePlayBuildCutscene();
        }
    }

    private void TryRePlayBuildCutscene() {
        if (MapManager.Current != null) {
            MapManager.Current.ReplayBuildingCutscene();
        }
    }

    /// <summary>
    /// Compares the name with all four paths of every conf item: first-time and later planting, and
    /// first-time and later award. This is exact string equality, so a configured path matches only
    /// when it equals the cutscene object's name.
    /// </summary>
    private bool IsSpringTreeCutscene(string cutsceneName) {
        for (int i = 0; i < SpringTreeCutsceneConf.Instance.confItems.Count; i++) {
            if (SpringTreeCutsceneConf.Instance.confItems[i].firstTimePlantCutscenePath == cutsceneName) {
                return true;
            }
            if (SpringTreeCutsceneConf.Instance.confItems[i].firstTimeGetAwardCutscenePath == cutsceneName) {
                return true;
            }
            if (SpringTreeCutsceneConf.Instance.confItems[i].notFirstTimeGetAwardCutscenePath == cutsceneName) {
                return true;
            }
            if (SpringTreeCutsceneConf.Instance.confItems[i].notFirstTimePlantCutscenePath == cutsceneName) {
                return true;
            }
        }
        return false;
    }

    private void OnWaterEvent() {
        if (_waterCanBubble == null) {
            return;
        }
        bool hasTreeToWater = false;
        // Same waterable test as InitWaterCanIcon; change the two together.
        for (int i = 0; i < treeDataModel.trees.Count; i++) {
            if (treeDataModel.trees[i] != null &&
                treeDataModel.trees[i].status != SpringTreeStatus.Expired &&
                treeDataModel.trees[i].status != SpringTreeStatus.GotAward &&
                treeDataModel.trees[i].status != SpringTreeStatus.Luxuriant) {
                hasTreeToWater = true;
            }
        }
        _waterCanBubble.SetUsePadding(treeDataModel.waterCount > 0 && hasTreeToWater);
    }

    private void OnHopEnvStatusChange(HopEnvStatus status) {
        if (_content == null || HopEnvController.Current == null) {
            return;
        }
        // Hides content when entering Visit and shows it only when the controller's LastStatus is
        // Visit, so other transitions leave it untouched.
        if (status == HopEnvStatus.Visit) {
            _content.SetActive(false);
        } else if (HopEnvController.Current.LastStatus == HopEnvStatus.Visit) {
            _content.SetActive(true);
        }

        if (_waterCanBubble != null) {
            // The bubble shows only in Normal status with the activity open; in Visit or any other
            // status it is hidden.
            _waterCanBubble.gameObject.SetActive(status == HopEnvStatus.Normal && SpringTreeController.instance.isOpen);
        }

        if (_appleTreeView != null) {
            _appleTreeView.UpdateShowIcon();
        }

        if (_cherryTreeView != null) {
            _cherryTreeView.UpdateShowIcon();
        }

        if (_cacaoTreeView != null) {
            _cacaoTreeView.UpdateShowIcon();
        }
    }

    /// <summary>
    /// 设置当前播放动画树的TreeType，用于播放动画时的参数传递
    /// </summary>
    public void SetCurrentTreeType(SpringTreeType treeType) {
        _currentTree = treeType;
    }

    /// <summary>
    /// 设置浇水壶动画to的坐标，为当前播放浇水动画的树的浇水壶位置
    /// </summary>
    public void SetWaterCanPos() {
        // Moves the water can node to the current tree's water position. _currentTree must already
        // name that tree, via WaterTree or SetCurrentTreeType.
        if (_waterCanTrans == null) {
            return;
        }
        if (CurrentTreeView() == null) {
            return;
        }
        _waterCanTrans.position = CurrentTreeView().GetWaterPos();
    }

    public void PlayAddOneWaterAnim() {
        // Acts on the tree selected by _currentTree and does nothing when no view matches.
        if (CurrentTreeView() == null) {
            return;
        }
        CurrentTreeView().PlayAddOneWaterAnim();
    }

    /// <summary>
    /// 浇水接口
    /// </summary>
    public void WaterTree(SpringTreeType treeType, int waterNum) {
        // Both values are kept for the later PlayWaterTreeAnim call.
        _currentTree = treeType;
        _waterNum = waterNum;
        //播放树对应阶段的浇水动画
        SpringTreeInfo dataModel = treeDataModel.GetTree(treeType);
        // The cutscene depends on the period jump. If 3 waterings map to period 1 and 3 plus 2 map
        // to period 2, the lookup uses the current map and a delta of 1; a delta with no conf item
        // logs and aborts.
        int lastPeriod = dataModel.treeConfItem.GetPeriodByWaterNum(dataModel.waterCount);
        int nowPeriod = dataModel.treeConfItem.GetPeriodByWaterNum(dataModel.waterCount + waterNum);

        SpringTreeWaterCutsceneConfItem confItem = SpringTreeWaterCutsceneConf.Instance.GetTreeWaterConfItem(GameManager.Instance.User.CurrentMap, nowPeriod - lastPeriod);
        if (confItem == null) {
            MTDebug.LogError(string.Format("[SpringTreeMapController] 播放浇水动画失败，当前Tree{0}, lastPerid{1}, nowPerid{2}, waterNum{3}", treeType, lastPeriod, nowPeriod, waterNum));
            return;
        }
        // The conf item holds only a prefab name inside the SpringSale Cutscenes folder; the
        // folder and extension are added here.
        string cutscenePath = string.Format("Assets/Art/AbResources/Activity/SpringSale/Cutscenes/{0}.prefab", confItem.cutscenePath);
        // Started as Block, so OnCutsceneStart hides the bubble while it plays.
        CutsceneManager.Current.Play(cutscenePath, CutsceneStartType.Block, true, false);
        if (MapManager.Current != null && CurrentTreeView() != null) {
            // The camera uses the view's configured view point when there is one, otherwise it
            // frames the tree's transform.
            var mapCameraEndTarget = CurrentTreeView().GetCameraTarget();
            if (mapCameraEndTarget != null) {
                MapManager.Current.mapCamera.ViewViewPoint(mapCameraEndTarget);
            } else {
                MapManager.Current.mapCamera.ViewTarget(CurrentTreeView().transform);
            }
        }
    }

    /// <summary>
    /// 浇水dotween移动结束时播放树的动画
    /// </summary>
    public void PlayWaterTreeAnim() {
        if (CurrentTreeView() == null) {
            return;
        }
        CurrentTreeView().PlayWaterAnim(_waterNum);
    }

    /// <summary>
    /// 树被移除
    /// </summary>
    public void RemoveTree(SpringTreeType treeType) {
        // Only records the type; the view refresh happens in OnSpringTreeRemove.
        _currentTree = treeType;
    }

    public string[] GetGrowUpAnimsByWater(int water) {
        string[] canPlayAnims = new string[0];
        return canPlayAnims;
    }

    public SkeletonAnimation GetTreeSpine() {
        // Returns null when no view matches _currentTree.
        if (CurrentTreeView() == null) {
            return null;
        }
        return CurrentTreeView().GetTreeSpine();
    }

    /// <summary>
    /// 若不在春季小店地图，则加载/实例化控制器
    /// </summary>
    public static void InitSpringMapController() {
        //如果没有对应春季小店地图控制器，则创建（一般是以关卡地面储存的地图）
        if (_current == null) {
            // CreatePrefab itself does nothing when the current map is an activity map.
            CreatePrefab();
        }
    }

    /// <summary>
    /// 添加春季小店地图生成器
    /// </summary>
    public static void CreatePrefab() {
        if (!GameManager.Instance.IsActivityMap()) {
            // The path and name templates from ActivityCommonConfig are formatted with the current
            // map id as their {0} argument.
            string path = string.Format(ActivityCommonConfig.Instance.GetActivityMapItemPath(ActivityType.Feature_Spring_Sale), GameManager.Instance.User.CurrentMap.ToString());
            string name = string.Format(ActivityCommonConfig.Instance.GetActivityMapItemName(ActivityType.Feature_Spring_Sale), GameManager.Instance.User.CurrentMap.ToString());
            GameObject prefab = AssetBundleManager.Instance.LoadAsset<GameObject>(path);
            if (prefab != null) {
                GameObject activityMapItemObject = GameObject.Instantiate(prefab);
                activityMapItemObject.name = name;

                if (MapManager.Current != null) {
                    // Passes the new object to the current MapManager when one exists; otherwise
                    // the object is only instantiated.
                    MapManager.Current.LoadDataOfGameObject(activityMapItemObject);
                }

                //确保隐藏本活动不应该有的Mask物体
                string[] maskObjPath = SpringTreeMaskObjConf.Instance.GetMaskObjs(GameManager.Instance.User.CurrentMap);
                // Empty entries are skipped, and GameObject.Find returns only active objects, so
                // paths that are already hidden are passed over.
                for (int i = 0; i < maskObjPath.Length; i++) {
                    if (string.IsNullOrEmpty(maskObjPath[i])) {
                        continue;
                    }
                    GameObject target = GameObject.Find(maskObjPath[i]);
                    if (target != null) {
                        target.SetActive(false);
                    }
                }
            }
        }
    }

}
