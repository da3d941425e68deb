// Stands in for the Adjust SDK for Unity (com.adjust.sdk): the Adjust component that starts the SDK
// in Awake from its fields (unless startManually), and the events it is given. Nothing is sent off
// this machine: started configs and tracked events are kept in lists (Started, Tracked); no
// attribution id arrives, so getAdid gives null.
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
    public enum AdjustLogLevel
    {
        Verbose = 1,
        Debug,
        Info,
        Warn,
        Error,
        Assert,
        Suppress
    }

    public enum AdjustEnvironment
    {
        Sandbox,
        Production
    }

    public class AdjustAppSecretInfo
    {
        public AdjustAppSecretInfo(long secretId, long info1, long info2, long info3, long info4)
        {
            SecretId = secretId;
            Info = new[] { info1, info2, info3, info4 };
        }

        public long SecretId { get; private set; }

        public long[] Info { get; private set; }
    }

    public class AdjustConfig
    {
        public AdjustConfig(string appToken, AdjustEnvironment environment)
        {
            AppToken = appToken;
            Environment = environment;
        }

        public string AppToken { get; private set; }

        public AdjustEnvironment Environment { get; private set; }

        public AdjustLogLevel LogLevel { get; set; }

        public AdjustAppSecretInfo AppSecret { get; set; }
    }

    public class AdjustEvent
    {
        public AdjustEvent(string eventToken)
        {
            EventToken = eventToken;
        }

        public string EventToken { get; private set; }
    }

    public class Adjust : MonoBehaviour
    {
        internal static readonly List<AdjustConfig> Started = new List<AdjustConfig>();
        internal static readonly List<AdjustEvent> Tracked = new List<AdjustEvent>();
        internal static string DeviceToken;

        public bool startManually = true;
        public string appToken;
        public AdjustAppSecretInfo adjustAppSecretInfo;
        public AdjustLogLevel logLevel = AdjustLogLevel.Info;
        public AdjustEnvironment environment = AdjustEnvironment.Sandbox;

        public virtual void Awake()
        {
            if (startManually)
            {
                return;
            }
            var config = new AdjustConfig(appToken, environment);
            config.LogLevel = logLevel;
            config.AppSecret = adjustAppSecretInfo;
            start(config);
        }

        public static void start(AdjustConfig adjustConfig)
        {
            Started.Add(adjustConfig);
        }

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            if (Started.Count > 0)
            {
                Tracked.Add(adjustEvent);
            }
        }

        public static void setDeviceToken(string deviceToken)
        {
            DeviceToken = deviceToken;
        }

        public static string getAdid()
        {
            return null;
        }
    }
}
