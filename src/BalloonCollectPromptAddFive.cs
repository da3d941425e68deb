/// <summary>
/// Prompt offered on quitting a balloon-event level while the award can still be won.
/// </summary>
public class BalloonCollectPromptAddFive : PopupPanel
{
}
