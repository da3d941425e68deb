/// <summary>
/// Prompt offered on quitting a balloon-event level while the award can still be won: the moves left
/// of a won level become balloons, a quit gives none. Keep playing or quit.
/// </summary>
public class BalloonCollectPromptAddFive : LevelActivityQuitConfirm
{
}
