/*
 * Level-start entry that shows progress as levelPass over a target taken from OpenPresentConfig
 * award levels. It picks a chest skin for the intro animation and opens the main UI when clicked.
 */
using QuabeRex;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class OpenPresentActivityLevelEntry : LevelActivityEntryWithProgress<OpenPresentActivityController, OpenPresentActivityUserModel> {
    [SerializeField]
    private SkeletonGraphic chestSkeleton;

    protected override KeyValuePair<int, int> GetProgressValuePair() {
        int top = 0;
        List<int> awardLevels = OpenPresentConfig.Instance.GetAwardLevels(controller.ConfigAwardCount, model.startLevel);
        // With one award, the target is the first award level; any other count than one or two
        // leaves it at 0. With two awards, StartBox uses < and other positions use <=. For
        // example, with awardLevels [3,5] and levelPass 3, StartBox shows 3/5 and other positions
        // show 3/3.
        if (controller.ConfigAwardCount == 1) {
            top = awardLevels[0];
        } else if (controller.ConfigAwardCount == 2) {
            if (_showPosition == LevelActivityEntriesManager.ShowPosition.StartBox) {
                top = model.levelPass < awardLevels[0] ? awardLevels[0] : awardLevels[1];
            } else {
                top = model.levelPass <= awardLevels[0] ? awardLevels[0] : awardLevels[1];
            }
        }
        return new KeyValuePair<int, int>(model.levelPass, top);
    }

    public override string GetInAniName() {
        List<int> awardLevels = OpenPresentConfig.Instance.GetAwardLevels(controller.ConfigAwardCount, model.startLevel);
        if (controller.ConfigAwardCount == 1) {
            // The skin follows the same rule as the progress target: "bao_1" while the first award
            // level is the target, "bao_2" after that or when there is one award.
            chestSkeleton.Skeleton.SetSkin("bao_2");
        } else if (controller.ConfigAwardCount == 2) {
            if (_showPosition == LevelActivityEntriesManager.ShowPosition.StartBox) {
                chestSkeleton.Skeleton.SetSkin(model.levelPass < awardLevels[0] ? "bao_1" : "bao_2");
            } else {
                chestSkeleton.Skeleton.SetSkin(model.levelPass <= awardLevels[0] ? "bao_1" : "bao_2");
            }
        }

        return "in";
    }

    public override string GetStillAniName() {
        return "still";
    }

    protected override void OnClick() {
        base.OnClick();
        PopupPanelManager.Current.ShowOpenPresentMainUI(false);
    }
}
