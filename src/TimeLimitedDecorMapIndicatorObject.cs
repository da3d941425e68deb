/*
 * Clickable marker for one decor task in the activity house map, identified by its GameObject
 * name. Awake wires the click handler and the UIElementEffect onto the content object, starts the
 * marker hidden, subscribes to camera zoom updates, and fills the editor icon, inspiration icon
 * and task cost. SetActive then shows or hides the content and collider. A click in the
 * TimeLimitedDecorMap status is forwarded to TimeLimitedDecorMapController as either a task or a
 * clean task. The marker's scale follows the camera zoom between the shared static minScale and
 * maxScale.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class TimeLimitedDecorMapIndicatorObject : MonoBehaviour {
    [SerializeField]
    private GameObject _contentObj;
    [SerializeField]
    private Collider _collider;
    /// <summary>
    /// Selects which controller call a click makes: FinishCleanTask when true, FinishTask
    /// otherwise.
    /// </summary>
    public bool IsCleanTask = false;

    public string id;
    [SerializeField]
    private Image _editorIcon;
    [SerializeField]
    private Image _inspirationIcon;
    [SerializeField]
    private Text _gainTaskCostNum;

    public MapCameraViewPoint ViewPoint
    {
        get
        {
            if (_cameraViewPoint == null)
            {
                _cameraViewPoint = GetComponent<MapCameraViewPoint>();
            }
            return _cameraViewPoint;
        }
    }
    public MapCameraViewPoint _cameraViewPoint;
    public UIElementEffect _UIElementEffect;
    private NoticeBubble _noticeBubble;
    public static float minScale = 1f;
    public static float maxScale = 2f;

    private bool _isActive = false;

    public bool IsActive { get { return _isActive; } }
    void Awake()
    {
        // The object name is the task id used for the cost lookup, the config lookup and the
        // controller calls.
        id = gameObject.name;
        EventTriggerListener.Get(gameObject).onClick += OnClick;
        _UIElementEffect = GetComponent<UIElementEffect>();
        _UIElementEffect.effectView = _contentObj.transform;
        if (_collider == null)
        {
            // Falls back to the first Collider on this object or its children when none is
            // assigned.
            _collider = GetComponentInChildren<Collider>();
        }
        _UIElementEffect.TryDefaultSelectedAction();
        _UIElementEffect.effectView.gameObject.SetActive(false);
        EventManager.RegisterEvent(MapCamera.OrthographicUpdateEvent, OnOrthographicUpdate);

        // Starts hidden; the content and collider stay off until SetActive(true) is called.
        SetActive(false);

        id = name;
        InitIconDisplay();
    }


    private void OnEnable()
    {
        SetTextContent();
    }

    private void SetTextContent()
    {
        if (_gainTaskCostNum != null)
        {
            // A cost of 0 leaves the text as it is, so the prefab's text stays.
            int cost = TimeLimitedDecorMapController.Current.GetTaskCostNum(id);
            if (cost != 0)
            {
                _gainTaskCostNum.text = cost.ToString();
            }
        }
    }

    private void InitIconDisplay()
    {
        if (_editorIcon != null)
        {
            SetEditorIcon();
        }

        if (_inspirationIcon != null)
        {
            _inspirationIcon.sprite = AssetUtility.CreateEditorViewIcon("InspirationIcon");
        }

        SetTextContent();
    }


    private void SetEditorIcon()
    {
        TimeLimitedDecorHouseUserDataModel userTimeLimitedDecorMapDataModel = Singleton<GameManager>.Instance.User.GetDataModel<TimeLimitedDecorHouseUserDataModel>();
        // House info is looked up by the current map id, so the icon resolves only while that
        // house's map is current.
        TimeLimitedDecorHouseInfo info = userTimeLimitedDecorMapDataModel.GetHouseInfo(Singleton<GameManager>.Instance.User.CurrentMap.ToString());
        if (info == null)
        {
            MTDebug.LogError(string.Format("[TimeLimitedDecorMapIndicatorObject]当前地图{0}，在TimeLimitedDecorHouseUserDataModel里找不到对应的房间信息", Singleton<GameManager>.Instance.User.CurrentMap.ToString()));
            return;
        }

        TimeLimitedDecorActivityObjConfItem configItem = info.GetObjConfItem(id);
        if (configItem != null)
        {
            if (string.IsNullOrEmpty(configItem.editorIcon))
            {
                Dictionary<int, SkinInfoItem> skinGroupItem = SkinConfig.Current.GetSkinInfoItemsBySkinID(id);
                if (skinGroupItem.Count == 0)
                {
                    MTDebug.LogError("The skinGroupId is not exist! id : " + id);
                    return;
                }

                // With no editorIcon in the object config, the skin config's entry under key 0
                // supplies the icon.
                _editorIcon.sprite = AssetUtility.CreateEditorViewIcon(skinGroupItem[0].editorIcon);
                _editorIcon.SetNativeSize();
            }
            else
            {
                _editorIcon.sprite = AssetUtility.CreateEditorViewIcon(configItem.editorIcon);
                _editorIcon.SetNativeSize();
            }
        }
        else
        {
            MTDebug.LogError("[TimeLimitedDecorMapIndicatorObject]找不到当前id对应的TimeLimitedDecorActivityObjConfItem配置，id : " + id);
        }
    }

    void OnDestroy()
    {
        EventManager.UnregisterEvent(MapCamera.OrthographicUpdateEvent, OnOrthographicUpdate);
    }

    /// <summary>
    /// Unity also calls a public method named Reset in the editor when the component is added or
    /// reset; here it only hides the effect view.
    /// </summary>
    public void Reset()
    {
        if (_UIElementEffect != null && _UIElementEffect.effectView != null)
        {
            _UIElementEffect.effectView.gameObject.SetActive(false);
        }
    }

    public void OnOrthographicUpdate()
    {
        if (MapManager.Current != null)
        {
            // Linear scale between minScale and maxScale: with the defaults 1 and 2, a size
            // percent of 0.5 gives 1.5, and 0 gives 1.
            transform.localScale = Vector3.one * ((maxScale - minScale) * MapManager.Current.mapCamera.CurrOrthographicSizePercent() + minScale);
        }
    }

    public void SetActive(bool active)
    {

        _isActive = active;

        // Stops a stored notice bubble only if it targets this marker's effect view, then forgets
        // it.
        if (_noticeBubble != null && _noticeBubble.target == _UIElementEffect.effectView.gameObject)
        {
            _noticeBubble.Stop();
        }
        _noticeBubble = null;

        if (_contentObj != null)
        {
            _contentObj.SetActive(active);
        }
        if (_collider != null)
        {
            // The collider's GameObject is toggled together with the content.
            _collider.gameObject.SetActive(active);
        }
    }

    void OnClick(GameObject obj)
    {
        if (TimeLimitedDecorMapController.Current == null)
        {
            return;
        }

        // Clicks outside the TimeLimitedDecorMap environment status do nothing.
        if (HopEnvController.Current.Status != HopEnvStatus.TimeLimitedDecorMap)
        {
            return;
        }

        if (!IsCleanTask)
        {
            TimeLimitedDecorMapController.Current.FinishTask(id);
        } else {
            TimeLimitedDecorMapController.Current.FinishCleanTask(id);
        }
    }

    #region Editor

    /// <summary>
    /// Editor context-menu helper that fills empty references from children named Content,
    /// EditorIcon, Num and InspirationIcon and the first BoxCollider below this object.
    /// </summary>
    [ContextMenu("自动挂载引用")]
    public void AutoAddReference()
    {
        if (_contentObj == null)
        {
            _contentObj = transform.Find("Content").gameObject;
        }

        if (_collider == null)
        {
            _collider = GetComponentInChildren<BoxCollider>();
        }

        if (_contentObj == null)
        {
            MTDebug.LogError("The contentObj is null!");
            return;
        }

        if (_editorIcon == null)
        {
            _editorIcon = _contentObj.transform.Find("EditorIcon").GetComponent<Image>();
        }

        if (_gainTaskCostNum == null)
        {
            _gainTaskCostNum = _contentObj.transform.Find("Num").GetComponent<Text>();
        }

        if (_inspirationIcon == null)
        {
            _inspirationIcon = _contentObj.transform.Find("InspirationIcon").GetComponent<Image>();
        }
    }
    #endregion
}
