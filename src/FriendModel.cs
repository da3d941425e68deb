/*
 * Holds one friend's identity, Facebook and gift flags, avatar, best room and per-level scores. It
 * reads and writes them as JSON and orders friends for display. The Id and MaxLevel setters notify
 * ModelBinder, but only when the owning user is the current user. WaitingServer raises
 * waitingServerOverEvent when it changes from true to false. CompareTo places the user's best
 * friend first, then friends with a higher MaxLevel.
 */
using System;
using System.Collections.Generic;
using QuabeRex.Actions;
using QuabeRex.Utils;
using QuabeRex;

public class FriendModel : IComparable<FriendModel>
{
	public const int FRIEND_TREE_LIMITED_TIME = 72000;  // 悬赏持续时间
	
	/**
	 * 在哪里需要等待好友数据
	 */
	private bool _waitingServer = false;
	public  bool WaitingServer 
	{ 
		get { return _waitingServer; }  
		set 
		{ 
			// Setting the same value returns early, so the event fires once per real change.
			if (_waitingServer ==  value) return;
			_waitingServer = value;
			
			if (!_waitingServer && null != waitingServerOverEvent)
			{
				waitingServerOverEvent();
			}
		} 
	}
	public Action waitingServerOverEvent;
	
	/*
	 * level所对应的分数
	 * {levelId, score}
	 */
	private Dictionary<int, int> _levels = new Dictionary<int, int>();
	
	int _maxLevel = 0;
	string _fbId = string.Empty;
	bool _isFbFriend = false;
	bool _giftSended = false;
	bool _giftAsked = false;
	
	private int _avatarId;
	public int  AvatarId { get { return _avatarId; } set { _avatarId = value; } }

	private string _id   = string.Empty;
	private string _fbName = string.Empty;
	public string  Id { 
		get { return _id; } 
		set 
		{ 
			_id = value;
			
			if (_user.CurrUser)
			{
				ModelBinder.OnPropChanged(ModelPropKey.UserFriends.ToString(),this.Id); // 好友列表有变更
			}
		} 
	}

    private string _name = string.Empty;
    public string AutomaticName
    {
		// A non-empty Facebook name is shown as is; otherwise the stored name is passed through
		// the swear-word filter.
		get { return string.IsNullOrEmpty(_fbName) ? SwearWordsConfig.Current.SwearWordsFilter(_name) : _fbName; }
	}
    public string FbName
    {
        get
        {
            return _fbName;
        }
        set { _fbName = value; }
    }
    public string Name {
		get { return _name; } 
		set 
		{ 
			_name = value;
			
			// A null or empty name is replaced by the localized default, so Name never returns
			// empty.
			if (string.IsNullOrEmpty(_name))
			{
				_name = LangConfig.Current.GetLangByKey("objName.default.P0");
			}
		}
	}
	public int MaxLevel { 
		get { return _maxLevel; } 
		set 
		{
			_maxLevel = value;
			if (_user.CurrUser)
			{
				ModelBinder.OnPropChanged(ModelPropKey.FriendMaxLevel.ToString(), this.Id);
			}
		} 
	}
	public string FbId { get { return _fbId; } set { _fbId = value; } }

	public bool IsFbFriend { get { return _isFbFriend; } set { _isFbFriend = value; }}
	public bool GiftSended { get { return _giftSended; } set { _giftSended = value; }}
	public bool GiftAsked  { get { return _giftAsked; } set { _giftAsked = value; }}

	private string _maxRoom = string.Empty;
	public string MaxRoom {	 get { return _maxRoom;	} set { _maxRoom = value; }	}

	UserModel _user;
	
	public FriendModel(UserModel user)
	{
		_user = user;
	}
	
	public FriendModel(UserModel user, string id)
	{
		_user = user;
		// Id is set through its setter, so a friend built for the current user raises the
		// UserFriends change on construction.
		Id = id;
	}

	public bool isFriendType(FriendType friendType)
	{
		switch (friendType)
		{
			case FriendType.All:
				return true;
			case FriendType.Facebook:
				return IsFbFriend;
			case FriendType.MM:	
				// Every friend that is not a Facebook friend counts as MM; unknown types match
				// nothing.
				return !IsFbFriend;
			default:
				return false;
		}
	}
	
	public int GetLevelScore(int level)
	{
		if (_levels.ContainsKey(level))
		{
			return _levels[level];
		}
		return 0;
	}

	public void UpdateLevelScore(int level, int score)
	{
		if (_levels.ContainsKey(level))
		{
			_levels[level] = score;
		}
		else
		{
			_levels.Add(level, score);
		}
	}

	public void DeserializeFromJson(MTJSONObject curJson)
	{
		// Keys that are missing keep the current values, and Id and MaxLevel go through their
		// notifying setters.
		Id = curJson.GetString("id", Id);
		Name = curJson.GetString("name", Name);
        FbName = curJson.GetString("fbName", FbName);
		MaxLevel = curJson.GetInt("maxLevel", MaxLevel);
		FbId = curJson.GetString("fbId", FbId);
		
		IsFbFriend	= curJson.GetBool("isFbFriend", IsFbFriend);
		GiftSended = curJson.GetBool("giftSended", GiftSended);
		GiftAsked	= curJson.GetBool("giftAsked", GiftAsked);
		_avatarId = curJson.GetInt("avatarId", _avatarId);
		_maxRoom = curJson.GetString("maxRoom", _maxRoom);
		
		// An avatar id of 0, which also covers a missing key on a new object, is replaced by a
		// random value from MTRandom.GetRandomInt(1, 15).
		if (_avatarId == 0) 
		{
			_avatarId = MTRandom.GetRandomInt(1, 15);
		}	
		
		MTJSONObject fLevels = curJson.Get("levels");
		// Without a "levels" key the stored scores are kept; with one, even an empty one, they are
		// cleared and rebuilt.
		if (fLevels != null)
		{
			_levels.Clear();

			if (fLevels.count > 0)
			{
				var enumerator = fLevels.dict.GetEnumerator();
				while (enumerator.MoveNext())
				{
					string key = enumerator.Current.Key; 
					int value = enumerator.Current.Value.i;
	
					// JSON keys are strings, so they are converted back to ints; a non-numeric key
					// makes Convert.ToInt32 throw FormatException.
					int iKey = Convert.ToInt32(key);
					if (!_levels.ContainsKey(iKey))
					{
						_levels.Add(iKey, value);
					}
					else
					{
						_levels[iKey] = value;
					}
				}
			}
        }

	}
	
	public MTJSONObject SerializeToJson()
	{
		MTJSONObject curJson = MTJSONObject.CreateDict();
		curJson.Set("id", _id);
		curJson.Set("name", _name);
        curJson.Set("fbName", _fbName);
		curJson.Set("maxLevel", _maxLevel);
		curJson.Set("fbId", _fbId);
		curJson.Set("isFbFriend", _isFbFriend);
		curJson.Set("giftSended", _giftSended);
		curJson.Set("giftAsked", _giftAsked);
		curJson.Set("avatarId", _avatarId);
		curJson.Set("maxRoom", _maxRoom);
		
		var enumerator = _levels.GetEnumerator();
		MTJSONObject dictJson = MTJSONObject.CreateDict();
		while (enumerator.MoveNext())
		{
			var item = enumerator.Current;
			// Level ids become string keys, the form DeserializeFromJson converts back.
			dictJson.Set(item.Key.ToString(), item.Value);
		}
		curJson.Set("levels", dictJson);		
		
		return curJson;
	}
	
	/// 优先级：
	/// 最佳好友 最佳等级 
	public int CompareTo(FriendModel comparePart)
	{
		// A null compares as greater, so it sorts after real friends.
		if(comparePart == null)return -1;
		if(this == comparePart) return 0;
		
		if (!string.IsNullOrEmpty(_user.bestFriendUid))
		{
			if (this.Id == _user.bestFriendUid)
			{
				return -1;
			}
			if (comparePart.Id == _user.bestFriendUid)
			{
				return 1;
			}
		}

		// Higher levels sort first: 30 against 20 returns -1, so the order is descending.
		if (this.MaxLevel > comparePart.MaxLevel) return -1;
		if (this.MaxLevel < comparePart.MaxLevel) return 1;
		
		return 0;
	}
}
