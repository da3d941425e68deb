using QuabeRex.Utils;

/// <summary>
/// Saved state of the baking event: cakes baked today (the day of lastCakeTime) and in all, and
/// whether the day's cap was already told.
/// </summary>
public class BakeActivityUserModel : ActivityUserModel
{
    public int cakesCountOneDay;
    public int totalCakesCount;
    public long lastCakeTime;
    public bool hasAlertedMaxCakeCount;

    public override void Reset()
    {
        base.Reset();
        cakesCountOneDay = 0;
        totalCakesCount = 0;
        lastCakeTime = 0;
        hasAlertedMaxCakeCount = false;
    }

    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        MTJSONObject json = base.SerializeToJson(clear);
        json.Add("cakesCountOneDay", cakesCountOneDay);
        json.Add("totalCakesCount", totalCakesCount);
        json.Add("lastCakeTime", lastCakeTime);
        json.Add("hasAlertedMaxCakeCount", hasAlertedMaxCakeCount);
        return json;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);
        if (data != null)
        {
            cakesCountOneDay = data.GetInt("cakesCountOneDay", 0);
            totalCakesCount = data.GetInt("totalCakesCount", 0);
            lastCakeTime = data.GetLong("lastCakeTime", 0);
            hasAlertedMaxCakeCount = data.GetBool("hasAlertedMaxCakeCount");
        }
    }
}
