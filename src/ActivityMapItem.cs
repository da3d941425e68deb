/// <summary>
/// Serializable record of three strings that pairs an activity-enum string with a map item's path
/// and name, filled in one step by the constructor.
/// </summary>
[System.Serializable]
public struct ActivityMapItem
{
    public string activityEnums;
    public string mapItemPath;
    public string mapItemName;

    public ActivityMapItem(string activityEnumsValue, string mapItemPathValue, string mapItemNameValue)
    {
        activityEnums = activityEnumsValue;
        mapItemPath = mapItemPathValue;
        mapItemName = mapItemNameValue;
    }
}
