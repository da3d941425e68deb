/// <summary>
/// Intro box of the toy-car race (ToyCarRacing_Start), shown once at its start: how to play; its join
/// button leads to the choice of a car.
/// </summary>
public class ToyCarRacingActivityIntroUI : PopupPanel
{
    public void OnJoin()
    {
        if (IsShowingOrHiding())
        {
            return;
        }
        PopupPanelManager.Current.HideToyCarRacingActivityIntroUI(this);
        PopupPanelManager.Current.ShowToyCarRacingActivitySelectTeamUI();
    }

    public void OnClose()
    {
        PopupPanelManager.Current.HideToyCarRacingActivityIntroUI(this);
    }
}
