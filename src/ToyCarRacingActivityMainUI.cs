using UnityEngine.UI;

/// <summary>
/// Main box of the toy-car race (ToyCarRacing_Main): the time left, the car, the red pieces collected
/// and the score of the next personal award.
/// </summary>
public class ToyCarRacingActivityMainUI : ActivityPopupPanel
{
    public Text carLabel;
    public Text scoreLabel;
    public Text nextAwardLabel;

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
