/// <summary>
/// Config tables of the time-limited decoration event.
/// </summary>
public enum TimeLimitedDecorActivityConfigEnumsFileEnum
{
    TLDActivityHouseConf,
    TLDActivityObjConf,
    TLDActivityCutsceneConf,
    TLDActivityCommonConf,
}
