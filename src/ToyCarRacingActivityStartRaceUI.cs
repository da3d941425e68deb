/// <summary>
/// Box shown once the player has joined a race (ToyCarRacing_Joined).
/// </summary>
public class ToyCarRacingActivityStartRaceUI : PopupPanel
{
}
