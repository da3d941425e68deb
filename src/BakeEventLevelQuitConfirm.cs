/// <summary>
/// Prompt on quitting a baking-event level while the cake award can still be won.
/// </summary>
public class BakeEventLevelQuitConfirm : LevelActivityQuitConfirm
{
}
