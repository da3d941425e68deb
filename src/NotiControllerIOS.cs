/*
 * Mirrors the Android controller's notification calls for iOS, but its notification methods do no
 * work: GetDeviceToken returns null and IsNotificationEnabled returns false.
 */
using System;
using UnityEngine;

public class NotiControllerIOS
{
    public NotiControllerIOS()
    {
    }

    public void NotifyMessageLocally(string message, DateTime newDate, string id, bool hasAction = false)
    {
    }

    public void RegisterForNotifications()
    {
    }

    public string GetDeviceToken()
    {
        string result = null;
        return result;
    }

    /// <summary>
    /// Maps test levels 1 to 5 to scheduling, registering, cancelling the "asd" notification and
    /// cleaning.
    /// </summary>
    public void Test(int levelId)
    {
        if (levelId == 1)
        {
            // IsNotificationEnabled returns false, so this level never schedules anything.
            if (IsNotificationEnabled())
            {
                NotifyMessageLocally("hello word", DateTime.Now.AddSeconds(10), "asd");
            }
        }

        if (levelId == 2)
        {
            NotifyMessageLocally("LLALA", DateTime.Now.AddSeconds(10), "lala");
        }

        if (levelId == 3)
        {
            RegisterForNotifications();
        }

        if (levelId == 4)
        {
            CancelScheduledNotifications("asd");
        }

        if (levelId == 5)
        {
            CleanNotifications();
        }
    }

    public bool IsNotificationEnabled()
    {
        return false;
    }

    public void CancelScheduledNotifications(string id)
    {
    }

    public void CleanNotifications()
    {
    }
}
