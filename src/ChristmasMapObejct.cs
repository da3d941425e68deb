/*
 * Switches a map object between skin 0 (normal) and skin 1 (Christmas) in response to Christmas
 * events, and shows or hides its "Skins" child. Awake subscribes five handlers and OnDestroy
 * removes the same five. Progress changes update both the visible skin and the user's stored
 * SkinStatus, while the show-skin event changes only the visible skin. Start sets the child's
 * visibility from ChristmasOverModel.
 */
using UnityEngine;
using QuabeRex;

public class ChristmasMapObejct : MonoBehaviour
{
    /// <summary>
    /// Per-object threshold. With `_progress` 3, progress 3 or 5 selects skin 1 and progress 2
    /// selects skin 0. HideObject instead needs an exact match.
    /// </summary>
    [SerializeField]
    private int _progress = 0;
    private MapEnviromentObject _mapObject;
    private GameObject _skinsObj;

    void Awake()
    {
        EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_START", OnActivityStart);
        EventManager.RegisterEvent<int>("CHRISTMAS_PROGRESS_CHAGNE_EVENT", OnProgressChange);
        EventManager.RegisterEvent<int>("SHOW_CHRISTMAS_SKIN_EVENT", OnShowChristmasSkin);
        //进入剧情的时候，也隐藏对应物体
        EventManager.RegisterEvent<int>("CHRISTMAS_HIDE_TOP_OBJECT_FOR_CUTSCENE_EVENT", HideObject);
        EventManager.RegisterEvent("CHRISTMAS_OVER_CUTSCENE_EVENT", OnActivityEnd);

        // Expects a MapEnviromentObject on the same GameObject; if it is missing, this only logs
        // an error.
        _mapObject = GetComponent<MapEnviromentObject>();
        if (_mapObject == null)
        {
            MTDebug.LogError("The MapEnviromentObject script is not exist!");
        }

        var skinsTran = transform.Find("Skins");
        if(skinsTran == null)
        {
            MTDebug.LogError("child skins is null!");
        }
        else 
        {
            _skinsObj = skinsTran.gameObject;
        }
    }

    /// <summary>
    /// Writes the chosen skin index into the user's SkinStatus for this object's skinId and applies
    /// the same index to the object.
    /// </summary>
    public void OnProgressChange(int progress)
    {
        if(progress >= _progress && _mapObject != null)
        {
            _mapObject.SetSkin(1);
            SkinStatus status = MapManager.Current.User.GetSkinStatus(_mapObject.MapObjectItem.skinId, true);
            status.CurrSkin = 1;
        }
        else 
        {
            // 要先把Christmas皮肤装备成普通状态
            SkinStatus status = MapManager.Current.User.GetSkinStatus(_mapObject.MapObjectItem.skinId, true);
            status.CurrSkin = 0;
            _mapObject.SetSkin(0);
        }
    }

    /// <summary>
    /// Changes only what is shown; the stored SkinStatus is left as it was.
    /// </summary>
    public void OnShowChristmasSkin(int progress)
    {
        if(progress >= _progress && _mapObject != null)
        {
            _mapObject.SetSkin(1);
        }
        else 
        {
            _mapObject.SetSkin(0);
        }   
    }

    //進入剧情的时候，也隐藏对应物体
    private void HideObject(int progress)
    {
        // Only the object whose threshold equals the cutscene's progress is hidden.
        if (progress == _progress)
        {
            gameObject.SetActive(false);
        }
    }

    void OnDestroy()
    {
        EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_START", OnActivityStart);
        EventManager.UnregisterEvent<int>("CHRISTMAS_PROGRESS_CHAGNE_EVENT", OnProgressChange);
        EventManager.UnregisterEvent<int>("SHOW_CHRISTMAS_SKIN_EVENT", OnShowChristmasSkin);
        //進入剧情的时候，也隐藏对应物体
        EventManager.UnregisterEvent<int>("CHRISTMAS_HIDE_TOP_OBJECT_FOR_CUTSCENE_EVENT", HideObject);
        EventManager.UnregisterEvent("CHRISTMAS_OVER_CUTSCENE_EVENT", OnActivityEnd);
    }

    /// <summary>
    /// Events for other activity types are ignored. On start, the Skins child is shown, but the
    /// stored and visible skin are both reset to 0.
    /// </summary>
    private void OnActivityStart(ActivityType type)
    {
        if (type != ActivityType.ChristmasLogin)
        {
            return;
        }
        _skinsObj.SetActive(true);
        //开始时不显示
        SkinStatus status = MapManager.Current.User.GetSkinStatus(_mapObject.MapObjectItem.skinId, true);
        status.CurrSkin = 0;
        _mapObject.SetSkin(0);
    }

    /// <summary>
    /// When the end cutscene finishes, the Skins child is hidden and the object goes back to skin 0
    /// in both storage and display.
    /// </summary>
    private void OnActivityEnd()
    {
        _skinsObj.SetActive(false);
        SkinStatus status = MapManager.Current.User.GetSkinStatus(_mapObject.MapObjectItem.skinId,true);
        status.CurrSkin = 0;
        _mapObject.SetSkin(0);
    }

    void Start()
    {
        // Skins are visible only while NeedShow is true. Afterwards, the MapObject, if present,
        // restores its skin.
        _skinsObj.SetActive(NeedShow());
        var mapObject = GetComponent<MapObject>();
        if (mapObject != null)
        {
            mapObject.RecoverSkin();
        }
    }

    /// <summary>
    /// Returns false when there is no user or the over model counts as played. Because HasPlayed is
    /// true whenever OverTime is 0, skins stay hidden until an over time has been set.
    /// </summary>
    public bool NeedShow() 
    {
        if (QuabeRex.Singleton<GameManager>.Instance.User == null)
        {
            return false;
        }
        ChristmasOverModel dm = QuabeRex.Singleton<GameManager>.Instance.User.GetDataModel<ChristmasOverModel>();
        if (dm.HasPlayed)
        {
            return false;
        }
        return true;
    }
}
