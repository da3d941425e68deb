using System;

/// <summary>
/// What PopupPanelManager needs to load and show one popup: its type, its prefab's path, the data
/// the popup reads, how it comes in, what is tracked when it opens and closes, and a callback for
/// when it has been shown.
/// </summary>
public class PopupPanelAnimInfo
{
    public Type popupPanelType;
    public string url;
    public object data;
    public PopupPanelWayType wayType;

    /// <summary>The popup's name in the open and close tracking.</summary>
    public PopupPanelType trackV1;
    /// <summary>The close type (PopupPanelCloseType as an int) or the open type a popup reads.</summary>
    public int trackV3;
    public string trackV4;

    public Action<PopupPanel> onLoadDone;

    public void InvokeOnLoadDone(PopupPanel panel)
    {
        if (onLoadDone != null)
        {
            onLoadDone(panel);
        }
    }
}
