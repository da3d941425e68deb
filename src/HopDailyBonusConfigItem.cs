/*
 * One daily-bonus row: its day, weight, cutscene ids and rewards. RefreshAwailable keeps only the
 * rewards the current user can still receive. Because available, weight and GetRewardString depend
 * on that filtered list, RefreshAwailable must run before they are used.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

public class HopDailyBonusConfigItem
{
	readonly public int dayIndex = -1;
	/// <summary>
	/// Defaults to 1 when the row has no Weight field.
	/// </summary>
	readonly int _weight = 1;
	List<SystemAwardItem> items;
	public List<SystemAwardItem> awailableItems;
	string[] _cutsceneIds;

	public HopDailyBonusConfigItem(Dictionary<string, MTJSONObject> v)
	{
		this.dayIndex = v["DayIndex"].i;
		if(v.ContainsKey("Weight"))
			this._weight = v["Weight"].i;
		_cutsceneIds = new string[v["Cutscene"].count];
		for (int i = 0; i < v["Cutscene"].count; ++i) {
			_cutsceneIds [i] = v ["Cutscene"].Get (i).s;
		}
		List<MTJSONObject> rewards = v["Reward"].list;
		this.items = new List<SystemAwardItem>();
		for(int i=0;i<rewards.Count;++i)
		{
			items.Add(new SystemAwardItem(rewards[i]));
		}
	}

	public bool available
	{
		get{
			return awailableItems != null && awailableItems.Count > 0;
		}
	}

	public int weight
	{
		get{
			// Stays 0 until RefreshAwailable has kept at least one reward.
			return available ? _weight : 0;
		}
	}

	public string CutsceneId
	{
		get{
			if(_cutsceneIds.Length > 0)
			{
				return _cutsceneIds[UnityEngine.Random.Range(0, _cutsceneIds.Length)];
			}
			return string.Empty;
		}
	}

	public string GetRewardString()
	{
		if (awailableItems == null || awailableItems.Count == 0)
			return string.Empty;
		string reward = string.Empty;
		for (int i = 0; i < awailableItems.Count; ++i)
		{
			// Each entry is the system id, a dot and the count, joined by commas, for example
			// "<id>.5,<id>.1".
			reward += (UserModel.GetSystemId(awailableItems[i].type, awailableItems[i].subType) + "." + awailableItems[i].num);
			if(i != awailableItems.Count - 1)
				reward += ",";
		}
		return reward;
	}

	public void RefreshAwailable()
	{
		// A new list each call replaces the previous result instead of adding to it.
		awailableItems = new List<SystemAwardItem>();
		UserModel usermodel = QuabeRex.Singleton<GameManager>.Instance.User;
		foreach(var a in items)
		{
			// Non-skin rewards are always kept. A skin is kept only when its collection is active
			// for this user and the indexed skin is not yet owned.
			if(a.type != SysteItemType.Skin)
			{
				awailableItems.Add(a);
			}
			else
			{
				string collectionKey;
				int index;
				SkinInfoItem.GetItemKeyByKey((string)a.subType, out collectionKey, out index);
				if(SkinConfig.Current.IsActive(collectionKey, usermodel))
				{
					SkinStatus status = usermodel.GetSkinStatus(collectionKey, true);
					if(!status.IsOwnSkin(index))
					{
						awailableItems.Add(a);
					}
				}
			}
		}
	}
}
