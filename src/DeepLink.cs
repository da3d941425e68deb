/*
 * Reads a link from the Android activity, or the cached one, and parses it as a Uri. http and
 * https links must match one host and an exact path; custom-scheme links are routed by host. Both
 * go to a Helpshift FAQ, award-key or user-data-upload handler. A handler returns false until the
 * launch stage it needs, which leaves the link in _cachedLink for the next OnReceiveAppLink call.
 * Award keys are exchanged with the game server by polling TryGetAwards.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.Networking;

public class DeepLink : MonoBehaviour
{
    private const string UNIVERSAL_LINK_HOST = "links.example";

    private const string UPLOAD_USER_DATA_PATH = "/matchington/uploaduserdata/";
    private const string AWARD_PATH = "/matchington/award/";
    private const string HELPSHIFT_PATH = "/matchington/helpshift/";
    private const string HTTPS_SCHEME = "https";
    private const string HTTP_SCHEME = "http";
    private const string MATCHINGTON_SCHEME = "matchington";

    /// <summary>
    /// Upload links need only this flag, while Helpshift and award links wait for _launched.
    /// </summary>
    private bool _launchStared = false; // 是否app被启动
    private bool _launched = false; // 第一个场景加载完
    /// <summary>
    /// Holds the link being processed; cleared when a handler accepts it or the scheme is unknown,
    /// kept when a handler defers.
    /// </summary>
    private string _cachedLink;

    private static DeepLink _instance;
    public static DeepLink Instance
    {
        get
        {
            // AddComponent runs Awake at once on the new active object, which assigns _instance,
            // so the getter returns the fresh component.
            if (_instance == null)
            {
                GameObject go = new GameObject("DeepLink");
                go.AddComponent<DeepLink>();
            }
            return _instance;
        }
    }

    void Awake()
    {
        GameObject.DontDestroyOnLoad(this.gameObject);
        _instance = this;
    }

    static string GetDeepLinkURL()
    {
        var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        return currentActivity.Call<string>("getDeepLinkURL");
    }

    // 可以在任何时候调用，开始侦测DeepLink
    public void OnLaunchGameBegin()
    {
        _launchStared = true;
        OnReceiveAppLink();
    }

    // InitScene被加载时
    public void OnLaunchGameEnd()
    {
        // Only the first call does any work; later calls are ignored.
        if (!_launched)
        {
            _launched = true;
            OnReceiveAppLink();
        }
    }

    private bool OnReceiveAppLink()
    {
        // 获得Deeplink URI
        string link = GetDeepLinkURL();
        // Falls back to a link that an earlier pass deferred because the launch stage was not yet
        // reached.
        if (string.IsNullOrEmpty(link))
        {
            link = _cachedLink;
        }
        if (string.IsNullOrEmpty(link))
        {
            return false;
        }
        // A malformed string makes the Uri constructor throw here.
        Uri uri = new Uri(link);
        // Ignored schemes return false without changing the cache.
        if (_ignoreSchemes.Contains(uri.Scheme))
        {
            return false;
        }
        bool handled = false;
        // Cached before dispatch so the handlers' error logs can print it and a deferred link
        // survives.
        _cachedLink = link;
        if (uri.Scheme == HTTP_SCHEME || uri.Scheme == HTTPS_SCHEME) // HTTP&S协议
        {
            if (HandleUniversalLink(uri))
            {
                handled = true;
            }
        }
        else if (uri.Scheme == MATCHINGTON_SCHEME) // matchington协议
        {
            if (HandleDeepLink(uri))
            {
                handled = true;
            }
        }
        else
        {
            _cachedLink = null;
            MTDebug.LogErrorFormat("[DeepLink] unknown scheme:{0}, full uri:{1}", uri.Scheme, link);
        }
        if (handled)
        {
            _cachedLink = null;
        }
        return handled;
    }

    private bool HandleDeepLink(Uri uri)
    {
        if (uri != null)
        {
            if (uri.Host == "uploaduserdata")
            {
                return HandleUploadUserDataLink(uri);
            }
            else if (uri.Host == "helpshift")
            {
                return HandleHelpshiftLink(uri);
            }
            else if(uri.Host == "award")
            {
                return HandleAwardLink(uri);
            }
            else
            {
                MTDebug.LogErrorFormat("[DeepLink] unknown deeplink host:{0}, full uri:{1}", uri.Host, _cachedLink);
            }
        }
        // Unknown hosts return true so the link is discarded rather than retried.
        return true;
    }

    private bool HandleUniversalLink(Uri uri)
    {        
        if (uri.Host == UNIVERSAL_LINK_HOST) // 匹配universal link
        {
            // Paths must match exactly, trailing slash included: /matchington/award/ matches,
            // /matchington/award does not and is discarded as unknown.
            if (uri.LocalPath == HELPSHIFT_PATH)
            {
                return HandleHelpshiftLink(uri);
            }
            else if (uri.LocalPath == AWARD_PATH)
            {
                return HandleAwardLink(uri);
            }
            else if (uri.LocalPath == UPLOAD_USER_DATA_PATH)
            {
                return HandleUploadUserDataLink(uri);
            }
            else
            {
                MTDebug.LogErrorFormat("[DeepLink] unknown universal path:{0}, full uri:{1}", uri.LocalPath, _cachedLink);
            }
        }
        else
        {
            MTDebug.LogErrorFormat("[DeepLink] unknown universal link host: {0}, full uri:{1}", uri.Host, _cachedLink);
        }
        return true;
    }

    private bool HandleHelpshiftLink(Uri uri)
    {
        if (_launched)
        {
            Dictionary<string, string> queryPair = ParseUriQuery(uri.Query);
            string faqId = string.Empty;
            string sectionId = string.Empty;
            // faqid wins over sectionid; with neither present the link still counts as handled.
            if (queryPair.TryGetValue("faqid", out faqId) && !string.IsNullOrEmpty(faqId))
            {
                HopHelpshift.Instance.ShowSingleFAQ(faqId);
            }
            else if (queryPair.TryGetValue("sectionid", out sectionId) && !string.IsNullOrEmpty(sectionId))
            {
                HopHelpshift.Instance.ShowFAQSection(sectionId);
            }
            return true;
        }
        return false;
    }

    private bool HandleAwardLink(Uri uri)
    {
        if (_launched)
        {
            Dictionary<string, string> queryPair = ParseUriQuery(uri.Query);
            _awardsKey = null;
            // TryGetValue leaves _awardsKey null when the query has no key, so no award request
            // starts.
            queryPair.TryGetValue("key", out _awardsKey);
            return true;
        }
        return false;
    }

    private bool HandleUploadUserDataLink(Uri uri)
    {
        if (_launchStared)
        {
            Dictionary<string, string> queryPair = ParseUriQuery(uri.Query);
            string feedbackId = string.Empty;
            // A missing feedbackId is logged but still returns true, so the link is dropped.
            if (queryPair.TryGetValue("feedbackId", out feedbackId))
            {
                DeepLinkUploadUserDataManager.Instance.StartUpload(feedbackId);
            }
            else
            {
                MTDebug.LogError("[DeepLink] HandleUploadUserDataLink without param feedbackId");
            }
            return true;
        }
        return false;
    }

    private Dictionary<string, string> ParseUriQuery(string query)
    {
        Dictionary<string, string> queryPair = new Dictionary<string, string>();
        if (!string.IsNullOrEmpty(query))
        {
            query = query.TrimStart(new char[] { '?' });
            string[] pairs = query.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < pairs.Length; ++i)
            {
                // "?a=1&b=2" gives {a:1, b:2}. Pairs such as "a=", "=x" or "a=b=c" do not split
                // into exactly two parts and are skipped. A repeated name keeps its last value,
                // and values stay as they appear in the escaped query.
                string[] pair = pairs[i].Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                if (pair.Length == 2)
                {
                    queryPair[pair[0]] = pair[1];
                }
            }
        }
        return queryPair;
    }

    void Update()
    {
        DeepLinkUploadUserDataManager.Instance.Update();
    }

    #region ignore schemes
    private static readonly HashSet<string> _ignoreSchemes = new HashSet<string>() { "fbYOUR_FACEBOOK_APP_ID" };
    #endregion

    #region check awards
    private string _awardsKey = null;
    private bool _requestingAwards = false;
    /// <summary>
    /// -1 means no award result is waiting to be collected.
    /// </summary>
    private int _awardsStatus = -1;
    private List<SystemAwardItem> _awards;
    public int AwardsStatus { get { return _awardsStatus; } }
    public List<SystemAwardItem> Awards { get { return _awards; } }

    /// <summary>
    /// Polling call: a stored result is returned once and then reset. Otherwise it starts a request
    /// and returns false with status -1.
    /// </summary>
    public bool TryGetAwards(out int status, out List<SystemAwardItem> awards)
    {
        status = _awardsStatus;
        awards = _awards;
        if (_awardsStatus != -1)
        {
            _awardsStatus = -1;
            _awards = null;
            return true;
        }
        else
        {
            TryRequestAwards();
        }
        return false;
    }

    private bool TryRequestAwards()
    {
        // At most one request runs at a time, and none runs without a key.
        if (!_requestingAwards && !string.IsNullOrEmpty(_awardsKey))
        {
            GameServerHelper.Instance.GetDeepLinkAward(_awardsKey, (status, awards) =>
            {
                // A -1 from the server keeps the key so the next poll asks again; any other status
                // stores the result and clears the key.
                if (status != -1)
                {
                    _awardsStatus = status;
                    _awards = awards;
                    _awardsKey = null;
                }
                _requestingAwards = false;
            });
            _requestingAwards = true;
            return true;
        }
        return false;
    }
    #endregion
}
