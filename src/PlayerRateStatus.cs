/*
 * Holds the player-rate counter and two flags and saves them as JSON. Unlike the other models,
 * keys missing when loading reset to 0 or false instead of keeping the current values.
 */
using QuabeRex;
using QuabeRex.Utils;

public class PlayerRateStatus
{
	private int _times = 0;
	private bool _triggedOnAnyTaskFinished = false;
	private bool _needPopUpBox = false;
	
	public PlayerRateStatus()
	{
	}

	public int Times
	{
		get { return _times; }
		set { _times = value; }
	}

	public bool TriggerOnAnyTaskFinished
	{
		get { return _triggedOnAnyTaskFinished; }
		set { _triggedOnAnyTaskFinished = value; }
	}

	public bool NeedPopUpBox
	{
		get { return _needPopUpBox; }
		set { _needPopUpBox = value; }
	}

	public void Reset()
	{
		_times = 0;
		_triggedOnAnyTaskFinished = false;
		_needPopUpBox = false;
	}

	public void DeserializeFromJson(MTJSONObject curJson)
	{
		_times = curJson.GetInt("playerRateTimes", 0);
		// The JSON key "triggerOnTask" maps to TriggerOnAnyTaskFinished.
		_triggedOnAnyTaskFinished = curJson.GetBool("triggerOnTask", false);
		_needPopUpBox = curJson.GetBool("needPopUpBox", false);
	}
	
	public MTJSONObject SerializeToJson()
	{
		MTJSONObject curJson = MTJSONObject.CreateDict();
		curJson.Set("playerRateTimes", _times);
		curJson.Set("triggerOnTask", _triggedOnAnyTaskFinished);
		curJson.Set("needPopUpBox", NeedPopUpBox);	
		
		return curJson;
	}
}
