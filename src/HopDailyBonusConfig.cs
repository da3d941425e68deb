/*
 * Loads the fixed and the cycling daily bonus tables into arrays of per-day lists, then picks one
 * bonus for a given day by weight. Days up to the length of the fixed array use the fixed table,
 * and later days repeat the cycle table. Init must have run, and both tables must have loaded,
 * before GetAwardAtDay is called.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;
using QuabeRex;

public class HopDailyBonusConfig
{
	private static HopDailyBonusConfig _instance;

	public List<HopDailyBonusConfigItem>[] fixedBonus;
	public List<HopDailyBonusConfigItem>[] cycleBonus;

	public HopDailyBonusConfig()
	{
	}

	public static HopDailyBonusConfig Current
	{
		get
		{
			if (_instance == null)
			{
				_instance = new HopDailyBonusConfig();
			}
			return _instance;
		}
	}

	public void Init()
	{
		string fixedFile = DailyBonusEnums.fileNames [(int)DailyBonusEnums.ConfigEnum.FixedBonus];
		string cycleFile = DailyBonusEnums.fileNames [(int)DailyBonusEnums.ConfigEnum.CycleBonus];
		fixedBonus=	ReadData (fixedFile);
		cycleBonus = ReadData (cycleFile);
	}

	private List<HopDailyBonusConfigItem>[] ReadData(string confName)
	{
		Dictionary<string, MTJSONObject> achievementConfDict = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(confName).dict;
		if(achievementConfDict != null)
		{
			if(achievementConfDict.Count != 1)
			{
				MTDebug.LogError("HopDailyBonusConfig::Init: Config should has only one object.");
			}
			var enumerator = achievementConfDict.GetEnumerator();
			enumerator.MoveNext();
			Dictionary<string, MTJSONObject> achiDict = enumerator.Current.Value.dict;
			if(achiDict.Count > 0)
			{
				int index = 0;
				HopDailyBonusConfigItem[] items = new HopDailyBonusConfigItem[achiDict.Count];
				enumerator = achiDict.GetEnumerator();;
				int maxDay = 0;
				while(enumerator.MoveNext())
				{
					Dictionary<string, MTJSONObject> achi = enumerator.Current.Value.dict;
					HopDailyBonusConfigItem item = new HopDailyBonusConfigItem(achi);
					items[index] = item;
					maxDay=	Mathf.Max(maxDay, item.dayIndex);
					index++;
				}
				// The array length is the highest DayIndex. DayIndex is 1-based, so slot 0 holds
				// day 1, days with no rows get empty lists, and every DayIndex must be at least 1.
				List<HopDailyBonusConfigItem>[] lists= new List<HopDailyBonusConfigItem>[maxDay];
				for(int i=0;i< maxDay;++i)
				{
					lists[i] = new List<HopDailyBonusConfigItem>();
				}
				foreach(var a in items)
				{
					lists[a.dayIndex-1].Add(a);
				}
				return lists;
			}
			else
			{
				MTDebug.LogError("HopDailyBonusConfig::Init: Config has no items.");
				// A missing or empty table leaves the field null rather than empty.
				return null;
			}
		}
		else
		{
			MTDebug.LogError("HopDailyBonusConfig::Init: Config is null.");
			return null;
		}
	}

	public HopDailyBonusConfigItem GetAwardAtDay(int dayIndex)
	{
		List<HopDailyBonusConfigItem> items = null;
		if (dayIndex <= fixedBonus.Length) {
			items = fixedBonus [dayIndex - 1];
		} else {
			// With 7 fixed days and 3 cycle days, day 10 uses cycle slot (9 % 3) = 0.
			items = cycleBonus [(dayIndex - 1) % cycleBonus.Length];
		}
		foreach (var i in items) {
			// Refreshing first makes items with nothing left to claim weigh 0, so they cannot be
			// picked.
			i.RefreshAwailable ();
		}
		int total = 0;
		foreach (var i in items) {
			total += i.weight;
		}
		// The int overload excludes its maximum, so pick lies in 1..total. When total is 0, pick
		// is 1, no item passes, and the method returns null.
		int pick = Random.Range (1, total + 1);
		foreach (var i in items) {
			// Weights 2, 0 and 3 give a total of 5. A pick of 4 fails the first item and drops to
			// 2, skips the zero-weight item, and lands on the third.
			if (i.weight > 0 && pick <= i.weight) {
				return i;
			}
			pick -= i.weight;
		}
		return null;
	}
}
