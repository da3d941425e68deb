/// <summary>The steps of the level's skip bar during jamming time, as Tracker.TrackLevelSkipJammingTime reports them.</summary>
public enum LevelSkipTimeType
{
    ShowSkip,
    SkipAutoClear,
    SkipFullClear,
}
