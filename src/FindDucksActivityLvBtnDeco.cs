/*
 * Map play-button decoration for the duck event. It supplies the activity type and the level icon
 * asset path to its base class, and exposes itself through a static Instance that is cleared on
 * destroy.
 */
using UnityEngine;

public class FindDucksActivityLvBtnDeco : ActivityMapPlayBtnDeco
{
    public static FindDucksActivityLvBtnDeco Instance { get; private set; }
    
    protected void Awake()
    {
        Instance = this;
    }

    protected override ActivityType GetActivityType()
    {
        return ActivityType.DailyEvent_Ducks;
    }

    protected override string GetAssetPath()
    {
        return "Assets/Art/AbResources/Activity/DailyEventFindingDucks/MapDuckLevelIcon.png";
    }

    private void OnDestroy()
    {
        Instance = null;
    }
}
