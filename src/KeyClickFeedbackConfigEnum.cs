/// <summary>
/// Click feedback config keys, obj through activeActivity, numbered zero to eight.
/// </summary>
public enum KeyClickFeedbackConfigEnum
{
    obj,
    mutex,
    actions,
    clickCount,
    active,
    unactive,
    cutscene,
    unlockMaps,
    activeActivity,
}
