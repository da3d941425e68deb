/// <summary>
/// Intro box of the toy-car race (ToyCarRacing_Start).
/// </summary>
public class ToyCarRacingActivityIntroUI : PopupPanel
{
}
