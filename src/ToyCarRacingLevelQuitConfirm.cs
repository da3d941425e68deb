/// <summary>
/// Give-up prompt on quitting a toy-car race level while the award can still be won (ToyCarRacing_GiveUp).
/// </summary>
public class ToyCarRacingLevelQuitConfirm : LevelActivityQuitConfirm
{
}
