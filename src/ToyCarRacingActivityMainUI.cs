/// <summary>
/// Main box of the toy-car race (ToyCarRacing_Main).
/// </summary>
public class ToyCarRacingActivityMainUI : PopupPanel
{
}
