/// <summary>
/// Config tables of the Christmas login event.
/// </summary>
public enum ChristmasActivityConfigEnumsFileEnum
{
    ChristmasActivity,
    ChristmasActivityCommonConf,
}
