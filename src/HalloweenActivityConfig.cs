/*
 * Loads the Halloween activity tables (common values, level groups, award groups and active
 * points) into the singleton Current. Init reads them in that order. Each reader takes the first
 * top-level object of its table and walks its rows in dictionary order. Levels and awards are
 * later looked up by that row position. Active points are sorted so that GetActivePoints and
 * GetUnActivePoints can split them around a (period, progress) pair.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;
using QuabeRex;

public class HalloweenActivityConfig
{
	private static HalloweenActivityConfig _instance;
	/// <summary>
	/// Holds one inner list of level numbers per table row, in the order the rows were read.
	/// </summary>
	private List<List<int>> _levels;
	private List<List<SystemAwardItem>> _awards;

	public int energyRecoverSec { get; private set; }

	public int energyPrice { get; private set; }

	/// <summary>
	/// Total level entries over all rows, not the number of rows.
	/// </summary>
	public int levelCount { get; private set; }

	public List<HalloweenActivePointConfigItem> activePoints
	{
		get
		{
			// Recreated on demand, although the constructor already creates the list.
			if (_activePoints == null)
			{
				_activePoints = new List<HalloweenActivePointConfigItem>();
			}
			return _activePoints;
		}
	}

	private List<HalloweenActivePointConfigItem> _activePoints;

	public HalloweenActivityConfig()
	{
		_levels = new List<List<int>>();
		_awards = new List<List<SystemAwardItem>>();
		_activePoints = new List<HalloweenActivePointConfigItem>();
	}

	public static HalloweenActivityConfig Current
	{
		get
		{
			if (_instance == null)
			{
				_instance = new HalloweenActivityConfig();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Collects rows at or before the given pair. With rows (1,10), (2,5) and (2,20), a call with
	/// (2,5) returns the names of the first two rows.
	/// </summary>
	public List<string> GetActivePoints(int period, int progress)
	{
		List<string> activeList = new List<string>();
		for(int i=0; i<activePoints.Count; ++i)
		{
			if(activePoints[i].period > period)
				continue;
			if(activePoints[i].period == period && activePoints[i].progress > progress)
				continue;
			for(int j=0; j<activePoints[i].activePoins.Count; ++j)
			{
				activeList.Add(activePoints[i].activePoins[j]);
			}
		}
		return activeList;
	}

	/// <summary>
	/// Collects rows at or after the given pair. With the same rows, (2,5) returns (2,5) and
	/// (2,20), so a row equal to the pair appears in both methods' results.
	/// </summary>
	public List<string> GetUnActivePoints(int period, int progress)
	{
		List<string> unActiveList = new List<string>();
		for(int i=0; i<activePoints.Count; ++i)
		{
			if(activePoints[i].period < period)
				continue;
			if(activePoints[i].period == period && activePoints[i].progress < progress)
				continue;
			for(int j=0; j<activePoints[i].activePoins.Count; ++j)
			{
				unActiveList.Add(activePoints[i].activePoins[j]);
			}
		}
		return unActiveList;
	}

	public void Init()
	{
		ReadCommonConf(HalloweenActivityConfigEnums.fileNames[(int)HalloweenActivityConfigEnums.ConfigEnum.CommonConfig]);
		ReadLevelsConf(HalloweenActivityConfigEnums.fileNames[(int)HalloweenActivityConfigEnums.ConfigEnum.Levels]);
		ReadAwardsConf(HalloweenActivityConfigEnums.fileNames[(int)HalloweenActivityConfigEnums.ConfigEnum.Awards]);
		ReadActivePointsConf(HalloweenActivityConfigEnums.fileNames[(int)HalloweenActivityConfigEnums.ConfigEnum.ActivePoints]);
	}

	/// <summary>
	/// Unlike the other readers, a null table returns without logging, and nothing is reset. Values
	/// read earlier stay in place when a key is absent, and unknown keys are ignored.
	/// </summary>
	private void ReadCommonConf(string tableName)
	{
		Dictionary<string, MTJSONObject> configDict = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(tableName).dict;
		if(configDict == null)
		{
			return;
		}
		if(configDict.Count != 1)
		{
			MTDebug.LogError("HalloweenActivityConfig::ReadCommonConf: Config should has only one object.");
		}
		var enumerator = configDict.GetEnumerator();
		enumerator.MoveNext();
		Dictionary<string, MTJSONObject> itemsDict = enumerator.Current.Value.dict;
		if(itemsDict.Count > 0)
		{
			enumerator = itemsDict.GetEnumerator();;
			while(enumerator.MoveNext())
			{
				string key = enumerator.Current.Key;
				MTJSONObject i = enumerator.Current.Value;
				if(key == "energyRecoverSec")
				{
					// The value sits under "v0" of the row whose key names the setting.
					this.energyRecoverSec = i.GetInt("v0", 0);
				}
				else if(key == "energyPrice")
				{
					this.energyPrice = i.GetInt("v0", 0);
				}
			}
		}
	}

	private void ReadLevelsConf(string tableName)
	{
		_levels.Clear();
		// Reset here so that calling Init again does not add to the totals from the previous load.
		levelCount = 0;
		Dictionary<string, MTJSONObject> configDict = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(tableName).dict;
		if(configDict != null)
		{
			if(configDict.Count != 1)
			{
				MTDebug.LogError("HalloweenActivityConfig::ReadLevelsConf: Config should has only one object.");
			}
			var enumerator2 = configDict.GetEnumerator();
			enumerator2.MoveNext();
			Dictionary<string, MTJSONObject> itemsDict = enumerator2.Current.Value.dict;
			if(itemsDict.Count > 0)
			{
				enumerator2= itemsDict.GetEnumerator();;
				while(enumerator2.MoveNext())
				{
					string key = enumerator2.Current.Key;
					MTJSONObject i = enumerator2.Current.Value;
					List<MTJSONObject> levels = i.Get("levels").list;
					List<int> levelsList = new List<int>();
					foreach(var level in levels)
					{
						levelsList.Add(level.i);
						// Rows [1,2,3] and [4,5] give a levelCount of 5.
						levelCount++;
					}
					_levels.Add(levelsList);
				}
			}
			else
			{
				MTDebug.LogError("HalloweenActivityConfig::ReadLevelsConf: Config has no items.");
			}
		}
		else
		{
			MTDebug.LogError("HalloweenActivityConfig::ReadLevelsConf: Config is null.");
		}
	}

	private void ReadAwardsConf(string tableName)
	{
		_awards.Clear();
		Dictionary<string, MTJSONObject> configDict = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(tableName).dict;
		if(configDict != null)
		{
			if(configDict.Count != 1)
			{
				MTDebug.LogError("HalloweenActivityConfig::ReadBaseAwardsConf: Config should has only one object.");
			}
			var enumerator2 = configDict.GetEnumerator();
			enumerator2.MoveNext();
			Dictionary<string, MTJSONObject> itemsDict = enumerator2.Current.Value.dict;
			if(itemsDict.Count > 0)
			{
				enumerator2= itemsDict.GetEnumerator();;
				while(enumerator2.MoveNext())
				{
					string key = enumerator2.Current.Key;
					MTJSONObject i = enumerator2.Current.Value;
					List<MTJSONObject> jsonAwards = i.Get("awards").list;
					List<SystemAwardItem> awardList = new List<SystemAwardItem>();
					foreach(var jsonAward in jsonAwards)
					{
						SystemAwardItem award = new SystemAwardItem(jsonAward);
						awardList.Add(award);
					}
					// The award list at position n lines up with the n-th row of the awards table.
					_awards.Add(awardList);
				}
			}
			else
			{
				MTDebug.LogError("HalloweenActivityConfig::ReadAwardsConf: Config has no items.");
			}
		}
		else
		{
			MTDebug.LogError("HalloweenActivityConfig::ReadAwardsConf: Config is null.");
		}
	}

	private void ReadActivePointsConf(string tableName)
	{
		activePoints.Clear();
		Dictionary<string, MTJSONObject> configDict = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(tableName).dict;
		if(configDict != null)
		{
			if(configDict.Count != 1)
			{
				MTDebug.LogError("HalloweenActivityConfig::HalloweenActivePoints: Config should has only one object.");
			}
			var enumerator2 = configDict.GetEnumerator();
			enumerator2.MoveNext();
			Dictionary<string, MTJSONObject> itemsDict = enumerator2.Current.Value.dict;
			if(itemsDict.Count > 0)
			{
				enumerator2= itemsDict.GetEnumerator();;
				while(enumerator2.MoveNext())
				{
					string key = enumerator2.Current.Key;
					MTJSONObject i = enumerator2.Current.Value;
					HalloweenActivePointConfigItem item = new HalloweenActivePointConfigItem(i);
					activePoints.Add(item);
				}
				// Sorting uses CompareTo, so both point queries return names in
				// period-then-progress order.
				activePoints.Sort();
			}
			else
			{
				MTDebug.LogError("HalloweenActivityConfig::HalloweenActivePoints: Config has no items.");
			}
		}
		else
		{
			MTDebug.LogError("HalloweenActivityConfig::HalloweenActivePoints: Config is null.");
		}
	}

	private void HandleComparison(HalloweenActivePointConfigItem x , HalloweenActivePointConfigItem y)
	{

	}

	public List<int> GetLevels(int index)
	{
		// The index is a row position; an out-of-range index throws ArgumentOutOfRangeException.
		return _levels[index];
	}

	public List<SystemAwardItem> GetAwards(int index)
	{
		// Same row-position indexing as GetLevels, so an out-of-range index throws the same way.
		return _awards[index];
	}
}
