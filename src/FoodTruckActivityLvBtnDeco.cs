/*
 * Level-map play button decoration for the truck event, using the controller's level button image
 * and exposing the live instance statically.
 */
using UnityEngine;

public class FoodTruckActivityLvBtnDeco : ActivityMapPlayBtnDeco {
    public static FoodTruckActivityLvBtnDeco Instance { get; private set; }

    protected void Awake () {
        Instance = this;
    }

    protected override ActivityType GetActivityType ()
    {
        return ActivityType.DailyEvent_FoodTruck_B;
    }

    protected override string GetAssetPath ()
    {
        return FoodTruckActivityController.LV_BTN_IMG;
    }

    void OnDestroy () {
        Instance = null;
    }
}
