/*
 * Reports device and Firebase identifiers through Tracker at most once per time window, using a
 * timestamp saved in MTPlayerPrefs. TrackForPrediction compares the current UTC time with a
 * boundary derived from the last report and, when it has been reached, asks for the advertising
 * identifier. HandleOnAdvertisingIdentifier builds a user-agent string, fetches the Firebase
 * instance id asynchronously, sends six values, and only then stores the new timestamp.
 */
using Firebase;
using Firebase.Analytics;
using Firebase.InstanceId;


using QuabeRex;
using QuabeRex.Utils;

using UnityEngine;

using System;

public class FirebaseManager
{
    private static FirebaseManager _instance;

    private const string _PREFS_KEY = "FirebaseManager.TrackForPrediction_Time";

    /// <summary>
    /// Creates the single instance lazily on first access.
    /// </summary>
    public static FirebaseManager Instance { get { return _instance ?? (_instance = new FirebaseManager()); } }



    public void TrackForPrediction()
    {
        // A missing value defaults to "0", so the first run reports right away; a value that does
        // not parse skips reporting.
        string strValue = MTPlayerPrefs.GetString(_PREFS_KEY, "0");

        long lastTime = 0;

        if (long.TryParse(strValue, out lastTime))
        {
            long nowTime = TimeUtil.GetUTCTimestamp();

            long nextDay = TimeUtil.GetCrossUTCTimestamp(lastTime);

            // The stored time is written only after a successful report, so a failed attempt is
            // retried on the next call.
            if (nowTime >= nextDay)
            {
                Application.RequestAdvertisingIdentifierAsync(HandleOnAdvertisingIdentifier);
            }
            else if (nowTime < lastTime)
            {
                MTPlayerPrefs.SetString(_PREFS_KEY, nowTime.ToString());
            }
        }
    }

    private void HandleOnAdvertisingIdentifier(string advertisingId, bool trackingEnabled, string errorMsg)
    {
        // Left empty when no advertising id is returned.
        string rdid = string.Empty;

        if (!string.IsNullOrEmpty(advertisingId))
        {
            rdid = advertisingId;
        }

        if (!string.IsNullOrEmpty(errorMsg))
        {
            MTDebug.LogErrorFormat("HandleOnAdvertisingIdentifier failed -> {0}", errorMsg);
        }

        string rdid_type = "advertisingid";

        // "1" marks limited ad tracking, which is sent when tracking is disabled.
        string lat = trackingEnabled ? "0" : "1";

        string os_version = NativeUtil.GetOsVersion();

        string buildID = Application.identifier;

        string leBuildVersion = Application.version;

        string osName = string.Format("Android {0}", NativeUtil.GetOsVersion());

        string locale = NativeUtil.GetLocale();

        string deviceModel = SystemInfo.deviceModel;

        string osBuildId = string.Format("Build/ {0}", NativeUtil.GetOsBuildID());

        // Composes "identifier/version (os; locale; model; Build/ id; Proxy)" from the values
        // above.
        string userAgent = string.Format("{0}/{1} ({2}; {3}; {4}; {5}; Proxy)", buildID, leBuildVersion, osName, locale, deviceModel, osBuildId);

        try
        {
            FirebaseApp firebaseApp = FirebaseApp.DefaultInstance;

            FirebaseInstanceId.GetInstanceId(firebaseApp).GetIdAsync().ContinueWith(task =>
            {
                if (task.IsCompleted && !task.IsFaulted && !task.IsCanceled)
                {
                    string firebaseInstanceId = task.Result;

                    // The order of the six values is fixed, and the receiver reads them by
                    // position.
                    Tracker.Instance.Track("firebaseInfo", new string[]
                    {
                        rdid
                        , rdid_type
                        , lat
                        , os_version
                        , userAgent
                        , firebaseInstanceId
                    });

                    long nowTime = TimeUtil.GetUTCTimestamp();

                    MTPlayerPrefs.SetString(_PREFS_KEY, nowTime.ToString());
                }
                else
                {
                    MTDebug.LogError("Get Firebase Instance id failed");
                }
            });
        }
        catch (System.Exception)
        {
        }
    }
}
