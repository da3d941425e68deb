/// <summary>
/// Saved per-player state for the guitar streak activity: streak counts, round counts and the
/// first-open flag, plus the count and round last shown by the main popup, which picks its award
/// transition from them. Serializing writes these fields unless the activity is closed and its
/// close cutscene has been triggered; in that case the base is asked to clear and only its output
/// is saved. Loading null data resets every field to zero or false.
/// </summary>
public class GuitarStreakActivityUserModel : ActivityUserModel
{
    public bool isFirstOpened;
    public int streakCount;
    public int lastStreakCount;
    //供mainUI里面的奖励动画使用，重置为当前的数值
    public int mainUiRecordCount;
    public int mainUiRecordRoundCount;
    public int roundCount;

    public override QuabeRex.Utils.MTJSONObject SerializeToJson(bool clear = false)
    {
        QuabeRex.Utils.MTJSONObject json = base.SerializeToJson((clear || isClosed && isCloseCutsceneTriggered));
        if (!isClosed || !isCloseCutsceneTriggered)
        {
            json.Add("isFirstOpened", isFirstOpened);
            json.Add("streakCount", streakCount);
            json.Add("lastStreakCount", lastStreakCount);
            json.Add("mainUiRecordCount", mainUiRecordCount);
            json.Add("roundCount", roundCount);
            json.Add("mainUiRecordRoundCount", mainUiRecordRoundCount);
        }
        return json;
    }

    public override void DeserializeFromJson(QuabeRex.Utils.MTJSONObject data)
    {
        base.DeserializeFromJson(data);

        if (data != null)
        {
            isFirstOpened = data.GetBool("isFirstOpened");
            streakCount = data.GetInt("streakCount");
            lastStreakCount = data.GetInt("lastStreakCount");
            mainUiRecordCount = data.GetInt("mainUiRecordCount");
            roundCount = data.GetInt("roundCount");
            mainUiRecordRoundCount = data.GetInt("mainUiRecordRoundCount");
        }
        else
        {
            Reset();
        }
    }

	public override void Reset ()
	{
		base.Reset ();
		isFirstOpened = false;
		streakCount = 0;
        lastStreakCount = 0;
        mainUiRecordCount = 0;
        roundCount = 0;
        mainUiRecordRoundCount = 0;
	}
}
