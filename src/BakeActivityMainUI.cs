using UnityEngine.UI;

/// <summary>
/// Main box of the baking event (BakingEventExchange): the time left, the cakes baked today and in all;
/// its hint button opens the intro again.
/// </summary>
public class BakeActivityMainUI : PopupPanel
{
    public Text timeLabel;
    public Text todayLabel;
    public Text totalLabel;

    private double _lastTimeLeft = -1;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        BakeActivityUserModel model = GetModel();
        if (model == null)
        {
            OnClose();
            return;
        }
        todayLabel.text = LangConfig.Current.GetLangByKey("HappyCooking_Today", model.cakesCountOneDay.ToString());
        totalLabel.text = model.totalCakesCount.ToString();
    }

    void Update()
    {
        BakeActivityUserModel model = GetModel();
        if (model != null && _lastTimeLeft != model.timeLeft)
        {
            timeLabel.text = UserInfo.FormatUnlimitedTime((int)model.timeLeft);
            _lastTimeLeft = model.timeLeft;
        }
    }

    public void OnHint()
    {
        PopupPanelManager.Current.HideBakeActivityMainUI(this);
        PopupPanelManager.Current.ShowBakeActivityIntroUI(false, true);
    }

    public void OnClose()
    {
        PopupPanelManager.Current.HideBakeActivityMainUI(this);
    }

    private static BakeActivityUserModel GetModel()
    {
        return QuabeRex.Singleton<ActivityManager>.Instance.GetUserModel<BakeActivityUserModel>(ActivityType.HappyCooking);
    }
}
