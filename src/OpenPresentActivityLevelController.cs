/*
 * Level-side controller that ties the OpenPresent activity type to its controller and to the level
 * reward prefab path.
 */
using QuabeRex;
using UnityEngine;

public class OpenPresentActivityLevelController : LevelActivityControllerGeneric<OpenPresentActivityController> {
    public override ActivityType activityType {
        get { return ActivityType.OpenPresent; }
    }

    protected override string GetLevelRewardUIPath() {
        return OpenPresentActivityController.LEVEL_REWARD_UI;
    }
}
