/*
 * Launcher settings menu. A toggle opens and closes a button panel through Animator states, and a
 * background button also closes it. Music and sound toggles write the user's settings and swap
 * on/off icons. Init must run after the user exists. A once-per-second check shows a reminder
 * badge when HopHelpshift reports a new message, and the badge moves between the help and setting
 * containers as the panel opens and closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class LauncherSetting : MonoBehaviour, IEscape
{
    /// <summary>
    /// State hashes are computed once in Awake and replayed from time 0 by ShowButtons.
    /// </summary>
    private int _animHashClosing;
    private int _ainmHashOpening;

    public Toggle btSetting;
    public Toggle btBGM;
    public Toggle btSounds;

    [SerializeField]
    private Animator _animator;
    [SerializeField]
    private GameObject _musicOn;
    [SerializeField]
    private GameObject _musicOff;
    [SerializeField]
    private GameObject _soundOn;
    [SerializeField]
    private GameObject _soundOff;
    [SerializeField]
    private GameObject _bgButton;
    [SerializeField]
    private GameObject _content;
    [SerializeField]
    private GameObject _reminder;
    [SerializeField]
    private Transform _reminderSettingContent;
    [SerializeField]
    private Transform _reminderHelpContent;

    private bool _isReminderShowing;

    static System.Action cvg;

    void Awake()
    {
        gameObject.tag = "IEscape";

        _animHashClosing = Animator.StringToHash("Closing");
        _ainmHashOpening = Animator.StringToHash("Opening");
        
        InitSettingState();

        // Polls every second starting immediately, and OnDestroy cancels it.
        InvokeRepeating("CheckReminder", 0f, 1f);
    }

    void OnDestroy()
    {
        CancelInvoke();
    }

    public void Init()
    {
        // Without a user, nothing is loaded and no listeners are attached. Each successful call
        // adds the listeners again.
        if (GameManager.Instance.User == null)
            return;
        
        // isOn is assigned before the listener is added, so loading the saved value does not call
        // OnMusic from here.
        btBGM.isOn = GameManager.Instance.User.MusicEnabled;
        MusicAble(btBGM.isOn);
        btBGM.onValueChanged.AddListener(OnMusic);

        btSounds.isOn = GameManager.Instance.User.SoundEnabled;
        SoundAble(btSounds.isOn);
        btSounds.onValueChanged.AddListener(OnSound);
    }

    public void Show()
    {
        CurveTemplate curveTemplate = AssetUtility.CreateCurveTemplate("popupJellyCurve_in");
        curveTemplate.info.duration = 0.85f;
        curveTemplate.target = _content.transform;
        curveTemplate.isExecute = true;
    }
    
    void InitSettingState()
    {
        // Forces the closed animation state, unchecks the setting toggle and hides the background
        // button, so the panel starts closed.
        _animator.Play("Closed",0,0f);
        btSetting.isOn = false;
        _bgButton.SetActive(false);
    }

    public void OnBtSettingClick()
    {
        SwitchActiveState(btSounds.isOn);
    }

    void SwitchActiveState(bool playSound = true)
    {
        if (btSetting.isOn)
        {
            ShowButtons(true);
            _bgButton.SetActive(true);
            if (playSound) SoundManager.Instance.SetButtonOn();
        }
        else
        {
            ShowButtons(false);
            _bgButton.SetActive(false);
            if (playSound) SoundManager.Instance.SetButtonOff();
        }
    }

    void ShowButtons(bool show)
    {
        if (show)
        {
            _animator.Play(_ainmHashOpening, 0, 0f);
            SetReminderPos(true);
        }
        else
        {
            _animator.Play(_animHashClosing, 0, 0f);
            SetReminderPos(false);
        }
    }
    
    public void OnSound(bool value)
    {
        GameManager.Instance.User.SoundEnabled = value;
        SoundAble(value);
        // A click sound plays only while sounds are enabled, and OnMusic uses the same check.
        if (btSounds.isOn) SoundManager.Instance.ToggleButtonOn();
    }

    private void SoundAble(bool able)
    {
        _soundOff.SetActive(!able);
        _soundOn.SetActive(able);
    }

    public void OnMusic(bool value)
    {
        GameManager.Instance.User.MusicEnabled = value;
        MusicAble(value);
        if (btSounds.isOn) SoundManager.Instance.ToggleButtonOn();
    }

    private void MusicAble(bool able)
    {
        _musicOff.SetActive(!able);
        _musicOn.SetActive(able);
    }

    public void OnSupport()
    {
        if (HopHelpshift.Instance == null)
        {
            Debug.LogError("HopHelpshift instance is null");
            return;
        }
        if (HopHelpshift.Instance.hasNewMessage)
        {
            HopHelpshift.Instance.ShowConversation();
        }
        else
        {
            HopHelpshift.Instance.ShowFAQs();
        }
    }

    public void OnUserInfo()
    {
        AlertInfo info = new AlertInfo();
        info.escapeEvent = ()=>{};
        info.content = string.Format("Ver:{0}\nDevId:{1}\nFBId:{2}", Application.version, GameManager.Instance.User.devId, GameManager.Instance.User.fbId);
        PopupPanelManager.Current.ShowAlert(PopupPanelType.Alert_UserId,info, AlertType.Close);
    }

    public void OnBGButtonClicked()
    {
        TryCloseSetting();
    }

    bool TryCloseSetting()
    {
        // Turning the toggle off and then calling OnBtSettingClick runs the close path, because
        // SwitchActiveState reads btSetting.isOn.
        if (btSetting.isOn)
        {
            btSetting.isOn = false;
            OnBtSettingClick();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true only when the panel was open and has just been closed, and returns false when
    /// it was already closed.
    /// </summary>
    public bool CanEscape()
    {
        if (TryCloseSetting())
        {
            return true;
        }

        return false;
    }
    
    void CheckReminder()
    {
        // Updates the badge only when the new-message state changes, so false to true activates it
        // once. A missing HopHelpshift instance counts as no message.
        if ((HopHelpshift.Instance != null && HopHelpshift.Instance.hasNewMessage) != _isReminderShowing)
        {
            _isReminderShowing = HopHelpshift.Instance != null && HopHelpshift.Instance.hasNewMessage;
            _reminder.SetActive(_isReminderShowing);
        }
    }

    void SetReminderPos(bool isExtended)
    {
        if (isExtended)
        {
            _reminder.transform.SetParent(_reminderHelpContent);
        }
        else
        {
            _reminder.transform.SetParent(_reminderSettingContent);
        }

        // Resetting the position after reparenting puts the badge at its new container's origin.
        _reminder.transform.localPosition = Vector3.zero;
    }
}
