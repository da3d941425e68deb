using QuabeRex.Utils;

/// <summary>
/// The player's video ads: the config the game server sent (config), how many ads of each entry
/// were watched since the last reset, and when the counts reset next (a period of the config's
/// cold down). An entry is offered while its remaining count is above zero.
/// </summary>
public class VideoAdsModel
{
    private readonly UserModel _user;
    private long _unlockTime;

    public VideoAdsConfModel config;
    public int nextResetTimeTotal;

    public int watchedCountTotal;
    public int watchedCountTask;
    public int watchedCountBuildingSpeedUp;
    public int watchedCountLevelWin;
    public int watchedCountEnergy;
    public int watchedCountAddFiveTurnplate;
    public int watchedCountStartBox;

    /// <summary>Main levels failed in a row since the last pass (add-five and start box ads wait for it).</summary>
    public int failCountLastMainLevel;
    /// <summary>Start box ads watched for the level being played.</summary>
    public int watchCountCurLevel;

    public VideoAdsModel(UserModel user)
    {
        _user = user;
        config = new VideoAdsConfModel();
        config.SetUserModel(user);
    }

    public int remainCountTotal { get { return config.totalShowCountMax - watchedCountTotal; } }
    public int remainCountTask { get { return config.taskShowCountMax - watchedCountTask; } }
    public int remainCountBuildingSpeedUp { get { return config.buildingSpeedUpCountMax - watchedCountBuildingSpeedUp; } }
    public int remainCountLevelWin { get { return config.levelWinShowCountMax - watchedCountLevelWin; } }
    public int remainCountEnergy { get { return config.energyShowCountMax - watchedCountEnergy; } }
    public int remainCountAddFiveTurnplate { get { return config.addFiveShowCountMax - watchedCountAddFiveTurnplate; } }
    public int remainedCountStartBox { get { return config.startBoxShowCountMax - watchedCountStartBox; } }

    /// <summary>The counts start again at the next reset, one cold down from now.</summary>
    public void ResetTimeTotal()
    {
        nextResetTimeTotal = (int)TimeUtil.GetUTCTimestamp() + config.coldDownTimeSecs;
    }

    public void ResetRemainCounts()
    {
        watchedCountTotal = 0;
        watchedCountTask = 0;
        watchedCountBuildingSpeedUp = 0;
        watchedCountLevelWin = 0;
        watchedCountEnergy = 0;
        watchedCountAddFiveTurnplate = 0;
        watchedCountStartBox = 0;
    }

    /// <summary>
    /// Ads are offered from the install time plus the config's waiting days on (no wait when the
    /// config has none).
    /// </summary>
    public void InitUnlockLimit()
    {
        _unlockTime = config.unlockDaysSeconds < 0 ? 0 : (long)_user.InstallTime + config.unlockDaysSeconds;
    }

    /// <summary>True while ads are still held back by the waiting days after install.</summary>
    public bool CheckUnlockLimit()
    {
        return TimeUtil.GetUTCTimestamp() < _unlockTime;
    }

    public MTJSONObject SerializeToJson()
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Set("config", config.SerializeToJson());
        json.Set("nextResetTimeTotal", nextResetTimeTotal);
        json.Set("watchedCountTotal", watchedCountTotal);
        json.Set("watchedCountTask", watchedCountTask);
        json.Set("watchedCountBuildingSpeedUp", watchedCountBuildingSpeedUp);
        json.Set("watchedCountLevelWin", watchedCountLevelWin);
        json.Set("watchedCountEnergy", watchedCountEnergy);
        json.Set("watchedCountAddFiveTurnplate", watchedCountAddFiveTurnplate);
        json.Set("watchedCountStartBox", watchedCountStartBox);
        json.Set("failCountLastMainLevel", failCountLastMainLevel);
        json.Set("watchCountCurLevel", watchCountCurLevel);
        return json;
    }

    public void DeserializeFromJson(MTJSONObject json)
    {
        MTJSONObject conf = json.Get("config");
        if (conf != null)
        {
            config.DeserializeFromJson(conf, UserDataDeserializeType.Local);
        }
        nextResetTimeTotal = json.GetInt("nextResetTimeTotal", nextResetTimeTotal);
        watchedCountTotal = json.GetInt("watchedCountTotal", watchedCountTotal);
        watchedCountTask = json.GetInt("watchedCountTask", watchedCountTask);
        watchedCountBuildingSpeedUp = json.GetInt("watchedCountBuildingSpeedUp", watchedCountBuildingSpeedUp);
        watchedCountLevelWin = json.GetInt("watchedCountLevelWin", watchedCountLevelWin);
        watchedCountEnergy = json.GetInt("watchedCountEnergy", watchedCountEnergy);
        watchedCountAddFiveTurnplate = json.GetInt("watchedCountAddFiveTurnplate", watchedCountAddFiveTurnplate);
        watchedCountStartBox = json.GetInt("watchedCountStartBox", watchedCountStartBox);
        failCountLastMainLevel = json.GetInt("failCountLastMainLevel", failCountLastMainLevel);
        watchCountCurLevel = json.GetInt("watchCountCurLevel", watchCountCurLevel);
    }
}
