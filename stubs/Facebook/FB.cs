// Stands in for the Facebook SDK for Unity (Facebook.Unity): FB.Init, IsInitialized, IsLoggedIn,
// LogInWithReadPermissions, LogOut and API. Nothing leaves this machine: a login from the game ends
// cancelled and not logged in, a Graph API call ends with a network error.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            if (callback != null)
            {
                callback(new LoginResult(null, true, null));
            }
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            if (callback != null)
            {
                callback(new GraphResult("Network error: no connection to graph.facebook.com"));
            }
        }
    }

    public class AccessToken
    {
        AccessToken()
        {
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; private set; }
    }

    public interface IResult
    {
        string Error { get; }

        bool Cancelled { get; }

        string RawResult { get; }

        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    internal class LoginResult : ILoginResult
    {
        internal LoginResult(AccessToken token, bool cancelled, string error)
        {
            AccessToken = token;
            Cancelled = cancelled;
            Error = error;
            RawResult = "";
            ResultDictionary = new Dictionary<string, object>();
        }

        public AccessToken AccessToken { get; private set; }

        public string Error { get; private set; }

        public bool Cancelled { get; private set; }

        public string RawResult { get; private set; }

        public IDictionary<string, object> ResultDictionary { get; private set; }
    }

    internal class GraphResult : IGraphResult
    {
        internal GraphResult(string error)
        {
            Error = error;
            RawResult = "";
            ResultDictionary = new Dictionary<string, object>();
        }

        public string Error { get; private set; }

        public bool Cancelled { get { return false; } }

        public string RawResult { get; private set; }

        public IDictionary<string, object> ResultDictionary { get; private set; }
    }
}
