/// <summary>The skip bar of a won level's remaining-moves phase: shown, or skipped with moves left or none, as tracked.</summary>
public enum LevelSkipTimeType
{
    ShowSkip = 1,
    SkipAutoClear = 2,
    SkipFullClear = 3,
}
