/*
 * Connects the animal ball event to the level screens. It supplies the reward prefab paths. It
 * asks for a quit confirmation only when the player leaves from the bottom panel, without moving
 * or after failing, and only if the award can still be earned and the ball level is above 0.
 */
using QuabeRex.UI;

public class LevelAnimalBallEventActivityController : LevelActivityControllerGeneric<AnimalBallActivityController>
{
    public const string LEVEL_REWARD_CHARACTOR_UI_PATH = "Assets/Art/AbResources/Activity/AnimalBallEvent/UI_Spine_Tiffany.prefab";

    public override ActivityType activityType
    {
        get
        {
            return ActivityType.AnimalballEvent;
        }
    }

    protected override string GetLevelRewardUIPath()
    {
        return "Assets/Art/AbResources/Activity/AnimalBallEvent/LevelWinAnimalBall.prefab";

    }

    public override string GetLevelRewardChrarctorPath()
    {
        return LEVEL_REWARD_CHARACTOR_UI_PATH;
    }


    public override bool CanShowQuitConfirmBox(LevelQuitSource source)
    {
        if (source == LevelQuitSource.QuitOnGameBottomPanel || source == LevelQuitSource.QuitWithoutMove || source == LevelQuitSource.GameFailedQuit)
        {
            if (CanGetAward() && controller.GetBallLevel() > 0)
            {
                return true;
            }
        }

        return false;
    }

    public override void ShowQuitConfirm(LevelQuitSource source)
    {
        base.ShowQuitConfirm(source);

        var pp = PopupPanelManager.Current;

        if (pp != null)
        {
            // After the base confirmation, the event's own prompt is shown if a popup manager
            // exists.
            pp.ShowAnimalBallPomptAddFive();
        }
    }
}
