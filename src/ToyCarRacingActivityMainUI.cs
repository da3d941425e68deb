using UnityEngine.UI;

/// <summary>
/// Main box of the toy-car race (ToyCarRacing_Main): the time left, the car, the red pieces collected,
/// the score of the next personal award and the cars' standing, a line a place.
/// </summary>
public class ToyCarRacingActivityMainUI : ActivityPopupPanel
{
    public Text carLabel;
    public Text scoreLabel;
    public Text nextAwardLabel;
    public Text[] teamLabels;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        ToyCarRacingActivityUserModel model = userModel as ToyCarRacingActivityUserModel;
        if (model == null)
        {
            OnClose();
            return;
        }
        carLabel.text = LangConfig.Current.GetLangByKey("ToyCar_Car", model.carId.ToString());
        scoreLabel.text = model.score.ToString();
        var tiers = ToyCarActivityConfig.Current.personalAwards;
        nextAwardLabel.text = model.personalAwardsReached < tiers.Count
            ? LangConfig.Current.GetLangByKey("ToyCar_NextAward", tiers[model.personalAwardsReached].score.ToString())
            : LangConfig.Current.GetLangByKey("ToyCar_AllAwards");
        model.RefreshTeams(false);
        var standing = model.GetStanding();
        for (int i = 0; i < teamLabels.Length; i++)
        {
            teamLabels[i].text = i < standing.Count
                ? LangConfig.Current.GetLangByKey("ToyCar_Standing", (i + 1).ToString(), standing[i].carId.ToString(), model.GetTeamScore(standing[i]).ToString())
                : string.Empty;
        }
    }

    protected override ActivityType GetActivityType()
    {
        return ActivityType.ToyCarEvent;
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
        PopupPanelManager.Current.HideToyCarRacingActivityMainUI(this);
    }
}
