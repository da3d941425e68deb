/*
 * Holds the loading-tips skin index, -1 after Reset, and a change counter, and saves them as JSON;
 * keys missing when loading keep the current values.
 */
using QuabeRex;
using QuabeRex.Utils;

public class LoadingTipsSkinStatus
{
	private int _skinChangedTimes = 0;
	private int _skinIndex = -1;
	
	public LoadingTipsSkinStatus()
	{
	}

	public int SkinIndex
	{
		get { return _skinIndex; }
		set { _skinIndex = value; }
	}

	public int SkinChangedTimes
	{
		get { return _skinChangedTimes; }
		set { _skinChangedTimes = value; }
	}

	public void DeserializeFromJson(MTJSONObject curJson)
	{
		_skinIndex = curJson.GetInt("loadingSkinIndex", _skinIndex);
		_skinChangedTimes = curJson.GetInt("loadingSkinIndexChangedTimes", _skinChangedTimes);
	}
	
	public MTJSONObject SerializeToJson()
	{
		MTJSONObject curJson = MTJSONObject.CreateDict();
		curJson.Set("loadingSkinIndex", _skinIndex);
		curJson.Set("loadingSkinIndexChangedTimes", _skinChangedTimes);
		
		return curJson;
	}
	
	public void Reset()
	{
		_skinIndex = -1;
		_skinChangedTimes = 0;
	}
}
