using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// Tables of the balloon event: the cutscene paths of each map (BalloonActivityStaticConf).
/// </summary>
public class BalloonActivityConfig
{
    public BalloonStaticItem staticItem = new BalloonStaticItem();

    public static BalloonActivityConfig Current
    {
        get
        {
            if (_current == null)
            {
                _current = new BalloonActivityConfig();
            }
            return _current;
        }
    }

    public void Init()
    {
        staticItem = new BalloonStaticItem();
        MTJSONObject table = ConfigTableUtil.ReadRows("BalloonActivityStaticConf", false);
        if (table == null)
        {
            return;
        }
        // Every row overwrites the item, so the last row read counts.
        foreach (KeyValuePair<string, MTJSONObject> row in table.dict)
        {
            MTJSONObject v = row.Value;
            staticItem = new BalloonStaticItem(
                v.GetString(KeyBalloonActivityStaticConfEnum.beginCutscenePath_House.ToString(), string.Empty),
                v.GetString(KeyBalloonActivityStaticConfEnum.beginCutscenePath_Island.ToString(), string.Empty),
                v.GetString(KeyBalloonActivityStaticConfEnum.beginCutscenePath_Downtown.ToString(), string.Empty),
                v.GetString(KeyBalloonActivityStaticConfEnum.perion2EndCutscenePath_House.ToString(), string.Empty),
                v.GetString(KeyBalloonActivityStaticConfEnum.perion2EndCutscenePath_Island.ToString(), string.Empty),
                v.GetString(KeyBalloonActivityStaticConfEnum.perion2EndCutscenePath_Downtown.ToString(), string.Empty),
                v.GetString(KeyBalloonActivityStaticConfEnum.perion0EndCutscenePath_House.ToString(), string.Empty),
                v.GetString(KeyBalloonActivityStaticConfEnum.perion0EndCutscenePath_Island.ToString(), string.Empty),
                v.GetString(KeyBalloonActivityStaticConfEnum.perion0EndCutscenePath_Downtown.ToString(), string.Empty));
        }
    }

    private static BalloonActivityConfig _current = null;
}
