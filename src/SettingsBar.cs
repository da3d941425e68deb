using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The settings button of a level: it opens a menu with the sound and music switches and the quit
/// button; touching the overlay around the menu closes it. After a win the bar goes away.
/// </summary>
public class SettingsBar : MonoBehaviour
{
    public static SettingsBar Current { get; private set; }

    [SerializeField]
    private GameObject _menu;
    [SerializeField]
    private GameObject _overlay;
    [SerializeField]
    private Toggle _sound;
    [SerializeField]
    private Toggle _music;

    private void Awake()
    {
        Current = this;
    }

    private void OnDestroy()
    {
        if (Current == this)
        {
            Current = null;
        }
    }

    private void Start()
    {
        UserModel user = GameManager.Instance.User;
        if (user != null)
        {
            _sound.isOn = user.SoundEnabled;
            _music.isOn = user.MusicEnabled;
        }
        SetMenuOpen(false);
    }

    public void OnSettingClick()
    {
        SetMenuOpen(!_menu.activeSelf);
    }

    public void OnTouchOverlay()
    {
        SetMenuOpen(false);
    }

    public void OnLevelWin()
    {
        SetMenuOpen(false);
        gameObject.SetActive(false);
    }

    public void OnSound(bool value)
    {
        GameManager.Instance.User.SoundEnabled = value;
    }

    public void OnMusic(bool value)
    {
        GameManager.Instance.User.MusicEnabled = value;
    }

    public void OnQuitClick()
    {
        SetMenuOpen(false);
        LevelController.Current.UserChoseQuitLevel();
    }

    private void SetMenuOpen(bool open)
    {
        _menu.SetActive(open);
        _overlay.SetActive(open);
    }
}
