using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Celebrates a finished room (data: the area key) with a picture of it: the screenshot handed
/// over in screenShot when there is one.
/// </summary>
public class RoomCompeleteBox : PopupPanel
{
    public static Texture2D screenShot;

    [SerializeField]
    private RawImage _photo;
    [SerializeField]
    private Text _title;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        string areaKey = _popupPanelAnimInfo.data as string;
        _photo.texture = screenShot;
        _photo.gameObject.SetActive(screenShot != null);
        _title.text = string.IsNullOrEmpty(areaKey) ? string.Empty : LangConfig.Current.GetLangByKey("area.name." + areaKey);
    }

    public void OnClose()
    {
        screenShot = null;
        PopupPanelManager.Current.HideRoomCompeleteBox(this);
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
