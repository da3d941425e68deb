using UnityEngine.UI;

/// <summary>
/// Box shown once the player has joined a race (ToyCarRacing_Joined): the car chosen; its button
/// closes it.
/// </summary>
public class ToyCarRacingActivityStartRaceUI : PopupPanel
{
    public Text carLabel;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        ToyCarRacingActivityUserModel model = QuabeRex.Singleton<ActivityManager>.Instance.GetUserModel<ToyCarRacingActivityUserModel>(ActivityType.ToyCarEvent);
        if (model != null)
        {
            carLabel.text = LangConfig.Current.GetLangByKey("ToyCar_Joined", model.carId.ToString());
        }
    }

    public void OnClose()
    {
        PopupPanelManager.Current.HideToyCarRacingActivityStartRaceUI(this);
    }
}
