using QuabeRex.Utils;

/// <summary>
/// The part of a daily event's DelayOption that the balloon and beach events share: once the
/// event has closed, the closed event's sent-mail flag is copied to the live model when it is the
/// same event.
/// </summary>
public static class ClosedActivityMail
{
    public static void CopySentFlag(ActivityType type)
    {
        MTJSONObject[] json = ActivityManager.Instance.GetLastCloseConfigAndUserData(type);
        if (json != null)
        {
            ActivityController controller = ActivityManager.Instance.GetController(type);
            if (controller != null && controller.GetConfig().Id == json[0].GetInt("activityID", 0) && json[1].GetBool("hasSentMail", false))
            {
                controller.GetUserModel().hasSentMail = true;
            }
        }
    }
}
