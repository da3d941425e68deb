/// <summary>
/// The level mode that the level's targets decide.
/// </summary>
public enum LevelModeType
{
    CollectItems = 0,
    DoorAndKey,
    ExitMusicNote,
    CollectCuckooClock,
    ToyTrain,
    Piano,
    FindAntique,
    FindEnvelope,
    FindMice,
    FindTreasure,
    RedCarpet,
    SprawlJam,
}
