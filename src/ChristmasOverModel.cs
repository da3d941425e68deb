/*
 * Saves user data for the end of the Christmas event: the time the end cutscene is due, a progress
 * value, and a played flag. It is written only for the current user and only for the All serialize
 * type. It is loaded only for the All deserialize type.
 */
using UnityEngine;
using QuabeRex;
using QuabeRex.Utils;

public class ChristmasOverModel : IDataModel
{
    private UserModel _userModel;
    public const bool ResHasDeleted = true;
    private long _overTime;
    private int _progress;
    private bool _hasPlayed;

    public long OverTime
    {
        get
        {
            return _overTime;
        }
        set 
        {
            _overTime = value;
        }
    }

    public int Progress
    {
        get
        {
            return _progress;
        }
        set 
        {
            _progress = value;
        }
    }

    public bool HasPlayed
    {
        get
        {
            // An unset OverTime counts as played. With OverTime 0 and `_hasPlayed` false this
            // returns true; once OverTime is set, it returns the stored flag.
            if(!_hasPlayed && OverTime == 0)
            {
                return true;
            }
            return _hasPlayed;
        }
        set 
        {
            // Marking the cutscene as played also zeroes Progress; clearing the flag leaves
            // Progress alone.
            if(value)
            {
                Progress = 0;
            }
            _hasPlayed = value;
        }
    }

    public void SetOverCutsceneTime(long time)
    {
        // The due time is now, plus the given offset, plus the configured cutscene duration. With
        // now 1000, time 60 and duration 30, OverTime becomes 1090. The played flag is cleared so
        // the cutscene can run again.
        _overTime = TimeUtil.GetUTCTimestamp(true) + time + ChristmasLoginCommonConfig.Current.OverCutsceneDurationTime;
        _hasPlayed = false;
    }

    public void SetProgress(int progress)
    {
        _progress = progress;
    }

    public void ChangeUID()
    {

    }

    public void DeserializeFromJson(MTJSONObject jsonData, UserDataDeserializeType type)
    {
        if(type == UserDataDeserializeType.All)
        {
            _overTime = jsonData.GetLong("overTime", _overTime);
            _progress = jsonData.GetInt("progress", _progress);
            // A missing "hasPlayed" key loads as false, while missing time and progress keep their
            // current values.
            _hasPlayed = jsonData.GetBool("hasPlayed", false);
        }
    }

    public string GetMainKey()
    {
        return "ChristmasOverModel";
    }

    public DataModelPriority GetPriority()
    {
        return DataModelPriority.Low;
    }

    public void Reset()
    {
        _overTime = 0;
        _progress = 0;
        _hasPlayed = false;
    }

    public MTJSONObject SerializeToJson(UserDataSerializeType type)
    {
        // SetUserModel must have been called first; a non-current user saves nothing.
        if(!_userModel.CurrUser)
        {
            return null;
        }
        if(type == UserDataSerializeType.All)
        {
            MTJSONObject jsonData = MTJSONObject.CreateDict();
            jsonData.Add("overTime", _overTime);
            jsonData.Add("progress", _progress);
            jsonData.Add("hasPlayed", _hasPlayed);
            return jsonData;
        }
        return null;
    }

    public void SetUserModel(UserModel user)
    {
        _userModel = user;
    }

    public int GetActivityProgress()
    {
        return 0;
    }
}
