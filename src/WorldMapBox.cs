using UnityEngine;

/// <summary>
/// The world map: a button for each home map (house, island, downtown) that takes the player there
/// when the map is open to them; the map the player stands on is marked.
/// </summary>
public class WorldMapBox : PopupPanel
{
    [SerializeField]
    private GameObject _houseMark;
    [SerializeField]
    private GameObject _islandMark;
    [SerializeField]
    private GameObject _downtownMark;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        MapType current = GameManager.Instance.User.CurrentMap;
        _houseMark.SetActive(current == MapType.House);
        _islandMark.SetActive(current == MapType.Island);
        _downtownMark.SetActive(current == MapType.Downtown);
    }

    public void OnHouseClick()
    {
        GoTo(MapType.House);
    }

    public void OnIslandClick()
    {
        GoTo(MapType.Island);
    }

    public void OnDowntownClick()
    {
        GoTo(MapType.Downtown);
    }

    private void GoTo(MapType map)
    {
        if (map == GameManager.Instance.User.CurrentMap)
        {
            OnClose();
            return;
        }
        if (!HopEnvController.Current.CanEnterMap(map.ToString(), true))
        {
            return;
        }
        PopupPanelManager.Current.HideWorldMap(this, PopupPanelCloseType.Goto);
        HopEnvController.Current.ChangeMap(map.ToString());
    }

    public void OnClose()
    {
        PopupPanelManager.Current.HideWorldMap(this, PopupPanelCloseType.Close);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        OnClose();
        return true;
    }
}
