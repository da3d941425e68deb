using UnityEngine.UI;

/// <summary>
/// Main box of the balloon event, shown from the map (MapUIBalloonBox): the time left, the balloons
/// counted into the score, the player's rank among the rivals and the award of that rank.
/// </summary>
public class BalloonActivityMainUI : PopupPanel
{
    public Text timeLabel;
    public Text scoreLabel;
    public Text rankLabel;
    public Text awardLabel;

    private double _lastTimeLeft = -1;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        BalloonActivityUserModel model = GetModel();
        if (model == null)
        {
            ClosePanel();
            return;
        }
        scoreLabel.text = model.playerScore.ToString();
        rankLabel.text = LangConfig.Current.GetLangByKey("Balloon_Rank", model.curRank.ToString());
        BalloonActivityConfig.RankAward award = BalloonActivityConfig.Current.GetRankAward(model.curRank);
        awardLabel.text = award == null ? LangConfig.Current.GetLangByKey("Balloon_NoAward")
            : LangConfig.Current.GetLangByKey("Balloon_Award", award.rank.ToString());
        // The rank shown now is the one the next opening compares against.
        model.lastShownRank = model.curRank;
    }

    void Update()
    {
        BalloonActivityUserModel model = GetModel();
        if (model != null && _lastTimeLeft != model.timeLeft)
        {
            timeLabel.text = UserInfo.FormatUnlimitedTime((int)model.timeLeft);
            _lastTimeLeft = model.timeLeft;
        }
    }

    public void ClosePanel()
    {
        PopupPanelManager.Current.HideBalloonActivityMainUI(this);
    }

    private static BalloonActivityUserModel GetModel()
    {
        ActivityController controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.DailyEvent_Balloon_A);
        return controller != null ? controller.GetUserModel() as BalloonActivityUserModel : null;
    }
}
