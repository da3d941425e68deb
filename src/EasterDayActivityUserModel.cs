/*
 * Per-user Easter state on top of the base activity model: egg count, count before the last
 * change, the skin of each egg, and when map eggs were last put. AddEgg writes a skin at the
 * current count and then increments, so the MAX_EGG slots hold one set and the controller clears
 * at five. ClearEggs zeroes the count but keeps the skins. Skins are saved as one string joined
 * with '|'.
 */
using System;
using QuabeRex.Utils;

public class EasterDayActivityUserModel : ActivityUserModel
{
    /// <summary>
    /// 当前彩蛋总个数
    /// </summary>
    public int eggsCount;
    public int lastEggsCount;
    /// <summary>
    /// 彩蛋皮肤
    /// </summary>
    public string[] eggsSkin=new string[EasterDayActivityController.MAX_EGG];
    /// <summary>
    /// 地图上放的时间
    /// </summary>
    public long lastPutEggsTime = 0;


    public EasterDayActivityUserModel()
    {
        
    }

    public void AddEgg(string skin)
    {
        // lastEggsCount records the count before each change; the controller compares it to tell a
        // set-completing egg from a normal one.
        lastEggsCount = eggsCount;
        eggsSkin[eggsCount] = skin;
        eggsCount++;
    }

    public void ClearEggs()
    {
        lastEggsCount = eggsCount;
        eggsCount = 0;
    }


    public override void Reset()
    {
        base.Reset();

        eggsCount = 0;
        lastPutEggsTime = 0;
        lastEggsCount = 0;
        this.eggsSkin = new string[EasterDayActivityController.MAX_EGG];
    }

    public override MTJSONObject SerializeToJson()
    {
        var jsonObject = base.SerializeToJson();

        jsonObject.Add("eggsCount", eggsCount);
        jsonObject.Add("lastEggsCount", lastEggsCount);
        jsonObject.Add("lastPutEggTime", lastPutEggsTime);

        jsonObject.Add("eggsSkin", String.Join("|", eggsSkin));

        return jsonObject;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        if (data != null)
        {
            base.DeserializeFromJson(data);

            eggsCount = data.GetInt("eggsCount", 0);
            lastEggsCount = data.GetInt("lastEggsCount", 0);
            lastPutEggsTime = data.GetLong("lastPutEggTime", 0);

            // An empty or short string yields fewer entries; for example "1|3" gives two entries,
            // resized to five with nulls, so AddEgg can index up to MAX_EGG - 1.
            eggsSkin = data.GetString("eggsSkin", string.Empty).Split('|');
            if (eggsSkin.Length < EasterDayActivityController.MAX_EGG)
            {
                Array.Resize(ref eggsSkin, EasterDayActivityController.MAX_EGG);
            }
        }
        else
        {
            // With no data, all fields return to their defaults.
            Reset();
        }
    }

}
