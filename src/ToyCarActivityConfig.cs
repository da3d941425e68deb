using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// Tables of the toy-car race: the common values (ToyCarActivityCommonConf, one value "v0" a row
/// by name) and the personal awards by score (ToyCarActivityPersonalAwards, in table order).
/// </summary>
public class ToyCarActivityConfig
{
    public struct PersonalAwardItem
    {
        public int score;
        public List<SystemAwardItem> awards;
    }

    /// <summary>Score a red piece collected in a level is worth.</summary>
    public int scoreMagnification = 1;

    public List<PersonalAwardItem> personalAwards = new List<PersonalAwardItem>();

    public static ToyCarActivityConfig Current
    {
        get
        {
            if (_current == null)
            {
                _current = new ToyCarActivityConfig();
            }
            return _current;
        }
    }

    public void Init()
    {
        scoreMagnification = 1;
        MTJSONObject common = ConfigTableUtil.ReadRows("ToyCarActivityCommonConf", false);
        if (common != null)
        {
            MTJSONObject row = common.Get("scoreMagnification");
            if (row != null)
            {
                scoreMagnification = row.GetInt(KeyToyCarActivityCommonConfEnum.v0.ToString(), 1);
            }
        }

        personalAwards.Clear();
        MTJSONObject awards = ConfigTableUtil.ReadRows("ToyCarActivityPersonalAwards", false);
        if (awards != null)
        {
            foreach (KeyValuePair<string, MTJSONObject> row in awards.dict)
            {
                PersonalAwardItem item = new PersonalAwardItem();
                item.score = row.Value.GetInt(KeyToyCarActivityPersonalAwardsEnum.score.ToString(), 0);
                item.awards = SystemAwardList.Read(row.Value.Get(KeyToyCarActivityPersonalAwardsEnum.awards.ToString()));
                personalAwards.Add(item);
            }
        }
    }

    private static ToyCarActivityConfig _current = null;
}
