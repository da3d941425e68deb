/*
 * Adds the start-cutscene flag to the base promotion save data; a missing key on load, or Reset,
 * gives false.
 */
using QuabeRex.Utils;

/// <summary>
/// Save data for the sale's start cutscene flag; loading restores it.
/// </summary>
public class SpringSaleActivityUserModel : PromotionActivityUserModelBase
{
	public bool playedSaleStartCutscene = false;

	public override MTJSONObject SerializeToJson(bool clear = false)
	{
		var saveInfo = base.SerializeToJson(clear);
		// The flag is left out of the save once the activity is closed and its close cutscene has
		// been triggered.
		if (!isClosed || !isCloseCutsceneTriggered)
		{
				saveInfo.Add("playedSaleStartCutscene", this.playedSaleStartCutscene);
		}
		return saveInfo;
	}

	public override void DeserializeFromJson(MTJSONObject data)
	{
		base.DeserializeFromJson(data);
		if (data != null)
		{
			playedSaleStartCutscene = data.GetBool("playedSaleStartCutscene", false);
		}
	}

	public override void Reset()
	{
		base.Reset();
		playedSaleStartCutscene = false;
	}
}
