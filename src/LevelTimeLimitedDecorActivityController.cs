/// <summary>
/// Decides whether leaving a level should first show the time-limited decor activity's quit prompt,
/// and shows it. A prompt is allowed only when an award can be claimed, the level log still has
/// inspiration above zero, and the quit comes from level success or game failure.
/// </summary>
public class LevelTimeLimitedDecorActivityController : LevelActivityControllerGeneric<TimeLimitedDecorActivityController>
{
    public override ActivityType activityType
    {
        get { return ActivityType.TimeLimitedDecor; }
    }

    public override bool CanShowQuitConfirmBox(LevelQuitSource source)
    {
        if (this.CanGetAward())
        {
            // 没灵感了
            if (LevelController.Current.levelLog.inspiration <= 0)
            {
                return false;
            }
            if (source == LevelQuitSource.LevelSuccessQuit || source == LevelQuitSource.GameFailedQuit)
            {
                return true;
            }
        }

        return false;
    }

    public override void ShowQuitConfirm(LevelQuitSource source)
    {
        // The source argument is not used here, and nothing is shown when no popup manager is
        // current.
        PopupPanelManager pool = PopupPanelManager.Current;
        if (pool != null)
        {
            pool.ShowTimeLimitedDecoAddFive();
        }
    }
}
