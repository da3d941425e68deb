using UnityEngine.UI;

/// <summary>
/// Main box of the toy-car race (ToyCarRacing_Main): the time left, the car, the red pieces collected
/// and the score of the next personal award.
/// </summary>
public class ToyCarRacingActivityMainUI : PopupPanel
{
    public Text timeLabel;
    public Text carLabel;
    public Text scoreLabel;
    public Text nextAwardLabel;

    private double _lastTimeLeft = -1;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        ToyCarRacingActivityUserModel model = GetModel();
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

    void Update()
    {
        ToyCarRacingActivityUserModel model = GetModel();
        if (model != null && _lastTimeLeft != model.timeLeft)
        {
            timeLabel.text = UserInfo.FormatUnlimitedTime((int)model.timeLeft);
            _lastTimeLeft = model.timeLeft;
        }
    }

    public void OnClose()
    {
        PopupPanelManager.Current.HideToyCarRacingActivityMainUI(this);
    }

    private static ToyCarRacingActivityUserModel GetModel()
    {
        return QuabeRex.Singleton<ActivityManager>.Instance.GetUserModel<ToyCarRacingActivityUserModel>(ActivityType.ToyCarEvent);
    }
}
