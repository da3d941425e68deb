using System.Collections;
using CinemaDirector;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Makes the game's objects from their prefabs: paths that start with "Assets/" are bundle
/// assets (AssetBundleManager), the rest are under Resources. Instances come from the pools of
/// GameObjectPoolManager and go back with PoolDestroy. A missing prefab gives null.
/// </summary>
public static class AssetUtility
{
    private const string BUNDLE_PATH_PREFIX = "Assets/";

    /// <summary>
    /// An instance of the prefab at path, or null when there is none. usePool takes it from
    /// (and PoolDestroy returns it to) the pool of that path; active is its active state;
    /// logMissing reports a missing prefab as an error.
    /// </summary>
    public static GameObject InstantiatePrefab(string path, bool usePool = true, bool active = true, bool logMissing = true)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        PoolObjectResource resource = path.StartsWith(BUNDLE_PATH_PREFIX) ? PoolObjectResource.AssetsBundle : PoolObjectResource.Resource;
        GameObject go = null;
        if (usePool && GameObjectPoolManager.instance != null)
        {
            go = GameObjectPoolManager.instance.Get(path, resource);
        }
        else
        {
            GameObject prefab = resource == PoolObjectResource.AssetsBundle
                ? AssetBundleManager.Instance.LoadAsset<GameObject>(path)
                : Resources.Load<GameObject>(path);
            if (prefab != null)
            {
                go = Object.Instantiate(prefab);
            }
        }
        if (go == null)
        {
            if (logMissing)
            {
                MTDebug.LogError("AssetUtility.InstantiatePrefab: no prefab at " + path);
            }
            return null;
        }
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Gives go back to its pool after delay seconds (scaled time, or real time when scaledTime
    /// is false); an object that came from no pool is destroyed.
    /// </summary>
    public static void PoolDestroy(GameObject go, float delay = 0f, bool scaledTime = true)
    {
        if (go == null)
        {
            return;
        }
        if (delay > 0f && GameObjectPoolManager.instance != null)
        {
            GameObjectPoolManager.instance.StartCoroutine(DelayPoolDestroy(go, delay, scaledTime));
            return;
        }
        PooledObj pooled = go.GetComponent<PooledObj>();
        if (pooled != null && pooled.pool != null)
        {
            if (!pooled.isInPool)
            {
                pooled.pool.Release(pooled);
            }
        }
        else
        {
            Object.Destroy(go, delay);
        }
    }

    private static IEnumerator DelayPoolDestroy(GameObject go, float delay, bool scaledTime)
    {
        if (scaledTime)
        {
            yield return new WaitForSeconds(delay);
        }
        else
        {
            yield return new WaitForSecondsRealtime(delay);
        }
        PoolDestroy(go, 0f, scaledTime);
    }

    private static T InstantiateComponent<T>(string path) where T : Component
    {
        GameObject go = InstantiatePrefab(path);
        return go != null ? go.GetComponent<T>() : null;
    }

    public static CurveTemplate CreateCurveTemplate(string name)
    {
        return InstantiateComponent<CurveTemplate>("CurveTemplate/" + name);
    }

    /// <summary>The spine of a prop used on the board, e.g. item3 playing strike.</summary>
    public static GameObject CreateUsePropAnim(string propName, string animName)
    {
        GameObject go = InstantiatePrefab("Level/Props/" + propName);
        if (go != null)
        {
            SpineUtil.PlayAnim(go.GetComponent<SkeletonAnimation>(), animName, false);
        }
        return go;
    }

    /// <summary>The cutscene of a prefab path ("Assets/Art/AbResources/Cutscence/{area}/{id}.prefab"), which it keeps as its path.</summary>
    public static Cutscene GetCutscene(string path)
    {
        Cutscene cutscene = InstantiateComponent<Cutscene>(path);
        if (cutscene != null)
        {
            cutscene.path = path;
            // known by its id, as CutsceneManager.Has/Get and the feedback tables name it
            cutscene.name = cutscene.name.Replace("(Clone)", string.Empty);
        }
        return cutscene;
    }

    public static SkeletonGraphic CreateCharacterSkeletonGraphic(string characterId)
    {
        return InstantiateComponent<SkeletonGraphic>("CharacterSpine/" + characterId);
    }

    public static GameObject CreateSelectAnim()
    {
        return InstantiatePrefab("Level/Grid/SpineSelect");
    }

    public static GameObject CreateLightRoad()
    {
        return InstantiatePrefab("Level/Grid/LightRoad");
    }

    public static GameObject CreateButtonLine()
    {
        return InstantiatePrefab("Level/Grid/ButtonLine");
    }

    public static GameObject CreateBubble(bool heart = false)
    {
        return InstantiatePrefab(heart ? "Level/Obstacle/BubbleHeart" : "Level/Obstacle/Bubble");
    }

    public static GameObject CreateCollection(string path)
    {
        return CreatePlain(path);
    }

    public static Sprite CreatePreLevelGroupIcon()
    {
        return LoadSprite("Icons/PreLevelGroupIcon");
    }

    private static Sprite LoadSprite(string path, string defaultName = null)
    {
        Sprite sp = Resources.Load<Sprite>(path);
        if (sp == null && !string.IsNullOrEmpty(defaultName))
        {
            int slash = path.LastIndexOf('/');
            sp = Resources.Load<Sprite>(path.Substring(0, slash + 1) + defaultName);
        }
        return sp;
    }

    /// <summary>An icon under Icons/, or the icon defaultName there when it is missing.</summary>
    public static Sprite CreateIconImage(string name, string defaultName = null)
    {
        return LoadSprite("Icons/" + name, defaultName);
    }

    public static Sprite CreateEditorViewIcon(string name)
    {
        return LoadSprite("EditorViewIcons/" + name);
    }

    public static Sprite CreateTaskIcon(string name)
    {
        return LoadSprite("TaskIcons/" + name);
    }

    public static Sprite CreateSkinImage(string name)
    {
        return LoadSprite("SkinIcons/" + name);
    }

    public static Sprite CreateMultiLangSprite(string path)
    {
        return LoadSprite(path);
    }

    /// <summary>A mail photo saved under Resources, loaded in the background.</summary>
    public static ResourceRequest CreateLocalMailPhoto(string path)
    {
        return Resources.LoadAsync<Texture>(path);
    }

    // The board's views. A piece (element, addition, obstacle …) is a plain object carrying its view
    // component, whose first child is the pooled spine prefab (view.pooledObj): Grid.DestroyItem gives
    // that child back to its pool and destroys the rest. A missing spine prefab gives a blank
    // skeleton in its place, so the view still works. Setting the model places the view in its grid
    // holder; the creator then puts it on its cell.
    private const string OBSTACLE_FOLDER = "Level/Obstacles/";
    private const string CONVEYOR_FOLDER = "Level/Conveyor/";
    private const string BUBBLE_PREFAB = "Level/Obstacle/Bubble";
    private const string OUT_BUBBLE_NOZZLE_PREFAB = "Level/Obstacle/OutBubbleNozzle";
    private const string ROAD_NODE_PREFAB = "Level/Road/SpineRoadNode";
    private const string DYE_RUG_PREFAB = "Level/DyeRug/SpineDyeRug";
    private const string JAM_PREFAB = "Level/Jam/SpineJam";
    private const string CURTAIN_PREFAB = "Level/Curtain/Curtain";
    private const string PLANK_PREFAB = "Level/Plank/Plank";
    private const string FAN_PREFAB = "Level/Fan/SpineFan";
    private const string PORTAL_IN_PREFAB = "Level/Grid/PortalIn";
    private const string PORTAL_OUT_PREFAB = "Level/Grid/PortalOut";
    private const string EXIT_PREFAB = "Level/Grid/Exit";

    /// <summary>The spine prefab at path, or a blank skeleton named after it when there is none.</summary>
    private static GameObject CreateSpine(string path)
    {
        GameObject spine = InstantiatePrefab(path, true, true, false);
        if (spine == null)
        {
            spine = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
            spine.AddComponent<SkeletonAnimation>();
        }
        return spine;
    }

    /// <summary>The prefab at path, or a blank object named after it when there is none.</summary>
    private static GameObject CreatePlain(string path)
    {
        GameObject go = InstantiatePrefab(path, true, true, false);
        return go != null ? go : new GameObject(path.Substring(path.LastIndexOf('/') + 1));
    }

    /// <summary>A view of type viewType (a T) over the spine prefab at path, not yet given its model.</summary>
    private static T CreateSpineView<T>(string path, System.Type viewType) where T : Component
    {
        GameObject spine = CreateSpine(path);
        GameObject root = new GameObject(spine.name);
        T view = (T)root.AddComponent(viewType);
        spine.transform.SetParent(root.transform, false);
        ItemView item = view as ItemView;
        if (item != null)
        {
            item.pooledObj = spine;
        }
        return view;
    }

    private static T InitItemView<T>(T view, ItemModel model, bool masked) where T : ItemView
    {
        view.model = model;
        view.ResetPosition();
        view.isGridMasked = masked;
        return view;
    }

    /// <summary>The element's own view class: the pieces with a behaviour of their own have one.</summary>
    private static System.Type ElementViewType(ElementType type)
    {
        switch (type)
        {
            case ElementType.Door: return typeof(ElementDoor);
            case ElementType.Key: return typeof(ElementKey);
            case ElementType.Button: return typeof(ElementButton);
            case ElementType.PillowBag: return typeof(ElementPillowBagView);
            case ElementType.RedCarpetRolls: return typeof(ElementRedCarpetRolls);
            case ElementType.MarkedJelly: return typeof(ElementMarkedJelly);
            case ElementType.Statue: return typeof(ElementStatue);
            case ElementType.CuckooClock: return typeof(ElementCuckooClock);
            case ElementType.BakeEventElement: return typeof(ElementBakeEvent);
            case ElementType.Table: return typeof(ElementTable);
            case ElementType.Fairy: return typeof(ElementFairy);
            case ElementType.Telephone: return typeof(ElementTelephone);
            case ElementType.TrainCarriage: return typeof(ElementTrainCarriage);
            case ElementType.TrainStation: return typeof(ElementTrainStation);
            case ElementType.TrainTicket: return typeof(ElementTrainTicket);
            case ElementType.Lawnmower: return typeof(ElementLawnmower);
            case ElementType.Lamp: return typeof(ElementLamp);
            case ElementType.Piano: return typeof(ElementPiano);
            default: return typeof(Element);
        }
    }

    /// <summary>The view of element on its cell; masked hides it under the grid's mask.</summary>
    public static Element CreateElement(ElementModel element, bool masked = false)
    {
        Element view = CreateSpineView<Element>(element.GetResPath(), ElementViewType(element.type));
        return InitItemView(view, element, masked);
    }

    public static Addition CreateAddition(AdditionModel addition, bool masked = false)
    {
        GameObject spine = CreateSpine(addition.ResPath);
        GameObject root = new GameObject(spine.name);
        Addition view = Addition.Factory.Create(root, addition.type);
        if (view == null)
        {
            // Addition.Factory makes views only for the additions it knows.
            view = root.AddComponent<Addition>();
        }
        spine.transform.SetParent(root.transform, false);
        view.pooledObj = spine;
        return InitItemView(view, addition, masked);
    }

    public static Obstacle CreateObstacle(ObstacleModel obstacle, bool masked = false)
    {
        string path = obstacle.type == ObstacleType.Bubble ? BUBBLE_PREFAB : OBSTACLE_FOLDER + obstacle.type;
        System.Type viewType = obstacle.type == ObstacleType.Container ? typeof(ObstacleContainer) : typeof(Obstacle);
        return InitItemView(CreateSpineView<Obstacle>(path, viewType), obstacle, masked);
    }

    public static OutBubbleNozzle CreateOutBubbleNozzle(OutBubbleNozzleModel nozzle, bool masked = false)
    {
        return InitItemView(CreateSpineView<OutBubbleNozzle>(OUT_BUBBLE_NOZZLE_PREFAB, typeof(OutBubbleNozzle)), nozzle, masked);
    }

    public static CurtainView CreateCurtain(CurtainModel curtain)
    {
        return InitItemView(CreateWholeView<CurtainView>(CURTAIN_PREFAB), curtain, false);
    }

    /// <summary>
    /// A view that its prefab carries with its parts (a plank's rollers, nails and slices, a
    /// curtain's shadow); not pooled, as Grid.DestroyItem wants of a view's own object.
    /// </summary>
    private static T CreateWholeView<T>(string path) where T : ItemView
    {
        GameObject go = InstantiatePrefab(path, false, true, false);
        if (go == null)
        {
            go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
        }
        T view = go.GetComponent<T>();
        if (view == null)
        {
            view = go.AddComponent<T>();
        }
        view.pooledObj = go;
        return view;
    }

    public static PlankView CreatePlank(PlankModel plank)
    {
        return InitItemView(CreateWholeView<PlankView>(PLANK_PREFAB), plank, false);
    }

    public static FanView CreateFanView(CellModel cell)
    {
        FanView view = CreateSpineView<FanView>(FAN_PREFAB, typeof(FanView));
        view.InitModel(cell);
        return view;
    }

    public static RoadNodeView CreateRoadNodeView(RoadNodeModel roadNode)
    {
        RoadNodeView view = CreateSpineView<RoadNodeView>(ROAD_NODE_PREFAB, typeof(RoadNodeView));
        view.model = roadNode;
        view.transform.localPosition = new Vector3(roadNode.col, roadNode.row, 0f);
        return view;
    }

    public static DyeRugView CreateDyeRug(DyeRug dyeRug, bool masked = false)
    {
        DyeRugView view = CreateSpineView<DyeRugView>(DYE_RUG_PREFAB, typeof(DyeRugView));
        view.transform.localPosition = new Vector3(dyeRug.pos.col, dyeRug.pos.row, 0f);
        view.model = dyeRug;
        return view;
    }

    public static JamView CreateJamView(CellModel cell, bool masked = false)
    {
        JamView view = CreateSpineView<JamView>(JAM_PREFAB, typeof(JamView));
        view.model = cell;
        view.transform.localPosition = new Vector3(cell.col, cell.row, 0f);
        return view;
    }

    /// <summary>The end of a portal on its cell: entrances and exits have their own art.</summary>
    public static GameObject CreatePortal(CellModel cell)
    {
        GameObject go = CreatePlain(cell.isOutTeleporter ? PORTAL_OUT_PREFAB : PORTAL_IN_PREFAB);
        go.transform.localPosition = new Vector3(cell.col, cell.row, 0f);
        return go;
    }

    /// <summary>An exit; Grid.InitExit places and turns it.</summary>
    public static GameObject CreateExit(CellModel cell)
    {
        return CreatePlain(EXIT_PREFAB);
    }

    /// <summary>
    /// A piece of conveyor belt on pos, turned to carry towards direction; flip mirrors a turn
    /// that goes the other way round; a lowered belt lies under the pieces.
    /// </summary>
    public static GameObject CreateConveyor(string resource, GridPosition pos, Vector2 direction, bool flip, bool lowered)
    {
        GameObject go = CreatePlain(CONVEYOR_FOLDER + resource);
        Transform t = go.transform;
        t.localPosition = new Vector3(pos.col, pos.row, lowered ? 1f : 0f);
        t.localEulerAngles = new Vector3(0f, 0f, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
        t.localScale = new Vector3(flip ? -1f : 1f, 1f, 1f);
        return go;
    }

    /// <summary>
    /// A copy of a level target's piece that flies to the target in the top bar: the view of
    /// element when given, else a piece made from the target's type, kind and colour.
    /// </summary>
    public static GameObject CreateFlyingTargetByTargetModel(TargetModel target, ElementModel element = null)
    {
        ItemView view;
        switch (target.type)
        {
            case ItemType.Addition:
                view = CreateAddition(AdditionModel.Factory.Create((AdditionType)target.subType) ?? AdditionModel.Factory.Create(AdditionType.Tiles));
                break;
            case ItemType.Obstacle:
                view = CreateObstacle(new ObstacleModel((ObstacleType)target.subType, 1, 1, 1, target.color));
                break;
            default:
                view = CreateElement(element ?? new ElementModel((ElementType)target.subType, 0, target.color));
                break;
        }
        return view.gameObject;
    }

    public const string REWARD_ITEM_PREFAB = "UI/RewardItem";
    public const string SYSTEM_AWARD_ITEM_VIEW_PREFAB = "UI/SystemAwardItemView";

    public static ComboAnim CreateComboAnim()
    {
        return InstantiateComponent<ComboAnim>("Level/Grid/ComboAnim");
    }

    public static Sprite CreateGamePropImage(PropsType type)
    {
        return LoadSprite("Icons/Props/" + type);
    }

    public static Sprite CreateStartPropImage(StartPropType type)
    {
        return LoadSprite("Icons/StartProps/" + type);
    }

    /// <summary>The icon of a system item (coins, props, skins …), by its system id.</summary>
    public static Sprite CreateSystemItem(SysteItemType type, object subType)
    {
        return LoadSprite("Icons/SystemItem/" + UserModel.GetSystemId(type, subType));
    }

    /// <summary>The award view of a path, or the plain one (SYSTEM_AWARD_ITEM_VIEW_PREFAB) when the caller names none.</summary>
    public static SystemAwardItemView CreateSystemAwardItemView(string path)
    {
        return InstantiateComponent<SystemAwardItemView>(string.IsNullOrEmpty(path) ? SYSTEM_AWARD_ITEM_VIEW_PREFAB : path);
    }

    /// <summary>A reward under parent: the reward item prefab with the item's icon and amount.</summary>
    public static GameObject CreateRewardItem(SystemAwardItem item, Transform parent)
    {
        GameObject go = InstantiatePrefab(REWARD_ITEM_PREFAB, false);
        if (go == null)
        {
            return null;
        }
        go.transform.SetParent(parent, false);
        Image icon = go.GetComponentInChildren<Image>();
        if (icon != null)
        {
            icon.sprite = CreateSystemItem(item.type, item.subType);
        }
        Text numText = go.GetComponentInChildren<Text>();
        if (numText != null)
        {
            numText.text = item.numToString();
        }
        return go;
    }
}
