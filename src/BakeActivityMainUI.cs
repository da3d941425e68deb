using UnityEngine.UI;

/// <summary>
/// Main box of the baking event (BakingEventExchange): the time left, the cakes baked today and in all;
/// its hint button opens the intro again.
/// </summary>
public class BakeActivityMainUI : ActivityPopupPanel
{
    public Text todayLabel;
    public Text totalLabel;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        BakeActivityUserModel model = userModel as BakeActivityUserModel;
        if (model == null)
        {
            OnClose();
            return;
        }
        todayLabel.text = LangConfig.Current.GetLangByKey("HappyCooking_Today", model.cakesCountOneDay.ToString());
        totalLabel.text = model.totalCakesCount.ToString();
    }

    protected override ActivityType GetActivityType()
    {
        return ActivityType.HappyCooking;
    }

    protected override void OnUpdate()
    {
    }

    public void OnHint()
    {
        PopupPanelManager.Current.HideBakeActivityMainUI(this);
        PopupPanelManager.Current.ShowBakeActivityIntroUI(false, true);
    }

    public void OnClose()
    {
        ClosePanel();
    }

    protected override void ClosePanel()
    {
        PopupPanelManager.Current.HideBakeActivityMainUI(this);
    }
}
