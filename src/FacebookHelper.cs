using Facebook.Unity;
using UnityEngine;

/// <summary>
/// The game's side of Facebook: it starts the SDK (InitUserInfo), says whether the player is
/// logged in, gives the player's picture and records the purchases and levels it is told of with the game's tracker.
/// </summary>
public class FacebookHelper : MonoBehaviour
{
    public const string DEFAULT_HEAD_PORTRAIT = "CharacterInfoHead/HeadIcon_Unkown";

    public bool active;
    public string appId;
    public string nameSpaceName;
    public string appUrlLink;
    public int localCachePicMaxCount;
    public int picTempMaxCount;
    public int picMaxDownloadCount;

    private static FacebookHelper _instance;

    public static FacebookHelper Instance
    {
        get { return _instance; }
    }

    public bool IsLoggedIn
    {
        get { return active && FB.IsInitialized && FB.IsLoggedIn; }
    }

    void Awake()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    /// <summary>Starts the SDK and, when a user is logged in, takes their Facebook id for the player.</summary>
    public void InitUserInfo()
    {
        if (!active)
        {
            return;
        }
        if (!FB.IsInitialized)
        {
            FB.Init();
        }
        if (FB.IsLoggedIn && GameManager.Instance.User != null)
        {
            GameManager.Instance.User.fbId = AccessToken.CurrentAccessToken.UserId;
        }
    }

    /// <summary>
    /// The player's head picture. No Facebook picture is ever downloaded here (the Graph API is
    /// out of reach), so it is the unknown head.
    /// </summary>
    public Sprite GetUserHeadPortrait()
    {
        return Resources.Load<Sprite>(DEFAULT_HEAD_PORTRAIT);
    }

    public void TrackPay(float amount, string currency)
    {
        Tracker.Instance.Track("fbPurchase", amount, currency);
    }

    public void TrackPassLevel(int level)
    {
        Tracker.Instance.Track("fbPassLevel", level);
    }
}
