using QuabeRex;
using UnityEngine;

/// <summary>
/// The marker over a map object whose look the player may choose (its id, the GameObject's name,
/// is the object's skin id). It shows in the map's edit mode while the object is open
/// (IsActiveBase) and has more than one skin (IsActiveInEditerModel); a tap opens the skin panel
/// on it.
/// </summary>
public class MapIndicatorObject : MonoBehaviour
{
    public MapCameraViewPoint _cameraViewPoint;

    [SerializeField]
    private GameObject _contentObj;

    public string id
    {
        get { return name; }
    }

    private void Awake()
    {
        if (_cameraViewPoint == null)
        {
            _cameraViewPoint = GetComponent<MapCameraViewPoint>();
        }
        EventTriggerListener.Get(gameObject).onClick += OnClick;
        EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnStatusUpdate);
    }

    private void OnDestroy()
    {
        EventTriggerListener.Get(gameObject).onClick -= OnClick;
        EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnStatusUpdate);
    }

    public bool IsActiveBase()
    {
        return MapManager.Current != null && SkinConfig.Current.IsActive(id, MapManager.Current.User);
    }

    public bool IsActiveInEditerModel()
    {
        return SkinConfig.Current.CanEdit(id);
    }

    /// <summary>Shows the marker when the map is in edit mode and the object can be edited.</summary>
    public void Reset()
    {
        bool show = HopEnvController.Current != null && HopEnvController.Current.Status == HopEnvStatus.Editer
            && IsActiveBase() && IsActiveInEditerModel();
        if (_contentObj != null)
        {
            _contentObj.SetActive(show);
        }
    }

    private void OnStatusUpdate(HopEnvStatus status)
    {
        Reset();
    }

    private void OnClick(GameObject go)
    {
        if (HopEnvController.Current == null || HopEnvController.Current.Status != HopEnvStatus.Editer
            || !IsActiveBase() || !IsActiveInEditerModel())
        {
            return;
        }
        int curr = MapManager.Current.User.GetSkinStatus(id, true).CurrSkin;
        EventManager.ExecuteEvent<string, SkinCustomizePanelEntry, int, bool>(SkinCustomizePanel.UpdateEditerSkinEvent, id, SkinCustomizePanelEntry.Editer, curr, true);
    }
}
