using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Main box of the balloon event, shown from the map (MapUIBalloonBox): the time left, the balloons
/// counted into the score, the rank list of the player and the rivals (names, balloons), the player's rank and
/// the award of that rank.
/// </summary>
public class BalloonActivityMainUI : ActivityPopupPanel
{
    public Text scoreLabel;
    public Text rankLabel;
    public Text awardLabel;
    public ActivityMagicRankList rankListUI;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        BalloonActivityUserModel model = userModel as BalloonActivityUserModel;
        if (model == null)
        {
            ClosePanel();
            return;
        }
        model.RefreshRankList();
        rankListUI.Show(new List<ActivityMagicRankList.ItemDataBase>(model.rankList), model.lastShowIndex);
        scoreLabel.text = model.playerScore.ToString();
        rankLabel.text = LangConfig.Current.GetLangByKey("Balloon_Rank", model.curRank.ToString());
        BalloonActivityConfig.RankAward award = BalloonActivityConfig.Current.GetRankAward(model.curRank);
        awardLabel.text = award == null ? LangConfig.Current.GetLangByKey("Balloon_NoAward")
            : LangConfig.Current.GetLangByKey("Balloon_Award", award.rank.ToString());
        // The rank shown now is the one the next opening compares against.
        model.lastShownRank = model.curRank;
        model.lastShowIndex = model.curRank - 1;
    }

    protected override ActivityType GetActivityType()
    {
        return ActivityType.DailyEvent_Balloon_A;
    }

    protected override void OnUpdate()
    {
    }

    public void OnClose()
    {
        ClosePanel();
    }

    protected override void ClosePanel()
    {
        PopupPanelManager.Current.HideBalloonActivityMainUI(this);
    }
}
