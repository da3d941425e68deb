/*
 * Holds the consent state in static fields shared by every caller: a user type from outside and
 * the player's consent status. Both are saved to PlayerPrefs and loaded once by Init. Changes made
 * through the private setters raise EventManager events, while LoadData writes the fields directly
 * and raises none. Approved and blockLaunch are derived from the two values. TryOpenConsentUI
 * shows the dialog only while consent is needed and still unknown.
 */
using UnityEngine;

using QuabeRex;

public class GDPRManager : MonoBehaviour
{
    public GDPRConsentUI consentUI;
    public GDPRPrivacyUI privacyUI;
    public GDPRServiceUI serviceUI;

    /// <summary>
    /// Saved alongside the choices; a lower saved version sends consent back to Unknown on load.
    /// </summary>
    const int TERM_VERSION = 1;

    static GDPRConsentStatus _consentStatus;
    static GDPRUserType _userType;
    static bool _inited = false;

    public static GDPRManager instance;

	/// <summary>
	/// Raises the change event only when the value actually changes.
	/// </summary>
	static GDPRConsentStatus consentStatus
	{
        set
        {
            if (_consentStatus != value)
            {
                _consentStatus = value;

                EventManager.ExecuteEvent(EVENT_CONSENT_STATUE_CHANGE);
            }
        }
	}

	static GDPRUserType userType
	{
        set
        {
            if (_userType != value)
            {
                _userType = value;

                EventManager.ExecuteEvent(EVENT_USERTYPE_CHANGE);
            }
        }
	}

    public static bool Approved
    {
        get
        {
            // True when no consent is needed, or when it is needed and was given; an Unknown user
            // type is never approved.
            return
                _userType == GDPRUserType.DontShowConsent ||
                (_userType == GDPRUserType.ShowConsent && _consentStatus == GDPRConsentStatus.Agree);
        }
    }

    public bool blockLaunch
    {
        get
        {
            return needToShowConsentDialog;
        }
    }

    bool needToShowConsentDialog
    {
        get
        {
            return _userType == GDPRUserType.ShowConsent && _consentStatus == GDPRConsentStatus.Unknown;
        }
    }

	/// <summary>
	/// Disabling the component stops its Update calls, and all three views start hidden until
	/// opened.
	/// </summary>
	void Awake ()
    {
        enabled = false;
        instance = this;
        consentUI.gameObject.SetActive(false);
        privacyUI.gameObject.SetActive(false);
        serviceUI.gameObject.SetActive(false);
        Init();
    }

    /// <summary>
    /// Loads the saved state at most once per run, whether it is reached from Awake or called
    /// directly.
    /// </summary>
    public static void Init()
    {
        if (!_inited)
        {
            _inited = true;
            LoadData();
        }
    }

    public void TryOpenConsentUI()
    {
        if (needToShowConsentDialog)
        {
            consentUI.OpenView();
        }
    }

    public static void OnReceiveUserType(GDPRUserType userType)
    {
        // Acts only while both values are still unknown, so later calls are ignored after a type
        // has been recorded.
        if (_userType == GDPRUserType.Unknown && _consentStatus == GDPRConsentStatus.Unknown)
        {
            if (userType == GDPRUserType.ShowConsent)
            {
                Tracker.Instance.TrackGDPRStatus((int)GDPRFlag.EU);
            }
            else if (userType == GDPRUserType.DontShowConsent)
            {
                Tracker.Instance.TrackGDPRStatus((int)GDPRFlag.NotEU);
            }
            else if (userType == GDPRUserType.Unknown)
            {
                Tracker.Instance.TrackGDPRStatus((int)GDPRFlag.Error);
            }

            // Qualified with the class name so the assignment goes to the static property, which
            // raises the change event, and not to the parameter of the same name.
            GDPRManager.userType = userType;
            SaveData();
        }
    }

    public void OnAgreeConsent()
    {
        consentStatus = GDPRConsentStatus.Agree;
        SaveData();

        // The ad SDK is told about consent only after the choice has been saved.
        MaxSdkAndroid.SetHasUserConsent(true);
    }

    public void Release()
    {
        Destroy(gameObject);
        instance = null;
    }

    static void SaveData()
    {
        PlayerPrefs.SetInt("GDPR.consentStatus", (int)_consentStatus);
        PlayerPrefs.SetInt("GDPR.userType", (int)_userType);
        PlayerPrefs.SetInt("GDPR.termVersion", TERM_VERSION);
        PlayerPrefs.Save();
    }

    static void LoadData()
    {
        _consentStatus = (GDPRConsentStatus)PlayerPrefs.GetInt("GDPR.consentStatus", (int)GDPRConsentStatus.Unknown);
        _userType = (GDPRUserType)PlayerPrefs.GetInt("GDPR.userType", (int)GDPRUserType.Unknown);
        int version = PlayerPrefs.GetInt("GDPR.termVersion", 0);

        // A consent answer without a known user type is discarded.
        if (_userType == GDPRUserType.Unknown && _consentStatus != GDPRConsentStatus.Unknown)
        {
            _consentStatus = GDPRConsentStatus.Unknown;
        }

        // For example, data saved with version 0 while TERM_VERSION is 1 makes the dialog needed
        // again.
        if (version < TERM_VERSION && _consentStatus != GDPRConsentStatus.Unknown)
        {
            _consentStatus = GDPRConsentStatus.Unknown;
        }
    }

    public const string EVENT_USERTYPE_CHANGE = "GDPRManager_EVENT_USERTYPE_CHANGE";
    public const string EVENT_CONSENT_STATUE_CHANGE = "GDPRManager_EVENT_CONSENT_STATUE_CHANGE";
}
