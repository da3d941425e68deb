/*
 * Holds one user's progress on a single level: its number, group type, pass flag, play count and
 * play time in seconds. The pass flag is stored on the server as a level number, so a passed level
 * is written as the next level. When that data is read back, the differing number resets the
 * record onto the new level. For the current user, changing the pass flag marks user data for sync
 * and notifies bound UI. The group type also decides which level-start box type the level uses.
 */
using System;
using QuabeRex;
using QuabeRex.Utils;


public class LevelStatus
{
	public LevelGroupType type;
	private UserModel _user;
	private int _level;
	public int Level
	{
		get
		{
			return _level;
		}
	}

	private bool _isPass = false;

	public bool IsPass
	{
		get
		{
			return _isPass;
		}
		set
		{
			_isPass = value;
			// Only the current user's record triggers a sync and a UI refresh; other users'
			// records just store the value.
			if (_user.CurrUser)
			{
				QuabeRex.Singleton<GameManager>.Instance.MarkUserDataSyncIsDirty();

				ModelBinder.OnPropChanged(ModelPropKey.UserLevel.ToString());
			}
		}
	}

	public  bool IsLastPass
	{
	    get;
	    set;
	}

	private int _playCount = 0;

	public int PlayCount
	{
		get
		{
			return _playCount;
		}
		set
		{
			_playCount = value;
		}
	}

	private long _playTimeInSeconds = 0;

	public long PlayTime
	{
		get
		{
			return _playTimeInSeconds;
		}
		set
		{
			_playTimeInSeconds = value;
		}
	}

	public LevelStatus(UserModel user, int level, LevelGroupType type = LevelGroupType.Other)
	{
		_user = user;
		_level = level;
		this.type = type;
	}

	public void DeserializeFromJson(MTJSONObject curJson, UserDataDeserializeType type)
	{
		// A missing "level" key reads as 1. Example: level 5 passed is serialized as 6, so reading
		// it back calls Reset(6) and clears the pass flag and counters.
		int level = curJson.GetInt("level", 1);
		if (level != _level)
		{
			Reset(level);
		}
		// After a reset, the fallback for a missing key is the zeroed value.
		PlayCount = curJson.GetInt("playCount", PlayCount);
		PlayTime = Convert.ToInt64(curJson.GetString("playTime", PlayTime.ToString()));
	}

	public MTJSONObject SerializeToJson(UserDataSerializeType type)
	{
		MTJSONObject curJson = MTJSONObject.CreateDict();
		// 在服务器端，如果此关已经通关，则服务器保存的是下一关的level
		// 如果此关没有通关，则服务器保存的是此关的level
		curJson.Set("level", _isPass ? _level + 1 : _level, true);
		curJson.Set("playCount", PlayCount, true);
		// The ServerFull form leaves out playTime.
		if (type == UserDataSerializeType.ServerFull)
		{
			return curJson;
		}
		curJson.Set("playTime", PlayTime, true);
		return curJson;
	}

	public void Reset(int level)
	{
		_level = level;
		_playCount = 0;
		_playTimeInSeconds = 0;
		_isPass = false;
		// Unlike the IsPass setter, this does not mark user data for sync.
		if (_user.CurrUser)
		{
			ModelBinder.OnPropChanged(ModelPropKey.UserLevel.ToString());
		}
	}

	public bool IsBonusLevel()
	{
		return type == LevelGroupType.Bonus;
	}

	public bool IsMainLevel()
	{
		return type == LevelGroupType.Main;
	}

	/// <summary>
	/// Only the beach and Halloween activity types count as branch levels.
	/// </summary>
	public bool IsBranchLevel()
	{
		return IsBeachActivityLevel() || IsHalloweenActivityLevel();
	}

	public bool IsBeachActivityLevel()
	{
		return type == LevelGroupType.BeachActivity;
	}

	public bool IsHalloweenActivityLevel()
	{
		return type == LevelGroupType.HalloweenActivity;
	}

	public bool IsMainOrBonusLevel()
	{
		return type == LevelGroupType.Main || type == LevelGroupType.Bonus;
	}
	
	public bool IsOtherLevel()
	{
	    return type == LevelGroupType.Other;
	}
	
	public Type GetStartBoxType()
	{
        // Halloween is checked before beach, and every other type falls back to LevelStart.
        if (IsHalloweenActivityLevel())
        {
            return typeof(LevelStartHalloween);
        }
        else if (IsBeachActivityLevel())
        {
            return typeof(BeachActivityLevelStart);
        }

        return typeof(LevelStart);
	}
}
