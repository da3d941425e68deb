/*
 * Schedules nine kinds of local notification through the Android controller and passes changed
 * Firebase push tokens to Adjust. Awake loads the saved log of pending notifications, drops
 * expired entries and reports a launch from a notification. Login, pause and quit each clear
 * notifications and cancel a group of type ids. They then recompute each type's delays and
 * localized text, schedule the notifications again and save the log. ScheduleLocalNotification
 * keeps the log sorted by expiry and enforces a half-hour gap between neighbouring entries.
 */
using System;
using System.Collections.Generic;
using System.Text;
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;
using Random = UnityEngine.Random;

public class NotificationManager : Singleton<NotificationManager>
{
    private NotiControllerIOS _iosNotifier;
    /// <summary>
    /// Created in Awake. Every caller null-checks it, so without it scheduling still updates the
    /// log but sends nothing to the device.
    /// </summary>
    private NotiControllerAndroid _androidNotifier;

    /// <summary>
    /// Type ids double as notification ids and log ids. Cancelling a type therefore removes every
    /// pending entry of that type, including all build-task entries at once.
    /// </summary>
    private const int LIFE_FULL = 10;
    private const int LOGIN_DAILY = 11;
    private const int TASK_BUILD_COMPLETE = 12;
    private const int LAUNCH_TIME = 13;
    private const int DAYS_NOT_COME_3 = 14;
    private const int DAYS_NOT_COME_7 = 15;
    private const int DAYS_NOT_COME_15 = 16;
    private const int PROMO_NEAR_FINISH = 17;
    private const int EVENT_NEAR_FINISH = 18;

    #region Nofi Keys

    /// <summary>
    /// Pools of localization keys. GetNotificationContent picks one key at random each time it
    /// schedules, so adding a key only widens the choice.
    /// </summary>
    private string[] fullLifeNotificationKeys =
    {
        "notification_fullEnergy1",
        "notification_fullEnergy2",
        "notification_fullEnergy3",
    };

    private string[] loginNotificationKeys =
    {
        "notification_login1",
        "notification_login2",
    };

    private string[] taskBuildNotificationKeys =
    {
        "notification_build1",
        "notification_build2",
    };

    private string[] launchTimeNotificationKeys =
    {
        "notification_lunchtime1",
        "notification_lunchtime2",
    };

    private string[] daysNotComeNotificationKeys_3Days =
    {
        "notification_3daysnotcome",
    };

    private string[] daysNotComeNotificationKeys_7Days =
    {
        "notification_7daysnotcome",
    };

    private string[] daysNotComeNotificationKeys_15Days =
    {
        "notification_15daysnotcome",
    };

    private string[] promoNearFinishNotificationKeys =
    {
        "notification_promonearfinish1",
        "notification_promonearfinish2",
    };

    private string[] eventNearFinishNotificationKeys =
    {
        "notification_eventnearfinish1",
        "notification_eventnearfinish2",
    };
    #endregion

    /// <summary>
    /// Return reminders, scheduled only at login with delays measured from that moment. The second
    /// group is cancelled at login and recomputed from game state on every pause and quit.
    /// </summary>
    private int[] _whatScheduleBeforeGame = {LOGIN_DAILY, DAYS_NOT_COME_3, DAYS_NOT_COME_7, DAYS_NOT_COME_15};
    private int[] _whatCanScheduleDuringGame = {LIFE_FULL, TASK_BUILD_COMPLETE, LAUNCH_TIME, PROMO_NEAR_FINISH, EVENT_NEAR_FINISH};

    /// <summary>
    /// Pending notifications stored as dicts with id, msg and timeSec (expiry in seconds).
    /// ScheduleLocalNotification keeps them in ascending timeSec order, and Serialize persists
    /// them.
    /// </summary>
    private MTJSONObject _logs = null;

    public NotificationManager()
    {
    }

    /// <summary>
    /// Asks the current Unity Android activity for the id of the notification that opened the app.
    /// Awake treats null or empty as a normal launch.
    /// </summary>
    private static string getNotificationId()
  {
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        return currentActivity.Call<string>("getNotificationId");
	}

    /// <summary>
    /// Order matters: the notifier must exist and the log must be loaded before any later
    /// scheduling. The Firebase hook sits in a try block, so a failing subscription does not stop
    /// the rest of setup.
    /// </summary>
    private void Awake()
    {
        _androidNotifier = new NotiControllerAndroid();
        try
        {
            Firebase.Messaging.FirebaseMessaging.TokenReceived += OnFirebaseTokenReceived;
        }
        catch (Exception)
        {
            //ignored
        }

        TryRegisterLocalNotification();
        DeSerialize();
        string notificationId =  getNotificationId();
        if (!string.IsNullOrEmpty(notificationId))
        {
            LaunchFromNotification(notificationId);
        }
    }

    public void OnFirebaseTokenReceived(object sender, Firebase.Messaging.TokenReceivedEventArgs token)
    {
        var tokenString = token.Token;
        TryUpdateToken(tokenString);
    }

    /// <summary>
    /// Only a non-empty token that differs from the stored one reaches Adjust and is saved, so
    /// repeated deliveries of the same token are ignored.
    /// </summary>
    private void TryUpdateToken(string newToken)
    {
        if (!string.IsNullOrEmpty(newToken))
        {
            var currToken = MTPlayerPrefs.GetString("NotificationManager.Token", string.Empty);
            if (currToken != newToken)
            {
                com.adjust.sdk.Adjust.setDeviceToken(newToken);
                MTPlayerPrefs.SetString("NotificationManager.Token", newToken);
                MTPlayerPrefs.Save();
            }
        }
    }

    public void TryRegisterLocalNotification()
    {
    }

    /// <summary>
    /// Writes the whole log as JSON to local_notification_log.db, writing an empty list when
    /// nothing was loaded.
    /// </summary>
    private void Serialize()
    {
        if (_logs == null)
        {
            _logs = MTJSONObject.CreateList();
        }
        string filepath = Application.persistentDataPath + "/local_notification_log.db";

        FileUtil.SafeWriteAllText(filepath, _logs.ToString());
    }

    /// <summary>
    /// Restores the log written by Serialize. A missing, empty or unparsable file leaves an empty
    /// list, never null.
    /// </summary>
    private void DeSerialize()
    {
        string filepath = Application.persistentDataPath + "/local_notification_log.db";

        var content = FileUtil.SafeReadAllBytes(filepath);
        if (content != null && content.Length > 0)
        {
            string jsonStr = Encoding.Default.GetString(content);
            _logs = StringUtil.DeserializeFromStringToMTJson(jsonStr);
            if (_logs == null || _logs.list == null)
            {
                _logs = MTJSONObject.CreateList();
            }

            List<MTJSONObject> list = _logs.list;
            for (int i = list.Count-1; i >=0  ; i--)
            {
                MTJSONObject log = list[i];
                if(log == null)
                {
                    list.RemoveAt(i);
                }
                else
                {
                    // Local wall-clock time minus the epoch date, the same seconds scale that
                    // ScheduleLocalNotification stores in timeSec.
                    var timeSpan = DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    double sec = timeSpan.TotalSeconds;
                    double timesec = log.GetDouble("timeSec", 0);
                    // Drops entries whose expiry has passed, so only future notifications count
                    // toward the half-hour spacing.
                    if (timesec < sec)
                    {
                        list.RemoveAt(i);
                    }
                }
            }
        }

        if (_logs == null)
        {
            _logs = MTJSONObject.CreateList();
        }
    }

    /// <summary>
    /// Returns localized text for a type id, or null for an unknown id, which
    /// ScheduleLocalNotification then rejects. Random.Range with ints excludes the upper bound, so
    /// every index is valid.
    /// </summary>
    private string GetNotificationContent(int id)
    {
        switch (id)
        {
            case LIFE_FULL:
                return LangConfig.Current.GetLangByKey(fullLifeNotificationKeys[Random.Range(0, fullLifeNotificationKeys.Length)]);

            case LOGIN_DAILY:
                return LangConfig.Current.GetLangByKey(loginNotificationKeys[Random.Range(0, loginNotificationKeys.Length)]);
            case TASK_BUILD_COMPLETE:
                return LangConfig.Current.GetLangByKey(taskBuildNotificationKeys[Random.Range(0, taskBuildNotificationKeys.Length)]);
            case LAUNCH_TIME:
                return LangConfig.Current.GetLangByKey(launchTimeNotificationKeys[Random.Range(0, launchTimeNotificationKeys.Length)]);
            case DAYS_NOT_COME_3:
                return LangConfig.Current.GetLangByKey(daysNotComeNotificationKeys_3Days[Random.Range(0, daysNotComeNotificationKeys_3Days.Length)]);
            case DAYS_NOT_COME_7:
                return LangConfig.Current.GetLangByKey(daysNotComeNotificationKeys_7Days[Random.Range(0, daysNotComeNotificationKeys_7Days.Length)]);
            case DAYS_NOT_COME_15:
                return LangConfig.Current.GetLangByKey(daysNotComeNotificationKeys_15Days[Random.Range(0, daysNotComeNotificationKeys_15Days.Length)]);
            case PROMO_NEAR_FINISH:
                return LangConfig.Current.GetLangByKey(promoNearFinishNotificationKeys[Random.Range(0, promoNearFinishNotificationKeys.Length)]);
            case EVENT_NEAR_FINISH:
                return LangConfig.Current.GetLangByKey(eventNearFinishNotificationKeys[Random.Range(0, eventNearFinishNotificationKeys.Length)]);
            default:
                return null;
        }
    }

    /// <summary>
    /// Returns zero or more delays, in seconds from now, for one type. An empty list means nothing
    /// is scheduled for that type.
    /// </summary>
    private List<int> GetNotificationDelaySec(int type)
    {
        List<int> delayList = new List<int>();
        switch (type)
        {
            case LIFE_FULL:
                if (GameManager.Instance != null)
                {
                    UserModel user = GameManager.Instance.User;
                    if (user != null && user.CurrUser)
                    {
                        if (!user.EnergyStatus.IsFull)
                        {
                            // Example: with MaxEnergy 5, Energy 2, MaxEnergyTime 600 and
                            // lastEnergyCount 120, this gives 120 + 600 × (5 − 3) = 1320 seconds.
                            delayList.Add(user.EnergyStatus.lastEnergyCount + user.EnergyStatus.MaxEnergyTime * ((user.EnergyStatus.MaxEnergy) - (user.EnergyStatus.Energy + 1)));
                        }
                    }
                }

                break;

            case LOGIN_DAILY:
                delayList.Add(escapeNightTime(TimeUtil.SECONDS_PER_DAY));
                break;
            case TASK_BUILD_COMPLETE:
                if (GameManager.Instance != null)
                {
                    UserModel user = GameManager.Instance.User;
                    if (user != null && user.CurrUser)
                    {
                        // Adds one delay per task in Build status: its SBuildTime, truncated to
                        // int.
                        List<string> tasks = user.GetTasks(TaskStatus.Build);
                        foreach (string sid in tasks)
                        {
                            delayList.Add((int)user.GetTaskInfo(sid).SBuildTime);
                        }
                    }
                }

                break;
            case LAUNCH_TIME:
                DateTime now = DateTime.Now;
                // The hour used is the constant's value, 12, so this targets 12:01:00 local time.
                // At 09:30:00 the delay is 9060 seconds.
                if (now.Hour < TASK_BUILD_COMPLETE)
                {
                    DateTime futureTime = new DateTime(now.Year, now.Month, now.Day, TASK_BUILD_COMPLETE, 1, 0);
                    delayList.Add((int)(futureTime - now).TotalSeconds);
                }
                else
                {
                    // From 12:00 on, this targets 12:01 the next day. At 15:20:10 it gives 86400 −
                    // 10800 − 1140 − 10 = 74450 seconds. At 12:00:30, (now.Minute − 1) is −1,
                    // giving 86430.
                    delayList.Add(TimeUtil.SECONDS_PER_DAY - (now.Hour - TASK_BUILD_COMPLETE) * 3600 - (now.Minute - 1) * TimeUtil.SECONDS_PER_MIN - now.Second);
                }

                break;
            case DAYS_NOT_COME_3:
                delayList.Add(escapeNightTime(259200));
                break;
            case DAYS_NOT_COME_7:
                delayList.Add(escapeNightTime(604800));
                break;
            case DAYS_NOT_COME_15:
                delayList.Add(escapeNightTime(1296000));
                break;
			case PROMO_NEAR_FINISH:
                // Fires 900 seconds before the promotion gift's time runs out. With 900 or fewer
                // seconds left, nothing is scheduled.
                int delaySec = PromotionGoodNeighbour.Instance.GetCurrentGiftLeftTime()-900;
                if (delaySec > 0)
                {
                    delayList.Add(delaySec);
                }
		        break;
            case EVENT_NEAR_FINISH:
                var activityStructs = ActivityManager.Instance.AllActivityStructs;
                foreach (var item in activityStructs)
                {
                    if (item != null && item.actController != null)
                    {
                        var user = item.actController.GetUserModel();
                        // Adds one delay per event, an hour before its timeLeft ends. Events with
                        // an hour or less left are skipped.
                        int leftSec = (int)(user.timeLeft - 3600);
                        if (leftSec > 0)
			            {
                            delayList.Add(leftSec);
			            }
                    }
                }
		        break;
            default:
                break;
        }

        return delayList;
    }

    /// <summary>
    /// Moves a target time that falls between 00:00 and 05:59, or in the 23:00 hour, to 22:00:00 of
    /// that day. For example, a target at 03:15:00 gains 19 × 3600 − 900 = 67500 seconds, and one
    /// at 23:40:00 loses 3600 + 2400 = 6000.
    /// </summary>
    private int escapeNightTime(int delaySec)
    {
        DateTime now = DateTime.Now;
        DateTime future = now.Add(new TimeSpan(0, 0, delaySec));
        if (future.Hour < 6)
        {
            return delaySec + (22 - future.Hour) * 3600 - future.Minute * TimeUtil.SECONDS_PER_MIN - future.Second;
        }

        if (future.Hour > 22)
        {
            return delaySec - (future.Hour - 22) * 3600 - future.Minute * TimeUtil.SECONDS_PER_MIN - future.Second;
        }

        return delaySec;
    }

    /// <summary>
    /// Hours 23 and 0 to 5 count as night, but 22 does not, so delays shifted by escapeNightTime
    /// pass this check.
    /// </summary>
    private bool IsNightTime(int delaySec)
    {
        DateTime now = DateTime.Now;
        DateTime future = now.Add(new TimeSpan(0, 0, delaySec));

        return future.Hour < 6 || future.Hour > 22;
    }

    /// <summary>
    /// Rejects an empty message, a negative delay or a night-time target. Otherwise it inserts the
    /// entry in timeSec order and sends it to the device; an id of −1 is replaced by the expiry
    /// seconds.
    /// </summary>
    public void ScheduleLocalNotification(int id, string message, int delaySec)
    {
        if (string.IsNullOrEmpty(message) || delaySec < 0)
            return;
        if (IsNightTime(delaySec))
            return;

        message = MiscUtils.DecodeUTF16(message);

        var timeSpan = DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        double expireSec = timeSpan.TotalSeconds + delaySec;
        if (_logs == null || _logs.list == null)
        {
            _logs = MTJSONObject.CreateList();
        }
        List<MTJSONObject> list = _logs.list;
        int index = 0;
        int count = list.Count;
        if (count > 0)
        {
            index = 0;
            // Finds the first entry expiring strictly later than the new one; every entry before
            // index expires at or before it.
            for (; index < count; index++)
            {
                if (list[index] != null && list[index].GetDouble("timeSec", 0) > expireSec)
                {
                    break;
                }
            }

            // Only the nearest earlier entry is checked. For example, an entry expiring at 10:00
            // blocks a new one at 10:20 but not one at 10:30.
            if (index > 0 && expireSec - list[index - 1].GetDouble("timeSec", 0) < 1800) //半小时内不重发本地提示
                return;
            // A later entry within 1800 seconds is displaced instead of blocking. It is cancelled,
            // and count is read again because cancelling removes every entry with that id.
            if (index < count && list[index] != null && list[index].GetDouble("timeSec", 0) - expireSec < 1800)
            {
                CancelScheduledLocalNotification(list[index].GetInt("id", 0));
                count = list.Count;
            }
        }

        if (id == -1)
        {
            id = (int)expireSec;
        }

        MTJSONObject obj = MTJSONObject.CreateDict();
        obj.Set("id", id);
        obj.Set("msg", message);
        obj.Set("timeSec", expireSec);
        // Appends when no later entry exists; otherwise inserts before it, keeping the list
        // sorted.
        if (index >= count)
        {
            list.Add(obj);
        }
        else
        {
            list.Insert(index, obj);
        }

        if (_androidNotifier != null)
        {
            // The Android call gets the relative delay while the log stores the absolute expiry.
            // The title and ticker fall back to the app name and the message.
            _androidNotifier.SendNotification(id, delaySec, message);
        }

        Tracker.Instance.TrackPushLocal(id.ToString());
    }

    /// <summary>
    /// Cancels on the device, then removes every log entry with this id, scanning backwards so
    /// removals do not skip entries.
    /// </summary>
    private void CancelScheduledLocalNotification(int id)
    {
        if (_androidNotifier != null)
        {
            _androidNotifier.CancelNotification(id);
        }
        if (_logs != null)
        {
            List<MTJSONObject> list = _logs.list;
            if (list != null)
            {
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    MTJSONObject obj = list[i];
                    if (obj != null)
                    {
                        int objid = obj.GetInt("id", 0);
                        if (objid == id)
                        {
                            list.RemoveAt(i);
                        }
                    }
                }
            }
        }
    }

    private void CleanNotifications()
    {
        if (_androidNotifier != null)
        {
            _androidNotifier.ClearAllNotifications();
        }
    }

    #region Core Game Callback

    /// <summary>
    /// Cancels both groups but reschedules only the login reminders; state-based ones wait for the
    /// next pause or quit.
    /// </summary>
    private void NotifyOnUserLogin()
    {
        CancelScheduledLocalNotifications(_whatScheduleBeforeGame);
        CancelScheduledLocalNotifications(_whatCanScheduleDuringGame);
        ScheduleLocalNotifications(_whatScheduleBeforeGame);
    }

    /// <summary>
    /// Cancelling first matters: old entries of the same types would otherwise block new ones that
    /// fall inside the 1800-second window.
    /// </summary>
    private void NotifyOnApplicationPause()
    {
        CancelScheduledLocalNotifications(_whatCanScheduleDuringGame);
        ScheduleLocalNotifications(_whatCanScheduleDuringGame);
    }

    private void NotifyOnApplicationQuit()
    {
        NotifyOnApplicationPause();
    }

    private void CancelScheduledLocalNotifications(int[] idList)
    {

        foreach (var id in idList)
        {
            CancelScheduledLocalNotification(id);
        }
    }

    private void ScheduleLocalNotifications(int[] idList)
    {
        foreach (var id in idList)
        {
            List<int> delaySecList = GetNotificationDelaySec(id);
            foreach (var delaySec in delaySecList)
            {
                ScheduleLocalNotification(id, GetNotificationContent(id), delaySec);
            }
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Clears, cancels and reschedules, then saves the log so the next Awake's DeSerialize sees the
    /// new entries.
    /// </summary>
    public void OnUserLogin()
    {
        CleanNotifications();
        NotifyOnUserLogin();
        Serialize();
    }

    /// <summary>
    /// Unity passes true on pause and false on resume. Resuming only clears notifications, while
    /// pausing also reschedules and saves.
    /// </summary>
    private void OnApplicationPause(bool isPaused)
    {
        CleanNotifications();
        if (isPaused)
        {
            NotifyOnApplicationPause();
            Serialize();
        }
    }

    private void OnApplicationQuit()
    {
        CleanNotifications();
        NotifyOnApplicationQuit();
        Serialize();
    }

    #endregion

    public void TestNotification(int id)
    {
        if (_androidNotifier != null)
        {
            _androidNotifier.Test(id);
        }
    }

    /// <summary>
    /// Ids above 10000 are tagged "0" and the rest "1". The type constants fall in the second
    /// group, and ids made from expiry seconds fall in the first. int.Parse throws on a non-numeric
    /// id.
    /// </summary>
    public void LaunchFromNotification(string id)
    {
        Tracker.Instance.TrackLoginPush(id, int.Parse(id) > 10000 ? "0" : "1");
    }
}
