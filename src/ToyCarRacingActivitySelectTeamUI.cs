/// <summary>
/// Team choice box of the toy-car race (ToyCarRacing_Choose): one button a car; the car chosen races
/// (its bricks fly in the levels), the cars' teams are made and the box of the race joined follows.
/// </summary>
public class ToyCarRacingActivitySelectTeamUI : PopupPanel
{
    public void OnSelectCar(int carId)
    {
        if (IsShowingOrHiding())
        {
            return;
        }
        ActivityController controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.ToyCarEvent);
        if (controller == null || controller.GetPeriod() != ActivityPeriod.Started)
        {
            OnClose();
            return;
        }
        ToyCarRacingActivityUserModel model = controller.GetUserModel() as ToyCarRacingActivityUserModel;
        model.carId = carId;
        model.hasJoined = true;
        model.MakeTeams(GameManager.Instance.User.GetDataModel<DailyPassLevelCountUserModel>().DailyPassLevelCount);
        GameManager.Instance.SaveData();
        PopupPanelManager.Current.HideToyCarRacingActivitySelectTeamUI(this);
        PopupPanelManager.Current.ShowToyCarRacingActivityStartRaceUI();
    }

    public void OnClose()
    {
        PopupPanelManager.Current.HideToyCarRacingActivitySelectTeamUI(this);
    }
}
