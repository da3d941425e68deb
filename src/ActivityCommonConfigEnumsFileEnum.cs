/// <summary>
/// Config tables of the activities' shared settings: the map items of each activity and the open windows.
/// </summary>
public enum ActivityCommonConfigEnumsFileEnum
{
    ActivityMapItem,
    ActivityOpenConf,
}
