/*
 * Wraps a Java notification class through Unity's JNI bridge. The constructor creates one
 * instance, and each method calls a static Java method on it, skipping the call if the object is
 * null. Test runs fixed schedule and cancel scenarios chosen by level number.
 */
using UnityEngine;

public class NotiControllerAndroid
{
    private const string AndroidClassName = "com.matchington.mansion.AndroidNotificator";
    private AndroidJavaObject _notiObject;

    public NotiControllerAndroid()
    {
        _notiObject = new AndroidJavaObject(AndroidClassName);
    }

    private string defaultTitle
    {
        get { return LangConfig.Current.AppNameLocalization(); }
    }

    public void SendNotification(int id, int delay, string content, string ticker = "", string title = "")
    {
        // The fallbacks apply only to the empty-string defaults, so a null title or ticker is
        // passed to Java unchanged.
        if (title == string.Empty)
        {
            title = defaultTitle;
        }

        if (ticker == string.Empty)
        {
            ticker = content;
        }

        if (_notiObject != null)
        {
            _notiObject.CallStatic("startAlarm", ticker, title, content, Application.identifier, delay, id);
        }
    }

    public void CancelNotification(int id)
    {
        if (_notiObject != null)
        {
            _notiObject.CallStatic("cancelNotification", id);
        }
    }

    public void ClearAllNotifications()
    {
        if (_notiObject != null)
        {
            _notiObject.CallStatic("clearAll");
        }
    }

    public void Test(int levelid)
    {
        if (levelid == 1)
        {
            SendNotification(1, 5, "c1", "ticker1", "title1");
        }

        if (levelid == 2)
        {
            SendNotification(2, 3600, "c2", "ticker2");
        }

        if (levelid == 3)
        {
            CancelNotification(1);
        }

        if (levelid == 4)
        {
            // Cancels id 2 before scheduling it again with a 5-second delay.
            CancelNotification(2);
            SendNotification(2, 5, "c4", "ticker4");
        }
    }
}
