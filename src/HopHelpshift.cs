/*
 * Wraps the Helpshift SDK as a persistent singleton. Awake publishes Instance and subscribes to
 * the quit and device-id events. Start installs the SDK, registers its delegates and asks for the
 * unread count. Each Show method first pushes the current language and player identity to the SDK,
 * then opens the screen. The lowercase public methods receive SDK callbacks through the game
 * object name given at install, and they keep hasNewMessage in step with unread counts and
 * conversation events.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Facebook.Unity;
using Helpshift;
using QuabeRex;
using UnityEngine;
using Object = UnityEngine.Object;

public class HopHelpshift : MonoBehaviour
{
    /// <summary>
    /// Assigned in every Awake, so the most recently awoken instance wins.
    /// </summary>
    public static HopHelpshift Instance;
    HelpshiftSdk _support;
    /// <summary>
    /// Language codes as LangConfig reports them. Only these show the contact-us option, and "zh"
    /// and "cn" are converted for the SDK in UpdateSDKLang.
    /// </summary>
    private List<string> _langsSupportContactUs;
    /// <summary>
    /// Set from unread-count callbacks and cleared when a conversation starts or ends.
    /// </summary>
    public bool hasNewMessage = false;

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
        
        // Each registration here is paired with an unregister in OnDestroy.
        QuabeRex.EventManager.RegisterEvent(QuabeRex.Singleton<GameManager>.EVT_APPLICATION_WILL_QUIT, OnApplicationWillQuit);
        EventManager.RegisterEvent<string>(UserModel.DEVIDChangeEvent, DeviceIdChanged);

        _langsSupportContactUs = new List<string>()
        {
            "en",
            "zh",
            "ja",
            "de",
            "cn"
        };
    }

    void OnDestroy()
    {
        QuabeRex.EventManager.UnregisterEvent(QuabeRex.Singleton<GameManager>.EVT_APPLICATION_WILL_QUIT, OnApplicationWillQuit);
        EventManager.UnregisterEvent<string>(UserModel.DEVIDChangeEvent, DeviceIdChanged);
    }

    // 当设备ID发生变化，更新Helpshift中的设备ID
    private void DeviceIdChanged(string id)
    {
        // An empty id is ignored by SetIndentifier, so the previous identifier stays in the SDK.
        SetIndentifier(id);
    }

    void Start()
    {
        //initialize helpshift       
        _support = HelpshiftSdk.getInstance();
        Dictionary<string, object> config = new Dictionary<string, object>();
        config.Add("unityGameObject", "HopHelpshift"); //we need this to recieve callbacks from sdk.
        config.Add("requireEmail", "no");
        config.Add("enableInAppNotification", "yes");
        _support.install("YOUR_HELPSHIFT_API_KEY", "YOUR_HELPSHIFT_DOMAIN", "YOUR_HELPSHIFT_APP_ID", config);
        _support.registerDelegates();
        // The answer arrives later through didReceiveUnreadMessagesCount.
        _support.requestUnreadMessagesCount(true);
    }

    public void OnApplicationWillQuit()
    {
        if (_support != null)
            _support.onApplicationQuit();
    }

    public bool IsCanContactUs()
    {
        string lang = LangConfig.Current.CurLangCode;
        return _langsSupportContactUs.Contains(lang);
    }

    private void UpdateSDKLang()
    {
        string lang = LangConfig.Current.CurLangCode;
        // Example: "cn" becomes "zh_CN", "zh" becomes "zh_TW", and "en" is passed unchanged.
        if (lang == "zh")
        {
            lang = "zh_TW";
        }
        else if (lang == "cn")
        {
            lang = "zh_CN";
        }
        _support.setSDKLanguage(lang);
    }

    /// <summary>
    /// Has side effects besides building the options: it sets the SDK language and the player name
    /// before any FAQ screen opens.
    /// </summary>
    private Dictionary<string, object> SetFAQEnvironment()
    {
        UpdateSDKLang();
        if (Singleton<GameManager>.Instance != null && Singleton<GameManager>.Instance.User != null)
        {
            // The Facebook name is preferred, with a fallback to the in-game player name when it
            // is null or empty.
            var name = string.IsNullOrEmpty(Singleton<GameManager>.Instance.User.FbName) ? Singleton<GameManager>.Instance.User.PlayerName : Singleton<GameManager>.Instance.User.FbName;
            SetNameAndEmail(name, string.Empty);
        }

        Dictionary<string, object> searchInFields = new Dictionary<string, object>();
        string lang = LangConfig.Current.CurLangCode;
        if (_langsSupportContactUs.Contains(lang))
        {
            // Example: with "ja" the contact option appears after reading FAQs, while a language
            // outside the list gets "never".
            searchInFields.Add("enableContactUs", "after_viewing_faqs");
        }
        else
        {
            searchInFields.Add("enableContactUs", "never");
        }
        return searchInFields;
    }

    public void ShowFAQs()
    {
        _support.showFAQs(SetFAQEnvironment());
    }
    public void ShowSingleFAQ(string questionPublishId)
    {
        _support.showSingleFAQ(questionPublishId, SetFAQEnvironment());
    }
    public void ShowFAQSection(string sectionPublishId)
    {
        _support.showFAQSection(sectionPublishId, SetFAQEnvironment());
    }

    public void ShowConversation()
    {
        UpdateSDKLang();
        if (Singleton<GameManager>.Instance != null && Singleton<GameManager>.Instance.User != null)
        {
            var name = string.IsNullOrEmpty(Singleton<GameManager>.Instance.User.FbName) ? Singleton<GameManager>.Instance.User.PlayerName : Singleton<GameManager>.Instance.User.FbName;
            SetNameAndEmail(name, string.Empty);
            // The conversation path also sets the device id as the user identifier, which the FAQ
            // path does not.
            SetIndentifier(Singleton<GameManager>.Instance.User.devId);
        }

        Dictionary<string, object> config = new Dictionary<string, object>();
        _support.showConversation(config);
    }

    public void SetNameAndEmail(string name, string email)
    {
        _support.setNameAndEmail(name, email);
    }

    public void SetIndentifier(string id)
    {
        if (!string.IsNullOrEmpty(id))
        {
            _support.setUserIdentifier(id);
        }
    }

    /// <summary>
    /// Sends the level, Facebook id, device id and optional tags to the SDK. Fields stay empty
    /// strings when no user exists.
    /// </summary>
    public void updateMetaData(string nothing)
    {
        // 需要发送以下参数给Helpshift
        // level
        // fbid
        // devid
        Dictionary<string, object> config = new Dictionary<string, object>();
        int level = 0;
        string levelStr = string.Empty;
        string fbid = string.Empty;
        bool paid = false;
        string deviceIdentify = string.Empty;
        if (Singleton<GameManager>.Instance.User != null)
        {
            level = Singleton<GameManager>.Instance.User.CurrMaxLevel;
            levelStr = level.ToString();

            // In bonus mode the bonus level replaces the max level, both in the text (for example
            // "BONUS:7") and in the level thresholds below.
            if (BonusDataManager.Instance != null && BonusDataManager.Instance.isBonus)
            {
                level = BonusDataManager.Instance.GetBonusLevel();
                levelStr = "BONUS:" + level;
            }

            fbid = Singleton<GameManager>.Instance.User.fbId;
            paid = Singleton<GameManager>.Instance.User.HasPurchased();
            deviceIdentify = Singleton<GameManager>.Instance.User.devId;
            
        }
        
        config.Add("level", levelStr);
        config.Add("fbid", fbid);
        config.Add("devid", deviceIdentify);
        List<string> tags = new List<string>();
        if (paid) tags.Add("dalao");  // 付费

        // Most tags depend only on the first byte of the MD5 hash of the device id, so a device
        // gets the same tags on every call. The random "active" tag is the exception.
        if (!string.IsNullOrEmpty(deviceIdentify))
        {
            try
            {
                MD5CryptoServiceProvider md5Provider = new MD5CryptoServiceProvider();
                byte[] md5Data = md5Provider.ComputeHash(new UTF8Encoding().GetBytes(deviceIdentify));
                if (md5Data != null && md5Data.Length > 0)
                {
                    // Example: with a first byte of 210 and level 150 the tag "daye" is added.
                    // With a first byte of 110 and level 60 the tag "vip" is added.
                    byte firstByte = md5Data[0];
                    if (firstByte < 13) tags.Add("paid");
                    if (level > 100 && firstByte > 200) tags.Add("daye");  // 等级大于100且为大爷
                    if (level > 50 && firstByte > 100 && firstByte < 120) tags.Add("vip");  // 等级大于50且为VIP
                    if (UnityEngine.Random.Range(0, 100) > 80) tags.Add("active");  // 19%的概率为活跃
                }
            }
            catch (System.Exception e)
            {
                // If hashing throws, the metadata is still sent, carrying whatever tags were
                // already collected.
                MTDebug.LogError(e.StackTrace);
            }
        }

        // The hs-tags key is omitted when no tag was added.
        if (tags.Count > 0)
        {
            config.Add("hs-tags", tags.ToArray());
        }
        _support.updateMetaData(config);
    }

    public void helpshiftSessionBegan(string message)
    {
        // Pushes the player name and device id at the start of each SDK session, whichever screen
        // opened it.
        if (Singleton<GameManager>.Instance != null && Singleton<GameManager>.Instance.User != null)
        {
            var name = string.IsNullOrEmpty(Singleton<GameManager>.Instance.User.FbName) ? Singleton<GameManager>.Instance.User.PlayerName : Singleton<GameManager>.Instance.User.FbName;
            SetNameAndEmail(name, string.Empty);
            SetIndentifier(Singleton<GameManager>.Instance.User.devId);
        }
    }

    public void helpshiftSessionEnded(string message)
    {
        _support.requestUnreadMessagesCount(false);
    }

    // Callback for the alert to rate app event
    public void alertToRateAppAction(string result)
    {
    }

    public void didReceiveNotificationCount(string count)
    {
    }

    // Callback for when new message notifications are received
    public void didReceiveInAppNotificationCount(string count)
    {
        int result = 0;
        // A count that fails to parse leaves result at 0, which clears the flag.
        int.TryParse(count, out result);
        hasNewMessage = result > 0;
    }

    public void conversationEnded()
    {
        hasNewMessage = false;
    }

    public void didReceiveUnreadMessagesCount(string count)
    {
        int result = 0;
        int.TryParse(count, out result);
        hasNewMessage = result > 0;
    }

    public void didCheckIfConversationActive(string active)
    {
    }

    public void newConversationStarted(string message)
    {
        hasNewMessage = false;
    }

    public void userRepliedToConversation(string newMessage)
    {
    }

    // Callback for CSAT survey completion
    public void userCompletedCustomerSatisfactionSurvey(string json)
    {
    }

    void OnApplicationPause(bool pause)
    {
        // On each resume, the unread count is requested again so hasNewMessage is refreshed.
        if (!pause) //App resume events
        {
            if (_support != null)
                _support.requestUnreadMessagesCount(true);
        }
    }
}
