/*
 * Tracks which background key the level board uses and how many counted wins it has had, and
 * switches to a different random key once that count reaches the configured interval.
 * OnBeforeLevelStart keeps or replaces the key and clears the per-level used flag. GetLevelBgKey
 * sets that flag, and OnLevelWin counts a win only when the flag is set. The key and count are
 * saved and restored only as Local data for the current user, so SetUserModel must be called
 * first.
 */
using System.Collections.Generic;
using QuabeRex.Actions;
using QuabeRex.Utils;


public sealed class LevelBgModel : IDataModel
{
    private string LevelBgKey { get; set; }     // 当前BGTEXTURE Key
    private int LevelBgFinishTime { get; set; } // 此BgKey完成关卡次数
    
    private UserModel _userModel;
    
    public LevelBgModel()
    {
    }

    public void SetUserModel(UserModel user)
    {
        _userModel = user;
    }

    public void ChangeUID()
    {
        
    }

    public string GetMainKey()
    {
        return "LevelBgModel";
    }

    public DataModelPriority GetPriority()
    {
        return DataModelPriority.Low;
    }

    public void Reset()
    {
        LevelBgKey = string.Empty;
        LevelBgFinishTime = 0;
        // The used flag is not serialized, so Reset is the only place outside a level that clears
        // it.
        _bgUsedInLevel = false;
    }

    public MTJSONObject SerializeToJson(UserDataSerializeType type)
    {
        if (!_userModel.CurrUser)
        {
            return null;
        }
        if (type != UserDataSerializeType.Local)
        {
            return null;
        }
        var json = MTJSONObject.CreateDict();
        json.Add("LevelBgKey", LevelBgKey);
        json.Add("LevelBgFinishTime", LevelBgFinishTime);
        return json;
    }

    public void DeserializeFromJson(MTJSONObject jsonData, UserDataDeserializeType type)
    {
        // Reset runs before any check, so every early return leaves an empty key and a zero count,
        // and the next OnBeforeLevelStart then draws a new key.
        Reset();
        if (jsonData == null || !jsonData.isDict)
        {
            return;
        }
        
        if (!_userModel.CurrUser)
        {
            return;
        }
        if (type != UserDataDeserializeType.Local)
        {
            return;
        }
        LevelBgKey = jsonData.GetString("LevelBgKey", LevelBgKey);
        LevelBgFinishTime = jsonData.GetInt("LevelBgFinishTime", LevelBgFinishTime);
    }

    private bool _bgUsedInLevel = false;
    
    public string GetLevelBgKey()
    {
        _bgUsedInLevel = true;
        return LevelBgKey;
    }

    public void OnBeforeLevelStart()
    {
        // With an interval of 3, the third counted win brings the count to 3, so the next start
        // draws a key other than the current one and the count restarts at 0.
        if (string.IsNullOrEmpty(LevelBgKey) || LevelBgFinishTime >= LevelSetConfig.Current.LevelBoardInterval)
        {
            LevelBgKey = GetRandomBgKey(LevelBgKey);
            LevelBgFinishTime = 0;
        }
        _bgUsedInLevel = false;
    }

    public void OnLevelWin()
    {
        if (!_bgUsedInLevel)
        {
            return;
        }
        LevelBgFinishTime++;
    }

    /// <summary>
    /// 随机获取一个BgKey
    /// </summary>
    private string GetRandomBgKey(string exceptKey)
    {

        var keyList = new List<string>();
        foreach (var bgPair in LevelSetConfig.Current.BgPathDict)
        {
            // The current key is skipped so a rotation picks a different background; if the
            // dictionary holds only that key, the list is empty and "default" is returned.
            if (!string.IsNullOrEmpty(exceptKey) && bgPair.Key == exceptKey)
                continue;
            
            keyList.Add(bgPair.Key);
        }

        var count = keyList.Count;
        if (count == 0)
            return "default";
        
        var index = MTRandom.Next(0, count);
        
        return keyList[index];
    }
}
