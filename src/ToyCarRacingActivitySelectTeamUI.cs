/// <summary>
/// Team choice box of the toy-car race (ToyCarRacing_Choose).
/// </summary>
public class ToyCarRacingActivitySelectTeamUI : PopupPanel
{
}
