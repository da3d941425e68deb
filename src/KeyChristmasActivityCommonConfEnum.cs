/// <summary>
/// Christmas common config keys: value is zero, then nine cutscene keys for begin and end cases,
/// numbered one to nine.
/// </summary>
public enum KeyChristmasActivityCommonConfEnum
{
    value,   
    cutsceneBeginHouse,
    cutsceneBeginIsland,
    cutsceneBeginIslandLock,
    cutsceneEndHouseUnlockAll,
    cutsceneEndHouseNoUnlockAll,
    cutsceneEndIslandUnlockAll,
    cutsceneEndIslandNoUnlockAll,
    cutsceneEndLockIslandUnlockAll,
    cutsceneEndLockIslandNoUnlockAll,
}
