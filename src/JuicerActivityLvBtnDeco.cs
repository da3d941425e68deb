/*
 * Decorates the map play button for the juicer event. It returns the deco prefab path only while a
 * juicer user model exists, and null otherwise. Instance holds the most recently awakened
 * decoration until it is destroyed.
 */
using UnityEngine;

public class JuicerActivityLvBtnDeco : ActivityMapPlayBtnDeco
{
    public static JuicerActivityLvBtnDeco Instance { get; private set; }

    protected void Awake()
    {
        Instance = this;
    }

    protected override ActivityType GetActivityType()
    {
        return ActivityType.JuicerEvent;
    }

    protected override string GetAssetPath()
    {
        JuicerActivityUserModel userModel = QuabeRex.Singleton<ActivityManager>.Instance.GetUserModel<JuicerActivityUserModel>(ActivityType.JuicerEvent);
        if (userModel != null)
        {
            return "Assets/Art/AbResources/Activity/JuicerEvent/UI/Juicer_DecoIcon.prefab";
        }

        return null;
    }

    void OnDestroy()
    {
        Instance = null;
    }
}
