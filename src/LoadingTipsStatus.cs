using QuabeRex.Utils;

/// <summary>
/// Which loading animation skin the player sees (SkinIndex, 0 for none yet) and how many times it
/// has been changed since it was last drawn anew (LoadingTips).
/// </summary>
public class LoadingTipsStatus
{
    public int SkinIndex;
    public int SkinChangedTimes;

    public MTJSONObject SerializeToJson()
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Set("skinIndex", SkinIndex);
        json.Set("skinChangedTimes", SkinChangedTimes);
        return json;
    }

    public void DeserializeFromJson(MTJSONObject json)
    {
        SkinIndex = json.GetInt("skinIndex", SkinIndex);
        SkinChangedTimes = json.GetInt("skinChangedTimes", SkinChangedTimes);
    }
}
