/*
 * Switches a map object between its normal skin (index 0) and its Halloween skin (index 1), and
 * shows or hides its "Skins" child for the Halloween activity. Awake caches the components and
 * subscribes to activity and progress events. Start applies the first visibility, and OnDestroy
 * unsubscribes with the same keys. Progress events compare the reported period and progress with
 * the serialized threshold. OnProgressChange also records the chosen skin in the user's skin
 * status, while OnShowHalloweenSkin changes only the visual.
 */
using UnityEngine;
using QuabeRex;

public class HalloweenMapObejct : MonoBehaviour
{
    /// <summary>
    /// Threshold pair compared lexicographically: period first, then progress within the same
    /// period.
    /// </summary>
    [SerializeField]
    private int _period = 0;
    [SerializeField]
    private int _progress = 0;

    private MapEnviromentObject _mapObject;
    private GameObject _skinsObj;

    void Awake()
    {
        // Event keys must match the ones in OnDestroy exactly, or these handlers stay registered
        // after this object is destroyed.
        EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_START", OnActivityStart);
        EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityEnd);        
        EventManager.RegisterEvent<int, int>("HALLOWEEN_PROGRESS_CHAGNE_EVENT", this.OnProgressChange);
        EventManager.RegisterEvent<int, int>("SHOW_HALLOWEEN_SKIN_EVENT", this.OnShowHalloweenSkin);

        _mapObject = GetComponent<MapEnviromentObject>();
        if (_mapObject == null)
        {
            MTDebug.LogError("The MapEnviromentObject script is not exist!");
        }

        // Find with a plain name searches only the direct children of this transform, not deeper
        // descendants.
        var skins = this.transform.Find("Skins");
        if(skins == null)
        {
            MTDebug.LogError("child skins is null!");
        }
        else
        {
            _skinsObj = skins.gameObject;
        }
    }

    public void OnProgressChange(int period, int progress)
    {
      // Example with _period 2 and _progress 3: (2,5) and (3,0) select skin 1, while (2,2) and
      // (1,9) select skin 0. The saved CurrSkin is set to the same index as the visual skin.
      if((period > _period || (period == _period && progress >= _progress)) && _mapObject != null)
        {
            _mapObject.SetSkin(1);
            var skin = MapManager.Current.User.GetSkinStatus(_mapObject.MapObjectItem.skinId, true);
            skin.CurrSkin = 1;
        }
        else
        {
            var skin = MapManager.Current.User.GetSkinStatus(_mapObject.MapObjectItem.skinId, true);
            skin.CurrSkin = 0;
            _mapObject.SetSkin(0);
        }       
    }

    public void OnShowHalloweenSkin(int period, int progress)
    {
        // Same threshold test as OnProgressChange, but nothing is written to the user's skin
        // status, so the change is visual only.
        if ((period > _period || (period == _period && progress >= _progress)) && _mapObject != null)
        {
            _mapObject.SetSkin(1);
        }
        else
        {            
            _mapObject.SetSkin(0);
        }
    }

    void OnDestroy()
    {
        EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_START", OnActivityStart);
        EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityEnd);
        EventManager.UnregisterEvent<int, int> ("HALLOWEEN_PROGRESS_CHAGNE_EVENT", this.OnProgressChange);
        EventManager.UnregisterEvent<int, int>("SHOW_HALLOWEEN_SKIN_EVENT", this.OnShowHalloweenSkin);
    }

    private void OnActivityStart(ActivityType type)
    {
        if (type != ActivityType.Halloween_Event_A) return;
        _skinsObj.SetActive(NeedShow());        
    }

    private void OnActivityEnd(ActivityType type)
    {
        if (type != ActivityType.Halloween_Event_A) return;
        _skinsObj.SetActive(NeedShow());

        // Closing the activity forces the normal skin both visually and in the saved status,
        // whatever the progress.
        var skin = MapManager.Current.User.GetSkinStatus(_mapObject.MapObjectItem.skinId, true);
        skin.CurrSkin = 0;
        _mapObject.SetSkin(0);
    }

    void Start ()
    {
        _skinsObj.SetActive(NeedShow());
        var mapObj = GetComponent<MapObject>();
        if (mapObj != null)
            mapObj.RecoverSkin();
    }

    public bool NeedShow()
    {
        // Skins are visible only when a user exists, the activity resources are ready and the
        // current period passes IsOpened2TimeUp; any failed check hides them.
        if (GameManager.Instance.User == null) return false;
        //资源还没好
        if (!ActivityManager.Instance.GetIsResReady(ActivityType.Halloween_Event_A))
            return false;

        if (!ActivityManager.IsOpened2TimeUp(ActivityManager.Instance.GetPeriod(ActivityType.Halloween_Event_A)))
            return false;
        return true;
    }
}
