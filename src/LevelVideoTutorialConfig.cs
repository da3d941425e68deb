/*
 * Loads the level video tutorial table from GameConfig and groups its rows by level number, so
 * callers can fetch every tutorial entry for one level. Init must run before GetItems returns
 * anything. Each row becomes an Item whose id is its position across the whole table. Init adds to
 * the existing map without clearing it, so a second call would add every row again.
 */
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;

public class LevelVideoTutorialConfig
{
	public class Item
	{
		public int id;
		public string videoPath;

		public int mainUnlockLevel;

		public string descriptionKey;

		public float videoForceShowTime;

		public Item(int id, MTJSONObject v)
		{
			this.id = id;
			// The path is lowercased once here, so later lookups see one consistent case whatever
			// the table contains.
			videoPath = v["ObstacleVideoPath"].s.ToLower();
			mainUnlockLevel = v["MainUnlockLevel"].i;
			descriptionKey = v["DescriptionKey"].s;
			videoForceShowTime = v["ForceShowTime"].f;
			// A zero or negative unlock level becomes int.MaxValue, so it compares greater than
			// any real level number.
			if (mainUnlockLevel <= 0)
			{
				mainUnlockLevel = int.MaxValue;
			}
		}
	}

	private static LevelVideoTutorialConfig _instance;

	private Dictionary<int, List<Item>> _items;

	public static LevelVideoTutorialConfig Current
	{
		get
		{
			if (_instance == null)
			{
				_instance = new LevelVideoTutorialConfig();
			}
			return _instance;
		}
	}

	public LevelVideoTutorialConfig()
	{
		_items = new Dictionary<int, List<Item>>();
	}

	public void Init()
	{
		string configName = "LevelVideoTutorial";
		MTJSONObject config = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(configName);
		Dictionary<string, MTJSONObject> dict = config.dict;
		if (dict != null)
		{
			if (dict.Count != 1)
			{
				MTDebug.LogError("LevelVideoTutorialConfig::Init: Config should has only one object.");
			}
			Dictionary<string, MTJSONObject>.Enumerator enumerator = dict.GetEnumerator();
			enumerator.MoveNext();
			Dictionary<string, MTJSONObject> rows = enumerator.Current.Value.dict;
			// The id counts across all rows in enumeration order, not per level. For example, rows
			// for levels 3, 5 and 3 get ids 0, 1 and 2.
			int id = 0;
			if (rows.Count > 0)
			{
				enumerator = rows.GetEnumerator();
				while (enumerator.MoveNext())
				{
					MTJSONObject value = enumerator.Current.Value;
					int levelId = value["LevelId"].i;
					if (!_items.ContainsKey(levelId))
					{
						_items[levelId] = new List<Item>();
					}
					_items[levelId].Add(new Item(id, value));
					id++;
				}
				return;
			}
			MTDebug.LogError("LevelVideoTutorialConfig::Init: Config has no items.");
			return;
		}
		MTDebug.LogError("LevelVideoTutorialConfig::Init: Config is null.");
	}

	/// <summary>
	/// Returns the stored list itself, so changes the caller makes show up in later calls. A level
	/// with no rows gives null, not an empty list.
	/// </summary>
	public List<Item> GetItems(int level)
	{
		if (_items.ContainsKey(level))
		{
			return _items[level];
		}
		return null;
	}
}
