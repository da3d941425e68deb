/*
 * Switches to a chosen map behind the loading screen, keeping the map name until the loading tips
 * call ChangeMap.
 */
using UnityEngine;
using QuabeRex;

public class MapUIMaps : MapUIBase
{
    string _targetMapName = string.Empty;

    public void OnClickMapBtn(string mapName)
    {
        _targetMapName = mapName;
        LoadingTips.Instance.Show(true, ChangeMap, LoadingAnimBase.LoadingAnimType.LoadingAnim);
    }

    void ChangeMap()
    {
        HopEnvController.Current.ChangeMap(_targetMapName);
    }
}
