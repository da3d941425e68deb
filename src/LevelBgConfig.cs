/*
 * Holds an id with an inclusive level range, built from explicit values or a parsed JSON
 * dictionary, and tests whether a level lies inside it.
 */
using System.Collections.Generic;

using QuabeRex;
using QuabeRex.Utils;

public struct LevelBgConfig
{
    public int id;
    public int startLv;
    public int endLv;

    public LevelBgConfig(int id, int start, int end)
    {
        this.id = id;
        this.startLv = start;
        this.endLv = end;
    }

    /// <summary>
    /// Missing keys leave their field at 0.
    /// </summary>
    public LevelBgConfig(Dictionary<string, MTJSONObject> data)
    {
        id = 0;
        startLv = 0;
        endLv = 0;

        if (data.ContainsKey("id"))
        {
            id = data["id"].i;
        }

        if (data.ContainsKey("startLv"))
        {
            startLv = data["startLv"].i;
        }

        if (data.ContainsKey("endLv"))
        {
            endLv = data["endLv"].i;
        }
    }


    public bool InCurrentZone(int lv)
    {
        // Both bounds are inclusive: with startLv 5 and endLv 10, levels 5 and 10 match, 11 does
        // not.
        if (lv >= startLv && lv <= endLv)
        {
            return true;
        }
        return false;
    }
}
