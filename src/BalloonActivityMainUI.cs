/// <summary>
/// Main box of the balloon event, shown from the map (MapUIBalloonBox).
/// </summary>
public class BalloonActivityMainUI : PopupPanel
{
}
