/*
 * Stores a player's open-present progress, the start level and the number of levels passed. Both
 * fields are saved only while the activity is not fully closed, and they reset when there is no
 * saved data.
 */
using QuabeRex.Utils;

public class OpenPresentActivityUserModel : ActivityUserModel
{
    public int levelPass;
    public int startLevel;

    public override void Reset()
    {
        base.Reset();
        levelPass = 0;
        startLevel = 0;
    }

    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        // Once the activity is closed and its close cutscene triggered, the base is asked to clear
        // and the two fields are left out.
        MTJSONObject data = base.SerializeToJson(clear || isClosed && isCloseCutsceneTriggered);
        if (!isClosed || !isCloseCutsceneTriggered)
        {
            data.Add("levelPass", levelPass);
            data.Add("startLevel", startLevel);
        }
        return data;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);
        if (data != null)
        {
            levelPass = data.GetInt("levelPass", 0);
            startLevel = data.GetInt("startLevel", 0);
        }
        else
        {
            Reset();
        }
    }
}
