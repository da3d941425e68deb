using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The map's settings: sound and music switches, the language setting and the game's version.
/// </summary>
public class SettingBox : PopupPanel
{
    [SerializeField]
    private Toggle _sound;
    [SerializeField]
    private Toggle _music;
    [SerializeField]
    private Text _version;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        UserModel user = GameManager.Instance.User;
        _sound.isOn = user.SoundEnabled;
        _music.isOn = user.MusicEnabled;
        _version.text = CommonConfig.GameVersion;
    }

    public void OnSound(bool value)
    {
        GameManager.Instance.User.SoundEnabled = value;
    }

    public void OnMusic(bool value)
    {
        GameManager.Instance.User.MusicEnabled = value;
    }

    public void OnLanguageClick()
    {
        PopupPanelManager.Current.HideSettingBox(this, PopupPanelCloseType.Goto);
        PopupPanelManager.Current.ShowLanguageSettingBox();
    }

    public void OnClose()
    {
        PopupPanelManager.Current.HideSettingBox(this, PopupPanelCloseType.Close);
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
